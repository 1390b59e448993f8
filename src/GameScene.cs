/*
 * Builds the whole game in code. Prefabs are registered under Resources paths first, then the
 * resource and audio managers, GameManager with its UI, the player, its ribbon trail and the
 * camera, and one zero-length frame runs last. Most objects are created inactive, get their
 * fields, and only then are activated, so their Awake and OnEnable see filled fields. The order
 * matters: Player's Awake instantiates ResourceManager's ball and binds itself to
 * GameManager.Instance, and MonoSingleton would create a blank GameManager if none existed yet.
 */
using System.IO;
using UnityEngine;
using Dreamteck.Splines;

/// <summary>
/// The start: what the scene and the prefabs would hold, built in code with blank art. Objects
/// are woken once their fields are set, as a scene load does.
/// </summary>
public static class GameScene {
    /// <summary>
    /// Index j names skin child j, so each ball's shapes array is in this order.
    /// </summary>
    public static string[] SHAPE_NAMES = { "RECTANGLE", "TRIANGLE", "CIRCLE", "STAR" };

    public static void Load() {
        Engine.Reset();
        // The same material instances go to the prefabs and to GameManager, so the manager holds
        // exactly what the roads, buildings and channels render with.
        Material building = new Material(), road = new Material(), channel = new Material();
        registerPrefabs(building, road, channel);

        ResourceManager resources = node(null, "ResourceManager").AddComponent<ResourceManager>();
        resources.music_bgm = clip("bgm");
        resources.sound_death = clip("death");
        resources.sound_win = clip("win");
        resources.sound_special = clip("special");
        resources.sound_highscoure = clip("highscore");
        resources.sound_gem = clip("gem");
        // Twelve cleared sounds, where index i is named cleared_i.
        resources.sound_cleared = new AudioClip[12];
        for (int i = 0; i < 12; i++) {
            resources.sound_cleared[i] = clip("cleared_" + i);
        }
        AudioManager audio = node(null, "AudioManager").AddComponent<AudioManager>();
        audio.music = node(audio.transform, "Music").AddComponent<AudioSource>();
        audio.sound = node(audio.transform, "Sound").AddComponent<AudioSource>();

        // GameManager is created inactive so every field below is set before it wakes.
        GameObject managerObject = node(null, "GameManager", false);
        GameManager manager = managerObject.AddComponent<GameManager>();
        manager.velocitys = new int[] { 60, 64, 68, 72, 76, 80, 85 };
        // The level table is read in full from the embedded resource level.csv.
        manager.text_level = new TextAsset(new StreamReader(typeof(GameScene).Assembly.GetManifestResourceStream("level.csv")).ReadToEnd());
        manager.buildingSharedMaterial = building;
        manager.roadSharedMaterial = road;
        manager.channelMaterial = channel;
        manager.guideLine = node(null, "GuideLine").AddComponent<GuideLine>();
        manager.uiManager = buildUI();
        managerObject.SetActive(true);
        // The HUD is opened only after the manager is active.
        manager.uiManager.gameStartRoot.Open();

        GameObject player = node(null, "Player", false);
        // Gate only scores colliders that carry the "Player" tag.
        player.tag = "Player";
        player.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 2f);
        // The follower must be added before Player, whose Awake looks it up.
        player.AddComponent<SplineFollower>();
        Player ball = player.AddComponent<Player>();
        player.SetActive(true);

        GameObject trail = node(null, "PlayerTrail", false);
        trail.AddComponent<MeshFilter>();
        trail.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        CustomTrailMesh trailMesh = trail.AddComponent<CustomTrailMesh>();
        trailMesh.target = player.transform;
        trailMesh.player = ball;
        trailMesh.resolution = 20;
        trailMesh.spread = 0.5f;
        trailMesh.width = 0.3f;
        trailMesh.grounded = true;
        // The trail starts at the ball, so its ribbon begins under it.
        trail.transform.position = player.transform.position;
        // The ribbon's points run along its forward, so it faces backwards to trail the ball.
        trail.transform.eulerAngles = new Vector3(0f, 180f, 0f);
        trail.SetActive(true);

        GameObject camera = node(null, "Main Camera", false);
        camera.transform.position = new Vector3(0f, 6f, -12f);
        camera.transform.eulerAngles = new Vector3(20f, 0f, 0f);
        CameraController controller = camera.AddComponent<CameraController>();
        controller.speed_effect = node(camera.transform, "SpeedEffect").AddComponent<ParticleSystem>();
        controller.die_effect = node(camera.transform, "DieEffect").AddComponent<ParticleSystem>();
        controller.die_effect.transform.localPosition = new Vector3(0f, -4f, 14f);
        camera.SetActive(true);

