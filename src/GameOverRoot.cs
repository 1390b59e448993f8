using UnityEngine;

/// <summary>
/// The result screen of the endless version and the challenges: LevelGameOverRoot's screen with a
/// road count or a challenge's progress in place of the level.
/// </summary>
public class GameOverRoot : LevelGameOverRoot {

    public void UpdateHighScore(int total_score, int high_score, int road, bool new_record, int revive_times) {
        showScore(true);
        UpdateProgress(total_score, high_score, new_record, 0, revive_times);
        levelLabel.text = "ROAD " + road;
        uncompleteGroup.SetActive(false);
    }

    public void UpdateProgress(int progress, int revive_times) {
        showScore(false);
        UpdateProgress(0, 0, false, progress, revive_times);
        levelLabel.text = "CHALLENGE";
    }

    public void Complete() {
        showScore(false);
        Complete(0, 0, false);
        levelLabel.text = "CHALLENGE";
    }

    private void showScore(bool show) {
        totalScoreLabel.gameObject.SetActive(show);
        highScoreGroup.SetActive(show);
    }
}
