/*
 * Builds the player prefab in code. One root object carries physics, input, movement, health,
 * stamina, inventory, interaction, visuals, voice and chat components, plus a camera with
 * first-person arms, a third-person model, effect objects and a HUD canvas. All child objects are
 * created first, and then each component's fields are filled by name through Set, since many of
 * those fields point at the children. BuildPauseMenu adds the pause canvas, and VolumeSliderPrefab
 * supplies a cached row for the players list. The finished object is stored both in player and
 * under "Player" in prefabs.
 */
using System;
using Crosstales.BWF.Model.Enum;
using PurrNet.Prediction;
using PurrNet.Voice;
using PurrNet.Voice.LipSync;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using UnityEngine.UI;
using UnityEngine.VFX;

// The player prefab: what the player scripts look up (components, child paths, serialized fields).
public static partial class Host
{
    public static GameObject player;
    /// <summary>
    /// Root start position for the prefab, one unit above height 20 where the maps place their
    /// spawn points and props.
    /// </summary>
    public static readonly Vector3 spawn = new(0, 21, 0);

    // A particle/popup prefab by name (G2's, else a blank one).
    static T Fx<T>(string name) where T : Component
    {
        // Reuses an existing prefab with this name; otherwise it makes an empty prefab holding
        // only T and registers it, so the next request finds that one.
        var p = Prefab(name);
        if (!p) { p = GameObject.NewPrefab(name); p.AddComponent<T>(); prefabs[name] = p; }
        // If an existing prefab lacks T, GetComponent returns null rather than adding it.
        return p.GetComponent<T>();
    }

    static FingerTargets Fingers(GameObject parent, string path)
    {
        // The Thumb, Index, Middle and Pinky children fill the matching fields of the
        // FingerTargets at path.
        var f = Add<FingerTargets>(parent, path);
        f.thumb = Go(f.gameObject, "Thumb").transform; f.index = Go(f.gameObject, "Index").transform;
        f.middle = Go(f.gameObject, "Middle").transform; f.pinky = Go(f.gameObject, "Pinky").transform;
        return f;
    }

    static SkinnedMeshRenderer Skin(GameObject parent, string path, params string[] materials)
    {
        var r = Add<SkinnedMeshRenderer>(parent, path);
        // Each renderer gets a new empty mesh and one new material per name, in order; Skin(model,
        // "Body", "Player", "ReColor") has two slots.
        r.sharedMesh = new Mesh();
        r.sharedMaterials = Array.ConvertAll(materials, m => new Material(m));
        return r;
    }

    static AudioSource Loop(GameObject parent, string path)
    {
        var a = Add<AudioSource>(parent, path);
        // A looping 4 s clip named after the path, starting at volume 0; PlayerHealth receives
        // three of these below.
        a.clip = Clip(path, 4); a.loop = true; a.volume = 0;
        return a;
    }

