/*
 * Runs the game headless. Start rebuilds assets and scenes and begins loading a scene, and Frame
 * advances the engine one fixed tick, then undoes inputs that were meant to last only that tick.
 * Main feeds one queue from an optional script file and from console input. Between frames it runs
 * queued commands until a wait is pending, then steps and sleeps to keep pace with real time. `as`
 * runs a command on a joined client by pointing EngineLoop.instance at that client for the
 * duration of the call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Entry point: sets up the engine's part, runs the loop at 60 fps and takes console commands between frames.
public static partial class Host
{
    /// <summary>
    /// A fixed step of about 16.7 ms per frame.
    /// </summary>
    public const float Dt = 1 / 60f;

    // Fresh start (also for tests): every object destroyed, assets and scenes rebuilt, the given scene loaded.
    public static void Start(string scene = "Main Menu")
    {
        // The engine is reset and prefabs and clients are cleared first, so a second Start keeps
        // nothing from the first.
        EngineLoop.Reset();
        prefabs.Clear();
        clients.Clear();
        EngineLoop.Build(() => { BuildData(); BuildG2(); BuildPlayer(); Managers(); });
        RegisterScenes();
        SceneManager.LoadSceneAsync(scene);
        // One frame is stepped after the load is requested, so the engine has started processing
        // the load before Start returns.
        EngineLoop.Frame(Dt);
    }

    public static void Run(float seconds)
    {
        // The 1e-4 tolerance absorbs float drift. Run(1) adds Dt sixty times, and t can end
        // slightly under 1; without the tolerance a 61st frame would run. The loop also stops as
        // soon as quit is requested.
        for (float t = 0; t < seconds - 1e-4f && !EngineLoop.quitRequested; t += Dt) Frame();
    }

    /// <summary>
    /// Actions that were tapped or looked this frame; each is reset after the next Frame.
    /// </summary>
    static readonly List<InputAction> released = new();
    public static void Frame()
    {
        EngineLoop.Frame(Dt);
        // Pitch and Yaw are value axes, so they are set back to 0 instead of released.
        foreach (var a in released) if (a.name is "Pitch" or "Yaw") a.SetValue(0); else a.Release();
        released.Clear();
    }

    static InputAction Find(string key) =>
        input.FindActionMap("Player").FindAction(actionKeys.FirstOrDefault(k => k.Value == key.ToLowerInvariant()).Key ?? key);

    // press/release an action (by name or its key) or a keyboard key; tap = press for one frame.
    public static void Key(string key, bool down, bool tap = false)
    {
        var a = Find(key);
        if (a != null)
        {
            if (down) a.Press(); else a.Release();
            // An action tap is released only after the next Frame, which the caller must run.
            if (tap) released.Add(a);
            return;
        }
        var k = Keyboard.current[key];
        if (down) k.Press(); else k.Release();
        // A keyboard tap, unlike an action tap, steps a frame inside Key itself before releasing.
        if (tap) { Frame(); k.Release(); }
    }

    public static void Look(float dx, float dy)
    {
        Action("Yaw").SetValue(dx); Action("Pitch").SetValue(dy);
        // Both axes hold their values for one frame only; Frame then sets them back to 0.
        released.Add(Action("Yaw")); released.Add(Action("Pitch"));
    }

    public static IEnumerable<GameObject> Live() => GameObject.allLive.Where(g => g.activeInHierarchy);

    /// <summary>
    /// Builds the full hierarchy path, for example "Menu/Pages/Play/Quit" for a button named Quit
    /// three levels down.
    /// </summary>
    public static string Path(Transform t) => t.parent ? Path(t.parent) + "/" + t.name : t.name;

    // Clicks an active, interactable button by its path (or the end of it), as the pointer would.
    public static bool Click(string path)
    {
        // A full path or any suffix that starts after a slash matches, so "Play/Quit" matches
        // "Menu/Pages/Play/Quit" but "uit" does not. The first match in Live order wins.
        var b = Live().Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b && b.IsInteractable() &&
            (Path(b.transform) == path || Path(b.transform).EndsWith("/" + path)));
        if (!b) return false;
        return EventSystem.Click(b.gameObject);
    }

    // Drags a slider or picks a dropdown option by its path (or the end of it), as the pointer would.
    public static bool Slide(string path, float value)
    {
        // A slider is checked before a dropdown. The call fails when there is no current
        // EventSystem, even if a control was found.
        var g = Live().FirstOrDefault(g => (g.GetComponent<Slider>() || g.GetComponent<TMP_Dropdown>()) && (Path(g.transform) == path || Path(g.transform).EndsWith("/" + path)));
        if (!g || EventSystem.current == null) return false;
        // The dropdown index is truncated, so 1.7 selects option 1.
        if (g.GetComponent<Slider>() is { } s) s.value = value; else g.GetComponent<TMP_Dropdown>().value = (int)value;
        return true;
    }

    // Types into the chat: opens it if closed, fills the focused field (a joined instance's own HUD is not on the host's screen),
    // sends with Enter.
    public static void Type(string text)
    {
        // Only a focused input field whose own active flag is set counts.
        TMP_InputField Field() => GameObject.allLive.Select(g => g.GetComponent<TMP_InputField>()).FirstOrDefault(f => f && f.isFocused && f.gameObject.activeSelf);
        var f = Field();
        // If no field is focused, ToggleTyping is tapped and a frame stepped to open the chat,
        // then the search runs again. If there is still no field, nothing is typed.
        if (!f) { Key("ToggleTyping", true, true); Frame(); f = Field(); }
        if (!f) return;
        f.text = text;
        // The second tap sends the text, and the Frame lets its queued release happen.
        Key("ToggleTyping", true, true);
        Frame();
    }

    public static string Screen()
    {
        var w = new StringWriter();
        w.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        // Players are listed twice: positions first, then their looks.
        foreach (var p in PlayerManager.players.Values) if (p) w.WriteLine($"player {p.currentState.username} at {p.transform.position}");
        foreach (var p in PlayerManager.players.Values) if (p) w.WriteLine($"player {p.currentState.username} looks: {Looks(p.GetComponent<PlayerCosmetics>())}");
        foreach (var g in Live().Where(g => Seen(g.transform)))
        {
            if (g.GetComponent<TMP_Text>() is { } t && !string.IsNullOrEmpty(t.text)) w.WriteLine($"{Path(g.transform)}: {t.text}");
            // Values are shown with at most two decimals, so 15 prints "[15]" and 0.5 prints
            // "[0.5]".
            if (g.GetComponent<Slider>() is { } s) w.WriteLine($"{Path(g.transform)}: [{s.value:0.##}]");
            if (g.GetComponent<TMP_Dropdown>() is { options.Count: > 0 } d) w.WriteLine($"{Path(g.transform)}: <{d.options[d.value].text}>");
            if (g.transform.parent is { name: "Effects" }) w.WriteLine($"{Path(g.transform)}: effect on");
            // Lives are counted as active children whose names start with "Life", on any object
            // that has a "Life 1" child.
            if (g.transform.Find("Life 1")) w.WriteLine($"{Path(g.transform)}: lives {g.transform.Cast<Transform>().Count(c => c.name.StartsWith("Life") && c.gameObject.activeSelf)}");
        }
        // Only sources that are playing with a volume above 0 are listed.
        w.WriteLine("playing: " + string.Join(", ", Live().SelectMany(g => g.GetComponents<AudioSource>()).Where(a => a.isPlaying && a.volume > 0).Select(a => a.clip.name)));
        // Voice state is shown only for the local player's own object.
        if (PlayerManager.players.Values.FirstOrDefault(p => p && p.isOwner) is { } me) w.WriteLine("voice: " + (me.GetComponent<PurrNet.Voice.PurrVoicePlayer>().muted ? "muted" : "on"));
        return w.ToString();
    }

    // Shown unless a CanvasGroup above it is faded out.
    static bool Seen(Transform t) => !t || (t.GetComponent<CanvasGroup>() is not { alpha: 0 } && Seen(t.parent));

    // What others see of a player: body, colour (a material's, or a recoloured body's tint), eyes, mouth, hat.
    static string Looks(PlayerCosmetics c)
    {
        var (body, block) = (Get<SkinnedMeshRenderer>(c, "observerBody"), new MaterialPropertyBlock());
        body.GetPropertyBlock(block);
        // The tint is found by matching the body's "_ReColor" property-block colour against each
        // colour entry's overrideColor.
        var tint = Array.Find(cosmeticsData.colorData, d => d.overrideColor.Equals(block.GetColor("_ReColor"))).id;
        // A "ReColor" material shows the tint id, or "untinted" when that id is null. Other
        // materials lose their "Player " prefix. Repeated names are merged and joined with "/".
        var colour = string.Join("/", body.sharedMaterials.Select(m => m.name == "ReColor" ? tint ?? "untinted" : m.name.Replace("Player ", "")).Distinct());
        string M(string f) => Get<SkinnedMeshRenderer>(c, f).sharedMaterials[0].name;
        // Hats are listed by the names of the hat parent's children, and a missing lip-sync preset
        // shows as "none".
        return $"{body.sharedMesh.name} body in {colour}, {M("observerEyes")}, {M("observerMouth")} (lip sync {Get<PurrNet.Voice.LipSync.PurrLipSyncSprite>(c, "purrLipSyncSprite")._materialPreset?.name ?? "none"}), {string.Join(" ", c.observerHatParent.Cast<Transform>().Select(h => h.name))}";
    }

    /// <summary>
    /// Simulated seconds left before the next queued command may run; commands run only while this
    /// is at or below 0.
    /// </summary>
    static float waiting;
    public static void Command(string line)
    {
        var p = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with '#' are skipped.
        if (p.Length == 0 || p[0].StartsWith('#')) return;
        var arg = p.Length > 1 ? p[1] : "";
        // Numbers are parsed with the invariant culture, so "0.5" reads the same under any locale.
        float F(int i) => float.Parse(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries)[i], CultureInfo.InvariantCulture);
        switch (p[0])
        {
            case "press": Key(arg, true); break;
            case "release": Key(arg, false); break;
            // tap and look set a tiny wait, so exactly one frame runs before the next command:
            // 1e-4 minus one Dt is below 0.
            case "tap": Key(arg, true, true); waiting = 1e-4f; break;
            case "look": Look(F(0), F(1)); waiting = 1e-4f; break;
            case "click": if (!Click(arg)) Console.WriteLine("no button: " + arg); break;
            case "type": Type(arg); break;
            // The last word is the value and everything before it is the path, so "slide
            // Pages/Audio/Master 80" sets that slider to 80, and the path may contain spaces.
            case "slide": if (!Slide(arg[..arg.LastIndexOf(' ')], F(arg.Split(' ').Length - 1))) Console.WriteLine("no slider: " + arg); break;
            case "overlay": SteamManager.SetOverlay(arg == "on"); break;
            case "mics": PurrNet.Voice.AudioDevices.SetDevices(arg.Split(',', StringSplitOptions.RemoveEmptyEntries)); break;
            // An empty argument passes null, so Join uses our own version. After a successful Join
            // the count already includes the new client, so the first join prints "joined as 2",
            // which is the number `as` expects.
            case "join": var c = Join(arg == "" ? null : arg, true); Console.WriteLine(c.playerModule.localPlayerId.HasValue ? $"joined as {clients.Count + 1}" : "not joined"); break;
            case "as": As(arg); break;
            // wait 0.5 lets about 30 frames run before the next command.
            case "wait": waiting = F(0); break;
            case "screen": Console.Write(Screen()); break;
            case "quit": Application.Quit(); break;
            default: Console.WriteLine("commands: press|release|tap <action|key>, look <dx> <dy>, click <path>, slide <path> <value>, type <text>, overlay on|off, mics <a,b>, join [version], as <n> <keyboard command>, wait <s>, screen, quit"); break;
        }
    }

    // `as <n> <command>`: a keyboard command (press, release, tap, look, type) on joined instance n's own keyboard.
    static void As(string arg)
    {
        // All three parts are required, so "as 2 tap" with nothing after it is rejected.
        var p = arg.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        // Numbering starts at 2 for the first joined client, which is clients[0]. Numbers below 2
        // or past the list give null.
        var nm = p.Length == 3 && int.TryParse(p[0], out int n) && n >= 2 && n - 2 < clients.Count ? clients[n - 2] : null;
        if (!nm) { Console.WriteLine("no joined instance: " + arg); return; }
        if (p[1] is not ("press" or "release" or "tap" or "look" or "type")) { Console.WriteLine("as <n> press|release|tap|look|type ..."); return; }
        EngineLoop.instance = nm;
        // finally puts input back on the host even when the command throws.
        try { Command(p[1] + " " + p[2]); } finally { EngineLoop.instance = null; }
    }

    public static void Main(string[] args)
    {
        // The queue is shared by the console-reader thread and the main loop.
        var lines = new BlockingCollection<string>();
        var scene = "Main Menu";
        for (int i = 0; i < args.Length; i++)
            if (args[i] == "--script") foreach (var l in File.ReadAllLines(args[++i])) lines.Add(l);
            else scene = args[i];
        // At the end of console input "quit" is queued, so piped input ends the run. The thread is
        // a background thread, so it does not keep the process alive.
        new Thread(() => { for (string l; (l = Console.ReadLine()) != null;) lines.Add(l); lines.Add("quit"); }) { IsBackground = true }.Start();
        PurrNet.Voice.AudioDevices.SetDevices("Default Microphone");
        Start(scene);
        var clock = Stopwatch.StartNew();
        long frames = 0;
        while (!EngineLoop.quitRequested)
        {
            // TryTake does not block, so frames keep running when the queue is empty.
            while (waiting <= 0 && lines.TryTake(out var l))
            {
                try { Command(l); } catch (Exception e) { Console.WriteLine(e.Message); }
                // The loop returns at once on quit, without stepping another frame.
                if (EngineLoop.quitRequested) return;
            }
            Frame();
            waiting -= Dt;
            // frames * Dt * 1000 is the simulated time in milliseconds. When it is ahead of the
            // wall clock the loop sleeps the difference: at frame 60 (1000 ms) with 900 ms elapsed
            // it sleeps 100 ms. When behind, frames run back to back.
            if (++frames * Dt * 1000 > clock.ElapsedMilliseconds) Thread.Sleep((int)(frames * Dt * 1000 - clock.ElapsedMilliseconds));
        }
    }
}
