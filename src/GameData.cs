/*
 * Holds the player's saved progress and settings and serves them to the rest of the game through
 * the single shared Instance. Init loads every PlayerPrefs value into fields, moving older
 * position-based keys to keys indexed by real skin number, and works out unlock progress. InitCsv
 * separately loads per-level tables from a text asset. Wheel and trail methods take either a
 * display position mapped through WHEEL_ORDER or TRAIL_ORDER, or a real skin number. Each setter
 * writes its value back to PlayerPrefs at once, and JudgeSkinUnlocked turns counters into new
 * unlocks.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameData
{
    /// <summary>
    /// Built eagerly with no state; the per-player arrays stay null until Init runs, so the getters
    /// that index them need Init first.
    /// </summary>
    public static GameData Instance = new GameData();

    /// <summary>
    /// Each challenge table holds five values read by index elsewhere; only CHALLENGE8_ROAD_LIST is
    /// filled at run time.
    /// </summary>
    public static int[] CHALLENGE1_BALL_NUM = { 10, 20, 30, 40, 50 };
    public static int[] CHALLENGE2_REVERSE_SCORE = { 50, 100, 200, 300, 400 };
    public static int[] CHALLENGE3_SURVIVE_TIME = { 60, 65, 70, 75, 80 };
    public static int[] CHALLENGE3_INITIAL_VELOCITY = { 60, 65, 70, 75, 80 };
    public static int[] CHALLENGE3_ACCELERATED = { 10, 10, 10, 10, 10 };
    public static int[] CHALLENGE3_LIMITED_VELOCITY = { 100, 105, 110, 115, 120 };
    public static int[] CHALLENGE4_SCORE = { 300, 450, 600, 500, 700 };
    public static int[] CHALLENGE4_LIMITED_TIME = { 30, 45, 60, 70, 80 };
    public static int[] CHALLENGE4_VELOCITY = { 85, 85, 85, 85, 85 };
    public static int[] CHALLENGE5_SCORE = { 30, 45, 60, 70, 75 };
    public static int[] CHALLENGE5_VELOCITY = { 85, 85, 85, 85, 85 };
    public static int[] CHALLENGE6_SURVIVE_TIME = { 30, 35, 45, 45, 45 };
    public static int[] CHALLENGE6_VELOCITY = { 85, 85, 85, 85, 85 };
    public static int[] CHALLENGE7_TRANSFORM_NUM = { 15, 20, 20, 25, 25 };
    public static int[] CHALLENGE7_VELOCITY = { 85, 85, 85, 85, 85 };
    public static int[] CHALLENGE8_ROAD_NUM = { 2, 2, 3, 3, 4 };
    public static int[] CHALLENGE8_LIMITED_TIME = { 32, 36, 47, 50, 63 };
    public static int[] CHALLENGE8_VELOCITY = { 85, 85, 85, 85, 85 };
    /// <summary>
    /// The five rows stay null until Init assigns them.
    /// </summary>
    public static int[][] CHALLENGE8_ROAD_LIST = new int[5][];

    /// <summary>
    /// 滚轮皮肤解锁金币
    /// </summary>
    public static int[] WHEEL_PRICE = { 0, 10, 20, 10, 50, 50, 20, 50, 100, 50, 50, 0, 100, 100 };
    /// <summary>
    /// 滚轮皮肤解锁条件描述
    /// </summary>
    public static string WHEEL_CONDITION = "Play 3 Games";
    /// <summary>
    /// 拖尾皮肤解锁条件描述
    /// </summary>
    public static string[] TRAIL_CONDITION = { "Default", "Play 5 Games", "Revive 5 Times", "Complete 5 Challenges", "Complete 30 Challenges", (Platform.isVersionA()?"Reach 500 Points[Normal]":"Clear 5 Levels"), (Platform.isVersionA() ? "Reach 1000 Points[Normal]" : "Clear 20 Levels"), "Day 7", "Revive 15 Times", (Platform.isVersionA()?"Play 100 Games":"Clear 50 Levels"), "Day 2",
        string.Empty,string.Empty,string.Empty};
    /// <summary>
    /// 滚轮解锁顺序
    /// WHEEL_UNLOCKED_ORDER[0] = 本轮皮肤解锁顺序
    /// WHEEL_ORDER[n] = 角标顺序
    /// </summary>
    public static int[] WHEEL_ORDER = { 0, 11, 1, 3, 2, 6, 4, 5, 9, 7, 10, 12, 13,8 };
    /// <summary>
    /// 拖尾解锁顺序
    /// TRAIL_UNLOCKED_ORDER[0] = 本轮拖尾解锁顺序
    /// TRAIL_ORDER[n] = 角标顺序
    /// </summary>
    public static int[] TRAIL_ORDER = { 0, 1, 3, 4, 5, 6, 9, 2, 8, 10, 7, 12, 11, 13 };
    /// <summary>
    /// 滚轮显示顺序
    /// </summary>
    public static int[] WHEEL_UNLOCKED_ORDER = { 0, 1, 3, 6, 2, 4, 5, 0, 9, 7, 10,8 };
    /// <summary>
    /// 拖尾显示顺序
    /// </summary>
    public static int[] TRAIL_UNLOCKED_ORDER = { 0, 1, 3, 4, 0, 5, 6, 9, 2, 8, 10, 7 };
    /// <summary>
    /// 拖尾视频解锁下标
    /// </summary>
    public static int[] TRAIL_VIDEO_INDEX = { 11, 12, 13 };

    /// <summary>
    /// 滚轮皮肤编号
    /// 开始时会获取为本轮的ID
    /// </summary>
    private int wheel_num;
    /// <summary>
    /// 拖尾皮肤编号
    /// 开始时会获取为本轮的ID
    /// </summary>
    private int trail_num;
    /// <summary>
    /// 金币数量
    /// </summary>
    private int coin_num;
    /// <summary>
    /// 游戏次数
    /// </summary>
    private int play_num;
    /// <summary>
    /// 普通游戏次数
    /// </summary>
    private int normal_play_num;
    /// <summary>
    /// 登录天数
    /// </summary>
    private int login_num;
    /// <summary>
    /// 挑战游戏次数
    /// </summary>
    private int challenge_play_num;
    /// <summary>
    /// 复活次数
    /// </summary>
    private int revive_num;
    /// <summary>
    /// 普通模式分数
    /// </summary>
    private int high_score;
    /// <summary>
    /// 挑战模式轨道数
    /// </summary>
    private int high_road;

    /// <summary>
    /// 滚轮皮肤解锁数组
    /// </summary>
    private bool[] wheel_unlocked;
    /// <summary>
    /// 拖尾皮肤解锁数组
    /// </summary>
    private bool[] trail_unlocked;

    /// <summary>
    /// 滚轮皮肤是否显示
    /// </summary>
    private bool wheel_showed;
    /// <summary>
    /// 拖尾皮肤是否显示
    /// </summary>
    private bool[] trail_showed;

    /// <summary>
    /// 拖尾视频解锁次数
    /// </summary>
    private int[] trail_video_num;

    /// <summary>
    /// 滚轮解锁进度
    /// </summary>
    private float wheel_progress_value;
    /// <summary>
    /// 滚轮解锁进度字符串
    /// </summary>
    private string wheel_progress_string;
    /// <summary>
    /// 拖尾解锁进度数组
    /// </summary>
    private float[] trail_progress_value;
    /// <summary>
    /// 拖尾解锁进度字符串数组
    /// </summary>
    private string[] trail_progress_string;

    /// <summary>
    /// 音乐开关
    /// </summary>
    private bool musicSwitch;
    /// <summary>
    /// 音效开关
    /// </summary>
    private bool soundSwitch;
    /// <summary>
    /// 震动开关
    /// </summary>
    private bool shakeSwitch;

    /// <summary>
    /// 红点天数
    /// </summary>
    private int redPointDay;

    /// <summary>
    /// 是否去评分
    /// </summary>
    private bool isRate;
    /// <summary>
    /// 游戏天数，达到后再次弹出
    /// </summary>
    private int showRateDay;


    /// <summary>
    /// 关卡数
    /// </summary>
    private int level_num;
    /// <summary>
    /// 每关轨道数
    /// </summary>
    private int[] level_road_count;
    /// <summary>
    /// 每关速度增加量
    /// </summary>
    private float[] level_delta_speed;
    /// <summary>
    /// 每关轨道队列
    /// </summary>
    private List<string>[] level_road_list;
    /// <summary>
    /// 每关速度队列
    /// </summary>
    private List<float>[] level_speed_list;

    /// <summary>
    /// Does nothing; all state comes from Init and InitCsv.
    /// </summary>
    public GameData()
    {

    }

    public void Init()
    {
        // Row lengths 2, 2, 3, 3 and 4 match the entries of CHALLENGE8_ROAD_NUM one for one.
        CHALLENGE8_ROAD_LIST[0] = new int[] { 0, 1 };
        CHALLENGE8_ROAD_LIST[1] = new int[] { 3, 0 };
        CHALLENGE8_ROAD_LIST[2] = new int[] { 3, 1, 2 };
        CHALLENGE8_ROAD_LIST[3] = new int[] { 0, 3, 2 };
        CHALLENGE8_ROAD_LIST[4] = new int[] { 0, 3, 1, 2 };

        int wheel_num_index = PlayerPrefs.GetInt("wheel_num", 0);
        int new_wheel_number = PlayerPrefs.GetInt("wheel_num_new", -1);
        // "wheel_num_new" holds the real skin number and wins whenever it has been written.
        // Otherwise the older "wheel_num" key is read as a position in WHEEL_UNLOCKED_ORDER, e.g.
        // a stored 3 gives skin 6. With neither key present this yields skin 0.
        wheel_num = (new_wheel_number == -1 ? WHEEL_UNLOCKED_ORDER[wheel_num_index] : new_wheel_number);

        // Same rule as the wheel, e.g. an old "trail_num" of 4 with no new key gives
        // TRAIL_UNLOCKED_ORDER[4], which is trail 0.
        int trail_num_index = PlayerPrefs.GetInt("trail_num", 0);
        int new_trail_number = PlayerPrefs.GetInt("trail_num_new", -1);
        trail_num = (new_trail_number==-1 ? TRAIL_UNLOCKED_ORDER[trail_num_index]:new_trail_number);

        // Each counter reads 0 when its key was never saved.
        coin_num = PlayerPrefs.GetInt("coin_num", 0);
        play_num = PlayerPrefs.GetInt("play_num", 0);
        normal_play_num = PlayerPrefs.GetInt("normal_play_num", 0);
        login_num = PlayerPrefs.GetInt("login_num", 0);
        challenge_play_num = PlayerPrefs.GetInt("challenge_play_num", 0);
        revive_num = PlayerPrefs.GetInt("revive_num", 0);
        high_score = PlayerPrefs.GetInt("high_score", 0);
        high_road = PlayerPrefs.GetInt("high_road", 0);

        // Fourteen slots, one per entry of WHEEL_PRICE and WHEEL_ORDER.
        wheel_unlocked = new bool[14];
        // Writing 1 to both the old and new key for slot 0 before the loop makes skin 0 always
        // load as unlocked.
        PlayerPrefs.SetInt("wheel_unlocked_0", 1);
        PlayerPrefs.SetInt("wheel_unlocked_new_0",1);

        for (int i = 0; i < wheel_unlocked.Length; i++)
        {
            // Array slots are real skin numbers. A value in "wheel_unlocked_new_i" always wins. -1
            // means it was never written, and only then is the older key read at the position of i
            // in WHEEL_UNLOCKED_ORDER, e.g. skin 3 sits at position 2 and reads
            // "wheel_unlocked_2".
            int new_value = PlayerPrefs.GetInt("wheel_unlocked_new_" + i, -1);

            if (new_value == -1)
            {
                // getIndexFromValue returns the first match, so skin 0, listed at positions 0 and
                // 7, reads position 0; skins 11, 12 and 13 are not in the table and load as
                // locked.
                int old_index = getIndexFromValue(WHEEL_UNLOCKED_ORDER, i);
                if (old_index != -1)
                {
                    wheel_unlocked[i] = PlayerPrefs.GetInt("wheel_unlocked_" + old_index, 0) != 0;
                }
                else {
                    wheel_unlocked[i] = false;
                }
            }
            else
            {
                wheel_unlocked[i] = new_value != 0;
            }
        }

        // Trails migrate the same way through TRAIL_UNLOCKED_ORDER, which lists trails 0 to 10
        // (trail 0 twice) and leaves out 11, 12 and 13.
        trail_unlocked = new bool[14];
        PlayerPrefs.SetInt("trail_unlocked_0", 1);
        PlayerPrefs.SetInt("trail_unlocked_new_0", 1);
        for (int i = 0; i < trail_unlocked.Length; i++)
        {
            int new_value = PlayerPrefs.GetInt("trail_unlocked_new_" + i, -1);

            if (new_value == -1)
            {
                int old_index = getIndexFromValue(TRAIL_UNLOCKED_ORDER, i);
                if (old_index != -1)
                {
                    trail_unlocked[i] = PlayerPrefs.GetInt("trail_unlocked_" + old_index, 0) != 0;
                }
                else
                {
                    trail_unlocked[i] = false;
                }
            }
            else
            {
                trail_unlocked[i] = new_value != 0;
            }
        }

        // Only wheel 11 has a shown flag, kept under one fixed key with no migration.
        wheel_showed = PlayerPrefs.GetInt("wheel_showed_11", 0) != 0;

        trail_showed = new bool[14];
        // Trail 0 is forced to shown, so the default trail never counts as unseen in
        // HaveTrailNoShowed.
        PlayerPrefs.SetInt("trail_showed_0", 1);
        PlayerPrefs.SetInt("trail_showed_new_0", 1);
        for (int i = 0; i < trail_showed.Length; i++)
        {
            int new_value = PlayerPrefs.GetInt("trail_showed_new_" + i, -1);

            if (new_value == -1)
            {
                int old_index = getIndexFromValue(TRAIL_UNLOCKED_ORDER, i);
                if (old_index != -1)
                {
                    trail_showed[i] = PlayerPrefs.GetInt("trail_showed_" + old_index, 0) != 0;
                }
                else
                {
                    trail_showed[i] = false;
                }
            }
            else
            {
                trail_showed[i] = new_value != 0;
            }
        }

        // One counter per entry of TRAIL_VIDEO_INDEX: counter 0 for trail 11, 1 for trail 12, 2
        // for trail 13.
        trail_video_num = new int[3];
        for (int i = 0; i < trail_video_num.Length; i++)
        {
            trail_video_num[i] = PlayerPrefs.GetInt("trail_video_num_" + i, 0);
        }

        // Wheel 11 needs three games, e.g. play_num 2 gives 0.67 and "2/3". Once reached, Init
        // unlocks it only if it is not owned yet, as JudgeSkinUnlocked does.
        wheel_progress_value = play_num / 3f;
        wheel_progress_string = play_num + "/3";

        if (!wheel_unlocked[11] && wheel_progress_value >= 1)
        {
            SetWheelUnlock(11);
        }

        // Slots are real trail numbers and a value of 1 or more means the condition is met, e.g.
        // revive_num 3 gives slot 2 = 0.6 and slot 8 = 0.2. When isVersionA is false, slots 5, 6
        // and 9 divide level_num, which InitCsv loads.
        trail_progress_value = new float[14];
        trail_progress_value[0] = 1;
        trail_progress_value[1] = play_num / 5f;
        trail_progress_value[2] = revive_num / 5f;
        trail_progress_value[3] = challenge_play_num / 5f;
        trail_progress_value[4] = challenge_play_num / 30f;
        trail_progress_value[5] = Platform.isVersionA() ? high_score / 500f : level_num / 5f;
        trail_progress_value[6] = Platform.isVersionA() ? high_score / 1000f : level_num / 20f;
        trail_progress_value[7] = login_num / 7f;
        trail_progress_value[8] = revive_num / 15f;
        trail_progress_value[9] = Platform.isVersionA() ? play_num / 100f : level_num / 50f;
        trail_progress_value[10] = login_num / 2f;
        trail_progress_value[11] = trail_video_num[0] / 2f;
        trail_progress_value[12] = trail_video_num[1] / 1f;
        trail_progress_value[13] = trail_video_num[2] / 3f;

        // Strings show the raw count over the target without capping, e.g. play_num 7 gives "7/5"
        // in slot 1.
        trail_progress_string = new string[14];
        trail_progress_string[0] = "1/1";
        trail_progress_string[1] = play_num + "/5";
        trail_progress_string[2] = revive_num + "/5";
        trail_progress_string[3] = challenge_play_num + "/5";
        trail_progress_string[4] = challenge_play_num + "/30";
        trail_progress_string[5] = Platform.isVersionA() ? high_score + "/500" : level_num + "/5";
        trail_progress_string[6] = Platform.isVersionA() ? high_score + "/1000" : level_num + "/20";
        trail_progress_string[7] = login_num + "/7";
        trail_progress_string[8] = revive_num + "/15";
        trail_progress_string[9] = Platform.isVersionA() ? play_num + "/100" : level_num + "/50";
        trail_progress_string[10] = login_num + "/2";
        trail_progress_string[11] = trail_video_num[0] + "/2";
        trail_progress_string[12] = trail_video_num[1] + "/1";
        trail_progress_string[13] = trail_video_num[2] + "/3";

        // Each switch defaults to on when never saved.
        musicSwitch = PlayerPrefs.GetInt("music_switch", 1) != 0;
        soundSwitch = PlayerPrefs.GetInt("sound_switch", 1) != 0;
        shakeSwitch = PlayerPrefs.GetInt("shake_switch", 1) != 0;

        redPointDay = PlayerPrefs.GetInt("red_point_day", 0);

        isRate = PlayerPrefs.GetInt("is_rate", 0) != 0;
        // The first rating prompt day defaults to 5; addShowRateDay moves it on.
        showRateDay = PlayerPrefs.GetInt("show_rate_day", 5);
    }

    /// <summary>
    /// Loads level progress and the per-level tables. The first text line is skipped, data line i
    /// fills slot i - 1, and only the first 19 data lines are stored.
    /// </summary>
    public void InitCsv(TextAsset text_level)
    {
        level_num = PlayerPrefs.GetInt("level_num", 0);

        string[] lines = text_level.text.Split('\n');

        level_road_count = new int[19];
        level_delta_speed = new float[42];
        level_road_list = new List<string>[19];
        level_speed_list = new List<float>[19];

        for (int i = 1; i < lines.Length; i++)
        {
            string[] sections = lines[i].Split(',');

            // Column 1 is parsed as an int and column 2 as a float; a non-numeric cell makes Parse
            // throw.
            if (i - 1 < level_road_count.Length)
            {
                level_road_count[i - 1] = int.Parse(sections[1]);
                level_delta_speed[i - 1] = float.Parse(sections[2]);
            }

            if (i - 1 < level_road_list.Length)
            {
                level_road_list[i - 1] = new List<string>();
                // Cells from column 3 are kept as strings up to the first empty cell.
                for (int j = 3; j < sections.Length; j++)
                {
                    if (sections[j] == string.Empty)
                    {
                        break;
                    }
                    else
                    {
                        level_road_list[i - 1].Add(sections[j]);
                    }
                }
            }

            if (i - 1 < level_speed_list.Length)
            {
                level_speed_list[i - 1] = new List<float>();
                // Speeds start at column 8 and stop at an empty or one-character cell, e.g. a lone
                // '\r' left because lines are split only on '\n'.
                for (int j = 8; j < sections.Length; j++)
                {
                    if (sections[j] == string.Empty || sections[j].Length <= 1)
                    {
                        break;
                    }
                    else
                    {
                        level_speed_list[i - 1].Add(float.Parse(sections[j]));
                    }
                }
            }
        }
    }

    /// <summary>
    /// By default the argument is a display position, e.g. 2 maps through WHEEL_ORDER to skin 1.
    /// Only the new key is written, and the next Init reads it before the old one.
    /// </summary>
    public void setWheelNum(int wheel_num, bool isRealNum = false)
    {
        int wheel_number = (isRealNum ? wheel_num : WHEEL_ORDER[wheel_num]);
        this.wheel_num = wheel_number;
        PlayerPrefs.SetInt("wheel_num_new",wheel_number);
    }

    /// <summary>
    /// Reverses setWheelNum, e.g. skin 1 returns position 2; a number missing from WHEEL_ORDER
    /// returns -1.
    /// </summary>
    public int getWheelNum(bool isRealNum = true)
    {
        return (isRealNum ? wheel_num : getIndexFromValue(WHEEL_ORDER, wheel_num));
    }

    /// <summary>
    /// Same mapping through TRAIL_ORDER, e.g. position 2 selects trail 3.
    /// </summary>
    public void setTrailNum(int trail_num, bool isRealNum = false)
    {
        int trail_number = (isRealNum ? trail_num : TRAIL_ORDER[trail_num]);
        this.trail_num = trail_number;
        PlayerPrefs.SetInt("trail_num_new", trail_number);
    }

    public int getTrailNum(bool isRealNum = true)
    {
        return (isRealNum ? trail_num : getIndexFromValue(TRAIL_ORDER, trail_num));
    }

    public int getCoinNum()
    {
        return coin_num;
    }

    /// <summary>
    /// Adds with no upper bound and saves at once; a negative amount lowers the balance with no
    /// check.
    /// </summary>
    public void addCoin(int add_num)
    {
        coin_num += add_num;
        PlayerPrefs.SetInt("coin_num", coin_num);
    }

    /// <summary>
    /// Spending the exact balance is allowed, e.g. 50 coins and a cost of 50 leave 0 and return
    /// true; a short balance is left untouched and returns false.
    /// </summary>
    public bool costCoin(int cost_num)
    {
        if (coin_num >= cost_num)
        {
            coin_num -= cost_num;
            PlayerPrefs.SetInt("coin_num", coin_num);
            return true;
        }
        return false;
    }

    public int getHighScore()
    {
        return high_score;
    }

    /// <summary>
    /// Overwrites only a strictly greater score and returns whether it did, so an equal score is
    /// not a new record.
    /// </summary>
    public bool setHighScore(int score)
    {
        if (high_score < score)
        {
            high_score = score;
            PlayerPrefs.SetInt("high_score", high_score);
            return true;
        }
        return false;
    }

    public int getHighRoad()
    {
        return high_road;
    }

    /// <summary>
    /// Same rule as setHighScore, applied to the road count.
    /// </summary>
    public bool setHighRoad(int road)
    {
        if (high_road < road)
        {
            high_road = road;
            PlayerPrefs.SetInt("high_road", high_road);
            return true;
        }
        return false;
    }

    public int GetPlayNum()
    {
        return play_num;
    }

    /// <summary>
    /// Saves the new count but leaves the progress values alone until JudgeSkinUnlocked or the next
    /// Init recomputes them.
    /// </summary>
    public void AddPlayNum()
    {
        play_num += 1;
        PlayerPrefs.SetInt("play_num", play_num);
    }

    public int GetNormalPlayNum()
    {
        return normal_play_num;
    }

    public void AddNormalPlayNum()
    {
        normal_play_num += 1;
        PlayerPrefs.SetInt("normal_play_num", normal_play_num);
    }

    public int GetLoginNum()
    {
        return login_num;
    }

    public void AddLoginNum()
    {
        login_num += 1;
        PlayerPrefs.SetInt("login_num", login_num);
    }

    public int GetChallengePlayNum()
    {
        return challenge_play_num;
    }

    public void AddChallengePlayNum()
    {
        challenge_play_num += 1;
        PlayerPrefs.SetInt("challenge_play_num", challenge_play_num);
    }

    public int GetReviveNum()
    {
        return revive_num;
    }

    public void AddReviveNum()
    {
        revive_num += 1;
        PlayerPrefs.SetInt("revive_num", revive_num);
    }

    /// <summary>
    /// Recomputes every progress value from the current counters, then unlocks whatever has reached
    /// 1 and returns it. Each unlock is flagged and saved at once, so later calls do not report it
    /// again.
    /// </summary>
    public List<int> JudgeSkinUnlocked()
    {
        wheel_progress_value = (float)(play_num) / 3;
        wheel_progress_string = play_num + "/3";

        trail_progress_value[0] = 1;
        trail_progress_value[1] = (float)(play_num) / 5;
        trail_progress_value[2] = (float)(revive_num) / 5;
        trail_progress_value[3] = (float)(challenge_play_num) / 5;
        trail_progress_value[4] = (float)(challenge_play_num) / 30;
        trail_progress_value[5] = Platform.isVersionA() ? (float)(high_score) / 500 : (float)(level_num) / 5;
        trail_progress_value[6] = Platform.isVersionA() ? (float)(high_score) / 1000 : (float)(level_num) / 20;
        trail_progress_value[7] = (float)(login_num) / 7;
        trail_progress_value[8] = (float)(revive_num) / 15;
        trail_progress_value[9] = Platform.isVersionA() ? (float)(play_num) / 100 : (float)(level_num) / 50;
        trail_progress_value[10] = (float)(login_num) / 2;
        trail_progress_value[11] = (float)(trail_video_num[0]) / 2;
        trail_progress_value[12] = (trail_video_num[1]) / 1;
        trail_progress_value[13] = (float)(trail_video_num[2]) / 3;

        trail_progress_string[0] = "1/1";
        trail_progress_string[1] = play_num + "/5";
        trail_progress_string[2] = revive_num + "/5";
        trail_progress_string[3] = challenge_play_num + "/5";
        trail_progress_string[4] = challenge_play_num + "/30";
        trail_progress_string[5] = Platform.isVersionA() ? high_score + "/500" : level_num + "/5";
        trail_progress_string[6] = Platform.isVersionA() ? high_score + "/1000" : level_num + "/20";
        trail_progress_string[7] = login_num + "/7";
        trail_progress_string[8] = revive_num + "/15";
        trail_progress_string[9] = Platform.isVersionA() ? play_num + "/100" : level_num + "/50";
        trail_progress_string[10] = login_num + "/2";
        trail_progress_string[11] = trail_video_num[0] + "/2";
        trail_progress_string[12] = trail_video_num[1] + "/1";
        trail_progress_string[13] = trail_video_num[2] + "/3";

        List<int> unlock_list = new List<int>();

        // Wheel 11 is the only wheel unlocked by progress here; it is added as -11 so callers can
        // tell it apart from trail numbers, which are 0 or more.
        if (!wheel_unlocked[11] && wheel_progress_value >= 1)
        {
            unlock_list.Add(-11);
            wheel_unlocked[11] = true;
            PlayerPrefs.SetInt("wheel_unlocked_new_" + 11, 1);
            FlurryManager.Instance.Log(FlurryManager.RESOURCE, "resource_skin_count", "resource_skin_count_wheel_" + 11);
        }
        // Trail 0 is never listed because Init always loads it as unlocked.
        for (int i = 0; i < trail_unlocked.Length; i++)
        {
            if (!trail_unlocked[i] && trail_progress_value[i] >= 1)
            {
                unlock_list.Add(i);
                trail_unlocked[i] = true;
                PlayerPrefs.SetInt("trail_unlocked_new_" + i, 1);
                FlurryManager.Instance.Log(FlurryManager.RESOURCE, "resource_skin_count", "resource_skin_count_trail_" + i);
            }
        }

        return unlock_list;
    }

    /// <summary>
    /// Takes a display position, unlike SetWheelUnlock, which takes a real number, e.g.
    /// IsWheelUnlocked(1) checks skin 11.
    /// </summary>
    public bool IsWheelUnlocked(int num)
    {
        int wheel_number = WHEEL_ORDER[num];
        return wheel_unlocked[wheel_number];
    }

    /// <summary>
    /// Sets and saves the flag without checking the current state, so the event is logged on every
    /// call.
    /// </summary>
    public void SetWheelUnlock(int num)
    {
        wheel_unlocked[num] = true;
        PlayerPrefs.SetInt("wheel_unlocked_new_" + num, 1);
        FlurryManager.Instance.Log(FlurryManager.RESOURCE, "resource_skin_count", "resource_skin_count_wheel_" + num);
    }

    /// <summary>
    /// Takes a display position mapped through TRAIL_ORDER.
    /// </summary>
    public bool IsTrailUnlocked(int num)
    {
        int trail_number = TRAIL_ORDER[num];
        return trail_unlocked[trail_number];
    }

    public bool IsWheelShowed()
    {
        return wheel_showed;
    }

    public void SetWheelShowed()
    {
        wheel_showed = true;
        // Shares the fixed key that Init reads.
        PlayerPrefs.SetInt("wheel_showed_11", 1);
    }

    public bool IsTrailShowed(int num)
    {
        int trail_number = TRAIL_ORDER[num];
        return trail_showed[trail_number];
    }

    /// <summary>
    /// Saves under the new key for the real number, so the next Init skips the old key for that
    /// slot.
    /// </summary>
    public void SetTrailShowed(int num,bool isRealNum = false)
    {
        int trail_number = (isRealNum?num : TRAIL_ORDER[num]);
        trail_showed[trail_number] = true;
        PlayerPrefs.SetInt("trail_showed_new_" + trail_number, 1);
    }

    /// <summary>
    /// True if wheel 11 or any trail is unlocked but not yet marked shown.
    /// </summary>
    public bool HaveTrailNoShowed()
    {
        if (wheel_unlocked[11] && !wheel_showed) return true;

        for (int i = 0; i < trail_unlocked.Length; i++)
        {
            if (trail_unlocked[i] && !trail_showed[i]) return true;
        }
        return false;
    }

    public float getWheelProgressValue()
    {
        return wheel_progress_value;
    }

    public string getWheelProgressString()
    {
        return wheel_progress_string;
    }

    /// <summary>
    /// Position-based, like the other trail getters, e.g. position 7 reads trail 2's progress.
    /// </summary>
    public float getTrailProgressValue(int num)
    {
        int trail_number = TRAIL_ORDER[num];
        return trail_progress_value[trail_number];
    }

    public string getTrailProgressString(int num)
    {
        int trail_number = TRAIL_ORDER[num];
        return trail_progress_string[trail_number];
    }

    public bool getMusicSwitch()
    {
        return musicSwitch;
    }

    /// <summary>
    /// Saves the new state before asking AudioManager to update its volume.
    /// </summary>
    public void changeMusicSwitch()
    {
        musicSwitch = !musicSwitch;
        PlayerPrefs.SetInt("music_switch", musicSwitch ? 1 : 0);
        MonoSingleton<AudioManager>.Instance.UpdateVolume();
    }

    public bool getSoundSwitch()
    {
        return soundSwitch;
    }

    public void changeSoundSwitch()
    {
        soundSwitch = !soundSwitch;
        PlayerPrefs.SetInt("sound_switch", soundSwitch ? 1 : 0);
    }

    public bool getShakeSwitch()
    {
        return shakeSwitch;
    }

    /// <summary>
    /// Gives one light vibration only when turning the switch on.
    /// </summary>
    public void changeShakeSwitch()
    {
        shakeSwitch = !shakeSwitch;
        if (shakeSwitch)
        {
            MonoSingleton<AudioManager>.Instance.Vibrate(AudioManager.Vibrate_Level.Vibrate_Light);
        }
        PlayerPrefs.SetInt("shake_switch", shakeSwitch ? 1 : 0);
    }

    public int getRedPointDay()
    {
        return redPointDay;
    }

    public void setRedPointDay(int day)
    {
        redPointDay = day;
        PlayerPrefs.SetInt("red_point_day", redPointDay);
    }

    public bool getRate()
    {
        return isRate;
    }

    public void setRate()
    {
        isRate = true;
        PlayerPrefs.SetInt("is_rate", 1);
    }

    public int getShowRateDay()
    {
        return showRateDay;
    }

    /// <summary>
    /// Moves the prompt day up a fixed ladder, e.g. from the default 5 the calls give 25, 100, 200,
    /// 500 and then -1.
    /// </summary>
    public void addShowRateDay()
    {
        if (showRateDay >= 500)
        {
            showRateDay = -1;
        }
        else if (showRateDay >= 200)
        {
            showRateDay = 500;
        }
        else if (showRateDay >= 100)
        {
            showRateDay = 200;
        }
        else if (showRateDay >= 25)
        {
            showRateDay = 100;
        }
        else
        {
            showRateDay = 25;
        }
        PlayerPrefs.SetInt("show_rate_day", showRateDay);
    }

    /// <summary>
    /// True only for trails 11, 12 and 13, e.g. position 12 maps to trail 11 and returns true.
    /// </summary>
    public bool isTrailVideoItems(int num, bool isRealNum = false)
    {
        int trail_number = (isRealNum ? num : TRAIL_ORDER[num]);
        for (int i = 0; i < TRAIL_VIDEO_INDEX.Length; i++)
        {
            if (TRAIL_VIDEO_INDEX[i] == trail_number)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Targets 2, 1 and 3 match the divisors in the progress values, e.g. trail 13 with one view
    /// left 2 returns 2. A trail that is not a video trail gives index -1 and returns the starting
    /// 1.
    /// </summary>
    public int getTrailVideoLeftNum(int num)
    {
        int trail_number = TRAIL_ORDER[num];
        int index = getIndexFromValue(TRAIL_VIDEO_INDEX, trail_number);
        int trail_video_left_num = 1;
        switch (index)
        {
            case 0:
                trail_video_left_num = 2 - trail_video_num[index];
                break;

            case 1:
                trail_video_left_num = 1 - trail_video_num[index];
                break;

            case 2:
                trail_video_left_num = 3 - trail_video_num[index];
                break;
        }
        return trail_video_left_num;
    }

    /// <summary>
    /// Adds one view for the trail at this display position and saves the counter under its slot in
    /// TRAIL_VIDEO_INDEX.
    /// </summary>
    public void setTrailVideoLeftNum(int num)
    {
        int trail_number = TRAIL_ORDER[num];
        int index = getIndexFromValue(TRAIL_VIDEO_INDEX, trail_number);
        trail_video_num[index] += 1;
        PlayerPrefs.SetInt("trail_video_num_" + index, trail_video_num[index]);
    }

    /// <summary>
    /// Linear search returning the first matching position, or -1 when the value is absent.
    /// </summary>
    private int getIndexFromValue(int[] array, int value)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] == value)
            {
                return i;
            }
        }
        return -1;
    }

    public int getLevelNum()
    {
        return level_num;
    }

    public void addLevelNum()
    {
        // Saved at once; the level getters below use the new value on their next call.
        level_num += 1;
        PlayerPrefs.SetInt("level_num", level_num);
    }

    /// <summary>
    /// Past the end of the table every level uses 5 roads.
    /// </summary>
    public int getLevelRoadCount()
    {
        if (level_num < level_road_count.Length)
        {
            return level_road_count[level_num];
        }
        return 5;
    }

    /// <summary>
    /// Past the end the last entry is reused.
    /// </summary>
    public float getLevelSpeedDelta()
    {
        if (level_num < level_delta_speed.Length)
        {
            return level_delta_speed[level_num];
        }
        return level_delta_speed[level_delta_speed.Length - 1];
    }

    /// <summary>
    /// Past the end this returns null, so callers must handle it.
    /// </summary>
    public List<string> getLevelRoadList()
    {
        if (level_num < level_road_list.Length)
        {
            return level_road_list[level_num];
        }
        return null;
    }

    /// <summary>
    /// Past the end a new fixed five-speed list is built on every call.
    /// </summary>
    public List<float> getLevelSpeedList()
    {
        if (level_num < level_speed_list.Length)
        {
            return level_speed_list[level_num];
        }
        return new List<float>() { 68f, 70f, 75f, 80f, 85f };
    }
}