    static void BuildPlayer()
    {
        // The chained assignment stores one object in player, in prefabs["Player"] and in p.
        var p = player = prefabs["Player"] = GameObject.NewPrefab("Player");
        // Layer 7 is "Player" in the Data layer table, which BuildData keeps from colliding with
        // held items and GroundCollider.
        p.layer = 7;
        p.transform.position = spawn;
        Add<Rigidbody>(p);
        var cap = Add<CapsuleCollider>(p); cap.height = 2; cap.radius = .4f;
        Add<PredictedRigidbody>(p);
        Add<AudioSource>(p);
        var input = Add<PlayerInputManager>(p);
        // Host.input is written out because the local named input, the PlayerInputManager, hides
        // the static asset field.
        Set(input, "inputActionAsset", Host.input);
        var manager = Add<PlayerManager>(p);
        var move = Add<PlayerRigidbodyMovement>(p);
        var grounded = Add<PlayerGroundedCheck>(p);
        // The cast turns GroundMask's int into the LayerMask the field holds; the same mask serves
        // as obstacle layers for interaction.
        Set(grounded, "groundLayers", (LayerMask)GroundMask);
        Add<PlayerCameraMovement>(p);
        Add<PlayerCameraData>(p);
        var stamina = Add<PlayerStamina>(p);
        var health = Add<PlayerHealth>(p);
        var interact = Add<PlayerInteractManager>(p);
        var inventory = Add<PlayerInventory>(p);
        var slot = Add<PlayerItemSlot>(p);
        var visuals = Add<PlayerVisuals>(p);
        var cosmetics = Add<PlayerCosmetics>(p);
        var tutorial = Add<PlayerTutorialManager>(p);
        var pause = Add<PlayerPause>(p);
        var voice = Add<PurrVoicePlayer>(p);
        var voiceSupport = Add<PlayerVoiceSupport>(p);
        var chat = Add<PlayerChatManager>(p);
        var fingers = Add<PlayerFingerTips>(p);
        var popUps = Add<PlayerHudPopUps>(p);
        var hammer = Add<InteractableHammer>(p);
        var whetstone = Add<InteractableWhetstone>(p);
        var flash = Add<FlashMaterials>(p);

        // Camera with the first-person arms (children shown only for the owner / spectator).
        var cam = Go(p, "Camera");
        // Eye height 0.75 above the root, inside the 2-unit capsule whose top is 1 above it.
        cam.transform.localPosition = new Vector3(0, .75f, 0);
        Add<CinemachineCamera>(cam); Add<CinemachineImpulseSource>(cam);
        // The owner's arms carry their own animator, arm mesh, item slot, tool models and a rig
        // with finger targets, mirroring the observer model below.
        var arms = Off(cam, "Owner Arms");
        var ownerAnimator = Add<Animator>(arms);
        var armsMesh = Skin(arms, "Arms", "Player");
        var ownerSlot = Go(arms, "Item Slot").transform;
        // Held items sit to the right of, below and in front of the camera.
        ownerSlot.localPosition = new Vector3(.35f, -.3f, .6f);
        var ownerHammer = Off(arms, "Hammer"); var ownerStone = Off(arms, "Whetstone");
        var ownerRig = Add<Rig>(arms, "Rig");
        var ownerFingers = Fingers(arms, "Rig/Finger Targets");

        // Third-person body seen by others.
        var body = Go(p, "Visuals");
        var model = Go(body, "Model");
        var observerAnimator = Add<Animator>(model);
        var bodyMesh = Skin(model, "Body", "Player", "ReColor");
        var eyes = Skin(model, "Eyes", "Eyes");
        var mouth = Skin(model, "Mouth", "Mouth");
        var lipSync = Add<PurrLipSyncSprite>(mouth.gameObject);
        // Spine and Head are later given to PlayerVisuals as pitch targets; the hat parent hangs
        // under Head for PlayerCosmetics.
        var spine = Go(model, "Spine").transform;
        var head = Go(model, "Spine/Head").transform;
        var hatParent = Go(model, "Spine/Head/Hat").transform;
        var observerSlot = Go(model, "Item Slot").transform;
        var observerHammer = Off(model, "Hammer"); var observerStone = Off(model, "Whetstone");
        var observerRig = Add<Rig>(model, "Rig");
        var observerFingers = Fingers(model, "Rig/Finger Targets");
        var events = Add<AnimationEvents>(model);
        // AnimationEvents gets the grounded check, the root Rigidbody, both feet and the footstep
        // particles.
        Set(events, "playerGroundedCheck", grounded); Set(events, "playerRigidbody", p.GetComponent<Rigidbody>());
        Set(events, "rightFoot", Go(model, "Right Foot").transform); Set(events, "leftFoot", Go(model, "Left Foot").transform);
        Set(events, "footStepParticles", Fx<ParticleSystem>("Footstep Particles"));
        var nameTag = Text(body, "Name Tag");
        var observerBar = Slider(Go(body, "Health Bar", true), "Bar", 0, 1, 1);
        var invincibleBar = Off(observerBar.gameObject, "Invincible");
        var bubble = Off(body, "Chat Bubble");
        var bubbleText = Text(bubble, "Text");
        var effects = Go(p, "Effects");
        // The four effect objects feed PlayerHealth (flames, poison, slime) and
        // PlayerRigidbodyMovement (frost).
        GameObject flames = Off(effects, "Flames"), poison = Off(effects, "Poison"), slime = Off(effects, "Slime"), frost = Off(effects, "Frost");

        // HUD (detached from the player at start by PlayerInteractManager).
        var hud = Canvas(p, "HUD").gameObject;
        Off(hud, "Interact UI"); Text(hud, "Interact UI/Text", "[E] Interact");
        var holding = Off(hud, "Holding Item UI");
        // Each prompt's text is its own name, e.g. "Block/Text" shows "Block".
        foreach (var n in new[] { "Hit", "Hold Hit", "Block", "Eat", "Drop" }) Text(holding, n + "/Text", n);
        var stats = Off(hud, "Bottom Left/Sword Stats");
        foreach (var n in new[] { "Damage", "Attack Speed", "Range", "Edge Retention", "Durability" }) Text(stats, n + "/Text");
        Slider(stats, "Durability Bar", 0, 1, 1); Add<Image>(stats, "Durability Bar/Fill");
        Off(hud, "Bottom Left/Sharpen Pop Up"); Text(hud, "Bottom Left/Sharpen Pop Up/Text", "Resharpen your weapon!");
        Off(hud, "Bottom Left/Sword Heat"); Text(hud, "Bottom Left/Sword Heat/Heat/Text");
        Off(hud, "View Lives");
        var mushrooms = Go(hud, "Mushrooms Display");
        GameObject speedShroom = Off(mushrooms, "Speed"), staminaShroom = Off(mushrooms, "Stamina"),
            healthShroom = Off(mushrooms, "Health"), visionShroom = Off(mushrooms, "Vision");
        var healthBar = Slider(hud, "Health Bar", 0, 1, 1);
        var healthText = Text(hud, "Health Bar/Text");
        var staminaBar = Slider(hud, "Stamina Bar", 0, 1, 1);
        var staminaText = Text(hud, "Stamina Bar/Text");
        var throwBar = Slider(Off(hud, "Throw Charge"), null);
        var hammerBar = Slider(Off(hud, "Hammer Charge"), null);
        var inv = Go(hud, "Inventory");
        foreach (var n in new[] { "Extra Item", "Hammer Item", "Whetstone Item" }) Off(inv, n + "/Outline");
        Add<Image>(inv, "Extra Item/Icon");
        // Each overlay CanvasGroup starts at alpha 0; the freeze, damage, flame, poison and slime
        // overlays come from here.
        CanvasGroup Volume(string n) { var g = Add<CanvasGroup>(hud, n); g.alpha = 0; return g; }
        var tut = Go(hud, "Tutorial");
        var popUp = Text(hud, "Pop Up");
        // The pop-up starts at zero scale; PlayerHudPopUps receives it with its ease-in, wait and
        // fade-out values below.
        popUp.transform.localScale = Vector3.zero;
        var qte = Off(hud, "Quick Time Event");
        var chatUi = Go(hud, "Chat");
        var typed = Text(chatUi, "Typed Text");
        var field = Add<TMP_InputField>(Off(chatUi, "Input Field"));

        Set(manager, "usernameText", nameTag);
        // Movement tuning, written by field name, so a renamed field in PlayerRigidbodyMovement
        // needs its string here updated too.
        Set(move, "midAirDrag", 1f); Set(move, "fallSpeed", 5f); Set(move, "jumpSpeed", 7f); Set(move, "midairGravityLerp", 5f); Set(move, "slopeGravityMultiplier", 30f);
        Set(move, "jumpParticles", Fx<ParticleSystem>("Jump Particles")); Set(move, "splashParticles", Fx<ParticleSystem>("Splash Particles"));
        Set(move, "speedMushroomDisplay", speedShroom); Set(move, "freezeParticles", frost); Set(move, "freezeVolume", Volume("Freeze Volume"));

        Set(stamina, "maxStamina", 100); Set(stamina, "regenerationRate", 20f);
        Set(stamina, "staminaBar", staminaBar); Set(stamina, "staminaText", staminaText); Set(stamina, "staminaMushroomDisplay", staminaShroom);

        // Health gets both bars: the owner's HUD slider and the observer bar above the
        // third-person body.
        Set(health, "maxHealth", 100f); Set(health, "ownerHealthBar", healthBar); Set(health, "observerHealthBar", observerBar);
        Set(health, "ownerHealthBarText", healthText); Set(health, "damageVolume", Volume("Damage Volume"));
        Set(health, "flameVolume", Volume("Flame Volume")); Set(health, "poisonVolume", Volume("Poison Volume")); Set(health, "slimeVolume", Volume("Slime Volume"));
        Set(health, "flameParticles", flames); Set(health, "poisonParticles", poison); Set(health, "slimeParticles", slime);
        Set(health, "healthMushroomDisplay", healthShroom); Set(health, "poisonLoop", Loop(p, "Audio/Poison Loop"));
        Set(health, "flameLoop", Loop(p, "Audio/Flame Loop")); Set(health, "frostLoop", Loop(p, "Audio/Frost Loop"));
        Set(health, "deathParticles", Fx<ParticleSystem>("Death Particles"));

        // raycastDistance is assigned directly; the rest of the interaction fields go through Set.
        interact.raycastDistance = 3;
        Set(interact, "raycastRadius", .3f); Set(interact, "throwChargeBar", throwBar); Set(interact, "hammerChargeBar", hammerBar);
        Set(interact, "obstacleLayers", (LayerMask)GroundMask); Set(interact, "interactableHammer", hammer); Set(interact, "interactableWhetstone", whetstone);

        // The inventory slots are the Extra Item, Hammer Item and Whetstone Item children of the
        // Inventory object, found by transform path.
        Set(inventory, "extraItemUI", inv.transform.Find("Extra Item")); Set(inventory, "hammerItemUI", inv.transform.Find("Hammer Item"));
        Set(inventory, "whetstoneItemUI", inv.transform.Find("Whetstone Item")); Set(inventory, "inventory", inv.transform);
        Set(inventory, "interactableHammer", hammer); Set(inventory, "interactableWhetstone", whetstone);

        // Both slots come from earlier steps: the first-person one under the camera arms and the
        // third-person one under the model.
        slot.ownerItemSlot = ownerSlot; slot.observerItemSlot = observerSlot;

        Set(visuals, "ownerAnimator", ownerAnimator); Set(visuals, "observerAnimator", observerAnimator);
        Set(visuals, "headPitchTarget", head); Set(visuals, "spinePitchTarget", spine); Set(visuals, "visuals", body); Set(visuals, "ownerArms", arms);
        Set(visuals, "ownerSlash1", Add<VisualEffect>(arms, "Slash 1")); Set(visuals, "ownerSlash2", Add<VisualEffect>(arms, "Slash 2"));
        Set(visuals, "observerSlash1", Add<VisualEffect>(model, "Slash 1")); Set(visuals, "observerSlash2", Add<VisualEffect>(model, "Slash 2"));
        Set(visuals, "armRotateSpeed", 20f); Set(visuals, "armRotateAngle", 10f);
        // The trigger names are passed as strings, so they must match the parameters of the
        // animators given to PlayerVisuals.
        Set(visuals, "animatorTriggers", new[] { "Trigger Idle", "Trigger Hold", "Grab", "Start Charging Throw", "Charge Hammer", "Hammer", "Stop Charging Hammer", "Sword Attack 1", "Sword Attack 2" });
        // These are the GameObjects of the body, eyes and mouth renderers, not the renderers
        // themselves.
        Set(visuals, "observerMeshRenderers", new[] { bodyMesh.gameObject, eyes.gameObject, mouth.gameObject });
        Set(visuals, "visionMushroomDisplay", visionShroom); Set(visuals, "invincibleHealthBarObjects", new[] { invincibleBar });

        Set(cosmetics, "cosmeticsData", cosmeticsData); Set(cosmetics, "ownerArms", armsMesh); Set(cosmetics, "observerBody", bodyMesh);
        Set(cosmetics, "observerEyes", eyes); Set(cosmetics, "observerMouth", mouth); Set(cosmetics, "purrLipSyncSprite", lipSync);
        cosmetics.observerHatParent = hatParent;

        Set(tutorial, "tutorialGameObject", tut); Set(tutorial, "tutorialTitle", Text(tut, "Title"));
        Set(tutorial, "tutorialDescription", Text(tut, "Description")); Set(tutorial, "tutorialIcon", Add<Image>(tut, "Icon"));
        // Each tuple is the PlayerTutorialManager field name, then the title and description for
        // that step.
        foreach (var (f, t, d) in new[] {
            ("oreTutorial", "Find Ore", "Pick up an ore."), ("smelterTutorial", "Smelt", "Put the ore into a smelter."),
            ("anvilTutorial", "Forge", "Put the hot blade on the anvil and hit it with the hammer."),
            ("quenchTutorial", "Quench", "Cool the blade in the quench barrel."), ("sharpenTutorial", "Sharpen", "Sharpen the blade on the workbench with the whetstone."),
            ("handleTutorial", "Handle", "Fit a handle at the handle board."), ("finalTutorial", "Fight!", "Your weapon is ready.") })
        {
            // TutorialElement is found by reflection whether public or not and made with its
            // parameterless constructor, then title and description are set by name.
            var e = Activator.CreateInstance(typeof(PlayerTutorialManager).GetNestedType("TutorialElement", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic));
            Set(e, "title", t); Set(e, "description", d);
            Set(tutorial, f, e);
        }

        BuildPauseMenu(p, pause);

        // Voice support receives the PlayerInputManager (the local input) and the PurrVoicePlayer.
        Set(voiceSupport, "inputManager", input); Set(voiceSupport, "voicePlayer", voice);
        Set(chat, "messagePopUp", bubbleText); Set(chat, "typedText", typed); Set(chat, "inputField", field);
        // The chat uses the BadWord filter mask with "english" as its only source.
        Set(chat, "textMask", ManagerMask.BadWord); Set(chat, "sources", new[] { "english" });
        Set(fingers, "ownerRig", ownerRig); Set(fingers, "observerRig", observerRig);
        Set(fingers, "ownerFingerTargets", ownerFingers); Set(fingers, "observerFingerTargets", observerFingers);
        // PlayerHudPopUps gets the pop-up text with a CanvasGroup added to it, plus its timing
        // values and the colour for negative pop-ups.
        Set(popUps, "popUp", popUp); Set(popUps, "canvasGroup", Add<CanvasGroup>(popUp.gameObject)); Set(popUps, "popUpEaseIn", 10f);
        Set(popUps, "waitTime", 1f); Set(popUps, "popUpFadeOut", 6f); Set(popUps, "badColor", new Color(1, .25f, .2f, 1));

        // Each pair is written to the hammer by field name; the tuple array types every value as
        // float.
        foreach (var (f, v) in new[] { ("range", 3f), ("minRadius", .05f), ("maxRadius", .15f), ("minStrength", .02f), ("maxStrength", .08f),
            ("smoothing", .5f), ("staminaRequirement", 10f), ("minKnockback", 5f), ("maxKnockback", 15f), ("delay", .2f), ("normalOffset", .02f) })
            Set(hammer, f, v);
        Set(hammer, "damagePopUpPrefab", Prefab("Damage Pop Up"));
        Set(hammer, "hitParticles", Fx<ParticleSystem>("Hit Particles")); Set(hammer, "parryParticles", Fx<ParticleSystem>("Parry Particles"));
        // Grip finger targets are created under both hammer models, so owner and observer hands
        // can follow the tool.
        Set(hammer, "observerFingerTargets", Fingers(observerHammer, "Grip")); Set(hammer, "ownerFingerTargets", Fingers(ownerHammer, "Grip"));
        Set(hammer, "observerVisuals", observerHammer); Set(hammer, "ownerVisuals", ownerHammer);
        Set(hammer, "quickTimeEvent", qte); Set(hammer, "quickTimeNeedle", Go(qte, "Needle"));

        // Whetstone tuning, written by name like the hammer's.
        foreach (var (f, v) in new[] { ("cooldown", .5f), ("range", 3f), ("radius", .1f), ("staminaRequirement", 5f) }) Set(whetstone, f, v);
        Set(whetstone, "grindParticles", Fx<ParticleSystem>("Grind Particles"));
        Set(whetstone, "observerFingerTargets", Fingers(observerStone, "Grip")); Set(whetstone, "ownerFingerTargets", Fingers(ownerStone, "Grip"));
        Set(whetstone, "observerVisuals", observerStone); Set(whetstone, "ownerVisuals", ownerStone);

        // Only the third-person body is listed for flashing, with an empty mesh renderer array.
        flash.meshRenderers = new MeshRenderer[0];
        flash.skinnedMeshRenderers = new[] { bodyMesh };
    }

