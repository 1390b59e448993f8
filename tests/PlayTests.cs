/*
 * Plays the whole scene the way the host does, through Program commands: clicks on named methods,
 * taps, drags and timed waits. The tests then check game state, HUD and result labels, stored
 * PlayerPrefs keys and the host's printed output. Helpers find obstacles on the current road by
 * their road-local z and move the spline follower just in front of them, so a test reaches a gate,
 * door or diamond without steering. A second Load inside a test stands for a relaunch that must
 * keep saved progress.
 */
using System.Linq;
using Dreamteck.Splines;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each thing the game does, driven as the host drives it: frames, taps, drags and button clicks.
/// </summary>
public class PlayTests : SceneTest
{
    static Player Ball { get { return Manager.getPlayer(); } }
    static SplineFollower Follower { get { return Ball.getFollower(); } }
    static GameStartRoot Hud { get { return Manager.uiManager.gameStartRoot; } }

    static void Begin()
    {
        Load();
        Program.Click("GameManager.GameStart");
    }

    /// <summary>The nearest obstacle of that kind ahead on the current road.</summary>
    static T Next<T>() where T : Component
    {
        Transform road = Manager.getCurComputer().transform;
        // Only active objects under the current road and ahead of the ball count, nearest first.
        // First throws when none is left ahead, which fails the test.
        return Object.FindObjectsOfType<T>(false).Where(o => o.transform.IsChildOf(road) && Along(o) > Along(Ball)).OrderBy(Along).First();
    }

    static float Along(Component c)
    {
        // Before hands this road-local z to SetDistance as a distance along the spline, so these
        // helpers rely on roads whose length runs along local z.
        return Manager.getCurComputer().transform.InverseTransformPoint(c.transform.position).z;
    }

    /// <summary>Puts the ball a little before the obstacle, in the given lane.</summary>
    static void Before(Component obstacle, float lane)
    {
        // Three units back puts the ball ahead of the obstacle's trigger, so the caller's Wait
        // carries it through.
        Follower.SetDistance(Along(obstacle) - 3f);
        Follower.offset.x = lane;
    }

    static void ToRoadEnd()
    {
        // One unit short of the spline's end, so the 0.1 s wait carries the ball past the end and
        // starts the road change.
        Follower.SetDistance(Manager.getCurComputer().CalculateLength() - 1f);
        Program.Wait(0.1f);
    }

    static void Die()
    {
        Door door = Next<Door>();
        // The door's parent x is its gap, and half is the widest lane a drag can reach, as the
        // drag test shows. The ball goes to the edge on the far side of the gap: with a road 6
        // wide and the gap at +1, half is 2.5 and the ball runs at -2.5.
        float gap = door.transform.parent.localPosition.x, half = Manager.getCurComputer().GetComponent<Road>().width / 2 - 0.5f;
        Before(door, gap > 0 ? -half : half);
        Program.Wait(0.2f);
    }

    static string Shown(BaseRoot root)
    {
        return string.Join(" ", root.GetComponentsInChildren<UILabel>().Select(l => l.text));
    }

    [Fact]
    public void LaunchLoadsProgressAndLaysTheFirstRoads()
    {
        PlayerPrefs.SetInt("level_num", 2);
        PlayerPrefs.SetInt("coin_num", 7);
        Load();
        Assert.Equal(2, GameData.Instance.getLevelNum());
        Assert.Equal(7, GameData.Instance.getCoinNum());
        Assert.Equal("road3", Manager.getCurComputer().name);
        Assert.Equal(2, MonoSingleton<RoadManager>.Instance.getRoadNum());
        Assert.False(Manager.getGameStart());
        Assert.Equal(0f, Ball.FollowSpeed());
        Assert.Equal(Manager.colors[Manager.getColorNum()], Manager.roadSharedMaterial.color);
    }

    [Fact]
    public void ALevelRunFollowsTheRoadAndShowsTheGuideOnTheFirstThreePlays()
    {
        // The guide is expected on the third play, counted on from normal_play_num 2, and hidden
        // on the fourth after Restart and GameStart.
        PlayerPrefs.SetInt("normal_play_num", 2);
        Begin();
        Ball.Invincible(true);
        Program.Wait(2f);
        Assert.True(Follower.followResult.percent > 0.2);
        Assert.True(Hud.progressSprite.fillAmount > 0.05f);
        Assert.True(Hud.guide.activeSelf);
        Program.Wait(1.5f);
        // Run executes semicolon-separated commands in order. GetPlayNum then counts both starts
        // as 2.
        Program.Run("GameManager.Restart;GameManager.GameStart");
        Assert.False(Hud.guide.activeSelf);
        Assert.Equal(2, GameData.Instance.GetPlayNum());
    }

