/*
 * Creates data assets and item prefabs at runtime. BuildAssets makes one MetalData per metal from
 * a multiplier table, plus the sword rarity ranges, the cosmetics catalogue and the map database.
 * BuildG2 then builds the damage pop-up and the ore, weapon, mushroom and slime ball prefabs
 * before the stations. Ores read metalData and weapons read rarityData and the pop-up prefab, so
 * BuildAssets and the pop-up must come first. Each item goes through Item, which adds a physics
 * body, an Interactable, visuals, finger targets and collision settings.
 */
using System;
using System.Collections.Generic;
using PurrNet.Prediction;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// G2: data assets and the item prefabs (ores, weapons, mushrooms, slime ball, damage pop-up).
public static partial class Host
{
    /// <summary>
    /// The index is each metal's materialIndex and its row in BuildAssets' multiplier table, and
    /// Weapon makes materials in this order, so all of them must agree.
    /// </summary>
    public static readonly string[] metals = { "Copper", "Tin", "Bronze", "Iron", "Silver", "Gold", "Steel", "Tungsten" };
    public static readonly string[] weapons = { "Sword", "Axe", "Double Axe", "Spear" };
    public static readonly Dictionary<string, MetalData> metalData = new();
    public static SwordRarityData rarityData;
    public static GameObject[] ores, mushrooms, smelters, structures;

    static partial void BuildG2()
    {
        BuildAssets();
        var pop = GameObject.NewPrefab("Damage Pop Up");
        Add<TMP_Text>(pop);
        var dp = Add<DamagePopUp>(pop);
        // Damage numbers run from yellow to red, with 50 as the DamagePopUp's threshold field.
        Set(dp, "damageGradient", Grad(new Color(1, .9f, .2f), new Color(1, .15f, .1f)));
        Set(dp, "maxGradientThreshold", 50f);
        // Registered before Weapon runs, since each weapon reads prefabs["Damage Pop Up"].
        prefabs[pop.name] = pop;

        // One ore prefab per metal, in metals order; a metal missing from metalData would throw
        // KeyNotFoundException.
        ores = Array.ConvertAll(metals, m => Ore(metalData[m]));
        foreach (var w in weapons) Weapon(w);
        mushrooms = new[] { Mushroom<InteractableHealthMushroom>("Health"), Mushroom<InteractableSpeedMushroom>("Speed"),
            Mushroom<InteractableStaminaMushroom>("Stamina"), Mushroom<InteractableVisionMushroom>("Vision") };
        SlimeBall();
        BuildStations();
    }

    static void BuildAssets()
    {
        // Rows follow metals order; the columns are damage, attack speed, durability and edge
        // retention. Bronze is all 1, and Tungsten gets 1.4 damage but 0.8 attack speed.
        float[,] m = { { .9f, 1.1f, .8f, .8f }, { .8f, 1.2f, .7f, .7f }, { 1, 1, 1, 1 }, { 1.1f, .95f, 1.1f, 1 },
            { 1, 1.15f, .9f, 1.1f }, { .9f, .9f, .7f, .8f }, { 1.2f, 1, 1.3f, 1.2f }, { 1.4f, .8f, 1.5f, 1.3f } };
        for (int i = 0; i < metals.Length; i++)
        {
            var d = ScriptableObject.CreateInstance<MetalData>();
            d.name = d.metalName = metals[i];
            d.damageMultiplier = m[i, 0]; d.attackSpeedMultiplier = m[i, 1]; d.durabilityMultiplier = m[i, 2]; d.edgeRetentionMultiplier = m[i, 3];
            d.materialIndex = i;
            metalData[metals[i]] = d;
        }
        var r = rarityData = ScriptableObject.CreateInstance<SwordRarityData>();
        // Four colours, which Grad places at 0, 1/3, 2/3 and 1.
        r.gradient = Grad(Color.white, new Color(.3f, .6f, 1), new Color(.7f, .3f, 1), new Color(1, .6f, .1f));
        r.durabilityGradient = Grad(new Color(1, .2f, .2f), new Color(1, .9f, .2f), new Color(.3f, 1, .3f));
        (r.damageRarityMin, r.damageRarityMax, r.attackSpeedRarityMin, r.attackSpeedRarityMax) = (5, 60, 5, 15);
        (r.rangeRarityMin, r.rangeRarityMax, r.durabilityRarityMin, r.durabilityRarityMax) = (.8f, 2.2f, 5, 40);
        (r.edgeRetentionRarityMin, r.edgeRetentionRarityMax) = (5, 20);

        var c = cosmeticsData = ScriptableObject.CreateInstance<CosmeticsData>();
        c.defaultPlayerMaterial = Mat("Player"); c.recolorMaterial = Mat("ReColor");
        // Each colour gets a material named "Player <colour>"; only Gold carries the "WINS"
        // achievement ID.
        c.colorData = Array.ConvertAll(new[] { ("Red", new Color(.8f, .1f, .1f)), ("Blue", new Color(.1f, .3f, .9f)), ("Green", new Color(.1f, .7f, .2f)),
            ("Yellow", new Color(.95f, .85f, .1f)), ("Gold", new Color(1, .75f, .2f)) },
            n => new ColorData { id = n.Item1, material = Mat("Player " + n.Item1), overrideColor = n.Item2, steamAchievement = n.Item1 == "Gold" ? "WINS" : "" });
        c.eyesData = Array.ConvertAll(new[] { "Normal", "Happy", "Angry" }, n => new EyesData { id = n, eyes = Mat("Eyes " + n), steamAchievement = "" });
        c.mouthData = Array.ConvertAll(new[] { "Smile", "Frown", "Open" }, n => new MouthData { id = n, mouth = Mat("Mouth " + n), mouthPreset = Preset(n), steamAchievement = "" });
        // Each hat is a new empty prefab; only Crown carries the "NO_DIE" achievement ID.
        c.hatData = Array.ConvertAll(new[] { "None", "Helmet", "Crown" }, n => new HatData { id = n, hat = GameObject.NewPrefab("Hat " + n), steamAchievement = n == "Crown" ? "NO_DIE" : "" });
        // Every body except Default is marked for recolour and gets an empty mesh named after it.
        c.bodyData = Array.ConvertAll(new[] { "Default", "Apron", "Armor" }, n => new BodyData { id = n, bodyMesh = new Mesh { name = n }, recolor = n != "Default", steamAchievement = "" });

        mapDatabase = ScriptableObject.CreateInstance<MapDatabase>();
        // Uses the same array Maps registers as scenes, so the database and the scene names stay
        // in step.
        mapDatabase.maps = mapNames;
    }

