using UnityEngine;

public class ChallengesRoot : BaseRoot {

    /// <summary>
    /// Stores the level after the one just won as reached in the current mode.
    /// </summary>
    public void LevelUp() {
        GameManager manager = MonoSingleton<GameManager>.Instance;
        string key = "challenge_level_" + (int)manager.getGameMode();
        if (PlayerPrefs.GetInt(key, 0) < manager.getModeLevel() + 1) {
            PlayerPrefs.SetInt(key, manager.getModeLevel() + 1);
        }
    }
}
