using UnityEngine;

public class ResourceManager : MonoSingleton<ResourceManager> {
    public static string[] Balls_Path = {
        "Balls/ball_0", "Balls/ball_1", "Balls/ball_2", "Balls/ball_3", "Balls/ball_4", "Balls/ball_5", "Balls/ball_6",
        "Balls/ball_7", "Balls/ball_8", "Balls/ball_9", "Balls/ball_10", "Balls/ball_11", "Balls/ball_12", "Balls/ball_13"
    };
    /// <summary>
    /// The particle trails, trails 5 to 13.
    /// </summary>
    public static string[] Trails_Path = {
        "Trails/trail_5", "Trails/trail_6", "Trails/trail_7", "Trails/trail_8", "Trails/trail_9",
        "Trails/trail_10", "Trails/trail_11", "Trails/trail_12", "Trails/trail_13"
    };
    public GameObject ball;
    public GameObject trail;
    public AudioClip music_bgm;
    public AudioClip sound_death;
    public AudioClip sound_win;
    public AudioClip sound_special;
    public AudioClip sound_highscoure;
    public AudioClip sound_gem;
    public AudioClip[] sound_cleared;

    /// <summary>
    /// Loads the chosen ball, and the chosen particle trail when it is one (else trail is null).
    /// </summary>
    public void load() {
        ball = Resources.Load(Balls_Path[GameData.Instance.getWheelNum()]) as GameObject;
        int trail_num = GameData.Instance.getTrailNum();
        trail = trail_num >= 5 ? Resources.Load(Trails_Path[trail_num - 5]) as GameObject : null;
    }
}
