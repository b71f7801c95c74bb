/*
 * Builds the Main Menu and Lobby scenes in code, the objects each scene starts with, the
 * persistent audio and loading-screen managers, and the network side. RegisterScenes registers
 * each scene builder under its scene name. MainMenu and Lobby both start with SceneBasics, and
 * Lobby adds the network manager, the game state machine, a ready-up shrine, a sign and the
 * wardrobe. Network returns NetworkManager.main when one exists, so the first scene to call it
 * fixes the transport. Join builds a client, steps frames until it gets a player id or gives up,
 * and records accepted clients for Program's `as` command.
 */
using System;
using System.Collections.Generic;
using PurrLobby;
using PurrNet;
using PurrNet.Prediction;
using PurrNet.Prediction.StateMachine;
using PurrNet.Steam;
using PurrNet.Transports;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The "Main Menu" and "Lobby" scenes, the objects every scene holds, and the managers that live across scenes.
public static partial class Host
{
    static void RegisterScenes()
    {
        UnityEngine.SceneManagement.SceneManager.RegisterScene("Main Menu", MainMenu);
        UnityEngine.SceneManagement.SceneManager.RegisterScene("Lobby", Lobby);
        // The remaining scenes come from RegisterG2.
        RegisterG2();
    }

    // Built once at start, kept across scenes: audio, music, ambience, loading screen.
    static void Managers()
    {
        var m = new GameObject("Managers");
        // DontDestroyOnLoad keeps Managers and its children alive when scenes change.
        UnityEngine.Object.DontDestroyOnLoad(m);
        var audio = m.AddComponent<AudioManager>();
        audio.sounds = sounds;
        var music = Add<MusicManager>(m, "Music");
        var src = Add<AudioSource>(music.gameObject);
        src.loop = true;
        // The music source loops, starts at volume 0.5 and fades at speed 1, with random timing
        // bounds of 30 and 90.
        Set(music, "musicAudioSource", src); Set(music, "defaultMusicVolume", .5f); Set(music, "fadeSpeed", 1f);
        Set(music, "minRandomTime", 30f); Set(music, "maxRandomTime", 90f);
        Set(music, "menuMusic", Clip("Menu Music", 120)); Set(music, "lobbyMusic", Clip("Lobby Music", 120));
        Set(music, "randomMusic", new[] { Clip("Battle Music 1", 150), Clip("Battle Music 2", 150) });
        var amb = Add<AmbienceManager>(m, "Ambience");
        // The Main Menu and Training Area entries have no clip. Only the lobby gets an ambience
        // clip here.
        var ambs = new List<AmbienceManager.SceneAmbience> { new() { sceneName = "Lobby", audioClip = Clip("Lobby Ambience", 60) },
            new() { sceneName = "Main Menu" }, new() { sceneName = "Training Area" } };
        // When mapDatabase is unset, an empty array is used, so no map entries are added.
        // Otherwise each map gets a "<map> Ambience" clip.
        foreach (var map in mapDatabase ? mapDatabase.maps : new string[0])
            ambs.Add(new() { sceneName = map, audioClip = Clip(map + " Ambience", 60) });
        var ambSrc = Add<AudioSource>(amb.gameObject);
        ambSrc.loop = true;
        Set(amb, "sceneAmbiences", ambs.ToArray()); Set(amb, "ambienceSource", ambSrc);

        var l = Canvas(null, "Loading Screen");
        var ls = l.gameObject.AddComponent<LoadingScreen>();
        var screen = Go(l.gameObject, "Screen");
        // The loading screen's canvas, screen, fade group, content and text are passed to
        // LoadingScreen by field name.
        Set(ls, "_canvas", l); Set(ls, "_screen", screen.transform); Set(ls, "_group", Add<CanvasGroup>(screen));
        Set(ls, "_content", Go(screen, "Content").transform); Set(ls, "_text", Text(screen, "Content/Text"));
    }

