// The host: plays the engine's part around the game's start (GameScene): runs frames, turns typed
// lines into taps, drags and button clicks, and prints what the screen shows after each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// One simulated frame is 1/30 s, used for every step that Wait, Drag and tap take.
    /// </summary>
    const float Frame = 1f / 30f;
    /// <summary>
    /// Every tap and drag presses here, so drag distances are measured from this point's x.
    /// </summary>
    static readonly Vector3 Centre = new Vector3(360f, 640f, 0f);

    public static void Main(string[] args)
    {
        // Flags are read before the scene is built. --seed and --prefs take the next argument as
        // their value, and unknown flags are ignored.
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--version-a": Platform.versionA = true; break;
                case "--no-ads": Platform.videoAdsReady = false; break;
                case "--low-end": SystemInfo.graphicsMemorySize = 256; break;
                case "--seed": UnityEngine.Random.InitState(int.Parse(args[++i])); break;
                case "--prefs": PlayerPrefs.path = args[++i]; break;
            }
        }
        // The scene must exist before the first Screen call, because Screen reads GameManager, the
        // player and the camera.
        GameScene.Load();
        Console.WriteLine(Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with '#' are neither echoed nor followed by a screen
            // print.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                // method.Invoke wraps a button's own exception in a TargetInvocationException, so
                // the inner message is shown. The loop then goes on, and the screen is still
                // printed below.
                Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
            }
            Console.WriteLine(Screen());
        }
    }

    public static void Wait(float seconds)
    {
        // The frame count is seconds / Frame rounded to the nearest whole number: wait 0.5 runs 15
        // frames, and wait 0.01 rounds 0.3 down to 0 frames.
        for (int i = 0; i < Math.Round(seconds / Frame); i++) Engine.Frame(Frame);
    }

    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Main skips blank lines, so words always has a first entry here. Anything other than
        // wait, tap or drag is read as button clicks separated by ';', run left to right; the
        // first click that throws stops the ones after it.
        if (words[0] == "wait") Wait(float.Parse(words[1]));
        else if (words[0] == "tap") Drag(0f);
        else if (words[0] == "drag") Drag(float.Parse(words[1]));
        else foreach (string click in line.Split(';')) Click(click.Trim());
    }

    /// <summary>Presses, moves the pointer dx pixels over five frames, and lets go.</summary>
    public static void Drag(float dx)
    {
        // The press gets a frame of its own, so Player sees the button go down at Centre before
        // any movement.
        Input.SetMouse(true, Centre);
        Engine.Frame(Frame);
        // With dx 0 the loop is skipped and press and release land on the same point, which is a
        // tap. For dx 100 the pointer steps to +20, +40, +60, +80 and +100.
        for (int i = 1; dx != 0f && i <= 5; i++)
        {
            Input.SetMouse(true, Centre + new Vector3(dx * i / 5f, 0f, 0f));
            Engine.Frame(Frame);
        }
        // Release happens at the final position, so the last movement also counts in the frame
        // that lets go.
        Input.SetMouse(false, Centre + new Vector3(dx, 0f, 0f));
        Engine.Frame(Frame);
    }

    /// <summary>A button: the public method on the scene's object of that type (or its GameObject), or GameData.Instance.</summary>
    public static object Click(string click)
    {
        // A click has the form "Type.Method value value…"; without a dot, dot is -1 and the
        // Substring below throws.
        string[] words = click.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int dot = words[0].IndexOf('.');
        string typeName = words[0].Substring(0, dot), methodName = words[0].Substring(dot + 1);
        // The type is looked up by its full name in the assembly that holds GameScene.
        Type type = typeof(GameScene).Assembly.GetType(typeName) ?? throw new Exception("no type " + typeName);
        // GameData is reached through its Instance. Any other type uses the first matching
        // component that FindAll returns, and inactive objects are included.
        object target = type == typeof(GameData) ? GameData.Instance : FindAll(type).FirstOrDefault() ?? throw new Exception("no " + typeName + " in the scene");
        string[] args = words.Skip(1).ToArray();
        // Methods are matched on the target's runtime type, by how many values were typed.
        MethodInfo method = Method(target.GetType(), methodName, args.Length);
        // When the component has no such method, GameObject's own public methods (for example
        // SetActive) are tried on its object.
        if (method == null && target is Component c)
        {
            target = c.gameObject;
            method = Method(typeof(GameObject), methodName, args.Length);
        }
        if (method == null) throw new Exception("no button " + words[0] + " with " + args.Length + " values");
        ParameterInfo[] ps = method.GetParameters();
        // Typed values fill the parameters in order, and any parameters left over take their
        // declared defaults.
        object[] values = ps.Select((p, i) => i < args.Length ? Value(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        object result = method.Invoke(target, values);
        // Return values are printed; collections other than strings are printed as a bracketed
        // list.
        if (method.ReturnType != typeof(void)) Console.WriteLine(words[0] + " = " + (result is System.Collections.IEnumerable list && !(result is string) ? "[" + string.Join(", ", list.Cast<object>()) + "]" : result));
        return result;
    }

    static MethodInfo Method(Type type, string name, int count)
    {
        // A method fits when it has at least count parameters and at most count required ones, so
        // M(int a, int b = 2) fits one or two values.
        return type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(m => m.Name == name && m.GetParameters().Length >= count && m.GetParameters().Count(p => !p.IsOptional) <= count);
    }

    static object Value(string text, Type type)
    {
        // Enum values are parsed by member name. Everything else is converted with the invariant
        // culture, so "0.5" parses the same whatever the system locale is.
        if (type.IsEnum) return Enum.Parse(type, text);
        return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    static IEnumerable<Component> FindAll(Type type)
    {
        // Passing true includes inactive objects, so hidden screens can still be clicked.
        return UnityEngine.Object.FindObjectsOfType<Component>(true).Where(c => type.IsInstanceOfType(c));
    }

    /// <summary>
    /// Climbs until the parent is "UI Root", which gives the screen a widget belongs to. Outside
    /// the UI it gives the topmost ancestor.
    /// </summary>
    static string RootName(Transform t)
    {
        while (t.parent != null && t.parent.name != "UI Root") t = t.parent;
        return t.name;
    }

    /// <summary>What the screen shows: the ball's state, every active label by screen, the store preview and the next obstacle ahead.</summary>
    public static string Screen()
    {
        GameManager manager = GameManager.Instance;
        Player player = manager.getPlayer();
        Dreamteck.Splines.SplineFollower follower = player.getFollower();
        // Pause takes precedence over game over, and game over over running.
        string state = manager.getGamePause() ? "paused" : manager.getGameOver() ? "over" : manager.getGameStart() ? "running" : "waiting";
        List<string> lines = new List<string>();
        // Endless mode outside version A is labelled LEVEL. The level is shown one higher than the
        // stored number, and speed reads 0 while the ball is not following.
        lines.Add(string.Format("  {0} {1} · level {2} · coins {3} · colour {4} · road {5} ({6}) at {7:P0} · ball {8} lane {9:F2} speed {10:F0}",
            manager.getGameMode() == GameMode.ENDLESS && !Platform.isVersionA() ? "LEVEL" : manager.getGameMode().ToString(), state, GameData.Instance.getLevelNum() + 1, GameData.Instance.getCoinNum(), manager.getColorNum(),
            manager.getRoadNum(), manager.getCurComputer().name, follower.followResult.percent, player.getShape(), follower.offset.x, player.FollowSpeed()));
        CameraController camera = UnityEngine.Object.FindObjectOfType<CameraController>();
        Channel channel = manager.getCurComputer().GetComponentInChildren<Channel>();
        TrailSkin01 trailSkin = player.GetComponentInChildren<TrailSkin01>();
        CustomTrailMesh trailMesh = UnityEngine.Object.FindObjectOfType<CustomTrailMesh>();
        Mesh ribbon = trailMesh.GetComponent<MeshFilter>().mesh;
        Vector3 ribbonAt = trailMesh.transform.position;
        // The ribbon's z range comes from its first and last vertex added to the trail object's z.
        // A trail tint is shown only when the player carries a TrailSkin01.
        lines.Add(string.Format("  camera lane {0:F2}{1}{2} · channel effects {3} · ribbon z {4:F1} to {5:F1}{6}",
            camera.transform.position.x, camera.speed_effect.isPlaying ? " · speed effect" : "", camera.die_effect.isPlaying ? " · death effect" : "",
            channel.effect1.gameObject.activeSelf ? "on" : "off", ribbonAt.z + ribbon.vertices[0].z, ribbonAt.z + ribbon.vertices[ribbon.vertices.Length - 1].z,
            trailSkin == null ? "" : " · trail " + trailSkin.GetComponentsInChildren<TrailRenderer>()[0].material.colors.GetValueOrDefault("_TintColor")));
        // Only active widgets are listed, one line per screen root.
        foreach (IGrouping<string, UIWidget> screen in UnityEngine.Object.FindObjectsOfType<UIWidget>(false).GroupBy(w => RootName(w.transform)))
        {
            List<string> parts = new List<string>();
            foreach (UIWidget w in screen)
            {
                // Labels show their name and text. The sprite named Progress shows its fill as a
                // percentage (0.456 becomes 46%), and other sprites show only when they name a
                // sprite.
                if (w is UILabel l) parts.Add(l.name + " " + l.text);
                else if (w is UISprite s && s.name == "Progress") parts.Add("progress " + Math.Round(s.fillAmount * 100) + "%");
                else if (w is UISprite s2 && s2.spriteName != null) parts.Add(s2.name + " [" + s2.spriteName + "]");
            }
            // Identical entries are merged, so two "Title REVIVE" parts print once with ×2.
            lines.Add("  " + screen.Key + ": " + string.Join(" · ", parts.GroupBy(p => p).Select(g => g.Count() > 1 ? g.Key + " ×" + g.Count() : g.Key)));
        }
        // The store line is added only when a NewStoreView is found.
        NewStoreView store = UnityEngine.Object.FindObjectOfType<NewStoreView>();
        if (store != null)
        {
            Trail mesh = store.mesh_trail;
            string trail = mesh.gameObject.activeSelf ? "mesh trail " + mesh.GetComponent<MeshRenderer>().material.mainTexture + " " + mesh.GetComponent<MeshRenderer>().material.color : "particle trail " + string.Join(",", store.trail_parent.GetComponentsInChildren<ParticleSystem>().Select(p => p.name));
            lines.Add("  Store: ball " + string.Join(",", store.ball_parent.GetComponentsInChildren<Skin>().Select(s => s.name)) + " · " + trail);
        }
        lines.Add("  " + Ahead(player.transform.position));
        return string.Join("\n", lines);
    }

    static string Ahead(Vector3 ball)
    {
        List<Component> obstacles = new List<Component>();
        obstacles.AddRange(UnityEngine.Object.FindObjectsOfType<Gate>(false));
        obstacles.AddRange(UnityEngine.Object.FindObjectsOfType<Door>(false));
        obstacles.AddRange(UnityEngine.Object.FindObjectsOfType<Diamond>(false));
        // Obstacles count as ahead only when they are more than 0.5 past the ball: with the ball
        // at z 10, a gate at 10.4 is skipped and one at 12 prints "ahead 2.0".
        Component next = obstacles.Where(o => o.transform.position.z > ball.z + 0.5f).OrderBy(o => o.transform.position.z).FirstOrDefault();
        if (next == null) return "ahead: nothing";
        string where = "ahead " + (next.transform.position.z - ball.z).ToString("F1") + ": ";
        // The door's gap centre is read from the parent that the Door object sits under.
        if (next is Door door) return where + "door, gap centred at " + door.transform.parent.localPosition.x.ToString("F2");
        if (next is Diamond) return where + "diamond at " + next.transform.localPosition.x.ToString("F2");
        // Every gate in the nearest gate's row is listed, giving its x, its shape and whether it
        // is special.
        return where + "gates " + string.Join(" ", next.transform.parent.GetComponentsInChildren<Gate>().Select(g => "[" + g.transform.localPosition.x.ToString("F2") + " " + g.getShape() + (g.IsSpecial() ? " special" : "") + "]"));
    }
}
