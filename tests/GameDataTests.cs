/*
 * Checks GameData's saved-progress rules without play. Each test writes PlayerPrefs keys,
 * relaunches the data through Launch so that Init reads them, and then reads the results back
 * through GameData's getters and the stored keys. Launch feeds InitCsv a CSV level table. The last
 * test uses the scene's Load instead, to see values as the full launch leaves them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The saved-progress rules of GameData: the level table, the skins, coins and the rate prompt.</summary>
public class GameDataTests : SceneTest
{
    static GameData Data { get { return GameData.Instance; } }

    /// <summary>A relaunch of the data alone: the CSV first (it reads level_num), then the rest.</summary>
    static void Launch(string csv = "level,roads\n1,3,2,road1,,,,,59")
    {
        Data.InitCsv(new TextAsset(csv));
        Data.Init();
    }

    [Fact]
    public void LevelTableReadsRoadsUntilAnEmptyCellSpeedsUntilAShortCellAndDefaultsPastLevel19()
    {
        // Row one's road cells are road1, road2, empty, road3, empty, so the list stops at road1
        // and road2 and road3 is never read; its last speed is still 63 despite the trailing \r.
        // Row two's speeds are 60 and 62, then a one-character cell "\r" where reading stops, so
        // 70 is dropped.
        Launch("level,roads,delta,r1,r2,r3,r4,r5,s1,s2,s3\n1,3,2,road1,road2,,road3,,59,61,63\r\n2,4,3,road0,,,,,60,62,\r,70\r");
        Assert.Equal(3, Data.getLevelRoadCount());
        Assert.Equal(new List<string> { "road1", "road2" }, Data.getLevelRoadList());
        Assert.Equal(new List<float> { 59f, 61f, 63f }, Data.getLevelSpeedList());
        Assert.Equal(2f, Data.getLevelSpeedDelta());

        // level_num is a zero-based row index. Moving it from 0 to 1 selects the CSV's second row
        // at once, without a relaunch.
        Data.addLevelNum();
        Assert.Equal(1, PlayerPrefs.GetInt("level_num"));
        Assert.Equal(4, Data.getLevelRoadCount());
        Assert.Equal(new List<string> { "road0" }, Data.getLevelRoadList());
        Assert.Equal(new List<float> { 60f, 62f }, Data.getLevelSpeedList());
        Assert.Equal(3f, Data.getLevelSpeedDelta());

        // With only one table row, level_num 19 gets fixed values: 5 roads, speeds 68 to 85, and a
        // road list that is null rather than empty, so callers of getLevelRoadList must check for
        // null.
        PlayerPrefs.SetInt("level_num", 19);
        Launch();
        Assert.Equal(5, Data.getLevelRoadCount());
        Assert.Null(Data.getLevelRoadList());
        Assert.Equal(new List<float> { 68f, 70f, 75f, 80f, 85f }, Data.getLevelSpeedList());
    }

    [Fact]
    public void SkinUnlocksAreReportedOnceAndKeptAcrossLaunches()
    {
        // Each count sits one short of a goal: wheel 11 needs 3 plays, as the 2/3 string shows,
        // and trail 2 needs 5 revives.
        PlayerPrefs.SetInt("play_num", 2);
        PlayerPrefs.SetInt("revive_num", 4);
        Launch();
        Assert.Empty(Data.JudgeSkinUnlocked());
        Assert.Equal("2/3", Data.getWheelProgressString());

        Data.AddPlayNum();
        Data.AddReviveNum();
        // Unlocks come back in one list, with wheels negated and trails positive, so -11 is wheel
        // 11 and 2 is trail 2. Each unlock also prints an analytics resource event.
        Assert.Equal(new List<int> { -11, 2 }, Data.JudgeSkinUnlocked());
        Assert.Contains("[analytics] Resource resource_skin_count=resource_skin_count_wheel_11", printed.ToString());
        Assert.Contains("[analytics] Resource resource_skin_count=resource_skin_count_trail_2", printed.ToString());
        Assert.Equal("5/5", Data.getTrailProgressString(Array.IndexOf(GameData.TRAIL_ORDER, 2)));
        Assert.Empty(Data.JudgeSkinUnlocked());

        // After a relaunch the unlocks are kept but not reported again, and HaveTrailNoShowed
        // still reports the new trail.
        Launch();
        Assert.Empty(Data.JudgeSkinUnlocked());
        Assert.True(Data.IsWheelUnlocked(1));   // display position 1 is wheel 11
        Assert.True(Data.IsTrailUnlocked(7));   // display position 7 is trail 2
        Assert.False(Data.IsTrailUnlocked(1));  // trail 1 needs 5 plays, 3 made
        Assert.True(Data.HaveTrailNoShowed());
    }

    [Fact]
    public void LaunchReadsOldKeysAsUnlockPositionsAndNewKeysAsRealNumbers()
    {
        PlayerPrefs.SetInt("wheel_num", 3);           // WHEEL_UNLOCKED_ORDER[3] = wheel 6
        PlayerPrefs.SetInt("trail_num", 8);           // TRAIL_UNLOCKED_ORDER[8] = trail 2
        PlayerPrefs.SetInt("wheel_unlocked_2", 1);    // position 2 = wheel 3
        PlayerPrefs.SetInt("trail_unlocked_8", 1);    // position 8 = trail 2
        Launch();
        Assert.Equal(6, Data.getWheelNum());
        Assert.Equal(2, Data.getTrailNum());
        Assert.True(Data.IsWheelUnlocked(Array.IndexOf(GameData.WHEEL_ORDER, 3)));
        Assert.True(Data.IsTrailUnlocked(Array.IndexOf(GameData.TRAIL_ORDER, 2)));
        Assert.True(Data.IsWheelUnlocked(0));

        // New keys hold real numbers and win over the old keys, which stay stored. wheel_num_new 4
        // gives wheel 4, and wheel_unlocked_new_3 set to 0 locks wheel 3 even though the old
        // position-2 key unlocks it.
        PlayerPrefs.SetInt("wheel_num_new", 4);
        PlayerPrefs.SetInt("trail_num_new", 5);
        PlayerPrefs.SetInt("wheel_unlocked_new_3", 0);
        PlayerPrefs.SetInt("wheel_unlocked_new_0", 0);
        Launch();
        Assert.Equal(4, Data.getWheelNum());
        Assert.Equal(5, Data.getTrailNum());
        Assert.False(Data.IsWheelUnlocked(Array.IndexOf(GameData.WHEEL_ORDER, 3)));
        Assert.True(Data.IsWheelUnlocked(0));     // the default wheel is owned on every launch
    }

    [Fact]
    public void ChosenSkinsAreDisplayPositionsUnlessMarkedRealAndSurviveRelaunch()
    {
        PlayerPrefs.SetInt("wheel_num", 3);
        Launch();
        // setWheelNum and setTrailNum take a display position and store the real number under the
        // _new key; getWheelNum(false) turns it back into the position.
        Data.setWheelNum(1);
        Assert.Equal(11, Data.getWheelNum());
        Assert.Equal(1, Data.getWheelNum(false));
        Assert.Equal(11, PlayerPrefs.GetInt("wheel_num_new"));
        Data.setTrailNum(2);
        Assert.Equal(3, Data.getTrailNum());
        Assert.Equal(2, Data.getTrailNum(false));
        Launch();
        Assert.Equal(11, Data.getWheelNum());
        Assert.Equal(3, Data.getTrailNum());

        // With true, the argument is already a real number: wheel 5 sits at display position 7.
        Data.setWheelNum(5, true);
        Assert.Equal(5, Data.getWheelNum());
        Assert.Equal(7, Data.getWheelNum(false));
    }

    [Fact]
    public void CoinsAreSpentOnlyWhenEnough()
    {
        PlayerPrefs.SetInt("coin_num", 10);
        Launch();
        // An amount above the balance is refused and changes neither the count nor the stored key.
        // Spending the exact balance is allowed and leaves 0.
        Assert.False(Data.costCoin(11));
        Assert.Equal(10, Data.getCoinNum());
        Assert.Equal(10, PlayerPrefs.GetInt("coin_num"));
        Assert.True(Data.costCoin(10));
        Assert.Equal(0, Data.getCoinNum());
        Assert.Equal(0, PlayerPrefs.GetInt("coin_num"));
    }

    [Fact]
    public void RatePromptDayClimbsTheLadderThenStopsThenStartsAgain()
    {
        Launch();
        Assert.Equal(5, Data.getShowRateDay());
        // Each call moves one step up the ladder 5, 25, 100, 200, 500. After 500 the day becomes
        // -1, and the step after -1 goes to 25, not back to 5.
        foreach (int day in new[] { 25, 100, 200, 500, -1, 25 })
        {
            Data.addShowRateDay();
            Assert.Equal(day, Data.getShowRateDay());
            Assert.Equal(day, PlayerPrefs.GetInt("show_rate_day"));
        }
    }

    [Fact]
    public void LevelBasedTrailProgressIsRightAtLaunch()
    {
        PlayerPrefs.SetInt("level_num", 10);
        Load();
        int trail5 = Array.IndexOf(GameData.TRAIL_ORDER, 5), trail6 = Array.IndexOf(GameData.TRAIL_ORDER, 6);
        // Progress is not capped at 1: level 10 against trail 5's goal of 5 gives 2 and the string
        // 10/5.
        Assert.Equal(2f, GameData.Instance.getTrailProgressValue(trail5));
        Assert.Equal("10/5", GameData.Instance.getTrailProgressString(trail5));
        Assert.Equal(0.5f, GameData.Instance.getTrailProgressValue(trail6));
    }
}