    // Objects every scene has: main camera, event system, debug tools (G2's maps use this too).
    public static DebugTools debug;
    public static GameObject SceneBasics(bool networked)
    {
        var cam = new GameObject("Main Camera");
        cam.AddComponent<Camera>(); cam.AddComponent<MainCamera>(); cam.AddComponent<Unity.Cinemachine.CinemachineBrain>();
        // The camera starts one unit above spawn.
        cam.transform.position = spawn + Vector3.up;
        var es = new GameObject("EventSystem");
        es.AddComponent<EventSystem>(); es.AddComponent<DisableUIWithSteamOverlay>();
        // debug is replaced by each call, so it always refers to the newest scene's tools.
        // GameMachine writes to it, so SceneBasics must run before GameMachine.
        debug = new GameObject("Debug Tools").AddComponent<DebugTools>();
        if (networked)
        {
            // Only networked scenes get these two. MainMenu adds LocalLoadingScreenFinishEvent
            // instead.
            new GameObject("Player Names Database").AddComponent<PlayerNamesDatabase>();
            new GameObject("Loading Screen Finish Event").AddComponent<LoadingScreenFinishEvent>();
        }
        return cam;
    }

    // A tab button under parent/Tabs and its page under parent/Pages (inactive until selected).
    public static GameObject Tab(GameObject parent, string name)
    {
        var b = Button(parent, "Tabs/" + name);
        // Tabs receives a TabGroup on each call, and tabs are added under it in call order.
        Add<TabGroup>(b.transform.parent.gameObject);
        var page = Off(parent, "Pages/" + name);
        // The button is linked to its page through TabButton.tab.
        b.gameObject.AddComponent<TabButton>().tab = page;
        return page;
    }

    // The Audio / Controls / Graphics options tabs (main menu settings and the pause menu).
    static void Options(GameObject parent)
    {
        var audio = Tab(parent, "Audio");
        var ao = audio.AddComponent<AudioOptions>();
        Set(ao, "audioMixer", new AudioMixer());
        var volumes = new List<AudioOptions.VolumeType>();
        foreach (var k in new[] { "Master", "SFX", "Music", "Ambience", "Voices" })
        {
            // Each volume slider runs 0 to 100 from 50 and calls AudioOptions' "Set" + name +
            // "Volume", for example SetSFXVolume. Its value text is "<name>/Value".
            var s = Slider(audio, k, 0, 100, 50);
            On(s, ao, "Set" + k + "Volume");
            volumes.Add(new() { volumeKey = k, volumeSlider = s, volumeSliderText = Text(audio, k + "/Value").gameObject.AddComponent<SliderText>() });
        }
        Set(ao, "volumes", volumes.ToArray());
        var ptt = Add<TMP_Dropdown>(audio, "Push To Talk");
        // Option 0 is voice activation and option 1 is push to talk.
        ptt.AddOptions(new List<string> { "Voice Activation", "Push To Talk" });
        var mics = Add<TMP_Dropdown>(audio, "Microphone");
        On(mics, ao, nameof(AudioOptions.SetMicrophone));
        Set(ao, "pushToTalkDropdown", ptt); Set(ao, "microphonesDropdown", mics);
        // The audio page wakes with its scene or player, as a page held active and hidden at Start would: saved settings apply from the start.
        var hide = audio.transform.root.gameObject.AddComponent<HideAtStart>();
        // This walks from the audio page up to the root. It activates every inactive object on the
        // way, starting with the page that Tab left inactive, and records each one in
        // HideAtStart's list.
        for (var t = audio.transform; t; t = t.parent)
            if (!t.gameObject.activeSelf) { hide.objects.Add(t.gameObject); t.gameObject.SetActive(true); }

        var controls = Tab(parent, "Controls");
        var co = controls.AddComponent<ControlsOptions>();
        // Sensitivity runs 1 to 100 and starts at 15.
        var sens = Slider(controls, "Camera Sensitivity", 1, 100, 15);
        On(sens, co, nameof(ControlsOptions.SetCameraSensitivity));
        Set(co, "cameraSensitivitySlider", sens); Set(co, "cameraSensitivitySliderText", Text(controls, "Camera Sensitivity/Value").gameObject.AddComponent<SliderText>());

        var graphics = Tab(parent, "Graphics");
        var go = graphics.AddComponent<GraphicsOptions>();
        // FOV runs 60 to 110 from 75, and camera bobbing runs 0 to 1 from 0. Only the FOV slider
        // gets a value text.
        var fov = Slider(graphics, "FOV", 60, 110, 75);
        On(fov, go, nameof(GraphicsOptions.SetFOV));
        var bob = Slider(graphics, "Camera Bobbing", 0, 1, 0);
        On(bob, go, nameof(GraphicsOptions.SetCameraBob));
        Set(go, "fovSlider", fov); Set(go, "fovSliderText", Text(graphics, "FOV/Value").gameObject.AddComponent<SliderText>()); Set(go, "cameraBobSlider", bob);
    }

