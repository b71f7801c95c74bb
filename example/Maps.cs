/*
 * Registers one scene per map name plus "Training Area", each built in code by Map when it loads.
 * The arena's size grows with the variant index, and a game state machine's spawn-point groups are
 * laid out on rings around the centre. Map also adds the lives, player overview and spectating
 * HUDs and variant-specific props. The training path sets the debug flags and adds a network
 * starter. The spawning state captured inside the GameMachine callback is what the overview HUD
 * receives, so it holds a value only if that callback has run before the HUD is wired.
 */
using PurrNet.Prediction;
using UnityEngine;
using UnityEngine.SceneManagement;

// G2: the map scenes the MapDatabase lists and the "Training Area".
public static partial class Host
{
    static readonly string[] mapNames = { "Mines", "Foundry", "Ruins" };

    static partial void RegisterG2()
    {
        // v copies i so each lambda keeps its own index; capturing the for-loop variable itself
        // would give every scene the final value of i.
        for (int i = 0; i < mapNames.Length; i++) { int v = i; SceneManager.RegisterScene(mapNames[v], () => Map(v, false)); }
        // Training reuses variant 0's arena and flags the build as training.
        SceneManager.RegisterScene("Training Area", () => Map(0, true));
    }

    // Points on a ring around the centre, facing it.
    static void Ring(Transform parent, int n, float r, float y, float turn = 0)
    {
        for (int i = 0; i < n; i++)
        {
            // Angle of point i in radians; turn shifts every point by a fraction of one step, e.g.
            // n = 4 and turn = .5 put the first point at 45°.
            float a = (i + turn) * Mathf.PI * 2 / n;
            // Existing children are reused in order and only the missing ones are created, so
            // rebuilding a group keeps its objects.
            var t = (parent.childCount > i ? parent.GetChild(i) : Go(parent.gameObject, "Spawn " + i).transform);
            t.position = new Vector3(Mathf.Cos(a) * r, y, Mathf.Sin(a) * r);
            // Faces from the point back toward the origin along the horizontal plane.
            t.rotation = Quaternion.LookRotation(new Vector3(-t.position.x, 0, -t.position.z));
        }
    }

    static GameObject Place(string prefab, Vector3 pos) => UnityEngine.Object.Instantiate(prefabs[prefab], pos, Quaternion.identity);

