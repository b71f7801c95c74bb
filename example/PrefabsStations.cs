/*
 * Builds the prefabs for the crafting stations, the training dummy, the slime enemy and the bouncy
 * mushroom, and stores the smelters and the other stations in the shared smelters and structures
 * arrays. Every station starts from Station: a collider sized to its footprint, a model, an
 * Interactable and an item slot just above its top. Processor adds a timed processor with a timer
 * and particles, and Bench adds a station that takes any entry of weapons. weapons and prefabs
 * must be filled before BuildStations runs, because each smelter looks up its weapon's prefab by
 * name.
 */
using System;
using PurrNet.Prediction;
using PurrNet.Prediction.StateMachine;
using UnityEngine;

// G2: stations (smelters, anvil, forge, quench barrel, workbench + handle board, shrine stand), dummy, slime, bouncy object.
public static partial class Host
{
    static void BuildStations()
    {
        // Smelters are built one per entry of weapons, in the same order, so smelters[i] produces
        // weapons[i].
        smelters = Array.ConvertAll(weapons, Smelter);
        structures = new[] { Anvil(), Forge(), Quench(), Workbench(), Shrine() };
        // Each of these builders returns nothing, so no field here holds their prefabs.
        Dummy(); Slime(); Bouncy();
    }

    static GameObject Station(string name, float w, float h)
    {
        var g = NewPrefab(name);
        // The width is used for both x and z, so the footprint is square. The centre at half the
        // height puts the bottom on the origin: with w 1.5 and h 1.5 the box spans y 0 to 1.5.
        var b = Add<BoxCollider>(g); b.size = new Vector3(w, h, w); b.center = new Vector3(0, h / 2, 0);
        Vis<MeshRenderer>(g, "Model");
        Add<Interactable>(g);
        var slot = Go(g, "Item Slot").transform;
        // The slot sits 0.1 above the collider's top, so for a 1.5-high smelter it is at y 1.6.
        slot.localPosition = new Vector3(0, h + .1f, 0);
        Add<InteractableStationReferences>(g).ItemSlot = slot;
        return g;
    }

    static T Processor<T>(string name, float w, float h, float time, params string[] ids) where T : InteractableProcessor
    {
        // ids are the item ids this processor accepts, and time goes into processingTime.
        var g = Station(name, w, h);
        var p = Add<T>(g);
        var timer = Off(g, "Timer");
        // The timer is one unit above the top, which puts it above the item slot at h + 0.1.
        timer.transform.localPosition = new Vector3(0, h + 1, 0);
        Set(p, "processingTime", time); Set(p, "timerParent", timer); Set(p, "timerSlider", Slider(timer, "Slider"));
        p.processedParticles = Fx<ParticleSystem>("Processed Particles");
        p.placeParticles = Fx<ParticleSystem>("Place Particles");
        p.requiredItemIDs = ids;
        return p;
    }

    static T Bench<T>(string name, float w, float h) where T : InteractableStation
    {
        // Every bench accepts any weapon id, because its required ids are the weapons array
        // itself.
        var s = Add<T>(Station(name, w, h));
        s.requiredItemIDs = weapons;
        // Bench's particle system comes from Fx, which takes no parent. Processor assigns its
        // particle fields directly.
        Set(s, "placeParticles", Fx<ParticleSystem>("Place Particles"));
        return s;
    }

    static GameObject Smelter(string weapon)
    {
        // A smelter takes only "Ore", works for 5 seconds and is named after its weapon with "
        // Smelter" appended.
        var s = Processor<InteractableSmelter>(weapon + " Smelter", 1.5f, 1.5f, 5, "Ore");
        var spawn = Go(s.gameObject, "Item Spawn").transform;
        // The spawn point is 1.3 along local z and 1 up, outside the 1.5-wide box whose face is at
        // z 0.75, so a made item appears in front of the smelter.
        spawn.localPosition = new Vector3(0, 1, 1.3f);
        Set(s, "itemToCreate", prefabs[weapon]); Set(s, "itemSpawnPoint", spawn);
        // These smelt particles are made on the smelter object itself, unlike the Fx particle
        // systems in Processor.
        Set(s, "smeltParticles", Add<ParticleSystem>(s.gameObject, "Smelt Particles"));
        return s.gameObject;
    }

    /// <summary>
    /// The anvil is the smallest bench, with a 1 by 1 footprint.
    /// </summary>
    static GameObject Anvil() => Bench<InteractableAnvil>("Anvil", 1, 1).gameObject;

    static GameObject Forge()
    {
        // The forge accepts any weapon and takes 3 seconds.
        var f = Processor<InteractableForge>("Forge", 1.5f, 1.2f, 3, weapons);
        Set(f, "forgeParticles", Add<ParticleSystem>(f.gameObject, "Forge Particles"));
        return f.gameObject;
    }

    static GameObject Quench()
    {
        // The quench barrel accepts any weapon and takes 2 seconds.
        var q = Processor<InteractableQuenchBarrel>("Quench Barrel", 1, 1, 2, weapons);
        var meter = Off(q.gameObject, "Quench Meter");
        // At y 2 the meter is one unit above the 1-high barrel, the same height as its timer (h +
        // 1).
        meter.transform.localPosition = new Vector3(0, 2, 0);
        Set(q, "quenchParticles", Add<ParticleSystem>(q.gameObject, "Quench Particles"));
        Set(q, "quenchMeter", meter); Set(q, "quenchNeedle", Go(meter, "Needle")); Set(q, "heatText", Text(meter, "Heat"));
        return q.gameObject;
    }