    static void MainMenu()
    {
        // The menu is not networked, so there is no player names database here.
        SceneBasics(false);
        new GameObject("Loading Finish").AddComponent<LocalLoadingScreenFinishEvent>();
        var canvas = Canvas(null, "Menu");
        Set(canvas.gameObject.AddComponent<MainCameraFinder>(), "_canvas", canvas);
        var ui = canvas.gameObject;

        var play = Tab(ui, "Play");
        // Play is the one page shown at first; the Settings and Credits pages stay inactive until
        // their tabs are chosen.
        play.SetActive(true);
        Scene(Button(play, "Play Online"), "Lobby", "Starting lobby...");
        Scene(Button(play, "Training"), "Training Area", "Loading training area...");
        // Quit calls QuitGame on a QuitGameButton placed on the Play page.
        Button(play, "Quit", Add<QuitGameButton>(play), nameof(QuitGameButton.QuitGame));
        Options(Tab(ui, "Settings"));
        Text(Tab(ui, "Credits"), "Text", "Bladesmiths");

        var views = Go(ui, "Messages");
        var vm = views.AddComponent<ViewManager>();
        View V(string n, string text)
        {
            // Each message is an inactive view under Messages with its text and an OK button that
            // deactivates the view.
            var v = Off(views, n).AddComponent<EmptyView>();
            Text(v.gameObject, "Text", text);
            Button(v.gameObject, "OK", v.gameObject, "SetActive", false);
            return v;
        }
        var trigger = views.AddComponent<MenuMessageTrigger>();
        // The trigger holds the view root, the manager and one view per message: kicked, banned,
        // shutdown, offline and version mismatch.
        Set(trigger, "_viewRoot", views.transform); Set(trigger, "_viewManager", vm);
        Set(trigger, "_kicked", V("Kicked", "You were kicked from the lobby."));
        Set(trigger, "_banned", V("Banned", "You are banned from this lobby."));
        Set(trigger, "_shutdown", V("Shutdown", "The host closed the lobby."));
        Set(trigger, "_offline", V("Offline", "Could not connect to the lobby."));
        Set(trigger, "_versionMismatch", V("Version Mismatch", "Your game version does not match the host's."));
    }

    static void Scene(Button b, string scene, string message)
    {
        // The click handler loads the named scene and shows the given loading message.
        var l = b.gameObject.AddComponent<LoadSceneFromUI>();
        Set(l, "_sceneName", scene); Set(l, "_loadingMessage", message);
        On(b, l, nameof(LoadSceneFromUI.LoadScene));
    }

    static GameObject Box(string name, Vector3 pos, Vector3 size, int layer)
    {
        var g = new GameObject(name) { layer = layer };
        g.transform.position = pos;
        // size gives the full extents around pos, so the Floor at y 19.5 with height 1 spans y 19
        // to 20.
        g.AddComponent<BoxCollider>().size = size;
        return g;
    }

