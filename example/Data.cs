/*
 * Names the physics layers and sets which of them ignore each other, builds a runtime input asset
 * with one "Player" action map, and expands the sound table into Sound entries with generated
 * clips, all inside BuildData. The results land in the static input and sounds fields, so Action
 * and anything else that reads them needs BuildData to have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

// Project settings and data assets: layers, input actions, sounds (the version is the stand-in's GAME_VERSION setting).
public static partial class Host
{
    public static InputActionAsset input;
    public static Sound[] sounds;

    /// <summary>
    /// The array index becomes the layer number in BuildData: "GroundCollider" is 3, "Player" is 7
    /// and "Player Held Item" is 9. Reordering entries renumbers the layers that the collision
    /// calls below refer to.
    /// </summary>
    static readonly string[] layers =
    {
        "Default", "TransparentFX", "Ignore Raycast", "GroundCollider", "Water", "UI", "Interactable", "Player",
        "Mounted Interactable", "Player Held Item", "DeathTrigger", "Flame Trigger", "Minor Damage Collision",
        "Player Invincible", "OccludedPlayer", "Overlay", "Render Texture", "Ground"
    };
    /// <summary>
    /// Named separately after the table loop; 26 lies past the 18 names above (layers 0 to 17), so
    /// neither overwrites the other.
    /// </summary>
    public const int EnemyLayer = 26;
    /// <summary>
    /// Recomputed on each read from layer names, so it depends on BuildData having named those
    /// layers.
    /// </summary>
    public static int GroundMask => LayerMask.GetMask("Default", "GroundCollider", "Ground");

    // action -> keys that press it (keys are the console's names).
    public static readonly Dictionary<string, string> actionKeys = new()
    {
        ["Forwards"] = "w", ["Backwards"] = "s", ["Left"] = "a", ["Right"] = "d", ["Jump"] = "space",
        ["Pitch"] = "", ["Yaw"] = "", ["Right Click"] = "mouse2", ["Left Click"] = "mouse1", ["Sprint"] = "shift",
        ["Crouch"] = "ctrl", ["Interact"] = "e", ["Throw"] = "q", ["Inventory1"] = "1", ["Inventory2"] = "2",
        ["OpenPause"] = "escape", ["ToggleTyping"] = "enter", ["PushToTalk"] = "v",
    };

    /// <summary>
    /// Each row holds a sound name, a clip length in seconds and how many variant clips to create.
    /// </summary>
    static readonly (string name, float length, int clips)[] soundTable =
    {
        ("Block", .4f, 2), ("Button Click", .1f, 2), ("Button Hover", .1f, 2), ("Candle Off", .5f, 1), ("Candle On", .5f, 1),
        ("Crouch Footstep", .2f, 3), ("Damage", .3f, 3), ("Death", 1.2f, 1), ("Eat", .6f, 1), ("Enchant", 1.5f, 1),
        ("Footstep", .2f, 3), ("Furnace", 2f, 1), ("Hammer", .3f, 3), ("Handle Equip", .4f, 1), ("Item Place", .3f, 2),
        ("Item Pop Out", .4f, 1), ("Item Thud", .2f, 3), ("Jump", .3f, 2), ("Negative Feedback", .3f, 1), ("No Stamina", .4f, 1),
        ("Parry", .5f, 1), ("Pick Up", .2f, 2), ("Positive Feedback", .3f, 1), ("Quench", 1.5f, 1), ("Sharpen", .4f, 2),
        ("Smelter", 2f, 1), ("Splash", .8f, 1), ("Swing", .3f, 3), ("Sword Shatter", .8f, 1), ("Throw", .3f, 1),
    };

    static void BuildData()
    {
        for (int i = 0; i < layers.Length; i++) LayerMask.SetLayerName(i, layers[i]);
        LayerMask.SetLayerName(EnemyLayer, "Enemy");
        // Going by the table, this stops Player Held Item hitting Player and itself, and
        // GroundCollider hitting Player.
        Physics.IgnoreLayerCollision(9, 7); Physics.IgnoreLayerCollision(9, 9); Physics.IgnoreLayerCollision(3, 7);

        input = ScriptableObject.CreateInstance<InputActionAsset>();
        var map = input.AddActionMap("Player");
        // Only names are added: one action per actionKeys entry, with no bindings made from the
        // key strings.
        foreach (var a in actionKeys.Keys) map.AddAction(a);

        var list = new List<Sound>();
        foreach (var (name, length, n) in soundTable)
        {
            var s = new Sound { name = name, volume = 1, pitch = 1, clips = new AudioClip[n] };
            // Variants are numbered from 1, so the row ("Footstep", .2f, 3) gives "Footstep 1" to
            // "Footstep 3", each 0.2 s long.
            for (int i = 0; i < n; i++) s.clips[i] = Clip(name + " " + (i + 1), length);
            list.Add(s);
        }
        sounds = list.ToArray();
    }

    public static AudioClip Clip(string name, float length) => AudioClip.Create(name, length);

    public static InputAction Action(string name) => input.FindActionMap("Player").FindAction(name);
}