    static GameObject Workbench()
    {
        var w = Bench<InteractableWorkbench>("Workbench", 1.5f, 1);
        // The handle board is a second interactable beside the bench, 1.2 along x. It takes the
        // bench's layer so it lies on the same layer as the bench it belongs to.
        var b = Go(w.gameObject, "Handle Board");
        b.layer = w.gameObject.layer;
        b.transform.localPosition = new Vector3(1.2f, 0, 0);
        // The 0.6 by 0.6 footprint, 1.2 high, is centred at half height, so it rests on the ground
        // like the stations.
        var c = Add<BoxCollider>(b); c.size = new Vector3(.6f, 1.2f, .6f); c.center = new Vector3(0, .6f, 0);
        Vis<MeshRenderer>(b, "Model");
        Add<Interactable>(b);
        var h = Add<InteractableHandleBoard>(b);
        // The board keeps a reference to its bench in workBench, and its own particle system is
        // made on the board.
        Set(h, "workBench", w); Set(h, "handleBoardParticles", Add<ParticleSystem>(b, "Handle Board Particles"));
        Set(h, "handleParticles", Fx<ParticleSystem>("Handle Particles"));
        return w.gameObject;
    }

    static GameObject Shrine()
    {
        // The shrine stand accepts any weapon and takes 4 seconds.
        var s = Processor<InteractableShrineStand>("Shrine Stand", 1, 1.2f, 4, weapons);
        Set(s, "particles", Add<ParticleSystem>(s.gameObject, "Enchant Particles"));
        return s.gameObject;
    }

    static FlashMaterials Flash(GameObject g)
    {
        var f = Add<FlashMaterials>(g);
        // Only the Model mesh renderer is collected. The skinned list is set to an empty array
        // rather than left unset.
        f.meshRenderers = new[] { Vis<MeshRenderer>(g, "Model") };
        f.skinnedMeshRenderers = new SkinnedMeshRenderer[0];
        return f;
    }

    static void Effects(Component c)
    {
        // This fills flameParticles, poisonParticles, slimeParticles and freezeParticles, each
        // with its own inactive child under Effects. Screen later reports any active child of an
        // "Effects" object as "effect on".
        foreach (var n in new[] { "flame", "poison", "slime", "freeze" })
            Set(c, n + "Particles", Off(c.gameObject, "Effects/" + n));
    }

    static void Dummy()
    {
        var g = NewPrefab("Training Dummy", "Enemy");
        // The 2-high box is centred at y 1 (Vector3.up), so it stands on the ground.
        var b = Add<BoxCollider>(g); b.size = new Vector3(.6f, 2, .6f); b.center = Vector3.up;
        Flash(g);
        Effects(Add<TrainingDummy>(g));
    }

    static void Slime()
    {
        var g = NewPrefab("Slime", "Enemy");
        // A radius of 0.5 centred at y 0.5 puts the sphere's bottom on the ground and its top at y
        // 1.
        var c = Add<SphereCollider>(g); c.radius = .5f; c.center = new Vector3(0, .5f, 0);
        var body = Body(g);
        var flash = Flash(g);
        var e = Add<EnemyHealth>(g);
        Set(e, "maxHealth", 60f); Set(e, "predictedRigidbody", body); Set(e, "flashMaterials", flash);
        Set(e, "deathParticles", Fx<ParticleSystem>("Death Particles")); Set(e, "damageParticles", Fx<ParticleSystem>("Damage Particles"));
        // The only loot is the "Slime Ball" prefab, which must already be in prefabs.
        Set(e, "loot", new[] { prefabs["Slime Ball"] });
        Effects(e);
        var bar = Go(g, "Health/Bar");
        // The path creates a Health parent for the bar. Lifting that parent to y 1.5 puts the bar
        // half a unit above the sphere's top.
        bar.transform.parent.localPosition = new Vector3(0, 1.5f, 0);
        // The slider runs from 0 to 1 and starts full at 1.
        Set(e, "healthBar", Slider(bar, null, 0, 1, 1));
        Add<SlimeMovement>(g);
        Add<PredictedStateMachine>(g);
        var idle = Add<SlimeIdleState>(g, "Idle");
        // The idle state gets the same body as the health component and looks for players within
        // 15 units.
        Set(idle, "predictedRigidbody", body); Set(idle, "playerDetectRadius", 15f);
    }

    static void Bouncy()
    {
        var g = NewPrefab("Bouncy Mushroom", "Default");
        var b = Add<BoxCollider>(g); b.size = new Vector3(1.5f, .5f, 1.5f); b.center = new Vector3(0, .25f, 0);
        var trigger = Go(g, "Trigger");
        // Ignore Raycast is Unity's built-in layer that raycasts skip by default, so the trigger
        // does not block them.
        trigger.layer = LayerMask.NameToLayer("Ignore Raycast");
        // The trigger spans y 0.5 to 0.9, just above the solid box's top at 0.5, and is slightly
        // narrower (1.4 against 1.5). It catches what lands on top of the mushroom.
        var t = trigger.AddComponent<BoxCollider>(); t.size = new Vector3(1.4f, .4f, 1.4f); t.center = new Vector3(0, .7f, 0); t.isTrigger = true;
        Vis<MeshRenderer>(g, "Model");
        Body(g, true);
        var o = Add<BouncyObject>(g);
        // Bounce strength is 12.
        Set(o, "bounceAmount", 12f); Set(o, "BounceParticles", Fx<ParticleSystem>("Bounce Particles"));
    }
}