    // Where the network session lives: kept across scenes, made once; a lobby others join runs on UDP, the Training Area alone.
    public static NetworkManager Network(bool online)
    {
        // An existing manager is returned unchanged, so calling Network(false) after Network(true)
        // still gives the UDP one.
        if (NetworkManager.main) return NetworkManager.main;
        var g = new GameObject("Network Manager");
        var nm = g.AddComponent<NetworkManager>();
        nm.transport = online ? g.AddComponent<UDPTransport>() : g.AddComponent<LocalTransport>();
        // SteamTransport is added whether or not it is used as the transport. Lobby passes it to
        // the NetworkStarter.
        g.AddComponent<SteamTransport>();
        Set(g.AddComponent<GameAuthenticator>(), "_manager", nm);
        // A disconnect sends this instance back to the Main Menu.
        var back = g.AddComponent<MoveBackToMenuOnDisconnect>();
        Set(back, "networkManager", nm); Set(back, "_targetScene", "Main Menu");
        return nm;
    }

    // The joined game instances, in order: `as n` is clients[n - 2].
    public static readonly List<NetworkManager> clients = new();

    // Another game instance joining the host through its own manager: a clone (Steam id 2) built with `version` (default: ours),
    // with its own keyboard; menu: it goes back to the main menu when dropped. Returns once it is a player or refused.
    public static NetworkManager Join(string version = null, bool menu = false)
    {
        NetworkManager nm = null;
        // The client is built inside EngineLoop.Build, as Start builds its assets.
        EngineLoop.Build(() =>
        {
            var g = new GameObject("Client");
            nm = g.AddComponent<NetworkManager>();
            nm.transport = g.AddComponent<UDPTransport>();
            Set(g.AddComponent<GameAuthenticator>(), "_manager", nm);
            if (menu) { var b = g.AddComponent<MoveBackToMenuOnDisconnect>(); Set(b, "networkManager", nm); Set(b, "_targetScene", "Main Menu"); }
        });
        Frame();
        var v = Application.version;
        // The requested version is in effect only while connecting, for up to 30 frames (half a
        // second). It is restored as soon as that wait ends.
        Application.version = version ?? v;
        nm.StartClient();
        for (int i = 0; i < 30 && nm.clientState == ConnectionState.Connecting; i++) Frame();
        Application.version = v;
        // Up to 30 more frames, one second in all, are spent waiting for a player id while the
        // client stays connected.
        for (int i = 0; i < 30 && nm.isClient && !nm.playerModule.localPlayerId.HasValue; i++) Frame();
        // Only clients that get a player id are recorded, so `as` numbers count accepted clients
        // only. A refused client is still returned.
        if (nm.playerModule.localPlayerId.HasValue) clients.Add(nm);
        return nm;
    }

    static void Lobby()
    {
        SceneBasics(true);
        // Network(true) gives the lobby a UDP session others can join, unless a manager already
        // exists.
        var nm = Network(true);
        var starter = new GameObject("Network Starter").AddComponent<NetworkStarter>();
        Set(starter, "_networkManager", nm); Set(starter, "_steamTransport", nm.GetComponent<SteamTransport>());
        new GameObject("Prediction Manager").AddComponent<PredictionManager>();
        Set(new GameObject("Map Pool").AddComponent<MapPool>(), "_mapDatabase", mapDatabase);
        // The floor's top is at y 20, with the shrine and wardrobe set on it.
        Box("Floor", new Vector3(0, 19.5f, 0), new Vector3(40, 1, 40), LayerMask.NameToLayer("Ground"));
        // GameMachine(true) relies on the debug tools that SceneBasics created above.
        GameMachine(true);

        // Ready-up shrine: candles, "n/target" text and the local player's checkmark.
        var shrine = Box("Ready Up Shrine", new Vector3(0, 21, 6), new Vector3(1.5f, 2, 1.5f), LayerMask.NameToLayer("Interactable"));
        shrine.AddComponent<Interactable>();
        var ready = shrine.AddComponent<ReadyUpShrine>();
        var candles = new GameObject[4];
        // Candles 1 to 4 start inactive, one per player, along with an inactive "All" candle
        // group.
        for (int i = 0; i < 4; i++) candles[i] = Off(shrine, "Candles/Candle " + (i + 1));
        var status = Go(Canvas(shrine, "Canvas").gameObject, "Status");
        Set(ready, "playerCandles", candles); Set(ready, "allCandles", Off(shrine, "Candles/All"));
        Set(ready, "checkmark", Off(status, "Checkmark")); Set(ready, "readyPlayersText", Text(status, "Text"));

        var sign = new GameObject("Dungeon Sign").AddComponent<DungeonSign>();
        var signUi = Canvas(sign.gameObject, "Canvas").gameObject;
        // The sign's code, visibility and max-player texts sit on its own canvas.
        Set(sign, "_roomCode", Text(signUi, "Code")); Set(sign, "_roomVisibility", Text(signUi, "Visibility"));
        Set(sign, "_roomMaxPlayers", Text(signUi, "Max Players"));

        Wardrobe();
    }