    static PurrNet.Voice.LipSync.PhonemeSpritePreset Preset(string n)
    {
        var p = ScriptableObject.CreateInstance<PurrNet.Voice.LipSync.PhonemeSpritePreset>();
        p.name = n;
        return p;
    }

    static Gradient Grad(params Color[] cs)
    {
        var g = new Gradient();
        var k = new GradientColorKey[cs.Length];
        // Keys are spread evenly over 0 to 1, e.g. three colours land at 0, 0.5 and 1.
        for (int i = 0; i < k.Length; i++) k[i] = new GradientColorKey(cs[i], i / (k.Length - 1f));
        // Alpha stays at 1 across the whole gradient.
        g.SetKeys(k, new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
        return g;
    }

    static Material Mat(string name) => new Material(name);

    static T Vis<T>(GameObject parent, string path, Mesh mesh = null) where T : Renderer
    {
        var f = Add<MeshFilter>(parent, path);
        // A given mesh is shared; without one a new empty mesh is made. The single material is
        // named after the path.
        f.sharedMesh = mesh ?? new Mesh();
        var r = Add<T>(f.gameObject);
        r.sharedMaterials = new[] { Mat(path) };
        return r;
    }

    static GameObject NewPrefab(string name, string layer = "Interactable")
    {
        // Every item prefab is registered in prefabs under its name, then put on the
        // "Interactable" layer by default.
        var g = prefabs[name] = GameObject.NewPrefab(name);
        g.layer = LayerMask.NameToLayer(layer);
        return g;
    }

    static PredictedRigidbody Body(GameObject g, bool kinematic = false)
    {
        // Only the Rigidbody takes the kinematic flag; items pass nothing, so their bodies are
        // dynamic.
        Add<Rigidbody>(g).isKinematic = kinematic;
        return Add<PredictedRigidbody>(g);
    }

    // A pick-up item: body, Interactable, InteractableItem with its visuals and finger targets.
    static InteractableItem Item(GameObject g, string id, Mesh mesh = null)
    {
        Body(g);
        Add<Interactable>(g);
        var i = Add<InteractableItem>(g);
        i.itemID = id;
        i.actualVisuals = Vis<MeshRenderer>(g, "Visuals", mesh).gameObject;
        i.smoothedVisuals = Go(g, "Smoothed");
        Set(i, "fingerTargets", Fingers(g, "Finger Targets"));
        Set(i, "handleFingerTargets", Fingers(g, "Handle Finger Targets"));
        // Items collide with the same ground layers used for the player's grounded check.
        Set(i, "collisionMask", (LayerMask)GroundMask);
        Set(i, "collisionParticles", Fx<ParticleSystem>("Collision Particles"));
        return i;
    }

    static GameObject Label(GameObject g, string text)
    {
        var l = Go(g, "Label");
        Text(l, "Text", text);
        // Labels start at zero scale, like the player's pop-up.
        l.transform.localScale = Vector3.zero;
        return l;
    }

    static GameObject Ore(MetalData metal)
    {
        var g = NewPrefab(metal.metalName + " Ore");
        Add<BoxCollider>(g).size = Vector3.one * .35f;
        Item(g, "Ore");
        var o = Add<InteractableOre>(g);
        o.metalData = metal;
        var l = Label(g, "");
        // GetComponentInChildren with true also finds the text while the label is inactive.
        Set(o, "label", l); Set(o, "labelText", l.GetComponentInChildren<TMP_Text>(true)); Set(o, "metalForm", "Ore");
        return g;
    }

    static GameObject Mushroom<T>(string kind) where T : InteractableMushroom
    {
        var g = NewPrefab(kind + " Mushroom");
        Add<SphereCollider>(g).radius = .2f;
        Item(g, kind + " Mushroom");
        var m = Add<T>(g);
        Set(m, "consumeParticles", Fx<ParticleSystem>("Consume Particles"));
        Set(m, "label", Label(g, kind + " Mushroom"));
        return g;
    }

    static void SlimeBall()
    {
        var g = NewPrefab("Slime Ball");
        Add<SphereCollider>(g).radius = .2f;
        // A second, larger trigger sphere (0.3 against the solid 0.2) overlaps nearby objects
        // before the solid collider touches them.
        var t = g.AddComponent<SphereCollider>(); t.radius = .3f; t.isTrigger = true;
        Item(g, "Slime Ball");
        var s = Add<interactableSlimeBall>(g);
        Set(s, "splat", Fx<ParticleSystem>("Slime Splat").gameObject);
        Set(s, "label", Label(g, "Slime Ball"));
    }

    // A hot blade as the smelter makes it: a generated blade mesh (length along x, width along z, thin in y).
    static GameObject Weapon(string id)
    {
        // Length, width and speed per weapon; the default arm covers Spear and any other id, at 2
        // long, 0.14 wide and speed 1.1.
        var (len, wid, speed) = id switch { "Sword" => (1.5f, .2f, 1f), "Axe" => (.8f, .45f, .8f), "Double Axe" => (.8f, .7f, .7f), _ => (2f, .14f, 1.1f) };
        var mesh = BladeMesh(len, wid, .05f, 8);
        var g = NewPrefab(id);
        var collider = Add<MeshCollider>(g);
        // Convex is needed because Item gives the weapon a non-kinematic Rigidbody, which Unity
        // only allows with convex mesh colliders.
        collider.sharedMesh = mesh; collider.convex = true;
        var item = Item(g, id, mesh);
        var renderer = item.actualVisuals.GetComponent<MeshRenderer>();
        Add<SwordHeat>(g); Add<SwordHandleHandler>(g); Add<SwordEnchantments>(g);
        var flash = Add<FlashMaterials>(g);
        flash.meshRenderers = new[] { renderer }; flash.skinnedMeshRenderers = new SkinnedMeshRenderer[0];

        var stats = Add<SwordStats>(g);
        // One material per metal in metals order, matching each MetalData.materialIndex.
        Set(stats, "metalMaterials", Array.ConvertAll(metals, m => Mat(m)));
        Set(stats, "destructionParticles", Fx<ParticleSystem>("Destruction Particles"));
        Set(stats, "swordRarityData", rarityData);
        // Quench quality peaks at 1 at 0.69 of the curve's range, falling to 0.4 at the start and
        // 0.5 at the end.
        Set(stats, "quenchSweetSpotCurve", new AnimationCurve(new Keyframe(0, .4f), new Keyframe(.69f, 1), new Keyframe(1, .5f)));
        Set(stats, "quenchQualityGradient", Grad(new Color(1, .2f, .2f), new Color(1, .9f, .2f), new Color(.3f, 1, .3f)));
        Set(stats, "weaponDamageMultiplier", .04f); Set(stats, "weaponSpeedMultiplier", speed);
        var pts = new SwordStats.ThinnessPoints[3];
        for (int i = 0; i < 3; i++)
        {
            // Probes sit at 30%, 55% and 80% of the length, e.g. 0.45, 0.825 and 1.2 on a 1.5
            // Sword, with top and bottom at y = ±0.5.
            var x = len * (.3f + .25f * i);
            var (top, bottom) = (Go(g, "Thinness/Top " + i).transform, Go(g, "Thinness/Bottom " + i).transform);
            top.localPosition = new Vector3(x, .5f, 0); bottom.localPosition = new Vector3(x, -.5f, 0);
            pts[i] = new SwordStats.ThinnessPoints { topPoint = top, bottomPoint = bottom };
        }
        Set(stats, "thinnessPoints", pts);

        var sm = Add<SwordMesh>(g);
        Set(sm, "meshFilter", item.actualVisuals.GetComponent<MeshFilter>());
        // SwordMesh gets the same MeshFilter and MeshCollider that hold the generated blade mesh.
        sm.meshCollider = g.GetComponent<MeshCollider>();

        var sword = Add<InteractableSword>(g);
        foreach (var (f, v) in new[] { ("attackTime", .25f), ("parryTime", .2f), ("blockTime", 2f), ("blockCooldown", .5f), ("parryStunTime", 1f),
            ("staminaRequirement", 1f), ("knockback", 1f), ("blockStamina", 10f), ("blockStaminaStart", 5f) })
            Set(sword, f, v);
        // Only Spear throws with a 1.5 multiplier; the other weapons use 1.
        sword.weaponThrowMultiplier = id == "Spear" ? 1.5f : 1;
        var d = Go(g, "Stats Display");
        Text(d, "Backdrop/Name");
        foreach (var n in new[] { "Damage", "Attack Speed", "Range", "Durability", "Edge Retention" }) Text(d, "Backdrop/" + n + "/Text");
        Slider(d, "Backdrop/Durability Bar", 0, 1, 1); Add<Image>(d, "Backdrop/Durability Bar/Fill");
        var h = Go(g, "Heat Display");
        Text(h, "Backdrop/Name");
        Set(sword, "swordStatsDisplay", d); Set(sword, "swordHeatDisplay", h);
        Set(sword, "damagePopUpPrefab", prefabs["Damage Pop Up"]);
        // The field and the prefab name come from one word: "damage" gives the field
        // damageParticles and the prefab "Damage Particles".
        foreach (var n in new[] { "damage", "block", "parry" }) Set(sword, n + "Particles", Fx<ParticleSystem>(char.ToUpper(n[0]) + n[1..] + " Particles"));
        return g;
    }

    // Diamond cross-section (edge, spine top, edge, spine bottom) at n+1 stations; flat-shaded quads so edges read as sharp.
    // Colours: r = forgeable (not the tang), b = edge (0 on the spine), g = sharpness (set by the game).
    public static Mesh BladeMesh(float len, float wid, float thick, int n)
    {
        var v = new List<Vector3>(); var c = new List<Color>(); var t = new List<int>();
        Vector3 P(int k, int s)
        {
            // Station x runs from 0 to len. The half-width is halved at the root (k = 0) and cut
            // to 15% at the tip, where thickness drops to 30%. With wid .2 this gives .05 at the
            // root, .1 mid-blade and .015 at the tip.
            float x = len * k / n, w = wid / 2 * (k == 0 ? .5f : k == n ? .15f : 1), h = thick / 2 * (k == n ? .3f : 1);
            // s picks the diamond corner: 0 and 2 are the edges at -w and +w on z, 1 and 3 the
            // spine at +h and -h on y.
            return s switch { 0 => new(x, 0, -w), 1 => new(x, h, 0), 2 => new(x, 0, w), _ => new(x, -h, 0) };
        }
        for (int k = 0; k < n; k++)
            for (int s = 0; s < 4; s++)
            {
                int i = v.Count;
                // Each quad gets four vertices of its own, so normals are not averaged across
                // faces. That makes n*16 vertices, 128 for n = 8.
                foreach (var (kk, ss) in new[] { (k, s), (k, (s + 1) % 4), (k + 1, (s + 1) % 4), (k + 1, s) })
                {
                    v.Add(P(kk, ss));
                    // e.g. k = 0, s = 2 gives (0, 0, 1, 1): a root vertex on an edge corner.
                    c.Add(new Color(kk == 0 ? 0 : 1, 0, ss % 2 == 0 ? 1 : 0, 1));
                }
                // Two triangles per quad: (i, i+1, i+2) and (i, i+2, i+3).
                t.AddRange(new[] { i, i + 1, i + 2, i, i + 2, i + 3 });
            }
        var m = new Mesh { name = "Blade", vertices = v.ToArray(), colors = c.ToArray(), triangles = t.ToArray() };
        // Normals come from the unshared vertices, so each face gets one flat normal.
        m.RecalculateNormals();
        m.RecalculateBounds();
        return m;
    }
}