    static void Map(int variant, bool training)
    {
        SceneBasics(true);
        var dbg = debug;
        if (training)
        {
            dbg.DontWaitForPlayers = dbg.DontEndGame = true;
            var nm = Network(false);
            var starter = new GameObject("Network Starter").AddComponent<NetworkStarter>();
            Set(starter, "_networkManager", nm); Set(starter, "_steamTransport", nm.GetComponent<PurrNet.Steam.SteamTransport>());
        }
        new GameObject("Prediction Manager").AddComponent<PredictionManager>();

        // Half-width of the arena: 16, 20 and 24 for variants 0, 1 and 2, which also scales every
        // spawn ring radius below.
        float s = 16 + 4 * variant;
        int ground = LayerMask.NameToLayer("Ground");
        Box("Floor", new Vector3(0, 19.5f, 0), new Vector3(2 * s, 1, 2 * s), ground);
        for (int i = 0; i < 4; i++)
        {
            // Direction i turns forward in 90° steps. Each wall sits s out along it, 1 thick on
            // that axis and 2s long on the other, e.g. d = (0,0,1) gives size (2s, 4, 1).
            var d = Quaternion.Euler(0, 90 * i, 0) * Vector3.forward;
            Box("Wall " + i, d * s + Vector3.up * 22, new Vector3(Mathf.Abs(d.x) + Mathf.Abs(d.z) * 2 * s, 4, Mathf.Abs(d.z) + Mathf.Abs(d.x) * 2 * s), ground);
        }
        // A wide trigger on the DeathTrigger layer, far below the floor, for anything that falls
        // off.
        Box("Death Zone", new Vector3(0, 5, 0), new Vector3(500, 2, 500), LayerMask.NameToLayer("DeathTrigger")).GetComponent<Collider>().isTrigger = true;
        // Only variant 1 (Foundry in mapNames order) gets this small trigger on the Flame Trigger
        // layer, placed in one quadrant just above the floor.
        if (variant == 1)
            Box("Lava", new Vector3(s / 3, 20.1f, -s / 3), new Vector3(3, .4f, 3), LayerMask.NameToLayer("Flame Trigger")).GetComponent<Collider>().isTrigger = true;

        SpawningStructuresAndPlayersState spawning = null;
        // The callback gets the machine object and its spawning state. Counts scale with the
        // variant, e.g. variant 2 gets 9 ore and 5 mushrooms.
        var gm = GameMachine(false, (g, sp) =>
        {
            spawning = sp;
            Set(sp, "smelterPrefabs", smelters); Set(sp, "orePrefabs", ores); Set(sp, "mushroomPrefabs", mushrooms); Set(sp, "structurePrefabs", structures);
            Set(sp, "oreCount", 5 + 2 * variant); Set(sp, "mushroomCount", 3 + variant); Set(sp, "playerLives", 3); Set(sp, "_destroyOnDisconnect", true);
            // Players are offset half a step, so with four points each they sit at 45° between the
            // smelter angles of the next ring.
            Ring(g.transform.Find("Spawn Points/Players"), 4, s * .75f, 21, .5f);
            Ring(g.transform.Find("Spawn Points/smelter"), 4, s * .5f, 20);
            Ring(g.transform.Find("Spawn Points/structure"), 5, s * .3f, 20, .25f);
            Ring(g.transform.Find("Spawn Points/ore"), 10, s * .6f, 20.3f, .3f);
            Ring(g.transform.Find("Spawn Points/mushroom"), 8, s * .85f, 20.3f, .1f);
        });
        // Found after GameMachine returns and passed to the overview HUD as its round-running
        // state.
        var round = gm.GetComponentInChildren<RoundRunningState>();

        var lives = Canvas(null, "Lives HUD").gameObject;
        var lh = lives.AddComponent<LivesHud>();
        var hud = Off(lives, "HUD");
        Set(lh, "_hud", hud); Set(lh, "_lives", new[] { Go(hud, "Life 1"), Go(hud, "Life 2"), Go(hud, "Life 3") });

        var overview = Canvas(null, "Player Overview").gameObject;
        var po = overview.AddComponent<PlayerOverviewHud>();
        // spawning is whatever the GameMachine callback stored; it stays null unless that callback
        // ran before GameMachine returned.
        Set(po, "_state", spawning); Set(po, "_roundRunningState", round); Set(po, "_hud", Off(overview, "HUD"));
        Set(po, "_parent", Go(overview, "HUD/List").transform); Set(po, "_prefab", HudEntry());

        var spec = new GameObject("Spectating Manager");
        var sm = spec.AddComponent<SpectatingManager>();
        var sh = Off(Canvas(spec, "HUD").gameObject);
        var buttons = Go(sh, "Buttons");
        // The buttons call SpectatingManager methods by name, kept in step through nameof.
        Button(buttons, "Previous", sm, nameof(SpectatingManager.PreviousPlayer));
        Button(buttons, "Next", sm, nameof(SpectatingManager.NextPlayer));
        Set(sm, "spectateButtons", buttons); Set(sm, "spectateSettings", Button(sh, "Settings").gameObject);
        Set(sm, "spectateQuit", Button(sh, "Quit").gameObject); Set(sm, "machine", gm.GetComponent<PurrNet.Prediction.StateMachine.PredictedStateMachine>());
        Set(sm, "spectateText", Text(sh, "Text"));

        if (training)
        {
            for (int i = 0; i < 3; i++) Place("Training Dummy", new Vector3(-6 + 3 * i, 20, -10));
            Place("Slime", new Vector3(8, 20, -10));
            Place("Bouncy Mushroom", new Vector3(-10, 20, 0));
            for (int i = 0; i < 3; i++) Place("Slime Ball", new Vector3(-8 + i, 20.3f, -8));
        }
        else if (variant == 0)
            for (int i = 0; i < 3; i++) Place("Bouncy Mushroom", Quaternion.Euler(0, 120 * i, 0) * Vector3.forward * s * .9f + Vector3.up * 20);
        else if (variant == 2)
            for (int i = 0; i < 2; i++) Place("Slime", new Vector3(i * 10 - 5, 20, s * .9f));
    }

    static PlayerHudEntry hudEntry;
    /// <summary>
    /// Built once and cached in hudEntry; later calls return the same component while it exists, so
    /// every map shares one entry prefab.
    /// </summary>
    static PlayerHudEntry HudEntry()
    {
        if (hudEntry) return hudEntry;
        var g = GameObject.NewPrefab("Player Hud Entry");
        hudEntry = g.AddComponent<PlayerHudEntry>();
        Set(hudEntry, "_playerName", Text(g, "Name"));
        Set(hudEntry, "_lives", new[] { Go(g, "Life 1"), Go(g, "Life 2"), Go(g, "Life 3") });
        return hudEntry;
    }
}