    [Fact]
    public void ATapChangesShapeAndTrailColourAndADragSteersWithinTheRoad()
    {
        PlayerPrefs.SetInt("trail_num_new", 5);
        Begin();
        Program.Run("tap");
        Assert.Equal(Shape.TRIANGLE, Ball.getShape());
        TrailSkin01 trail = Ball.GetComponentInChildren<TrailSkin01>();
        Assert.Equal(trail.trailColor1[1], trail.GetComponentsInChildren<TrailRenderer>()[0].material.colors["_TintColor"]);
        Program.Run("drag 20");
        // A drag of 20 moves the lane by 1 unit. A drag of -2000 would pass the edge, so it is
        // held at half the road width less 0.5, and neither drag changes the shape.
        Assert.Equal(1f, Follower.offset.x, 2);
        Program.Run("drag -2000");
        Assert.Equal(-(Manager.getCurComputer().GetComponent<Road>().width / 2 - 0.5f), Follower.offset.x, 2);
        Assert.Equal(Shape.TRIANGLE, Ball.getShape());
    }

    [Fact]
    public void EatingGatesAndDiamondsAndPassingDoorsScore()
    {
        PlayerPrefs.SetInt("high_score", 2);
        Begin();
        Gate gate = Next<Gate>();
        // Init makes the gate special and matching the ball's starting shape. Eating it scores 1
        // plus the multiplier, now raised to 2: +3 for a total of 3, which beats the stored 2 and
        // shows the record banner. The door then adds 1 for 4, and the diamond is worth one coin.
        gate.Init(Shape.RECTANGLE, true);
        Before(gate, gate.transform.localPosition.x);
        Program.Wait(0.3f);
        Assert.Equal("+3", Hud.addLabel.text);
        Assert.Equal("x2", Hud.multipleLabel.text);
        Assert.True(Hud.newRecord.activeSelf);
        Door door = Next<Door>();
        Before(door, door.transform.parent.localPosition.x);
        Program.Wait(0.3f);
        Assert.Equal("+1", Hud.addLabel.text);
        Assert.Equal("4", Hud.scoreLabel.text);
        Diamond diamond = Next<Diamond>();
        Before(diamond, diamond.transform.localPosition.x);
        Program.Wait(0.3f);
        Assert.Equal(1, GameData.Instance.getCoinNum());
    }

    [Fact]
    public void TheRoadsEndLeadsThroughTheChannelToTheNextRoad()
    {
        Begin();
        Ball.Invincible(true);
        SplineComputer first = Manager.getCurComputer();
        ToRoadEnd();
        Assert.Equal(2, Manager.getRoadNum());
        Program.Wait(6f);
        // Unity's overloaded == reports a destroyed object as null, which Assert.Null, comparing
        // only the reference, would not see. The first road is gone after the channel.
        Assert.True(first == null);
        // The new current road is moved to the origin, and the ball takes the second entry of the
        // level's speed list.
        Assert.Equal(Vector3.zero, Manager.getCurComputer().transform.position);
        Assert.Equal(GameData.Instance.getLevelSpeedList()[1], Ball.FollowSpeed());
        Assert.Equal("ROAD 2", Hud.roadLabel.text);
        Assert.Equal(3, MonoSingleton<RoadManager>.Instance.getRoadNum());
    }

    [Fact]
    public void WithoutTheThroughVersionTheBallJumpsToTheNextRoad()
    {
        Begin();
        // Without the channel, the next road's speed comes from Manager.velocitys rather than the
        // level's list.
        Manager.isThroughVersion = false;
        Ball.Invincible(true);
        ToRoadEnd();
        Program.Wait(6f);
        Assert.Equal(2, Manager.getRoadNum());
        Assert.Equal(Manager.velocitys[1], Ball.FollowSpeed());
    }

