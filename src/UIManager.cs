/*
 * Counts login days in Start and, after either game-over screen opens, offers the rate prompt
 * through ShowRate; Rate and RateNotReally record the player's answer in GameData.
 */
using UnityEngine;

public class UIManager : MonoBehaviour {
    public GameStartRoot gameStartRoot;
    public GameOverRoot gameOverRoot;
    public LevelGameOverRoot levelGameOverRoot;
    public GamePauseRoot gamePauseRoot;
    public ChallengesRoot challengesRoot;
    public PreRateRoot preRateRoot;
    public string rate_url = "market://details";

    void Start() {
        // A new calendar day counts as one more login day.
        int today = System.DateTime.Now.Year * 1000 + System.DateTime.Now.DayOfYear;
        if (GameData.Instance.getRedPointDay() != today) {
            GameData.Instance.AddLoginNum();
            GameData.Instance.setRedPointDay(today);
        }
    }

    public void LevelGameOver() {
        gameStartRoot.Close();
        levelGameOverRoot.Open();
        ShowRate();
    }

    public void GameOver(bool complete) {
        gameStartRoot.Close();
        gameOverRoot.Open();
        ShowRate();
    }

    private void ShowRate() {
        GameData data = GameData.Instance;
        // A stored show-day of -1 or a past rating keeps the prompt closed.
        if (!data.getRate() && data.getShowRateDay() != -1 && data.GetLoginNum() >= data.getShowRateDay()) {
            preRateRoot.Open();
        }
    }

    public void Rate() {
        GameData.Instance.setRate();
        Application.OpenURL(rate_url);
    }

    public void RateNotReally() {
        GameData.Instance.addShowRateDay();
    }
}
