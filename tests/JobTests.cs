using UnityEngine;
using Xunit;

public class JobTests : SceneTest
{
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
        Assert.Equal(0f, Manager.getPlayer().FollowSpeed());
        Assert.Equal(Manager.colors[Manager.getColorNum()], Manager.roadSharedMaterial.color);
    }
}