    // The game's state machine (GameManager + PredictedStateMachine with its state nodes as children, in order).
    // lobby: players spawn once the wait ends, the round never ends and no items spawn.
    public static GameManager GameMachine(bool lobby, Action<GameObject, SpawningStructuresAndPlayersState> fill = null)
    {
        var g = new GameObject("Game Manager");
        var gm = g.AddComponent<GameManager>();
        g.AddComponent<PredictedStateMachine>();
        var ui = Canvas(g, "UI").gameObject;
        // In the lobby all three debug flags are set on this scene's tools, so no wait, no game
        // end and no item spawning.
        if (lobby) debug.DontWaitForPlayers = debug.DontEndGame = debug.DontSpawnStuff = true;

        var wait = Go(g, "Wait For Players").AddComponent<WaitForPlayerState>();
        // The lobby waits for 1 player and a game for 2.
        Set(wait, "_expectedPlayers", lobby ? 1 : 2); Set(wait, "waitingUI", Off(ui, "Waiting"));
        Text(ui, "Waiting/Text", "Waiting for players...");
        var spawning = Go(g, "Spawning").AddComponent<SpawningStructuresAndPlayersState>();
        Set(gm, "spawningState", spawning.gameObject);
        Set(spawning, "gameManager", gm); Set(spawning, "spawningObjectsText", Off(ui, "Spawning"));
        Set(spawning, "playerPrefab", player);
        var points = Go(g, "Spawn Points/Players");
        // Four spawn points 2 units apart along x, offset -3, -1, 1 and 3 from spawn.
        for (int i = 0; i < 4; i++) Go(points, "Spawn " + i).transform.position = spawn + new Vector3(i * 2 - 3, 0, 0);
        Set(spawning, "playerSpawnPointsParent", points.transform);
        // This creates smelterPrefabs, orePrefabs, mushroomPrefabs and structurePrefabs, each
        // empty, with a matching spawn-point parent.
        foreach (var n in new[] { "smelter", "ore", "mushroom", "structure" })
        {
            Set(spawning, n + "Prefabs", new GameObject[0]);
            Set(spawning, n + "SpawnPointsParent", Go(g, "Spawn Points/" + n).transform);
        }
        // fill runs after these defaults, so the values it sets replace them. Any children it adds
        // come before Round Running in state order.
        fill?.Invoke(g, spawning);
        var round = Go(g, "Round Running").AddComponent<RoundRunningState>();
        // The round state reads player info from the spawning state.
        Set(round, "_playersInfo", spawning);
        if (!lobby)
        {
            var end = Go(g, "End Game").AddComponent<EndGameState>();
            Set(end, "endGameUI", Off(ui, "End Game")); Set(end, "spawningState", spawning.gameObject); Set(end, "gameManager", gm);
            Set(end, "winnerText", Text(ui, "End Game/Winner"));
            // A finished game returns everyone to the Lobby scene.
            Set(Go(g, "Back To Lobby").AddComponent<MoveToSceneState>(), "_targetScene", "Lobby");
        }
        return gm;
    }