    [Fact]
    public void DyingOnADoorsSideShowsTheResultWithTheReviveCountdown()
    {
        Begin();
        // Dying on the first road grants 1 coin at once. The result screen then counts its coin
        // label up from 0 to 1 while the revive countdown runs down from 5 to 3.
        Die();
        Assert.True(Manager.getGameOver());
        Assert.Equal(1, GameData.Instance.getCoinNum());
        Program.Wait(1.5f);
        LevelGameOverRoot result = Manager.uiManager.levelGameOverRoot;
        Assert.True(result.gameObject.activeSelf);
        Assert.False(Hud.gameObject.activeSelf);
        Assert.Equal("LEVEL 1", result.levelLabel.text);
        Assert.Equal("UI_GameOver_5", result.countDownSprite.spriteName);
        Assert.True(result.vedioButton.gameObject.activeSelf);
        Assert.Equal("0", result.coinLabel.text);
        Program.Wait(1.5f);
        Assert.Equal("1", result.coinLabel.text);
        Assert.Equal("UI_GameOver_3", result.countDownSprite.spriteName);
    }

    [Fact]
    public void ReviveRunsOnFromWhereTheBallDied()
    {
        Begin();
        Die();
        Program.Wait(1.5f);
        double percent = Follower.followResult.percent;
        // Revive is followed by the screen changes it needs: the countdown cancelled, the result
        // closed and the HUD reopened.
        Program.Run("GameManager.Revive;LevelGameOverRoot.CancelCountDown;LevelGameOverRoot.Close;GameStartRoot.Open");
        Program.Wait(0.5f);
        Assert.False(Manager.getGameOver());
        Assert.True(Follower.followResult.percent > percent);
        Assert.Equal(1, GameData.Instance.GetReviveNum());
        // A second death in the same run shows no video button, so only one revive is offered per
        // run.
        Die();
        Program.Wait(1.5f);
        Assert.False(Manager.uiManager.levelGameOverRoot.vedioButton.gameObject.activeSelf);
    }

    [Fact]
    public void RestartPutsTheBallBackOnAFreshFirstRoad()
    {
        Begin();
        Program.Run("tap");
        Program.Run("drag 20");
        Die();
        Program.Wait(1.5f);
        // Restart undoes the tap, the drag and the score and lays a fresh first road, leaving the
        // game waiting for GameStart.
        Program.Run("GameManager.Restart;LevelGameOverRoot.Close;GameStartRoot.Open");
        Assert.False(Manager.getGameStart());
        Assert.Equal(Shape.RECTANGLE, Ball.getShape());
        Assert.Equal(0f, Follower.offset.x);
        Assert.Equal("0", Hud.scoreLabel.text);
        Assert.Equal(1, Manager.getRoadNum());
        Assert.True(Hud.gameObject.activeSelf);
    }

    [Fact]
    public void CompletingALevelAdvancesAndKeepsTheLevel()
    {
        Begin();
        Ball.Invincible(true);
        // A level with N roads needs N-1 channel passages of 6 s each before its last road;
        // reaching that road's end ends the level.
        for (int road = 1; road < GameData.Instance.getLevelRoadCount(); road++)
        {
            ToRoadEnd();
            Program.Wait(6f);
        }
        ToRoadEnd();
        Assert.True(Manager.getGameOver());
        Program.Wait(2f);
        LevelGameOverRoot result = Manager.uiManager.levelGameOverRoot;
        Assert.Equal("-NEXT-", result.restartLabel.text);
        Assert.True(result.completeSprite.gameObject.activeSelf);
        // Three coins for the three roads of this level; the reload shows level_num stored as 1.
        Assert.Equal(3, GameData.Instance.getCoinNum());
        Load();
        Assert.Equal(1, GameData.Instance.getLevelNum());
    }

    [Fact]
    public void TheEndlessVersionPlaysRandomRoadsAndShowsRoadsOnItsResult()
    {
        // versionA selects the endless game. Its speeds come from velocitys, and its result screen
        // is the GameOverRoot, counted in roads.
        Platform.versionA = true;
        Begin();
        Assert.Equal(Manager.velocitys[0], Ball.FollowSpeed());
        Die();
        Program.Wait(1.5f);
        GameOverRoot result = Manager.uiManager.gameOverRoot;
        Assert.True(result.gameObject.activeSelf);
        Assert.Equal("ROAD 1", result.levelLabel.text);
        Assert.Equal(1, GameData.Instance.getHighRoad());
        Assert.Contains("[analytics] Score score_endless=score_endless_0-50", printed.ToString());
    }

