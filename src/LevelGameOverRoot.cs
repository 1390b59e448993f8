/*
 * Runs the end-of-level panel. A caller shows either a failure with UpdateProgress or a win with
 * Complete, and both fill the score labels and the new-record badge through updateHighScore. On a
 * failure, if no revives have been used and a video ad is ready, Update runs a five-second
 * countdown on unscaled time. Coins passed to SetCoinNum are first left out of the shown total,
 * then ShowCoin flies them in one at a time.
 */
using UnityEngine;
using DG.Tweening;

public class LevelGameOverRoot : BaseRoot
{

    public UILabel totalScoreLabel;

    public UISprite completeSprite;

    public GameObject uncompleteGroup;

    public UILabel percentLabel;

    public UILabel levelLabel;

    public GameObject highScoreGroup;

    public UILabel highScoreLabel;

    public UITweener newRecordTweener;

    public UIEventTrigger vedioButton;

    public UISprite restartButton;

    public UILabel restartLabel;

    public UISprite countDownSprite;

    public UILabel coinLabel;

    public UISprite coinSprite;

    public ParticleSystem completeEffect;

    private float revive_time;

    private int coin_num;

    private UISprite[] coins;

    public Transform coinTransform;
    

    void Awake()
    {
        isSpecial_leave = true;

    }

    void OnEnable()
    {
        // The label starts at the stored total minus the pending coins, and each coin that lands
        // in ShowCoin adds one back. For example, a total of 50 with coin_num 5 shows 45.
        coinLabel.text = (GameData.Instance.getCoinNum() - coin_num) + "";
        if (coin_num > 0)
        {
            Invoke("ShowCoin", 0.8f);
        }
    }

    void Update()
    {
        if (revive_time > 0)
        {

            // Unscaled time keeps the countdown running even when Time.timeScale is zero.
            revive_time -= Time.unscaledDeltaTime;

            // The thresholds are checked from the lowest up, so a revive_time of 2.4 picks
            // "UI_GameOver_3". Values above 4 keep the "UI_GameOver_5" sprite that countDown set.
            if (revive_time <= 0)
            {

                vedioButton.gameObject.SetActive(false);

            }
            else if (revive_time <= 1)
            {
                countDownSprite.spriteName = "UI_GameOver_1";
            }
            else if (revive_time <= 2)
            {
                countDownSprite.spriteName = "UI_GameOver_2";
            }
            else if ( revive_time <= 3)
            {
                countDownSprite.spriteName = "UI_GameOver_3";
            }
            else if ( revive_time <= 4)
            {
                countDownSprite.spriteName = "UI_GameOver_4";
            }
            

        }
        // This runs every frame, even when no countdown is active and revive_time is 0. So the
        // restart button is hidden only while more than two seconds of the countdown remain.
        restartButton.gameObject.SetActive(revive_time <= 2);
    }

    void updateHighScore(int total_score, int high_score, bool new_record)
    {
        if (new_record)
        {
            totalScoreLabel.color = new Color(0.98039216f, 0.6745098f, 0.32941177f, 1);
        }
        else
        {
            totalScoreLabel.color = new Color(0.78039217f, 0.91764706f, 0.9411765f, 1);
        }

        totalScoreLabel.text = total_score + "";
        highScoreLabel.text = high_score + "";
        levelLabel.text = "LEVEL " + (GameData.Instance.getLevelNum() + 1);

        // The video button starts hidden, and only countDown shows it again.
        vedioButton.gameObject.SetActive(false);

        if (new_record)
        {
            newRecordTweener.gameObject.SetActive(true);
            newRecordTweener.Play();
        }
        else
        {
            newRecordTweener.gameObject.SetActive(false);
        }
        
    }

    public void UpdateProgress(int total_score, int high_score, bool new_record, int progress, int revive_times)
    {
        updateHighScore(total_score, high_score, new_record);

        completeSprite.gameObject.SetActive(false);
        uncompleteGroup.SetActive(true);

        percentLabel.text = progress + "";

        restartLabel.text = "-RESTART-";

        // The revive offer starts only when revive_times is zero or less and an ad is ready.
        // Otherwise the countdown is not started here.
        if (revive_times <= 0 && Platform.IsVideoAdsReady())
        {
            countDown();
        }
    }

    public void Complete(int total_score, int high_score, bool new_record)
    {
        updateHighScore(total_score, high_score, new_record);

        completeSprite.gameObject.SetActive(true);
        uncompleteGroup.SetActive(false);
        restartLabel.text = "-NEXT-";
        
        // The completion particles start after a 0.5 second delay.
        DOTween.Sequence().AppendInterval(0.5f).AppendCallback(delegate ()
        {
            completeEffect.Play();
        });
    }
    
    void countDown()
    {
        vedioButton.gameObject.SetActive(true);
        restartButton.transform.localScale = Vector3.one;
        restartButton.gameObject.SetActive(false);
        countDownSprite.spriteName = "UI_GameOver_5";
        revive_time = 5.0f;
    }

    public void SetCoinNum(int coin_num)
    {
        this.coin_num = coin_num;
    }

    public void ShowCoin()
    {
        

        // There is one sprite for each pending coin. A coin_num of 0 makes an empty array and no
        // animation.
        coins = new UISprite[coin_num];

        for (int i = 0; i < coins.Length; i++)
        {
            GameObject g = new GameObject();
            g.transform.parent = transform;
            g.layer = LayerMask.NameToLayer("UI");
            // Each coin starts at a fixed spot with zero scale. It jumps to a random offset, waits
            // 0.1 seconds per index so the coins arrive one after another, then moves in world
            // space to coinTransform.
            g.transform.localPosition = new Vector3(80, 283, 0);
            g.transform.localScale = new Vector3(0, 0, 0);

            coins[i] = g.AddComponent<UISprite>();
            coins[i].atlas = countDownSprite.atlas;
            coins[i].spriteName = "UI_ZhuJieMian_ZuanShi";
            coins[i].depth = 100;
            coins[i].width = 60;
            coins[i].height = 50;
           
            // This copies i so each callback keeps its own index.
            int index = i;
            DOTween.Sequence().Append(coins[index].transform.DOLocalMove(new Vector3(UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-150, 150), 0), 0.5f)).AppendInterval(0.1f * index).Append(coins[index].transform.DOMove(coinTransform.position, 0.5f)).AppendCallback(delegate ()
            {
                DestroyImmediate(g);
                // After DestroyImmediate, Unity's overloaded == treats the last coin as null, so
                // the array is dropped once that coin is gone.
                if (coins[coins.Length-1] == null)
                {
                    coins = null;
                }
                // The count goes up by parsing the label's own text, which relies on OnEnable
                // having written a plain integer.
                int num = int.Parse(coinLabel.text);
                num++;
                coinLabel.text = num + "";
               
                // The icon pops to 1.2, then the appended DOScale brings it back to 0.885.
                coinSprite.transform.localScale = new Vector3(1.2f, 1.2f, 1);

                MonoSingleton<AudioManager>.Instance.PlaySound(MonoSingleton<ResourceManager>.Instance.sound_gem);
            }).Append(coinSprite.transform.DOScale(new Vector3(0.885f, 0.885f, 0.885f), 0.2f));

            coins[i].transform.DOScale(new Vector3(0.885f, 0.885f, 0.885f), 0.5f);
        }
        // Clearing the count stops a later OnEnable from subtracting the same coins or replaying
        // them.
        coin_num = 0;  
    }
    

    public void CancelCountDown()
    {
        // With revive_time at zero, Update stops counting and shows the restart button. This
        // method does not hide the video button.
        revive_time = 0;
    }
}