    // Wardrobe: interact opens the customization canvas with a tab per cosmetic kind, its buttons (one per cosmetic id) a tab group.
    static void Wardrobe()
    {
        var w = Box("Wardrobe", new Vector3(6, 21, 6), new Vector3(1.5f, 2, 1), LayerMask.NameToLayer("Interactable"));
        w.AddComponent<Interactable>();
        var wardrobe = w.AddComponent<InteractableWardrobe>();
        var ui = Canvas(w, "Customization");
        // The customization canvas starts inactive; Close calls ToggleOffWardrobe.
        Off(ui.gameObject);
        Button(ui.gameObject, "Close", wardrobe, nameof(InteractableWardrobe.ToggleOffWardrobe));
        var cd = cosmeticsData;
        // ids and locks are parallel arrays, so the same index is the same cosmetic's id and its
        // achievement name.
        var kinds = new (string tab, string field, string method, string[] ids, string[] locks)[]
        {
            ("Color", "colorTabGroup", "SelectColor", Array.ConvertAll(cd.colorData, c => c.id), Array.ConvertAll(cd.colorData, c => c.steamAchievement)),
            ("Eyes", "eyesTabGroup", "SelectEyes", Array.ConvertAll(cd.eyesData, c => c.id), Array.ConvertAll(cd.eyesData, c => c.steamAchievement)),
            ("Mouth", "mouthTabGroup", "SelectMouth", Array.ConvertAll(cd.mouthData, c => c.id), Array.ConvertAll(cd.mouthData, c => c.steamAchievement)),
            ("Hat", "hatTabGroup", "SelectHat", Array.ConvertAll(cd.hatData, c => c.id), Array.ConvertAll(cd.hatData, c => c.steamAchievement)),
            ("Torso", "torsoTabGroup", "SelectBody", Array.ConvertAll(cd.bodyData, c => c.id), Array.ConvertAll(cd.bodyData, c => c.steamAchievement)),
        };
        foreach (var k in kinds)
        {
            var page = Tab(ui.gameObject, k.tab);
            page.AddComponent<TabGroup>();
            for (int i = 0; i < k.ids.Length; i++)
            {
                // Each button passes its id to the kind's select method, for example SelectHat
                // with a hat id.
                var b = Button(page, k.ids[i], wardrobe, k.method, k.ids[i]);
                b.gameObject.AddComponent<TabButton>();
                // A lock is added only when there is an achievement name: an inactive "Locked"
                // child plus a lock component that reads the name.
                if (!string.IsNullOrEmpty(k.locks[i]))
                {
                    Off(b.gameObject, "Locked");
                    Set(b.gameObject.AddComponent<ButtonSteamAchievementLock>(), "achievementName", k.locks[i]);
                }
            }
            // The wardrobe's field for this kind, for example colorTabGroup, holds the page's
            // transform.
            Set(wardrobe, k.field, page.transform);
        }
        var tabs = ui.transform.Find("Tabs");
        Set(wardrobe, "cosmeticsData", cd); Set(wardrobe, "customizationUI", ui); Set(wardrobe, "tabGroup", tabs.GetComponent<TabGroup>());
        // Close is not under Tabs and Color is the first tab built, so the default button is
        // Color's.
        Set(wardrobe, "defaultButton", tabs.GetChild(0).GetComponent<TabButton>());
        var preview = Go(w, "Preview");
        // The preview body, eyes, mouth and hat parent sit under a Preview child of the wardrobe.
        Set(wardrobe, "previewBody", Skin(preview, "Body", "Player", "ReColor")); Set(wardrobe, "previewEyes", Skin(preview, "Eyes", "Eyes"));
        Set(wardrobe, "previewMouth", Skin(preview, "Mouth", "Mouth")); Set(wardrobe, "previewHatParent", Go(preview, "Hat").transform);
    }
}