    // The pause menu (a canvas the player detaches at Start): main page, settings with the options tabs, Reset Tutorial and players list.
    static void BuildPauseMenu(GameObject p, PlayerPause pause)
    {
        // The menu canvas is made under the player; Main starts visible within it and Settings
        // starts switched off.
        var menu = Canvas(p, "Pause Menu");
        Off(menu.gameObject);
        var main = Go(menu.gameObject, "Main");
        var settings = Off(menu.gameObject, "Settings");
        Button(main, "Resume", pause, nameof(PlayerPause.PauseInput));
        // Settings gets two listeners, one hiding Main and one showing Settings; Back below swaps
        // them the other way.
        var s = Button(main, "Settings", main, "SetActive", false); On(s, settings, "SetActive", true);
        var invite = Button(main, "Invite", pause, nameof(PlayerPause.OpenInviteFriendMenu)).gameObject;
        Button(main, "Quit To Menu", pause, nameof(PlayerPause.Quit));
        // QuitGameButton is added to Main itself, and its QuitGame method is wired to this button.
        Button(main, "Quit Game", Add<QuitGameButton>(main), nameof(QuitGameButton.QuitGame));
        var back = Button(settings, "Back", settings, "SetActive", false); On(back, main, "SetActive", true);
        Options(settings);
        Button(settings, "Reset Tutorial", p.GetComponent<PlayerTutorialManager>(), nameof(PlayerTutorialManager.ResetTutorial));
        // The Players tab holds PlayerVolumeSliders, which gets the cached row prefab and the List
        // transform to fill.
        var players = Tab(settings, "Players");
        var sliders = Add<PlayerVolumeSliders>(players);
        Set(sliders, "volumeSliderPrefab", VolumeSliderPrefab());
        Set(sliders, "volumeSliderParent", Go(players, "List").transform);
        // "Main Menu" is the scene name PlayerPause uses for quitting; the menu, its pages and the
        // invite button are wired here.
        Set(pause, "_targetScene", "Main Menu"); Set(pause, "pauseMenu", menu);
        Set(pause, "pauseMain", main); Set(pause, "pauseSettings", settings); Set(pause, "pauseInvite", invite);
    }

    static PlayerVolumeSlider volumeSlider;
    /// <summary>
    /// Cached like HudEntry: built once and returned on later calls while the object exists.
    /// </summary>
    static PlayerVolumeSlider VolumeSliderPrefab()
    {
        if (volumeSlider) return volumeSlider;
        var g = GameObject.NewPrefab("Player Volume Slider");
        var v = volumeSlider = g.AddComponent<PlayerVolumeSlider>();
        v.username = Text(g, "Username");
        // Starts at .45 instead of the 1 used for the health and stamina bars.
        v.slider = Slider(g, "Slider", 0, 1, .45f);
        // Moving the slider calls UpdateVolume on the row; Kick and Ban buttons call their methods
        // the same way.
        On(v.slider, v, nameof(PlayerVolumeSlider.UpdateVolume));
        v.kickButton = Button(g, "Kick", v, nameof(PlayerVolumeSlider.Kick)).gameObject;
        v.banButton = Button(g, "Ban", v, nameof(PlayerVolumeSlider.Ban)).gameObject;
        return v;
    }
}