    [Theory]
    [InlineData(GameMode.REDBALL, "0/10")]
    [InlineData(GameMode.REVERSE, "0/50")]
    [InlineData(GameMode.FASTER, "01:00")]
    [InlineData(GameMode.SCORE, "0/300")]
    [InlineData(GameMode.RANDOM, "0/30")]
    [InlineData(GameMode.DODGE, "00:30")]
    [InlineData(GameMode.TRANSFORM, "0/15")]
    [InlineData(GameMode.SPEEDUP, "0/2")]
    public void EachChallengeShowsItsGoalAndCanBeWon(GameMode mode, string goal)
    {
        Load();
        // Click passes the mode name and level 0 as arguments. The goal is shown before the start,
        // as a count for most modes and as a clock for FASTER and DODGE.
        Program.Click("GameManager.SetGameMode " + mode + " 0");
        Assert.Equal(goal, Hud.challenge1Label.text);
        Program.Click("GameManager.GameStart");
        Program.Wait(0.1f);
        Assert.True(Hud.challenge1Label.gameObject.activeSelf);
        Ball.Invincible(true);
        // Complete forces the win, which stores challenge level 1 under challenge_level_ plus the
        // mode's number.
        Manager.Complete();
        Program.Wait(0.1f);
        Assert.True(Manager.uiManager.gameOverRoot.gameObject.activeSelf);
        Assert.Equal("-NEXT-", Manager.uiManager.gameOverRoot.restartLabel.text);
        Assert.Equal(1, PlayerPrefs.GetInt("challenge_level_" + (int)mode));
    }

    [Fact]
    public void PauseHoldsTheBallAndCloseResumes()
    {
        Begin();
        Program.Run("GameManager.Pause;GamePauseRoot.Open");
        double percent = Follower.followResult.percent;
        Program.Wait(1f);
        Assert.Equal(percent, Follower.followResult.percent);
        Assert.True(Manager.uiManager.gamePauseRoot.gameObject.activeSelf);
        Program.Run("GamePauseRoot.Close");
        Program.Wait(0.5f);
        Assert.True(Follower.followResult.percent > percent);
        Assert.False(Manager.uiManager.gamePauseRoot.gameObject.activeSelf);
    }

    [Fact]
    public void TheStorePreviewsBallsAndTrails()
    {
        Load();
        Program.Run("NewStoreView.SetActive true");
        NewStoreView store = Object.FindObjectOfType<NewStoreView>();
        // Ball 3 and trail 7 appear as prefab clones, and trail 7 is a particle trail that hides
        // the mesh trail. Trail 2 instead uses the mesh trail, textured trail_2 with 20 vertices,
        // and removes the particles.
        Program.Run("NewStoreView.ChangeBall 3;NewStoreView.ChangeTrail 7");
        Program.Wait(0.1f);
        Assert.Equal("ball_3(Clone)", store.ball_parent.GetComponentInChildren<Skin>().name);
        Assert.Equal("trail_7(Clone)", store.trail_parent.GetComponentInChildren<ParticleSystem>().name);
        Assert.False(store.mesh_trail.gameObject.activeSelf);
        Program.Run("NewStoreView.ChangeTrail 2");
        Program.Wait(0.1f);
        Assert.Null(store.trail_parent.GetComponentInChildren<ParticleSystem>());
        Assert.Equal("trail_2", store.mesh_trail.GetComponent<MeshRenderer>().material.mainTexture.name);
        Assert.Equal(20, store.mesh_trail.GetComponent<MeshFilter>().mesh.vertices.Length);
    }

    [Fact]
    public void SkinsAndCoinsAreKeptAfterANewLaunch()
    {
        Load();
        // 30 coins less 20 leaves 10. The second cost of 20 is refused, so 10 remain. The three
        // plays reach wheel 11's goal of 3, which is reported as -11.
        Program.Run("GameData.addCoin 30;GameData.costCoin 20;GameData.costCoin 20;GameData.setWheelNum 2");
        Program.Run("GameData.AddPlayNum;GameData.AddPlayNum;GameData.AddPlayNum");
        Assert.Equal(new[] { -11 }, Program.Click("GameData.JudgeSkinUnlocked"));
        Load();
        Assert.Equal(10, GameData.Instance.getCoinNum());
        Assert.Equal(1, GameData.Instance.getWheelNum());
        Assert.True(GameData.Instance.IsWheelUnlocked(1));
        Assert.Equal("ball_1(Clone)", Ball.GetComponentInChildren<Skin>().name);
    }

