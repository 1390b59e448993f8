/*
 * Checks the rules that play rests on, inside the loaded scene. Most tests call Manager's
 * AddScore, Miss, Die, Revive and GameStart directly rather than steering, then read HUD labels,
 * result screens, coins and stored challenge levels. Start loads the scene and sets a challenge
 * only when the mode is not ENDLESS. NextRoad, RunThrough and Ball.GoToStop move the ball or hold
 * it still, so that a rule can be met on time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that play rests on, played through the scene: scoring, challenge ends, roads, speeds and death.</summary>
public class RuleTests : SceneTest
{
    static Player Ball { get { return Manager.getPlayer(); } }
    static GameStartRoot Hud { get { return Manager.uiManager.gameStartRoot; } }
    static GameOverRoot Result { get { return Manager.uiManager.gameOverRoot; } }

    static void Start(GameMode mode = GameMode.ENDLESS, int level = 0)
    {
        Load();
        // ENDLESS means no SetGameMode call: the run is the plain level game, or the endless one
        // when Platform.versionA is set.
        if (mode != GameMode.ENDLESS) Manager.SetGameMode(mode, level);
        Manager.GameStart();
    }

    /// <summary>Takes the ball to the end of its road and waits until it runs on the next one.</summary>
    static void NextRoad()
    {
        int road = Manager.getRoadNum();
        Ball.getFollower().SetDistance(Manager.getCurComputer().CalculateLength() - 0.5f);
        // Polls up to 900 frames of 1/30 s, or 30 s, until the road number has changed and the
        // ball has a non-zero speed again. A timeout fails the assert below.
        for (int i = 0; i < 900 && (Manager.getRoadNum() == road || Ball.FollowSpeed() == 0f); i++) Program.Wait(1f / 30f);
        Assert.Equal(road + 1, Manager.getRoadNum());
    }

    static int Obstacles(Component road)
    {
        return road.GetComponentsInChildren<Gate>().Length + road.GetComponentsInChildren<Door>().Length + road.GetComponentsInChildren<Diamond>().Length;
    }

    /// <summary>Puts the ball 4 units before z on the current (first, unmoved) road at lane x and runs 0.4 s.</summary>
    static void RunThrough(float z, float x)
    {
        Ball.getFollower().offset.x = x;
        Ball.getFollower().SetDistance(z - 4f);
        Program.Wait(0.4f);
    }

    static void AssertScore(string total, string added)
    {
        Assert.Equal(total, Hud.scoreLabel.text);
        Assert.Equal(added, Hud.addLabel.text);
    }

    static void AssertCompleted(GameMode mode, int level)
    {
        Assert.True(Result.gameObject.activeSelf);
        Assert.False(Hud.gameObject.activeSelf);
        Assert.Equal("-NEXT-", Result.restartLabel.text);
        Assert.Equal(level + 1, PlayerPrefs.GetInt("challenge_level_" + (int)mode));
    }

    // ---- 2. Scoring

    [Fact]
    public void EatScoresOnePlusTheMultiplierWhichSpecialsRaiseAndMissesReset()
    {
        Start();
        // AddScore(eat, special): an eat scores 1 plus the multiplier, and a pass scores 1. Trace:
        // an eat gives +2 for 2; special eats raise the multiplier to 2 and then 3, giving +3 for
        // 5 and +4 for 9; a special passed by resets it and gives +1 for 10; a plain eat gives +2
        // for 12.
        Manager.AddScore(true, false);
        AssertScore("2", "+2");
        Assert.False(Hud.multipleLabel.gameObject.activeSelf);
        Manager.AddScore(true, true);
        AssertScore("5", "+3");
        Assert.Equal("x2", Hud.multipleLabel.text);
        Assert.True(Hud.multipleLabel.gameObject.activeSelf);
        Manager.AddScore(true, true);
        AssertScore("9", "+4");
        Manager.AddScore(false, true);   // a special passed by: a miss
        AssertScore("10", "+1");
        // Read at once, since the MISS tip clears after about a second.
        bool missShown = Hud.miss.activeSelf;
        Assert.False(Hud.multipleLabel.gameObject.activeSelf);
        Manager.AddScore(true, false);
        AssertScore("12", "+2");
        Manager.AddScore(true, true);
        // The special eat gives +3 for 15. After Miss, the pass adds 1 for 16 and the next eat
        // only +2 for 18, so Miss reset the multiplier.
        Manager.Miss();                  // every gate matched and one was special
        Manager.AddScore(false, false);
        AssertScore("16", "+1");
        Manager.AddScore(true, false);
        AssertScore("18", "+2");
        Assert.True(missShown, "a special passed by shows MISS");
        Program.Wait(1.1f);
        Assert.False(Hud.miss.activeSelf || Hud.addLabel.gameObject.activeSelf, "the tips clear after a second");
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(2, true)]
    public void NewRecordBannerOnlyBeatsAStoredHighScore(int high, bool banner)
    {
        PlayerPrefs.SetInt("high_score", high);
        Start();
        Manager.AddScore(true, false);   // 2: not above 2
        Assert.False(Hud.newRecord.activeSelf);
        Manager.AddScore(false, false);  // 3
        // With a stored 0, the score of 3 shows no banner, so a zero high score counts as no
        // record. With a stored 2, the score of 3 beats it and the highscore sound prints.
        Assert.Equal(banner, Hud.newRecord.activeSelf);
        Assert.Equal(banner, printed.ToString().Contains("plays highscore"));
    }

    [Fact]
    public void GatesScoreThroughTheirTriggers()
    {
        Start();
        Transform road = Manager.getCurComputer().transform;
        // Gates are grouped into rows by their shared parent, nearest row first by local z.
        List<Gate[]> rows = UnityEngine.Object.FindObjectsOfType<Gate>(false).Where(g => g.transform.parent.parent == road)
            .GroupBy(g => g.transform.parent).OrderBy(r => r.Key.localPosition.z).Select(r => r.ToArray()).ToList();
        int mixed = rows.FindIndex(r => r.Select(g => g.getShape()).Distinct().Count() > 1);
        // The mixed row may not be the last, so a following row is there for the pass.
        Assert.InRange(mixed, 0, rows.Count - 2);

        Gate eat = rows[mixed][0];   // a row whose other gates differ: still one score only
        while (Ball.getShape() != eat.getShape()) Program.Drag(0f);
        RunThrough(eat.transform.parent.localPosition.z, eat.transform.localPosition.x);
        Assert.True(eat.isEat);
        // The eat scores once even though the row holds other shapes: +3 if the gate is special,
        // otherwise +2.
        AssertScore(eat.IsSpecial() ? "3" : "2", eat.IsSpecial() ? "+3" : "+2");

        Gate pass = rows[mixed + 1][0];
        while (Ball.getShape() == pass.getShape()) Program.Drag(0f);
        string before = Hud.scoreLabel.text;
        RunThrough(pass.transform.parent.localPosition.z, pass.transform.localPosition.x);
        Assert.False(pass.isEat);
        AssertScore((int.Parse(before) + 1).ToString(), "+1");
    }

    [Fact]
    public void DoorRangeScoresAPassAndItsSidesKill()
    {
        Start();
        Transform road = Manager.getCurComputer().transform;
        Door door = UnityEngine.Object.FindObjectsOfType<Door>(false).Where(d => d.transform.parent.parent == road)
            .OrderBy(d => d.transform.parent.localPosition.z).First();
        float z = door.transform.parent.localPosition.z;
        // The door's parent x is its gap, and passing there scores +1. The left side's world x,
        // usable as a lane on the unmoved first road, kills the ball without scoring.
        RunThrough(z, door.transform.parent.localPosition.x);
        AssertScore("1", "+1");
        Assert.False(Manager.getGameOver());

        RunThrough(z, door.left_side.transform.position.x);
        Assert.True(Manager.getGameOver());
        Assert.Equal("1", Hud.scoreLabel.text);
        Assert.Contains("[analytics] Level level_deathpoint_1_1=road1", printed.ToString());
    }

    // ---- 3. Challenge ends

    [Fact]
    public void RedBallCountsOnlyEatsMadeAsRectangle()
    {
        Start(GameMode.REDBALL, 0);
        Manager.AddScore(true, false);
        Manager.AddScore(false, false);
        Assert.Equal("1/10", Hud.challenge1Label.text);
        Program.Drag(0f);
        Assert.Equal(Shape.TRIANGLE, Ball.getShape());
        Manager.AddScore(true, false);
        Assert.Equal("1/10", Hud.challenge1Label.text);
        // Drag(0) moves RECTANGLE to TRIANGLE, and two more return it to RECTANGLE. Eats made as
        // TRIANGLE and passes add nothing to the count.
        Program.Drag(0f);
        Program.Drag(0f);
        for (int i = 0; i < 8; i++) Manager.AddScore(true, false);
        Assert.Equal("9/10", Hud.challenge1Label.text);
        Assert.False(Result.gameObject.activeSelf);
        Manager.AddScore(true, false);
        AssertCompleted(GameMode.REDBALL, 0);
    }

    [Theory]
    [InlineData(GameMode.REVERSE, 1, 100)]
    [InlineData(GameMode.SCORE, 2, 600)]
    [InlineData(GameMode.RANDOM, 4, 75)]
    public void ScoreChallengesCompleteAtTheirTarget(GameMode mode, int level, int target)
    {
        Start(mode, level);
        // Each pass adds 1, so target-1 passes stop one short and the last pass completes the
        // level.
        for (int i = 1; i < target; i++) Manager.AddScore(false, false);
        Assert.Equal((target - 1) + "/" + target, Hud.challenge1Label.text);
        Assert.False(Result.gameObject.activeSelf);
        Manager.AddScore(false, false);
        AssertCompleted(mode, level);
    }

    [Theory]
    [InlineData(GameMode.FASTER, 0, 60, true)]
    [InlineData(GameMode.DODGE, 1, 35, true)]
    [InlineData(GameMode.SCORE, 0, 30, false)]
    [InlineData(GameMode.SPEEDUP, 0, 32, false)]
    public void TimerRunningOutWinsSurvivalChallengesAndKillsTimedOnes(GameMode mode, int level, int seconds, bool wins)
    {
        Start(mode, level);
        // The winning modes count down on challenge1Label and the losing ones on challenge2Label.
        // The clock reads 00:00 with 0.5 s left, and the result appears within the next 1.7 s.
        Ball.GoToStop();   // the ball waits; only the clock runs
        Program.Wait(seconds - 0.5f);
        UILabel clock = wins ? Hud.challenge1Label : Hud.challenge2Label;
        Assert.Equal("00:00", clock.text);
        Assert.False(Manager.getGameOver());
        Program.Wait(1.7f);
        Assert.True(Result.gameObject.activeSelf);
        if (wins)
        {
            AssertCompleted(mode, level);
        }
        else
        {
            Assert.True(Manager.getGameOver());
            Assert.Equal("-RESTART-", Result.restartLabel.text);
            // A timed loss stores nothing: the challenge level stays 0.
            Assert.Equal(0, PlayerPrefs.GetInt("challenge_level_" + (int)mode));
        }
    }

    [Fact]
    public void SpeedUpRunsItsListedRoadsAndCompletesAfterTheTargetRoad()
    {
        Start(GameMode.SPEEDUP, 2);   // roads 3, 1, 2
        List<string> names = new List<string> { Manager.getCurComputer().name };
        NextRoad();
        Assert.Equal("1/3", Hud.challenge1Label.text);
        names.Add(Manager.getCurComputer().name);
        NextRoad();
        Assert.Equal("2/3", Hud.challenge1Label.text);
        names.Add(Manager.getCurComputer().name);
        Assert.Equal(new List<string> { "road3", "road1", "road2" }, names);
        // The third road, the target, carries obstacles, and passing its end completes the
        // challenge.
        Assert.True(Obstacles(Manager.getCurComputer()) > 0);   // the target road
        Assert.False(Result.gameObject.activeSelf);
        Ball.getFollower().SetDistance(Manager.getCurComputer().CalculateLength() - 0.5f);
        Program.Wait(0.2f);
        AssertCompleted(GameMode.SPEEDUP, 2);
    }

    // ---- 4. Road kinds, 5. Speeds

    [Fact]
    public void LevelsLastRoadCarriesObstaclesAndTheButtedRoadBeyondNone()
    {
        Start();
        NextRoad();
        NextRoad();
        // RoadManager has laid one road beyond the level's count: the butted road, empty and
        // starting where the last road's spline ends.
        Assert.Equal(GameData.Instance.getLevelRoadCount(), MonoSingleton<RoadManager>.Instance.getRoadNum() - 1);
        Road last = Manager.getCurComputer().GetComponent<Road>();
        Road beyond = UnityEngine.Object.FindObjectsOfType<Road>(false).Single(r => r != last);
        Assert.Equal("road3", last.name);
        Assert.True(Obstacles(last) > 0);
        Assert.Equal(0, Obstacles(beyond));
        Vector3 end = last.GetComponent<Dreamteck.Splines.SplineComputer>().Evaluate(1).position;
        Assert.True(Vector3.Distance(end, beyond.transform.position) < 0.01f);
    }

    [Theory]
    [InlineData(false, GameMode.ENDLESS, 0, "59,61,63")]
    [InlineData(false, GameMode.ENDLESS, 19, "68,70,75,80,85")]
    [InlineData(true, GameMode.ENDLESS, 0, "60,64,68,72,76,80,85,85")]
    [InlineData(false, GameMode.FASTER, 0, "60,70,80,90,100,100")]
    public void EachRoadRunsAtItsSpeed(bool versionA, GameMode mode, int levelNum, string speeds)
    {
        Platform.versionA = versionA;
        PlayerPrefs.SetInt("level_num", levelNum);
        Start(mode, 0);
        List<int> seen = new List<int> { (int)Ball.FollowSpeed() };
        // One speed per road, cast to int, read first at the start and then after each NextRoad.
        // The level rows give 59,61,63 and the defaults past level 19; the lists for versionA and
        // FASTER repeat their last speed.
        while (seen.Count < speeds.Split(',').Length)
        {
            NextRoad();
            seen.Add((int)Ball.FollowSpeed());
        }
        Assert.Equal(speeds, string.Join(",", seen));
    }

    // ---- 6. Death

    [Theory]
    [InlineData(false, GameMode.ENDLESS, 2)]
    [InlineData(true, GameMode.ENDLESS, 2)]
    [InlineData(false, GameMode.DODGE, 0)]
    public void DeathGrantsRoadCoinsAtOnceOutsideChallenges(bool versionA, GameMode mode, int coins)
    {
        Platform.versionA = versionA;
        Start(mode, 0);
        NextRoad();
        Manager.Die();
        // After two roads, a level or endless death grants 2 coins at once and stores them, while
        // the DODGE challenge grants none.
        Assert.Equal(coins, GameData.Instance.getCoinNum());
        Assert.Equal(coins, PlayerPrefs.GetInt("coin_num"));
    }

    [Theory]
    [InlineData(0, 250f, "21")]   // 0.5 of 3 roads: min(0.217, 0.259)
    [InlineData(2, 495f, "99")]   // 2.9 of 3 roads: min(1.017, 0.9986)
    public void LevelProgressShownIsCappedBySine(int roads, float distance, string percent)
    {
        Start();
        for (int i = 0; i < roads; i++) NextRoad();
        Ball.getFollower().SetDistance(distance);
        Manager.Die();
        Program.Wait(1.1f);
        Assert.True(Manager.uiManager.levelGameOverRoot.gameObject.activeSelf);
        // The shown percent is the smaller value times 100, rounded down: 0.217 gives 21 and
        // 0.9986 gives 99.
        Assert.Equal(percent, Manager.uiManager.levelGameOverRoot.percentLabel.text);
    }

    [Theory]
    [InlineData(true, 0, true)]
    [InlineData(false, 0, false)]
    [InlineData(true, 1, false)]
    public void ReviveCountdownNeedsNoReviveUsedAndAnAdReady(bool adReady, int revives, bool countdown)
    {
        Platform.videoAdsReady = adReady;
        Start();
        LevelGameOverRoot screen = Manager.uiManager.levelGameOverRoot;
        for (int i = 0; i < revives; i++)
        {
            Manager.Die();
            Program.Wait(1.1f);
            Manager.Revive();
        }
        Manager.Die();
        Program.Wait(1.1f);
        Assert.Equal(countdown, screen.vedioButton.gameObject.activeSelf);
        // Before any revive, the restart button shows exactly when the countdown does not.
        if (revives == 0) Assert.Equal(!countdown, screen.restartButton.gameObject.activeSelf);
        if (countdown) Assert.Equal("UI_GameOver_5", screen.countDownSprite.spriteName);
    }

    [Theory]
    [InlineData(GameMode.SCORE, "00:29")]
    [InlineData(GameMode.SPEEDUP, "00:31")]
    [InlineData(GameMode.FASTER, "00:55")]
    [InlineData(GameMode.DODGE, "00:25")]
    public void ReviveRefillsTheClockOnlyWhereRunningOutKills(GameMode mode, string clock)
    {
        Start(mode, 0);
        Ball.GoToStop();
        Program.Wait(4.5f);
        Manager.Die();
        Program.Wait(1.1f);
        Manager.Revive();
        Ball.GoToStop();
        Program.Wait(0.1f);
        // After 4.5 s, FASTER's 60 s shows 00:55 and DODGE's 30 s shows 00:25, so neither was
        // refilled. SCORE and SPEEDUP, where running out kills, are back near their full 30 s and
        // 32 s, at 00:29 and 00:31.
        UILabel label = mode == GameMode.SCORE || mode == GameMode.SPEEDUP ? Hud.challenge2Label : Hud.challenge1Label;
        Assert.Equal(clock, label.text);
    }
}
