using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a new phone: empty saved progress, the level version, an ad ready, a fixed
/// seed; it loads GameScene as the program does and reads what was printed.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly StringWriter printed = new StringWriter();
    private readonly TextWriter console = Console.Out;

    protected SceneTest()
    {
        Console.SetOut(printed);
        PlayerPrefs.path = Path.GetTempFileName();
        Platform.versionA = false;
        Platform.videoAdsReady = true;
        SystemInfo.graphicsMemorySize = 2048;
        UnityEngine.Random.InitState(1);
    }

    protected static GameManager Manager { get { return GameManager.Instance; } }

    protected static void Load()
    {
        GameScene.Load();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(PlayerPrefs.path);
    }
}