    [Fact]
    public void TheMusicSoundAndVibrationSwitchesAreObeyed()
    {
        Load();
        // Each switch is flipped from its default and must survive the reload. printed is cleared
        // so that later checks see only this run's output.
        Program.Run("GameData.changeMusicSwitch;GameData.changeSoundSwitch;GameData.changeShakeSwitch");
        Load();
        Program.Wait(0.1f);
        Assert.Equal(0f, MonoSingleton<AudioManager>.Instance.music.volume);
        printed.GetStringBuilder().Clear();
        Program.Click("GameManager.GameStart");
        Die();
        // Music still starts with its switch off, at volume 0, while sound and vibration print
        // nothing. Turning vibration back on prints a vibration.
        Assert.Contains("[audio] Music plays bgm", printed.ToString());
        Assert.DoesNotContain("[audio] Sound", printed.ToString());
        Assert.DoesNotContain("[vibrate]", printed.ToString());
        Program.Click("GameData.changeShakeSwitch");
        Assert.Contains("[vibrate]", printed.ToString());
    }

    [Fact]
    public void TheRatePromptOpensWhenDueAndRemembersTheAnswer()
    {
        // With login_num 4 the prompt is due at the first death. Closing it moves show_rate_day
        // one step, to 25.
        PlayerPrefs.SetInt("login_num", 4);
        Begin();
        Die();
        Program.Wait(1.5f);
        Assert.True(Manager.uiManager.preRateRoot.gameObject.activeSelf);
        Program.Click("PreRateRoot.Close");
        Assert.Equal(25, PlayerPrefs.GetInt("show_rate_day"));
        Program.Run("GameManager.Restart;LevelGameOverRoot.Close;GameStartRoot.Open");
        // The day is set back to 5 to bring the prompt back. LoveIt opens a URL, stores the rating
        // and closes the prompt.
        PlayerPrefs.SetInt("show_rate_day", 5);
        Load();
        Program.Click("GameManager.GameStart");
        Die();
        Program.Wait(1.5f);
        Program.Click("PreRateRoot.LoveIt");
        Assert.Contains("[open url]", printed.ToString());
        Assert.True(GameData.Instance.getRate());
        Assert.False(Manager.uiManager.preRateRoot.gameObject.activeSelf);
    }

    [Fact]
    public void TheCameraFollowsTheBallAndShowsItsEffects()
    {
        // With graphics memory set to 256, the test expects the channel's effect1 to be inactive.
        SystemInfo.graphicsMemorySize = 256;
        Begin();
        CameraController camera = Object.FindObjectOfType<CameraController>();
        Program.Run("drag 20");
        Program.Wait(0.5f);
        // The camera keeps 12 units behind the ball and follows its lane, reaching 1 after a drag
        // of 20, while the death effect stays at x 0.
        Assert.Equal(Ball.transform.position.z - 12f, camera.transform.position.z, 1);
        Assert.Equal(1f, camera.transform.position.x, 2);
        Assert.Equal(0f, camera.die_effect.transform.position.x, 2);
        Assert.False(Manager.getCurComputer().GetComponentInChildren<Channel>().effect1.gameObject.activeSelf);
        Ball.Invincible(true);
        ToRoadEnd();
        Assert.True(camera.speed_effect.isPlaying);
        Ball.Invincible(false);
        Program.Wait(6f);
        Die();
        Assert.True(camera.die_effect.isPlaying);
    }

    [Fact]
    public void TheRibbonTrailsBehindTheBall()
    {
        Begin();
        Program.Wait(1f);
        CustomTrailMesh ribbon = Object.FindObjectOfType<CustomTrailMesh>();
        Vector3[] vertices = ribbon.GetComponent<MeshFilter>().mesh.vertices;
        // The ribbon has 40 vertices, with vertex 0 at the ball's z and the last one more than 5
        // units behind, so it stretches back along the path already run.
        Assert.Equal(40, vertices.Length);
        Assert.Equal(Ball.transform.position.z, ribbon.transform.position.z + vertices[0].z, 0);
        Assert.True(vertices[39].z < vertices[0].z - 5f);
    }

    [Fact]
    public void AnalyticsEventsArePrintedWithCategoryKeyAndValue()
    {
        Begin();
        Assert.Contains("[analytics] Level level_first_play=level_first_play_1", printed.ToString());
        Assert.Contains("[analytics] Level level_play=level_play_1", printed.ToString());
    }
}
