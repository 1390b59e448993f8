/*
 * Plays looping music and one-shot sounds through two AudioSources, and vibrates, each behind a
 * GameData switch. Sounds and vibration are skipped while their switch is off, but music keeps
 * playing at volume 0.
 */
using UnityEngine;

public class AudioManager : MonoSingleton<AudioManager> {
    public enum Vibrate_Level {
        Vibrate_Light,
        Vibrate_Medium,
        Vibrate_Strong
    }

    public AudioSource music;
    public AudioSource sound;

    void Start() {
        UpdateVolume();
    }

    public void PlayMusic(AudioClip clip) {
        music.clip = clip;
        music.loop = true;
        music.Play();
    }

    public void PauseMusic() {
        music.Pause();
    }

    public void ResumeMusic() {
        music.UnPause();
    }

    public void StopMusic() {
        music.Stop();
    }

    public void PlaySound(AudioClip clip) {
        if (GameData.Instance.getSoundSwitch()) {
            sound.PlayOneShot(clip);
        }
    }

    public void UpdateVolume() {
        // This must be called again after the music switch changes; Start applies it only once.
        music.volume = GameData.Instance.getMusicSwitch() ? 1f : 0f;
    }

    /// <summary>
    /// The phone has one vibration, whatever the level.
    /// </summary>
    public void Vibrate(Vibrate_Level level) {
        if (GameData.Instance.getShakeSwitch()) {
            Handheld.Vibrate();
        }
    }
}
