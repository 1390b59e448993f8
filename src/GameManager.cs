/*
 * Runs one play session on spline roads. It picks each mode's speeds and targets, chains road
 * segments end to end, and tracks score, timers and challenge progress every frame. A run ends
 * through Die, Complete or ArriveEnd. A Player must be bound through BindPlayer before SetGameMode
 * or Restart, because both rebuild roads around curComputer. Roads move through two slots:
 * initRoad promotes nextComputer to curComputer, and initNextRoad fetches the following road and
 * attaches it to the end of the current one. UI, audio, GameData and analytics are reached through
 * singletons, and DOTween sequences delay end screens and sounds.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using Dreamteck.Splines;

/// <summary>
/// Singleton that owns the run state shared by the road, scoring and end-of-run methods below.
/// </summary>
public class GameManager : MonoSingleton<GameManager> {
    private GameMode mode;
    private GameMode pre_mode;
    /// <summary>
    /// Index into the GameData challenge tables for the current mode, and also part of the
    /// analytics challenge id.
    /// </summary>
    private int mode_level;
    private bool isGameStart;
    private bool isGamePause;
    private bool isGameOver;
    private bool isChallengeComplete;
    private SplineComputer curComputer;
    private SplineComputer nextComputer;
    private Sequence loadRoadSeq;
    private Road lastRoad;
    private Player player;
    /// <summary>
    /// Cleared again by Restart.
    /// </summary>
    private float game_time;
    private float show_speed_effect_time;
    private int trigger_num;
    private int total_score;
    /// <summary>
    /// Points for every trigger, eaten or not; additional_score is added on top only when something
    /// is eaten.
    /// </summary>
    private int through_score = 1;
    /// <summary>
    /// Combo bonus. Each special eat raises it by one, and Miss and Revive set it back to 1.
    /// </summary>
    private int additional_score = 1;
    private bool isNewRecord;
    private bool isShowNew;
    /// <summary>
    /// Counts revives in this run and is passed to the end screens; Restart sets it back to 0.
    /// </summary>
    private int revive_times;
    /// <summary>
    /// Per-road speed table indexed by road_num. Indexes past its end fall back to the last entry.
    /// </summary>
    public int[] velocitys;
    public float Player_Speed;
    public UIManager uiManager;
    /// <summary>
    /// Zero-based count of roads passed in this run. Coins, road display and analytics use road_num
    /// + 1.
    /// </summary>
    private int road_num;
    private bool goToBonus;
    private bool returnFromBonus;
    private int color_num;
    public Material buildingSharedMaterial;
    public Material roadSharedMaterial;
    public Material channelMaterial;
    /// <summary>
    /// Replaced in Awake by a five-colour palette. changeOverallColor picks from it with an index
    /// from 0 to 4.
    /// </summary>
    public Color[] colors;
    /// <summary>
    /// Its meaning depends on the mode: a ball, transform or road count, a score, or a survival
    /// time in seconds.
    /// </summary>
    private int challenge_target;
    /// <summary>
    /// True for challenge modes other than REDBALL and REVERSE. When true, the gap between roads
    /// and the per-road speed table are skipped.
    /// </summary>
    private bool is_road_continuous;
    private int challenge_count;
    /// <summary>
    /// Seconds left on the challenge clock. Update counts it down while the run is active.
    /// </summary>
    private float time_left;
    private int limited_velocity;
    private int accelerated;
    /// <summary>
    /// Random ordering of the first three Shape values, cycled through by RANDOM mode on each eat.
    /// </summary>
    private List<Shape> random_shapeList = new List<Shape>();
    private int random_shape_num;
    /// <summary>
    /// Index into sound_cleared for the next ordinary eat. It climbs to at most 11 and
    /// InterruptSound resets it.
    /// </summary>
    private int sound_scale_num;
    public GuideLine guideLine;
    private bool canDrawGuide;
    /// <summary>
    /// Unscaled run length in seconds, kept only for analytics buckets. It grows only while the run
    /// is active.
    /// </summary>
    private float flurry_game_time;
    public bool isThroughVersion = true;
    public TextAsset text_level;
    /// <summary>
    /// Set once in Awake from the reported graphics memory and exposed through getPhoneLow.
    /// </summary>
    private bool isPhoneLow;

    void Awake() {
        // The CSV level data is loaded before Init, so anything Init reads from it is already
        // present.
        GameData.Instance.InitCsv(text_level);
        GameData.Instance.Init();

        MonoSingleton<ResourceManager>.Instance.load();
        // Five colours, matching the exclusive upper bound of Random.Range(0, 5) in
        // changeOverallColor.
        colors = new Color[5]{
            new Color(144f/255,253f/255,69f/255,255f/255),
            new Color(255f/255,137f/255,9f/255,255f/255),
            new Color(11f/255,161f/255,255f/255,255f/255),
            new Color(79f/255,255f/255,211f/255,255f/255),
            new Color(247f/255,152f/255,255f/255,255f/255)
        };
        // Limits input to one touch at a time.
        Input.multiTouchEnabled = false;
        // graphicsMemorySize is in megabytes, so devices with 256 MB or less count as low.
        isPhoneLow = SystemInfo.graphicsMemorySize <= 256;
    }
	
	void Start () {
        mode = GameMode.ENDLESS;
        isGameStart = false;
        isGameOver = false;
        isGamePause = false;
        isChallengeComplete = false;
        game_time = 0;
        show_speed_effect_time = Random.Range(3f, 8f);
        revive_times = 0;
        // ENDLESS with Platform.isVersionA false plays through levels, so it takes its starting
        // speed from the level speed list rather than velocitys.
        if (mode == GameMode.ENDLESS && !Platform.isVersionA()) {
            Player_Speed = GameData.Instance.getLevelSpeedList()[0];
        } else {
            Player_Speed = velocitys[0];
        }
        sound_scale_num = 0;
        changeOverallColor();
        flurry_game_time = 0;
    }
	
	/// <summary>
	/// Runs only while the run has started and is neither over nor complete. This freezes timers
	/// and progress after Die, Complete or ArriveEnd without any extra checks.
	/// </summary>
	void Update () {
        if (isGameStart && !isGameOver && !isChallengeComplete) {
            flurry_game_time += Time.deltaTime;
            if (mode == GameMode.ENDLESS) {
                if (Platform.isVersionA()) {
                    // Under isVersionA the bar shows progress along the current road only, from 0
                    // to 1.
                    uiManager.gameStartRoot.setProgress((float)player.getFollower().followResult.percent);
                } else {
                    // Progress across the whole level is road_num plus the fraction of the current
                    // road, divided by the road count. For example, road 3 at 0.5 of a 10-road
                    // level gives 0.35. Updates stop above 0.99 of a road, so the bar holds its
                    // last value during the switch to the next road.
                    if (player.getFollower().followResult.percent < 0.99) {
                        float fraction = (float)(road_num + player.getFollower().followResult.percent) / GameData.Instance.getLevelRoadCount();
                        uiManager.gameStartRoot.setProgress(fraction);
                    }
                }
                if (canDrawGuide) {
                    guideLine.Mark(player.getFollower().followResult.percent, player.getShape());
                }
                
            } else if (mode == GameMode.FASTER) {
                // Speed ramps along each road: at speed 20, accelerated 10 and percent 0.5,
                // followSpeed is 25. LeaveSwitchRoad then adds accelerated to Player_Speed, so the
                // next road starts where this one ended. The ramp stops once Player_Speed reaches
                // limited_velocity.
                if (Player_Speed < limited_velocity) {
                    SplineFollower follower = player.getFollower();
                    follower.followSpeed = Player_Speed + (float)follower.followResult.percent * accelerated;
                }

                // Surviving FASTER or DODGE until the clock runs out wins, while running out in
                // SCORE or SPEEDUP loses.
                time_left -= Time.deltaTime;
                if (time_left <= 0f) {
                    Complete();
                } else {
                    // The float is cast to int before dividing, so 125.7 seconds shows as "02:05".
                    uiManager.gameStartRoot.UpdateChallenge1(string.Format("{0:D2}", (int)time_left / 60) + ":" + string.Format("{0:D2}", (int)time_left % 60), true);
                }
            } else if (mode == GameMode.SCORE || mode == GameMode.SPEEDUP) {
                time_left -= Time.deltaTime;
                if (time_left <= 0f) {
                    Die();
                } else {
                    uiManager.gameStartRoot.UpdateChallenge2(string.Format("{0:D2}", (int)time_left / 60) + ":" + string.Format("{0:D2}", (int)time_left % 60));
                }
            } else if (mode == GameMode.DODGE) {
                time_left -= Time.deltaTime;
                if (time_left <= 0f) {
                    Complete();
                } else {
                    uiManager.gameStartRoot.UpdateChallenge1(string.Format("{0:D2}", (int)time_left / 60) + ":" + string.Format("{0:D2}", (int)time_left % 60), true);
                }
            }
        }
    }

    public GameMode getGameMode() {
        return mode;
    }

    public int getModeLevel() {
        return mode_level;
    }

    public bool getGameStart() {
        return isGameStart;
    }

    public bool getGamePause() {
        return isGamePause;
    }

    public bool getGameOver() {
        return isGameOver;
    }

    /// <summary>
    /// Binds the player and builds the first road at the origin with the next road already
    /// attached. The follower starts 10 units into the road and the guide line follows the same
    /// spline.
    /// </summary>
    public void BindPlayer(Player player) {
        this.player = player;
        MonoSingleton<ObjectManager>.Instance.Init();
        initRoad(true);
        player.setComputer(curComputer);
        player.GetComponent<SplineFollower>().SetDistance(10f);
        guideLine.InitFollower(curComputer);
    }

    public Player getPlayer() {
        return player;
    }

    /// <summary>
    /// When nextComputer is empty (first entry, or no prefetch yet) a road is fetched and its
    /// obstacles are set here. Then it becomes current and the slot is cleared. After a non-first
    /// call nextComputer stays null until initNextRoad runs from RemoveAndReset.
    /// </summary>
    private void initRoad(bool isFirstIn) {
        if (nextComputer == null) {
                if (mode == GameMode.ENDLESS && !Platform.isVersionA()) {
                    nextComputer = MonoSingleton<RoadManager>.Instance.getNextLevelComputer();
                } else {
                    nextComputer = MonoSingleton<RoadManager>.Instance.getNextComputer();
                }

            nextComputer.gameObject.SetActive(true);
            // The obstacle code depends on which road this is. SPEEDUP gets code 2 on the road
            // whose number matches its target. Level ENDLESS gets 4 on the road whose number
            // matches the level's road count. All other roads get 1 if roads are continuous and 0
            // if not.
            if (mode == GameMode.SPEEDUP && MonoSingleton<RoadManager>.Instance.getRoadNum() == GameData.CHALLENGE8_ROAD_NUM[mode_level]) {
                nextComputer.GetComponent<Road>().initObstacle(2, isFirstIn);
            } else if (mode == GameMode.ENDLESS && !Platform.isVersionA() && MonoSingleton<RoadManager>.Instance.getRoadNum() == GameData.Instance.getLevelRoadCount()) {
                nextComputer.GetComponent<Road>().initObstacle(4, isFirstIn);
            } else {
                nextComputer.GetComponent<Road>().initObstacle(is_road_continuous ? 1 : 0, isFirstIn);
            }
        }

        curComputer = nextComputer;
        nextComputer = null;
        
        // Only the first road is placed at the origin. Later roads keep the position initNextRoad
        // gave them.
        if (isFirstIn) {
            curComputer.gameObject.transform.position = Vector3.zero;
            curComputer.gameObject.transform.eulerAngles = Vector3.zero;
        }
      
        if (isFirstIn) {
            initNextRoad();
        }
    }

    /// <summary>
    /// Fetches the following road and attaches its start to the end of curComputer. If RoadManager
    /// returns null, nothing is placed.
    /// </summary>
    private void initNextRoad() {
        if (mode == GameMode.ENDLESS && !Platform.isVersionA()) {
            nextComputer = MonoSingleton<RoadManager>.Instance.getNextLevelComputer();
        } else {
            nextComputer = MonoSingleton<RoadManager>.Instance.getNextComputer();
        }

        if (nextComputer != null) {
            nextComputer.gameObject.SetActive(true);
            if (mode == GameMode.SPEEDUP && MonoSingleton<RoadManager>.Instance.getRoadNum() == GameData.CHALLENGE8_ROAD_NUM[mode_level]) {
                nextComputer.GetComponent<Road>().initObstacle(2, false);
            } else if (mode == GameMode.ENDLESS && !Platform.isVersionA() && MonoSingleton<RoadManager>.Instance.getRoadNum() == GameData.Instance.getLevelRoadCount()) {
                nextComputer.GetComponent<Road>().initObstacle(4, false);
            } else if (mode == GameMode.ENDLESS && !Platform.isVersionA() && MonoSingleton<RoadManager>.Instance.getRoadNum() > GameData.Instance.getLevelRoadCount()) {
                nextComputer.GetComponent<Road>().initObstacle(3, false);
            } else {
                nextComputer.GetComponent<Road>().initObstacle(is_road_continuous ? 1 : 0, false);
            }

            // Rebuilds the spline first so its world-space points match the transform, which
            // RemoveAndReset may have just moved to the origin.
            curComputer.RebuildImmediate();
            SplinePoint p1 = curComputer.GetPoint(curComputer.pointCount - 1, SplineComputer.Space.World);
            SplinePoint p2 = curComputer.GetPoint(curComputer.pointCount - 2, SplineComputer.Space.World);
            // Direction of the last spline segment, from the second-to-last point to the last one.
            // This needs at least two points.
            Vector3 direction = (p1.position - p2.position).normalized;
            GameObject obj = nextComputer.gameObject;
            obj.transform.position = p1.position;
            if (!is_road_continuous) {
                // Non-continuous roads start 300 units past the end of the current one, which
                // leaves a gap the player must cross. Level ENDLESS roads beyond the road count
                // are butted directly on.
                if (mode != GameMode.ENDLESS || Platform.isVersionA() || MonoSingleton<RoadManager>.Instance.getRoadNum() <= GameData.Instance.getLevelRoadCount()) {
                    obj.transform.position += direction * 300;
                }
            }
            // Uses the end point's normal as up, so the next road keeps the current road's banking
            // instead of world up.
            obj.transform.rotation = Quaternion.LookRotation(direction, p1.normal);
        }
    }

    /// <summary>
    /// Swaps in a road from RoadManager.getNextSpeComputer as curComputer, 100 units ahead and 200
    /// units above the end of the current road. nextComputer is left alone, so JumpRoad's return
    /// path can promote it later.
    /// </summary>
    private void initSpeRoad() {
        SplineComputer computer = MonoSingleton<RoadManager>.Instance.getNextSpeComputer();
        computer.gameObject.SetActive(true);
        computer.GetComponent<Road>().initObstacle(0, false);
        // The end of curComputer must be read before curComputer is reassigned two lines down.
        SplinePoint p1 = curComputer.GetPoint(curComputer.pointCount - 1, SplineComputer.Space.World);
        SplinePoint p2 = curComputer.GetPoint(curComputer.pointCount - 2, SplineComputer.Space.World);
        Vector3 direction = (p1.position - p2.position).normalized;

        curComputer = computer;
        GameObject obj = computer.gameObject;
        obj.transform.position = p1.position;
        obj.transform.position += direction * 100;
        obj.transform.position += Vector3.up * 200;
        obj.transform.rotation = Quaternion.LookRotation(direction);

        // After 3 seconds, the held nextComputer is moved to follow the special road's end.
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(3f);
        sequence.AppendCallback(() => {
            initNextSpeRoad();
        });
    }

    /// <summary>
    /// Places the waiting nextComputer 200 units ahead of and 200 units below the end of the
    /// special road. The 200-unit rise from initSpeRoad is undone, so play returns to the earlier
    /// height.
    /// </summary>
    private void initNextSpeRoad() {
        SplinePoint p1 = curComputer.GetPoint(curComputer.pointCount - 1, SplineComputer.Space.World);
        SplinePoint p2 = curComputer.GetPoint(curComputer.pointCount - 2, SplineComputer.Space.World);
        Vector3 direction = (p1.position - p2.position).normalized;

        GameObject obj = nextComputer.gameObject;
        obj.transform.position = p1.position;
        obj.transform.position += direction * 200;
        obj.transform.position += Vector3.down * 200;
        obj.transform.rotation = Quaternion.LookRotation(direction);
    }

    /// <summary>
    /// Starts movement at the current Player_Speed. SetGameMode therefore has to run before this so
    /// that per-mode speeds apply.
    /// </summary>
    public void GameStart() {
        isGameStart = true;
        player.startMove(Player_Speed);
        // The guide line is shown only for the first three ENDLESS plays, as counted by GameData.
        if (mode == GameMode.ENDLESS && GameData.Instance.GetNormalPlayNum() < 3) {
            canDrawGuide = true;
            GameData.Instance.AddNormalPlayNum();
            uiManager.gameStartRoot.ShowGuide();
        }
        GameData.Instance.AddPlayNum();
        MonoSingleton<AudioManager>.Instance.PlayMusic(MonoSingleton<ResourceManager>.Instance.music_bgm);
        if (mode != GameMode.ENDLESS) {
            // Challenge id is (mode value - 1) * 8 + level + 1. For example, mode value 2 at level
            // 3 gives id 12, so each mode has eight ids.
            FlurryManager.Instance.Log(FlurryManager.CHALLENGE, "challenge_play", "challenge_play_" + ((((int)mode - 1) * 8) + mode_level + 1));
        } else if (!Platform.isVersionA()) {
            // The PlayerPrefs flag makes the first-play event fire only once per level number.
            if (PlayerPrefs.GetInt("flurry_level_firstin_" + (GameData.Instance.getLevelNum() + 1), 0) == 0) {
                PlayerPrefs.SetInt("flurry_level_firstin_" + (GameData.Instance.getLevelNum() + 1), 1);
                FlurryManager.Instance.Log(FlurryManager.LEVEL, "level_first_play", "level_first_play_" + (GameData.Instance.getLevelNum() + 1));
            }
            FlurryManager.Instance.Log(FlurryManager.LEVEL, "level_play", "level_play_" + (GameData.Instance.getLevelNum() + 1));
        }
    }

    /// <summary>
    /// A timeScale of 0 also stops Time.deltaTime, so Update's timers freeze while paused.
    /// </summary>
    public void Pause() {
        isGamePause = true;
        Time.timeScale = 0f;
        MonoSingleton<AudioManager>.Instance.PauseMusic();
    }

    public void Resume() {
        isGamePause = false;
        Time.timeScale = 1f;
        MonoSingleton<AudioManager>.Instance.ResumeMusic();
    }

    /// <summary>
    /// The guard makes the win run once, even if the timer and a target count both fire. Setting
    /// isChallengeComplete also stops Update, and invincibility stops a late hit from calling Die.
    /// </summary>
    public void Complete() {
        if (!isChallengeComplete) {
            isChallengeComplete = true;
            player.Invincible(true);
            uiManager.challengesRoot.LevelUp();
            uiManager.gameOverRoot.Complete();
            uiManager.GameOver(true);

            GameData.Instance.AddChallengePlayNum();
            MonoSingleton<AudioManager>.Instance.StopMusic();
            MonoSingleton<AudioManager>.Instance.PlaySound(MonoSingleton<ResourceManager>.Instance.sound_win);

            FlurryManager.Instance.Log(FlurryManager.CHALLENGE, "challenge_win", "challenge_win_" + ((((int)mode - 1) * 8) + mode_level + 1));
        }
    }

    /// <summary>
    /// Coins equal the number of roads reached. addLevelNum runs after the win is logged, so the
    /// event carries the level just finished. The win sound follows 0.3 seconds later.
    /// </summary>
    public void LevelComplete() {
        GameData.Instance.addCoin(road_num + 1);
        uiManager.levelGameOverRoot.SetCoinNum(road_num + 1);
        uiManager.levelGameOverRoot.Complete(total_score, getHighScore(), isNewRecord);
        uiManager.LevelGameOver();

        if (!Platform.isVersionA()) {
            FlurryManager.Instance.Log(FlurryManager.LEVEL, "level_win", "level_win_" + (GameData.Instance.getLevelNum() + 1));
        }

        GameData.Instance.addLevelNum();

        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(0.3f);
        sequence.AppendCallback(() => {
            MonoSingleton<AudioManager>.Instance.PlaySound(MonoSingleton<ResourceManager>.Instance.sound_win);
        });
    }

    /// <summary>
    /// Scores one trigger. An eat scores through_score plus the combo bonus. A pass without eating
    /// scores through_score only, and passing a special costs the combo through Miss.
    /// </summary>
    public void AddScore(bool isEat, bool isSpecial) {
        int score;
        if (isEat) {
            if (isSpecial) {
                // The bonus rises before the score is computed, so with through_score 1 the first
                // special eat scores 1 + 2 = 3.
                additional_score++;
                MonoSingleton<AudioManager>.Instance.PlaySound(MonoSingleton<ResourceManager>.Instance.sound_special);
                MonoSingleton<AudioManager>.Instance.Vibrate(AudioManager.Vibrate_Level.Vibrate_Medium);
            } else {
                // Successive ordinary eats step up through sound_cleared until index 11, then
                // repeat the last clip.
                MonoSingleton<AudioManager>.Instance.PlaySound(MonoSingleton<ResourceManager>.Instance.sound_cleared[sound_scale_num]);
                if (sound_scale_num < 11) {
                    sound_scale_num++;
                }
                MonoSingleton<AudioManager>.Instance.Vibrate(AudioManager.Vibrate_Level.Vibrate_Light);
            }
            score = through_score + additional_score;
            
        } else {
            if (isSpecial) {
                Miss();
            }
            score = through_score;
            MonoSingleton<AudioManager>.Instance.Vibrate(AudioManager.Vibrate_Level.Vibrate_Light);
        }

        trigger_num++;
        total_score += score;
        if (mode == GameMode.ENDLESS || mode == GameMode.REVERSE || mode == GameMode.SCORE || mode == GameMode.RANDOM) {
            // Only ENDLESS can set a record. The sound and banner play once per run, and not at all
            // while the stored high score is still 0.
            if (isNewRecord == false && mode == GameMode.ENDLESS && total_score > GameData.Instance.getHighScore()) {
                // Compared against the stored high score. It is raised only later, in
                // getHighScore, so the record holds for the rest of the run.
                isNewRecord = true;
            }
            if (isNewRecord && isShowNew == false && GameData.Instance.getHighScore() > 0) {
                isShowNew = true;
                MonoSingleton<AudioManager>.Instance.PlaySound(MonoSingleton<ResourceManager>.Instance.sound_highscoure);
                uiManager.gameStartRoot.UpdateScore(additional_score, isSpecial, score, total_score, true);
            } else {
                uiManager.gameStartRoot.UpdateScore(additional_score, isSpecial, score, total_score, false);
            }

            // Each eat in RANDOM switches the player to the next shape in the shuffled three-item
            // cycle.
            if (mode == GameMode.RANDOM && isEat) {
                player.changeShape(random_shapeList[random_shape_num % 3], false);
                random_shape_num++;
            }
        }
        if (mode == GameMode.REDBALL) {
            // Only eats made as a rectangle count toward the REDBALL target.
            if (player.getShape() == Shape.RECTANGLE && isEat) {
                challenge_count++;
                if (challenge_count >= challenge_target) {
                    Complete();
                } else {
                    uiManager.gameStartRoot.UpdateChallenge1(challenge_count + "/" + challenge_target, false);
                }
            }
        } else if (mode == GameMode.REVERSE || mode == GameMode.SCORE || mode == GameMode.RANDOM) {
            // Targets use the running total, so one large combo eat can jump straight past the
            // target and complete.
            if (total_score >= challenge_target) {
                Complete();
            } else {
                uiManager.gameStartRoot.UpdateChallenge1(total_score + "/" + challenge_target, false);
            }
        }
    }
    /// <summary>
    /// Counts a transform toward the TRANSFORM target and does nothing in any other mode.
    /// </summary>
    public void AddTransform() {
        if (mode == GameMode.TRANSFORM) {
            challenge_count++;
            if (challenge_count >= challenge_target) {
                Complete();
            } else {
                uiManager.gameStartRoot.UpdateChallenge1(challenge_count + "/" + challenge_target, false);
            }
        }
    }
    /// <summary>
    /// Resets the combo so the next eat scores through_score + 1 again.
    /// </summary>
    public void Miss() {
        additional_score = 1;

        if (mode == GameMode.ENDLESS || mode == GameMode.REVERSE || mode == GameMode.SCORE || mode == GameMode.RANDOM) {
            uiManager.gameStartRoot.Miss();
        }
    }

    public void InterruptSound() {
        sound_scale_num = 0;
    }

    /// <summary>
    /// Moves the player onto the next road. A normal jump promotes nextComputer and counts a road.
    /// With goToBonus set it enters the special road without counting one. The jump after that
    /// leaves the special road and counts one. The old road is kept in lastRoad for RemoveAndReset.
    /// </summary>
    public void JumpRoad() {
        lastRoad = curComputer.GetComponent<Road>();
        if (returnFromBonus) {
            returnFromBonus = false;
            goToBonus = false;
            initRoad(false);
            road_num++;
        } else if (goToBonus) {
            returnFromBonus = true;
            initSpeRoad();
        } else {
            initRoad(false);
            road_num++;
        }       
        player.setComputer(curComputer);

        // With five speeds and road_num 7, the speed used is velocitys[4].
        if (road_num < velocitys.Length) {
            Player_Speed = velocitys[road_num];
        } else {
            Player_Speed = velocitys[velocitys.Length - 1];
        }
        player.jump(Player_Speed);
    }

    /// <summary>
    /// Moves onto the next road. This promotes nextComputer, counts the road, sets the new speed
    /// and advances challenge counters, then restarts the eat sound scale.
    /// </summary>
    public void LeaveSwitchRoad() {
        lastRoad = curComputer.GetComponent<Road>();
        initRoad(false);
        road_num++;
        canDrawGuide = false;
        player.setComputer(curComputer);

        // Continuous roads keep their current speed, which lets FASTER build on it. Non-continuous
        // roads take the entry for this road_num, but only while road_num is still inside
        // velocitys. Past that, velocitys' last entry wins even in level ENDLESS.
        if (!is_road_continuous) {
            if (road_num < velocitys.Length) {
                if (mode == GameMode.ENDLESS && !Platform.isVersionA()) {
                    if (road_num < GameData.Instance.getLevelSpeedList().Count) {
                        Player_Speed = GameData.Instance.getLevelSpeedList()[road_num];
                    } else {
                        Player_Speed = GameData.Instance.getLevelSpeedList()[GameData.Instance.getLevelSpeedList().Count - 1];
                    }
                } else {
                    Player_Speed = velocitys[road_num];
                }
            } else {
                Player_Speed = velocitys[velocitys.Length - 1];
            }
        }

        if (mode == GameMode.FASTER) {
            if (Player_Speed < limited_velocity) {
                Player_Speed += accelerated;
            }
        } else if (mode == GameMode.SPEEDUP) {
            // In SPEEDUP each road left counts toward the road target.
            challenge_count++;
            if (challenge_count >= challenge_target) {
                Complete();
            } else {
                uiManager.gameStartRoot.UpdateChallenge1(challenge_count + "/" + challenge_target, false);
            }
        }
        player.MoveToNext(Player_Speed);
        InterruptSound();
    }

    /// <summary>
    /// Ends a level run that reached the last road. The bar is set to full, and LevelComplete runs
    /// 1.3 seconds later.
    /// </summary>
    public void ArriveEnd() {
        if (isGamePause) {
            uiManager.gamePauseRoot.Close();
        }
        isGameOver = true;
        player.GoToStop();
        uiManager.gameStartRoot.setProgress(1f);
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(1.3f);
        sequence.AppendCallback(() => {
            MonoSingleton<GameManager>.Instance.LevelComplete();
        });
    }

    /// <summary>
    /// Removes the road just left and moves the current road and the player back to the origin. It
    /// then attaches the next road, so world coordinates stay near zero however far the run goes.
    /// It does nothing until JumpRoad or LeaveSwitchRoad has set lastRoad.
    /// </summary>
    public void RemoveAndReset() {
        if (lastRoad != null) {
            lastRoad.remove();

            curComputer.gameObject.transform.position = Vector3.zero;
            curComputer.gameObject.transform.eulerAngles = Vector3.zero;

            player.transform.position = Vector3.zero;

            initNextRoad();
            uiManager.gameStartRoot.setRoadNum(road_num + 1);
            lastRoad = null;
        }
    }

    /// <summary>
    /// Marks the run over, which stops Update's timers. ENDLESS coins are awarded right away, and
    /// the end screen is filled in after a one-second delay.
    /// </summary>
    public void Die() {
        if (isGamePause) {
            uiManager.gamePauseRoot.Close();
        }
        isGameOver = true;
        player.Die();

        if (mode == GameMode.ENDLESS) {
            GameData.Instance.addCoin(road_num + 1);

            if (Platform.isVersionA()) {
                uiManager.gameOverRoot.SetCoinNum(road_num + 1);
            } else {
                uiManager.levelGameOverRoot.SetCoinNum(road_num + 1);
            }
        }

        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(1.0f);
        sequence.AppendCallback(() => {

            if (mode == GameMode.ENDLESS) {
                if (Platform.isVersionA()) {
                    uiManager.gameOverRoot.UpdateHighScore(total_score, getHighScore(), getCurRoad(), isNewRecord, revive_times);
                } else {
                    float fraction = (float)(road_num + player.getFollower().followResult.percent) / GameData.Instance.getLevelRoadCount();
                    // Shown progress is the lower of fraction + 0.05 and a sine curve, which stays
                    // under 1 until the level is really finished. A fraction of 0.35 shows 40%. A
                    // fraction of 0.98 gives a curve value of 0.9995 and shows 99%, not 100%.
                    float cap = Mathf.Sin(fraction * Mathf.PI / 2);
                    float progress = Mathf.Min(fraction + 0.05f, cap);
                    uiManager.levelGameOverRoot.UpdateProgress(total_score, getHighScore(), isNewRecord, (int)(progress * 100f), revive_times);
                }
            } else if (mode == GameMode.REDBALL || mode == GameMode.TRANSFORM || mode == GameMode.SPEEDUP) {
                uiManager.gameOverRoot.UpdateProgress((int)((float)challenge_count / challenge_target * 100f), revive_times);
            } else if (mode == GameMode.REVERSE || mode == GameMode.SCORE || mode == GameMode.RANDOM) {
                uiManager.gameOverRoot.UpdateProgress((int)((float)total_score / challenge_target * 100f), revive_times);
            } else if (mode == GameMode.FASTER || mode == GameMode.DODGE) {
                // Shows the share of survival time used. A 60-second target with 15 seconds left
                // shows 75%.
                uiManager.gameOverRoot.UpdateProgress((int)((challenge_target - time_left) / challenge_target * 100f), revive_times);
            }
            if (mode == GameMode.ENDLESS && !Platform.isVersionA()) {
                uiManager.LevelGameOver();
            } else {
                uiManager.GameOver(false);
            }
        });
        MonoSingleton<AudioManager>.Instance.PauseMusic();
        MonoSingleton<AudioManager>.Instance.PlaySound(MonoSingleton<ResourceManager>.Instance.sound_death);
        MonoSingleton<AudioManager>.Instance.Vibrate(AudioManager.Vibrate_Level.Vibrate_Strong);

        if (mode == GameMode.ENDLESS) {
            if (road_num < 50) {
                FlurryManager.Instance.Log(FlurryManager.ROAD, "road_play", "road_play_" + (road_num + 1));
            } else {
                FlurryManager.Instance.Log(FlurryManager.ROAD, "road_play", "road_play_50+");
            }
            FlurryManager.Instance.Log(FlurryManager.ROAD, "road_name", "road_name_" + curComputer.name);
            if (total_score < 5000) {
                // Buckets are 50 points wide, so a score of 1234 is logged as "1200-1250".
                FlurryManager.Instance.Log(FlurryManager.SCORE, "score_endless", "score_endless_" + (total_score / 50) * 50 + "-" + ((total_score / 50) + 1) * 50);
            } else {
                FlurryManager.Instance.Log(FlurryManager.SCORE, "score_endless", "score_endless_5000+");
            }
            if (PlayerPrefs.GetInt("flurry_first") == 0) {
                PlayerPrefs.SetInt("flurry_first", 1);
                // Sent only once per install by the flurry_first PlayerPrefs flag. Run time falls
                // into 10-second buckets, so 37 seconds logs "30-40".
                FlurryManager.Instance.Log(FlurryManager.FIRST, "first_time", "first_time_" + ((int)(flurry_game_time / 10)) * 10 + "-" + (((int)(flurry_game_time / 10)) + 1) * 10);
                FlurryManager.Instance.Log(FlurryManager.FIRST, "first_road", "first_road_" + (road_num + 1));
                if (!Platform.isVersionA()) {
                    FlurryManager.Instance.Log(FlurryManager.FIRST, "first_level", "first_level_" + (GameData.Instance.getLevelNum() + 1));
                }
            }
        }
    }

    /// <summary>
    /// Continues the same run after Die. Score, road and position are kept, but the combo and sound
    /// scale reset. timeScale is set back to 1 in case it was paused.
    /// </summary>
    public void Revive() {
        isGameOver = false;
        additional_score = 1;
        InterruptSound();
        player.Revive(Player_Speed);
        Time.timeScale = 1f;
        // Only SCORE and SPEEDUP lose on timeout, so only they get a full clock again. FASTER and
        // DODGE keep their remaining time.
        if (mode == GameMode.SCORE) {
            time_left = GameData.CHALLENGE4_LIMITED_TIME[mode_level];
            uiManager.gameStartRoot.UpdateChallenge2(string.Format("{0:D2}", (int)time_left / 60) + ":" + string.Format("{0:D2}", (int)time_left % 60));
        } else if (mode == GameMode.SPEEDUP) {
            time_left = GameData.CHALLENGE8_LIMITED_TIME[mode_level];
            uiManager.gameStartRoot.UpdateChallenge2(string.Format("{0:D2}", (int)time_left / 60) + ":" + string.Format("{0:D2}", (int)time_left % 60));
        }
        revive_times++;
        GameData.Instance.AddReviveNum();

        MonoSingleton<AudioManager>.Instance.ResumeMusic();

        if (mode == GameMode.ENDLESS) {
            if (total_score < 5000) {
                FlurryManager.Instance.Log(FlurryManager.SCORE, "score_endless_revive", "score_endless_revive" + (total_score / 50) * 50 + "-" + ((total_score / 50) + 1) * 50);
            } else {
                FlurryManager.Instance.Log(FlurryManager.SCORE, "score_endless_revive", "score_endless_revive_5000+");
            }
            if (!Platform.isVersionA()) {
                FlurryManager.Instance.Log(FlurryManager.VIEWS, "ads_level", "ads_level_" + (GameData.Instance.getLevelNum() + 1));
                // Level progress as a whole percent: road 2 at 0.4 of a 10-road level gives 24,
                // logged as "20-25".
                int percent = (int)((road_num + player.getFollower().followResult.percent) * 100 / GameData.Instance.getLevelRoadCount());
                FlurryManager.Instance.Log(FlurryManager.VIEWS, "ads_percent", "ads_percent_" + (percent / 5) * 5 + "-" + ((percent / 5) + 1) * 5);
            }
        }
    }

    /// <summary>
    /// Clears run state and rebuilds the roads from the origin, keeping the current mode.
    /// curComputer must already exist from BindPlayer, since its road is removed here.
    /// </summary>
    public void Restart() {
        // is_road_continuous is set before initRoad below, because it picks both the obstacle code
        // and whether a gap is left.
        if (mode == GameMode.ENDLESS || mode == GameMode.REDBALL || mode == GameMode.REVERSE) {
            is_road_continuous = false;
        } else {
            is_road_continuous = true;
        }
        Time.timeScale = 1f;
        isGameStart = false;
        isGameOver = false;
        isGamePause = false;
        isChallengeComplete = false;
        total_score = 0;
        additional_score = 1;
        road_num = 0;
        if (mode == GameMode.ENDLESS && !Platform.isVersionA()) {
            Player_Speed = GameData.Instance.getLevelSpeedList()[0];
        } else {
            Player_Speed = velocitys[0];
        }
        revive_times = 0;
        isNewRecord = false;
        isShowNew = false;
        player.transform.position = Vector3.zero;
        player.transform.eulerAngles = Vector3.zero;
        player.Restart();
        curComputer.GetComponent<Road>().remove();
        if (nextComputer != null) {
            nextComputer.GetComponent<Road>().remove();
        }
        curComputer = null;
        nextComputer = null;
        // RoadManager's road counter is reset before new roads are fetched, so the road-number
        // obstacle rules start again from the beginning.
        MonoSingleton<RoadManager>.Instance.Zero();
        initRoad(true);
        player.setComputer(curComputer);
        player.GetComponent<SplineFollower>().SetDistance(10f);
        guideLine.reset();
        guideLine.InitFollower(curComputer);
        canDrawGuide = false;
        changeOverallColor();
        flurry_game_time = 0f;

        MonoSingleton<AudioManager>.Instance.StopMusic();
    }

    /// <summary>
    /// Writes this run's score to GameData before reading the stored high score back, so the value
    /// shown depends on how setHighScore handles it.
    /// </summary>
    private int getHighScore() {
        GameData.Instance.setHighScore(total_score);
        return GameData.Instance.getHighScore();
    }

    /// <summary>
    /// Stores the one-based road reached as the high road and returns it.
    /// </summary>
    private int getCurRoad() {
        GameData.Instance.setHighRoad(road_num + 1);
        return road_num + 1;
    }

    public int getRoadNum() {
        return road_num + 1;
    }

    public SplineComputer getCurComputer() {
        return curComputer;
    }

    public int getColorNum() {
        return color_num;
    }

    public bool getRoadContinuous() {
        return is_road_continuous;
    }

    /// <summary>
    /// Challenge modes always restart. ENDLESS restarts only when switching into it, so re-selecting
    /// it keeps the current run. Restart resets Player_Speed, so it must run before the per-mode
    /// values below overwrite it.
    /// </summary>
    public void SetGameMode(GameMode mode, int level = 0) {
        if (mode != GameMode.ENDLESS || this.mode != mode) {
            this.mode = mode;
            mode_level = level;
            Restart();
        }
        // Runs even when ENDLESS is kept without a restart, but ENDLESS falls to default and
        // nothing changes.
        switch (mode) {
            case GameMode.REDBALL:
                challenge_target = GameData.CHALLENGE1_BALL_NUM[level];
                challenge_count = 0;
                // REDBALL keeps its speed from Restart and only sets the ball target and counter.
                uiManager.gameStartRoot.UpdateChallenge1(challenge_count + "/" + challenge_target, false);
                break;
            case GameMode.REVERSE:
                challenge_target = GameData.CHALLENGE2_REVERSE_SCORE[level];
                uiManager.gameStartRoot.UpdateChallenge1(total_score + "/" + challenge_target, false);
                break;
            case GameMode.FASTER:
                // Both FASTER and DODGE store their survival seconds in challenge_target and count
                // time_left down from it, which Die uses to compute progress.
                challenge_target = GameData.CHALLENGE3_SURVIVE_TIME[level];
                time_left = challenge_target;
                Player_Speed = GameData.CHALLENGE3_INITIAL_VELOCITY[level];
                limited_velocity = GameData.CHALLENGE3_LIMITED_VELOCITY[level];
                accelerated = GameData.CHALLENGE3_ACCELERATED[level];
                uiManager.gameStartRoot.UpdateChallenge1(string.Format("{0:D2}", (int)time_left / 60) + ":" + string.Format("{0:D2}", (int)time_left % 60), false);
                break;
            case GameMode.SCORE:
                challenge_target = GameData.CHALLENGE4_SCORE[level];
                time_left = GameData.CHALLENGE4_LIMITED_TIME[level];
                Player_Speed = GameData.CHALLENGE4_VELOCITY[level];
                uiManager.gameStartRoot.UpdateChallenge1(total_score + "/" + challenge_target, false);
                uiManager.gameStartRoot.UpdateChallenge2(string.Format("{0:D2}", (int)time_left / 60) + ":" + string.Format("{0:D2}", (int)time_left % 60));
                break;
            case GameMode.RANDOM:
                challenge_target = GameData.CHALLENGE5_SCORE[level];
                Player_Speed = GameData.CHALLENGE5_VELOCITY[level];
                uiManager.gameStartRoot.UpdateChallenge1(total_score + "/" + challenge_target, false);
                random_shape_num = 0;
                random_shapeList.Clear();
                // Inserting 0, 1 and 2 at random positions yields a random ordering of the first
                // three Shape values.
                for (int i = 0; i < 3; i++) {
                    int index = Random.Range(0, random_shapeList.Count + 1);
                    random_shapeList.Insert(index, (Shape)i);
                }
                break;
            case GameMode.DODGE:
                challenge_target = GameData.CHALLENGE6_SURVIVE_TIME[level];
                time_left = challenge_target;
                Player_Speed = GameData.CHALLENGE6_VELOCITY[level];
                uiManager.gameStartRoot.UpdateChallenge1(string.Format("{0:D2}", (int)time_left / 60) + ":" + string.Format("{0:D2}", (int)time_left % 60), false);
                break;
            case GameMode.TRANSFORM:
                challenge_target = GameData.CHALLENGE7_TRANSFORM_NUM[level];
                Player_Speed = GameData.CHALLENGE7_VELOCITY[level];
                challenge_count = 0;
                uiManager.gameStartRoot.UpdateChallenge1(challenge_count + "/" + challenge_target, false);
                break;
            case GameMode.SPEEDUP:
                challenge_target = GameData.CHALLENGE8_ROAD_NUM[level];
                time_left = GameData.CHALLENGE8_LIMITED_TIME[level];
                Player_Speed = GameData.CHALLENGE8_VELOCITY[level];
                challenge_count = 0;
                uiManager.gameStartRoot.UpdateChallenge1(challenge_count + "/" + challenge_target, false);
                uiManager.gameStartRoot.UpdateChallenge2(string.Format("{0:D2}", (int)time_left / 60) + ":" + string.Format("{0:D2}", (int)time_left % 60));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Picks one of the five palette colours and applies it to the shared building, road and
    /// channel materials, so every object using them changes colour together.
    /// </summary>
    private void changeOverallColor() {
        color_num = Random.Range(0, 5);
        buildingSharedMaterial.color = colors[color_num];
        roadSharedMaterial.color = colors[color_num];
        channelMaterial.color = colors[color_num];
    }

    public bool getPhoneLow() {
        return isPhoneLow;
    }
}
