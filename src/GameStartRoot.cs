/*
 * HUD during a run. GameManager pushes score, road, progress and challenge text in through the
 * public methods. Tips shown by UpdateScore and Miss hide themselves a second later through
 * Invoke, and Update picks which challenge lines show from the current mode on every frame.
 */
using UnityEngine;

/// <summary>
/// The HUD during a run.
/// </summary>
public class GameStartRoot : BaseRoot {
    public UISprite progressSprite;
    public UILabel challenge1Label;
    public UILabel challenge2Label;
    public GameObject guide;
    public UILabel scoreLabel;
    public UILabel addLabel;
    public UILabel multipleLabel;
    public GameObject newRecord;
    public GameObject miss;
    public UILabel roadLabel;

    void OnEnable() {
        // Opened for a new run the HUD starts blank; after a revive it keeps the run's values.
        if (MonoSingleton<GameManager>.Instance.getGameStart()) {
            return;
        }
        scoreLabel.text = "0";
        roadLabel.text = "ROAD 1";
        progressSprite.fillAmount = 0;
        HideTips();
    }

    void Update() {
        // The goal shows only in challenges, and the second line only in the timed ones.
        GameMode mode = MonoSingleton<GameManager>.Instance.getGameMode();
        challenge1Label.gameObject.SetActive(mode != GameMode.ENDLESS);
        challenge2Label.gameObject.SetActive(mode == GameMode.SCORE || mode == GameMode.SPEEDUP);
    }

    void HideTips() {
        addLabel.gameObject.SetActive(false);
        multipleLabel.gameObject.SetActive(false);
        newRecord.SetActive(false);
        miss.SetActive(false);
    }

    void HideGuide() {
        guide.SetActive(false);
    }

    public void setProgress(float progress) {
        progressSprite.fillAmount = progress;
    }

    public void UpdateChallenge1(string text, bool isTime) {
        challenge1Label.text = text;
    }

    public void UpdateChallenge2(string text) {
        challenge2Label.text = text;
    }

    public void ShowGuide() {
        guide.SetActive(true);
        // The guide hides itself three seconds after it appears.
        Invoke("HideGuide", 3f);
    }

    public void UpdateScore(int additional, bool isSpecial, int score, int total, bool isNew) {
        scoreLabel.text = total + "";
        addLabel.text = "+" + score;
        addLabel.gameObject.SetActive(true);
        multipleLabel.text = "x" + additional;
        // A multiplier of 1 is hidden; only x2 and above show.
        multipleLabel.gameObject.SetActive(additional > 1);
        if (isNew) {
            newRecord.SetActive(true);
        }
        Invoke("HideTips", 1f);
    }

    public void Miss() {
        // A miss hides any multiplier left from the last score.
        multipleLabel.gameObject.SetActive(false);
        miss.SetActive(true);
        Invoke("HideTips", 1f);
    }

    public void setRoadNum(int num) {
        roadLabel.text = "ROAD " + num;
    }
}