        // A single frame of zero length runs, so the first printed screen reflects one update
        // without any time passing.
        Engine.Frame(0f);
    }

    /// <summary>
    /// The active state is set before parenting. A null parent leaves the node at the top of the
    /// scene.
    /// </summary>
    private static GameObject node(Transform parent, string name, bool active = true) {
        GameObject go = new GameObject(name);
        go.SetActive(active);
        go.transform.SetParent(parent, false);
        return go;
    }

    private static AudioClip clip(string name) {
        AudioClip clip = new AudioClip();
        clip.name = name;
        return clip;
    }

    /// <summary>
    /// The object is named after the last path segment ("Prefabs/GateRow" gives "GateRow") and
    /// registered under the full path that Resources.Load uses later.
    /// </summary>
    private static GameObject prefab(string path) {
        GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        Resources.Register(path, go);
        return go;
    }

    private static T collider<T>(Transform parent, string name, Vector3 size) where T : Component {
        GameObject go = node(parent, name);
        go.AddComponent<BoxCollider>().size = size;
        return go.AddComponent<T>();
    }

    private static void registerPrefabs(Material building, Material road, Material channel) {
        // Each ball prefab gets a Skin with four shape children named from SHAPE_NAMES.
        for (int i = 0; i < ResourceManager.Balls_Path.Length; i++) {
            GameObject ball = prefab(ResourceManager.Balls_Path[i]);
            ball.AddComponent<Animator>();
            Skin skin = ball.AddComponent<Skin>();
            skin.shapes = new GameObject[4];
            for (int j = 0; j < 4; j++) {
                skin.shapes[j] = node(ball.transform, SHAPE_NAMES[j]);
            }
        }
        for (int i = 0; i < ResourceManager.Trails_Path.Length; i++) {
            GameObject trail = prefab(ResourceManager.Trails_Path[i]);
            trail.AddComponent<ParticleSystem>();
            trail.AddComponent<TrailSkin01>();
            // Each trail prefab gets two TrailRenderers with materials of their own; the screen
            // reads the first one's tint.
            for (int j = 0; j < 2; j++) {
                node(trail.transform, "TrailRenderer" + j).AddComponent<TrailRenderer>().sharedMaterial = new Material();
            }
        }
        // Lengths pair with names by index, so road_bonus is 300 long.
        float[] lengths = { 400f, 500f, 450f, 550f, 300f };
        string[] names = { "road0", "road1", "road2", "road3", "road_bonus" };
        for (int i = 0; i < names.Length; i++) {
            GameObject go = prefab(RoadManager.ROADS_PATH + names[i]);
            go.AddComponent<MeshRenderer>().sharedMaterial = road;
            SplineComputer computer = go.AddComponent<SplineComputer>();
            // Each road is a straight two-point spline running along local z for its length.
            computer.SetPoints(new SplinePoint[] { new SplinePoint(Vector3.zero), new SplinePoint(new Vector3(0f, 0f, lengths[i])) }, SplineComputer.Space.Local);
            // Even indexes are 5 wide and odd ones 9. Player limits the lane to width / 2 - 0.5,
            // so ±2.0 on road0 and ±4.0 on road1.
            go.AddComponent<Road>().width = i % 2 == 0 ? 5f : 9f;
            // Buildings sit halfway along the road, and the channel sits at its end.
            node(go.transform, "Buildings").AddComponent<CreateBuilding>().transform.localPosition = new Vector3(0f, 0f, lengths[i] / 2);
            GameObject channelObject = node(go.transform, "Channel");
            channelObject.transform.localPosition = new Vector3(0f, 0f, lengths[i]);
            Channel effects = channelObject.AddComponent<Channel>();
            effects.effect1 = node(channelObject.transform, "Effect1").AddComponent<ParticleSystem>();
            effects.effect2 = node(channelObject.transform, "Effect2").AddComponent<ParticleSystem>();
            channelObject.AddComponent<MeshRenderer>().sharedMaterial = channel;
        }
        GameObject single = prefab("Prefabs/Building");
        single.AddComponent<MeshFilter>();
        single.AddComponent<MeshRenderer>().sharedMaterial = building;

        // Three gates share a row, with a Through collider 6 units ahead of the row's origin.
        GameObject row = prefab("Prefabs/GateRow");
        for (int i = 0; i < 3; i++) {
            collider<Gate>(row.transform, "Gate", Vector3.one);
        }
        collider<ThroughCollider>(row.transform, "Through", Vector3.one).transform.localPosition = new Vector3(0f, 0f, 6f);

        // The Door component sits on a child of the prefab root, and that root's x is what Program
        // reports as the gap centre.
        Door door = node(prefab("Prefabs/Door").transform, "Door").AddComponent<Door>();
        door.left_side = collider<Border>(door.transform, "LeftSide", new Vector3(1.2f, 2f, 1f)).gameObject;
        door.right_side = collider<Border>(door.transform, "RightSide", new Vector3(1.2f, 2f, 1f)).gameObject;
        // The range collider spans the gap and is shifted 2 units forward of the sides.
        door.range = collider<DoorCollider>(door.transform, "Range", new Vector3(5f, 2f, 1f)).gameObject;
        door.range.GetComponent<BoxCollider>().center = new Vector3(0f, 0f, 2f);

        GameObject diamond = prefab("Prefabs/Diamond");
        diamond.AddComponent<BoxCollider>();
        diamond.AddComponent<Diamond>();
    }

    private static UILabel label(Transform parent, string name, string text) {
        UILabel label = node(parent, name).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The screen's object starts inactive, with an optional Title label. Its component is added
    /// while inactive, so OnEnable waits for Open.
    /// </summary>
    private static T root<T>(Transform parent, string name, string title) where T : BaseRoot {
        GameObject go = node(parent, name, false);
        if (title != null) {
            label(go.transform, "Title", title);
        }
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The root's name "UI Root" is what Program.RootName stops at when grouping widgets by screen.
    /// </summary>
    private static UIManager buildUI() {
        GameObject ui = node(null, "UI Root", false);
        UIManager manager = ui.AddComponent<UIManager>();

        GameStartRoot hud = root<GameStartRoot>(ui.transform, "GameStart", null);
        hud.progressSprite = node(hud.transform, "Progress").AddComponent<UISprite>();
        hud.challenge1Label = label(hud.transform, "Challenge", "");
        hud.challenge2Label = label(hud.transform, "Time", "");
        // The guide stays hidden until ShowGuide.
        hud.guide = label(hud.transform, "Guide", "TAP TO CHANGE SHAPE, DRAG TO STEER").gameObject;
        hud.guide.SetActive(false);
        hud.scoreLabel = label(hud.transform, "Score", "0");
        hud.addLabel = label(hud.transform, "Add", "");
        hud.multipleLabel = label(hud.transform, "Multiple", "");
        hud.newRecord = label(hud.transform, "NewRecord", "NEW RECORD").gameObject;
        hud.miss = label(hud.transform, "Miss", "MISS").gameObject;
        hud.roadLabel = label(hud.transform, "Road", "ROAD 1");
        manager.gameStartRoot = hud;

        // Both result screens get the same layout from resultScreen.
        manager.levelGameOverRoot = resultScreen(root<LevelGameOverRoot>(ui.transform, "LevelGameOver", null));
        manager.gameOverRoot = resultScreen(root<GameOverRoot>(ui.transform, "GameOver", null));
        manager.gamePauseRoot = root<GamePauseRoot>(ui.transform, "Pause", "PAUSED");
        manager.challengesRoot = root<ChallengesRoot>(ui.transform, "Challenges", "CHALLENGES");
        manager.preRateRoot = root<PreRateRoot>(ui.transform, "Rate", "ENJOYING THE GAME? RATE IT!");

        NewStoreView store = node(ui.transform, "Store", false).AddComponent<NewStoreView>();
        store.ball_parent = node(store.transform, "Ball");
        store.trail_parent = node(store.transform, "Trail");
        store.tail_effect = node(store.transform, "TailEffect").AddComponent<ParticleSystem>();
        GameObject mesh = node(store.transform, "MeshTrail");
        mesh.AddComponent<MeshFilter>();
        mesh.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        store.mesh_trail = mesh.AddComponent<Trail>();
        // Fourteen trail textures, where index i is named trail_i.
        store.mesh_trail.texture = new Texture[14];
        for (int i = 0; i < 14; i++) {
            store.mesh_trail.texture[i] = new Texture();
            store.mesh_trail.texture[i].name = "trail_" + i;
        }

        ui.SetActive(true);
        return manager;
    }

    /// <summary>
    /// Fills LevelGameOverRoot's fields and returns the same screen, so the call can wrap
    /// root&lt;T&gt;.
    /// </summary>
    private static T resultScreen<T>(T screen) where T : LevelGameOverRoot {
        Transform t = screen.transform;
        screen.totalScoreLabel = label(t, "Score", "0");
        screen.completeSprite = node(t, "Complete").AddComponent<UISprite>();
        label(screen.completeSprite.transform, "Title", "COMPLETE");
        screen.uncompleteGroup = node(t, "Uncomplete");
        screen.percentLabel = label(screen.uncompleteGroup.transform, "Percent", "0");
        screen.levelLabel = label(t, "Level", "");
        screen.highScoreGroup = node(t, "HighScore");
        screen.highScoreLabel = label(screen.highScoreGroup.transform, "Best", "0");
        screen.newRecordTweener = node(t, "NewRecord").AddComponent<UITweener>();
        label(screen.newRecordTweener.transform, "Title", "NEW RECORD");
        screen.vedioButton = node(t, "Revive").AddComponent<UIEventTrigger>();
        label(screen.vedioButton.transform, "Title", "REVIVE");
        screen.countDownSprite = node(screen.vedioButton.transform, "CountDown").AddComponent<UISprite>();
        screen.countDownSprite.atlas = node(t, "Atlas").AddComponent<UIAtlas>();
        screen.restartButton = node(t, "Restart").AddComponent<UISprite>();
        screen.restartLabel = label(screen.restartButton.transform, "Title", "-RESTART-");
        screen.coinLabel = label(t, "Coins", "0");
        screen.coinSprite = node(t, "CoinIcon").AddComponent<UISprite>();
        screen.coinTransform = screen.coinSprite.transform;
        screen.completeEffect = node(t, "CompleteEffect").AddComponent<ParticleSystem>();
        return screen;
    }
}
