/*
 * Drives whole game scenes through Host to check movement, stamina, health, fighting, mushrooms,
 * slime balls and enchantments by watching the predicted state. Each test starts a scene with
 * Local, or with Arena, which also moves the player to an open spot. It may then join a second
 * player with Other, put a finished weapon in a hand with Sword, or spawn prefabs with Make and
 * Shroom. It then presses host keys, or sends "as 2 ..." commands for the joined player, runs
 * simulated time and asserts on currentState values. Float checks use xUnit's precision argument,
 * which rounds to that many decimals before comparing.
 */
using System.Linq;
using PurrNet;
using PurrNet.Prediction;
using UnityEngine;
using Xunit;

public class FightingTests
{
    /// <summary>
    /// Starts the scene and runs setup before the wait, so settings are in place before the player
    /// spawns. It then lifts the keys other tests press. It steps up to 8 s of simulated time (80
    /// steps of 0.1 s) until a locally owned player shows up; First throws if none does. A further
    /// 0.3 s lets that player settle before it is returned.
    /// </summary>
    static PlayerManager Local(string scene, System.Action setup = null)
    {
        Host.Start(scene);
        setup?.Invoke();
        foreach (var k in new[] { "w", "shift", "ctrl", "mouse1", "mouse2", "q" }) Host.Key(k, false);
        for (int i = 0; i < 80 && !PlayerManager.players.Values.Any(x => x && x.isOwner); i++) Host.Run(.1f);
        var p = PlayerManager.players.Values.First(x => x && x.isOwner);
        Host.Run(.3f);
        return p;
    }

    // A joined player (instance 2, acting on its own keyboard through `as 2 ...`) at dist in front of p, facing p (or away).
    static PlayerManager Other(PlayerManager p, float dist = 1.5f, bool away = false)
    {
        var pm = p.predictionManager;
        var id = Host.Join().playerModule.localPlayerId.Value;
        var f = p.transform.forward;
        // The new player stands dist along p's forward. LookRotation(-f) turns it back toward p,
        // while away keeps p's own heading, so p faces its back.
        var g = pm.hierarchy.GetGameObject(pm.hierarchy.Create(Host.player, p.transform.position + f * dist, Quaternion.LookRotation(away ? f : -f), id));
        Host.Run(.1f);
        return g.GetComponent<PlayerManager>();
    }

    // A finished weapon put into p's hand. Its damage is set, not made from the mesh: the first hit's dulling recomputes it
    // from the unsharpened mesh (SwordStats.UpdateMeshStats -> 0), so only the first hit deals it.
    static InteractableSword Sword(PlayerManager p, float damage = 20, float durability = 10)
    {
        var pm = p.predictionManager;
        // Spawned 3 units above p and then picked up with p's owner id, so it never starts inside
        // p's body.
        var s = pm.hierarchy.GetGameObject(pm.hierarchy.Create(Host.Prefab("Sword"), p.transform.position + Vector3.up * 3, Quaternion.identity)).GetComponent<InteractableSword>();
        // These two flags make the weapon count as finished, so it can be wielded without forging.
        s.swordHeat.currentState.IsQuenched = true;
        s.swordHandle.currentState.HasHandle = true;
        // A ref local, so the tuple assignment below writes into the weapon's predicted state
        // rather than into a copy.
        ref var st = ref s.swordStats.currentState;
        (st.damage, st.attackSpeed, st.range, st.durability, st.maxDurability, st.edgeRetention) = (damage, 10, 1.5f, durability, durability, 10);
        s.interactableItem.PickUp(p.owner.Value.id.value);
        // Half a second lets the pickup take effect before the caller presses attack keys.
        Host.Run(.5f);
        return s;
    }

    static float Hp(PlayerManager p) => p.PlayerHealth.currentState.currentHealth;
    static float St(PlayerManager p) => p.Stamina.currentState.stamina;

    // Walks forward (with extra keys held) for a second; the distance covered.
    static float Walk(PlayerManager p, params string[] keys)
    {
        var a = p.transform.position;
        foreach (var k in keys.Append("w")) Host.Key(k, true);
        Host.Run(1f);
        foreach (var k in keys.Append("w")) Host.Key(k, false);
        // The 0.3 s after release is part of the measure, so any glide while slowing down counts
        // toward the distance.
        Host.Run(.3f);
        // Height is dropped so that a fall or a step up adds nothing to the distance covered.
        var d = p.transform.position - a; d.y = 0;
        return d.magnitude;
    }

    [Fact]
    public void MovementWalkSprintCrouchJumpAndLook()
    {
        // Settings are written in setup, before the player exists, so the camera reads them when
        // it is made: FOV 90, sensitivity 30, bobbing 0.
        var p = Local("Lobby", () => { PlayerPrefs.SetFloat("CameraSensitivity", 30); PlayerPrefs.SetFloat("FOV", 90); PlayerPrefs.SetInt("Camera Bobbing", 0); });
        var cm = p.CameraMovement;
        Assert.Equal(90, cm.cameraTransform.GetComponent<Unity.Cinemachine.CinemachineCamera>().Lens.FieldOfView);
        p.transform.position = new Vector3(-15, 21, -15);
        Host.Run(.2f);
        Host.Key("w", true); Host.Run(.5f);
        Assert.NotEqual(0, Host.Get<float>(cm, "headBobOffset"));
        Host.Key("w", false); Host.Run(.3f);
        float walk = Walk(p), sprint = Walk(p, "shift");
        // Only the sprint cost stamina here: it falls from 100 to 96, rounded to whole numbers.
        Assert.Equal(96, St(p), 0);
        float crouch = Walk(p, "ctrl");
        // Walking covers 5 to 8.5 units (one second held plus the 0.3 s tail). Sprinting covers
        // 1.3 to 1.6 times that, and crouching 0.45 to 0.7 times.
        Assert.InRange(walk, 5, 8.5f);
        Assert.InRange(sprint / walk, 1.3f, 1.6f);
        Assert.InRange(crouch / walk, .45f, .7f);
        float y = p.transform.position.y, top = y, st = St(p);
        Host.Key("space", true, true);
        for (int i = 0; i < 30; i++) { Host.Frame(); top = Mathf.Max(top, p.transform.position.y); }
        Assert.True(top > y + .5f);
        // A jump costs 10 stamina. It is measured right after the 30 frames, before regeneration
        // can make up any of it.
        Assert.Equal(st - 10, St(p), 0);

        var cam = p.CameraMovement.cameraTransform;
        float yaw = cam.eulerAngles.y;
        Host.Look(100, 0); Host.Frame();
        // With sensitivity 30, a 100-unit horizontal look in one frame must turn the camera's yaw
        // by 30 degrees, to one decimal place.
        Assert.Equal(yaw + 30, cam.eulerAngles.y, 1);

        // on a floor with a steep surface (made first) under it within the ground ray's reach: grounded on the floor, it jumps
        foreach (var (pos, size, angle) in new[] { (new Vector3(-15, 28.6f, -15), new Vector3(1, .1f, 1), 70f), (new Vector3(-15, 29.75f, -15), new Vector3(4, .5f, 4), 0f) })
        {
            // Each box goes on the Ground layer, the layer this test builds for the ground ray.
            var g = new GameObject("Ground") { layer = LayerMask.NameToLayer("Ground") };
            g.AddComponent<BoxCollider>().size = size;
            g.transform.position = pos;
            g.transform.rotation = Quaternion.Euler(angle, 0, 0);
        }
        // The floor's top is at 29.75 + 0.5 / 2 = 30, so 31.1 drops the player just above it; the
        // 70-degree plate at 28.6 lies below the floor.
        p.transform.position = new Vector3(-15, 31.1f, -15);
        // Zeroing velocity keeps the earlier jump's motion from carrying over into this landing.
        p.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Host.Run(.5f);
        y = top = p.transform.position.y;
        Host.Key("space", true, true);
        for (int i = 0; i < 30; i++) { Host.Frame(); top = Mathf.Max(top, p.transform.position.y); }
        Assert.True(top > y + .5f);
    }

    [Theory]
    [InlineData(1.5f, 0)]
    [InlineData(8f, 12)]
    public void FallDamageAboveThreshold(float height, int damage)
    {
        var p = Local("Lobby");
        p.transform.position += Vector3.up * height;
        Host.Run(1.5f);
        // The range is damage - 1.1 to damage. For the 1.5 row that is -1.1 to 0, so no damage at
        // all. For the 8 row, a fall from 8 units must cost 10.9 to 12 health.
        Assert.InRange(100 - Hp(p), damage - 1.1f, damage);
    }

    [Fact]
    public void StaminaUseRegenAndMushroom()
    {
        var p = Local("Lobby");
        Host.Key("shift", true); Walk(p);
        Host.Key("shift", false);
        // Walk held shift through the whole second, costing 4 stamina: 100 down to 96.
        Assert.Equal(96, St(p), 0);
        Host.Run(1f);
        // A second after sprinting there is still no regeneration; by the next second stamina is
        // back to the full 100.
        Assert.Equal(96, St(p), 0);
        Host.Run(1f);
        Assert.Equal(100, St(p), 0);
        p.Stamina.StartMushroomRegenTimer();
        p.Stamina.ReduceStamina(50);
        Host.Run(1f);
        // With the mushroom timer running, stamina climbs from 50 to 65 within one second.
        Assert.Equal(65, St(p), 0);
        p.Stamina.currentState.stamina = 5;
        Host.Key("space", true, true); Host.Run(.5f);
        // With 5 stamina the jump does not happen (a jump costs 10 above), so the player stays
        // near spawn height, within 20.9 to 21.05.
        Assert.InRange(p.transform.position.y, 20.9f, 21.05f);
    }

    [Fact]
    public void SwordHitDamagesThePlayerInFront()
    {
        var p = Local("Lobby");
        var q = Other(p);
        var s = Sword(p);
        var z = q.transform.position.z;
        Host.Key("mouse1", true, true);
        Host.Run(.5f);
        // One blow applies the whole set damage: q goes from 100 to 80. p pays 8.5 stamina, the
        // weapon loses 0.5 durability (10 to 9.5), and q is pushed more than 0.1 along +z.
        Assert.Equal(80, Hp(q), 0);
        Assert.Equal(91.5f, St(p), 0);
        Assert.Equal(9.5f, s.swordStats.currentState.durability);
        Assert.True(q.transform.position.z > z + .1f);
        // The hit leaves exactly one paint record on the weapon's mesh.
        Assert.Single(s.swordMesh.currentState.paintData);
    }

    // Parry: block started just before the blow lands (stuns the attacker); block: held from before; both only facing the attacker.
    [Theory]
    [InlineData(true, false, 100, 9.85f, 10)]
    [InlineData(false, false, 100, 9.9f, 9.9f)]
    [InlineData(false, true, 80, 9.5f, 10)]
    public void BlockAndParryFacingTheAttacker(bool parry, bool away, float hp, float attackerDurability, float blockerDurability)
    {
        var p = Local("Lobby");
        var q = Other(p, 1.5f, away);
        var s = Sword(p); var t = Sword(q);
        // Parry order: p swings first, and 0.1 s later q raises its block, so the block starts
        // just before the blow lands.
        if (parry) { Host.Key("mouse1", true, true); Host.Run(.1f); }
        Host.Command("as 2 press mouse2"); Host.Frame(); Host.Frame();
        // Block order: q holds the block for two frames plus 0.2 s before p swings.
        if (!parry) { Host.Run(.2f); Host.Key("mouse1", true, true); }
        Host.Run(.3f);
        // Parry leaves q at 100, stuns p and costs only the attacker 0.15 durability. A held block
        // costs each weapon 0.1. Facing away, q takes a plain hit: 80 health and 0.5 off the
        // attacker.
        Assert.Equal(hp, Hp(q), 0);
        Assert.Equal(parry, p.IsStunned());
        Assert.Equal(attackerDurability, s.swordStats.currentState.durability, 2);
        Assert.Equal(blockerDurability, t.swordStats.currentState.durability, 2);
    }

    [Fact]
    public void HealthInvulnerabilityRegenAndDeathTrigger()
    {
        var p = Local("Training Area");
        p.PlayerHealth.TakeDamage(30, out _);
        Host.Run(.2f);
        // The first 30 damage, taken right after spawn, is absorbed and health stays at 100.
        Assert.Equal(100, Hp(p));
        Sword(p);
        // By the time the weapon is in hand, the invulnerability timer has stopped, so the second
        // 30 lands: 100 - 30 = 70.
        Assert.False(p.PlayerHealth.invulnerabilityTimer.isTimerRunning);
        p.PlayerHealth.TakeDamage(30, out _);
        Host.Run(1f);
        Assert.Equal(70, Hp(p), 0);
        p.PlayerHealth.StartMushroomRegenTimer();
        Host.Run(1f);
        // The health mushroom timer restores 8 in one second: 70 to 78.
        Assert.Equal(78, Hp(p), 0);
        p.transform.position = new Vector3(0, 8, 0);
        // After a second at (0, 8, 0) in this scene, the player object must still exist with
        // health back at 100.
        Host.Run(1f);
        Assert.True(p);
        Assert.Equal(100, Hp(p));
    }

    static InteractableMushroom Shroom(PlayerManager p, string kind)
    {
        var pm = p.predictionManager;
        var c = p.CameraData.currentState;
        // The mushroom is placed 1.5 units along the camera's forward from the camera, so the
        // interact key reaches it.
        return pm.hierarchy.GetGameObject(pm.hierarchy.Create(Host.Prefab(kind + " Mushroom"), c.CameraPosition + c.CameraForward * 1.5f, Quaternion.identity)).GetComponent<InteractableMushroom>();
    }

    [Fact]
    public void MushroomsEatenFromHandAndGround()
    {
        var p = Local("Training Area");
        var m = Shroom(p, "Speed");
        Host.Key("e", true, true); Host.Run(.6f);
        Assert.Equal(m.id.objectId, p.InteractManager.currentState.heldItem.Value.objectId);
        Host.Key("mouse1", true, true); Host.Run(.5f);
        // Left click with the mushroom in hand eats it. The implicit bool turns false once the
        // object is destroyed, and the speed timer starts.
        Assert.False(m);
        Assert.True(p.RigidbodyMovement.mushroomTimer.isTimerRunning);
        Sword(p);
        // With a weapon filling the hand, pressing e on each of the other kinds eats it from the
        // ground: the object is gone, nothing is left as the pending interactable, and the weapon
        // stays held.
        foreach (var k in new[] { "Health", "Stamina", "Vision" })
        {
            m = Shroom(p, k);
            Host.Key("e", true, true); Host.Run(.5f);
            Assert.False(m);
            Assert.Null(p.InteractManager.currentState.tempInteractable);
        }
        Assert.True(p.PlayerHealth.mushroomRegenTimer.isTimerRunning && p.Stamina.mushroomRegenTimer.isTimerRunning && p.Visuals.occlusionVisibilityTimer.isTimerRunning);
        Assert.NotNull(p.InteractManager.currentState.heldItem);
    }

    /// <summary>
    /// Counts the objects holding interactableSlimeBall among predicted ids 1 to 300, looked up
    /// through the hierarchy of the first Interactable found; ids above 300 are not counted.
    /// </summary>
    static int Balls() => Object.FindFirstObjectByType<Interactable>().predictionManager.hierarchy is var h ? Enumerable.Range(1, 300).Count(i => h.GetGameObject(new PredictedObjectID((uint)i)) is { } g && g.GetComponent<interactableSlimeBall>()) : 0;

    [Fact]
    public void SlimeTakesDamageAndDropsLoot()
    {
        var p = Local("Training Area");
        var slime = Object.FindFirstObjectByType<EnemyHealth>();
        p.transform.position = slime.transform.position + new Vector3(0, 1, -1.5f);
        Host.Run(.2f);
        var s = Sword(p);
        s.swordEnchantments.currentState = new SwordEnchantments.State { isEnchanted = true, enchantmentType = SwordEnchantments.EnchantmentType.Frost };
        Host.Key("mouse1", true, true); Host.Run(.4f);
        // One frost hit of 20 leaves the slime at 40 and starts its freeze timer.
        Assert.Equal(40, slime.currentState.currentHealth, 0);
        Assert.True(slime.freezeTimer.isTimerRunning);
        int balls = Balls();
        // A further 40 kills it: the object is destroyed, and exactly one more slime ball exists
        // than before.
        slime.TakeDamage(40, 0, p.transform.position);
        Host.Run(.2f);
        Assert.False(slime);
        Assert.Equal(balls + 1, Balls());
    }

    static T Make<T>(string prefab, Vector3 at)
    {
        // Spawns through the first PredictionManager found, so the caller need not hold a player.
        var pm = Object.FindFirstObjectByType<PredictionManager>();
        return pm.hierarchy.GetGameObject(pm.hierarchy.Create(Host.Prefab(prefab), at, Quaternion.identity)).GetComponent<T>();
    }

    static PlayerManager Arena()
    {
        var p = Local("Lobby");
        // The same open spot the movement test walks from, away from the lobby's other objects.
        p.transform.position = new Vector3(-15, 21, -15);
        Host.Run(.2f);
        return p;
    }

    // Player 2's forward walk for a second, through its own input.
    static float Stroll(PlayerManager q)
    {
        var a = q.transform.position;
        Host.Command("as 2 press w"); Host.Run(1f); Host.Command("as 2 release w"); Host.Run(.3f);
        return Vector3.Distance(a, q.transform.position);
    }

    /// <summary>
    /// Holds q for 0.3 s to throw, then gives the item 0.6 s to fly and land.
    /// </summary>
    static void Throw() { Host.Key("q", true); Host.Run(.3f); Host.Key("q", false); Host.Run(.6f); }

    // q strikes p with an enchanted weapon: burn / poison take health over time, frost slows walking, knockback pushes farther.
    [Theory]
    [InlineData(SwordEnchantments.EnchantmentType.Flames, 3, false, false)]
    [InlineData(SwordEnchantments.EnchantmentType.Poison, 2, false, false)]
    [InlineData(SwordEnchantments.EnchantmentType.Frost, 0, true, false)]
    [InlineData(SwordEnchantments.EnchantmentType.Knockback, 0, false, true)]
    public void EnchantmentEffectsOnTheHitPlayer(SwordEnchantments.EnchantmentType type, float dps, bool slowed, bool farther)
    {
        var p = Arena();
        var q = Other(p);
        Sword(q).swordEnchantments.currentState = new SwordEnchantments.State { isEnchanted = true, enchantmentType = type };
        var a = p.transform.position;
        Host.Command("as 2 tap mouse1"); Host.Frame(); Host.Frame();
        Host.Run(.4f);
        // Only knockback moves p more than 0.25 within 0.4 s of the blow.
        Assert.Equal(farther, Vector3.Distance(a, p.transform.position) > .25f);
        float hp = Hp(p);
        // The blow itself leaves p at 78 to 80 health; the next second's loss must then match dps
        // to one decimal place (3 for flames, 2 for poison, 0 otherwise).
        Assert.InRange(hp, 78, 80);
        Host.Run(1f);
        Assert.Equal(dps, hp - Hp(p), 1);
        // q is moved 10 units aside so it does not block p's walk; only frost should keep that
        // walk under 5 units.
        q.transform.position += Vector3.right * 10;
        Assert.Equal(slowed, Walk(p) < 5);
    }

    [Fact]
    public void BrokenWeaponShattersAndSpeedsUpItsHolder()
    {
        var p = Arena();
        float walk = Walk(p);
        var q = Other(p);
        // Durability 0.5 equals what one hit costs, as seen above (10 to 9.5), so the first hit
        // uses it all up.
        var s = Sword(p, 20, .5f);
        Host.Key("mouse1", true, true); Host.Run(.4f);
        Assert.Equal(80, Hp(q), 0);
        Assert.False(s);
        Assert.Null(p.InteractManager.currentState.heldItem);
        q.transform.position += Vector3.right * 10;
        // After the weapon is gone, its former holder walks 1.3 to 1.4 times the distance measured
        // before.
        Assert.InRange(Walk(p) / walk, 1.3f, 1.4f);
    }

    [Fact]
    public void ThrownWeaponDamagesOnImpact()
    {
        var p = Arena();
        // q stands 3 units ahead, outside the 1.5 range set by Sword, so only the thrown weapon
        // can reach it.
        var q = Other(p, 3);
        var s = Sword(p);
        Throw();
        // Throwing clears the weapon's owner. The impact does the full 20 and costs the same 0.5
        // durability as a swing.
        Assert.Null(s.owner);
        Assert.Equal(80, Hp(q), 0);
        Assert.Equal(9.5f, s.swordStats.currentState.durability);
    }

    [Fact]
    public void HammerBlowKnocksThePlayerInFrontBack()
    {
        var p = Arena();
        var q = Other(p);
        // Tapping key 1 switches what p holds; mouse1 is then held a full second before release.
        Host.Key("1", true, true); Host.Run(.3f);
        Host.Key("mouse1", true); Host.Run(1f); Host.Key("mouse1", false); Host.Run(.4f);
        var v = q.RigidbodyMovement.playerRigidbody.linearVelocity;
        // The blow leaves q moving at 12 along p's forward (rounded to a whole number) with no
        // health lost.
        Assert.Equal(12, Vector3.Dot(v, p.transform.forward), 0);
        Assert.Equal(100, Hp(q));
    }

    // A thrown slime ball slows the player it hits; one falling onto a dummy or a slime marks it.
    [Fact]
    public void SlimeBallSlowsPlayersAndSlimesDummiesAndEnemies()
    {
        var p = Arena();
        // q stands 3 ahead facing away, so its own forward walk carries it away from p.
        var q = Other(p, 3, true);
        var at = q.transform.position;
        float walk = Stroll(q);
        // Back to the start, so the second stroll begins where the first one did.
        q.transform.position = at;
        var ball = Make<InteractableItem>("Slime Ball", p.transform.position + Vector3.up * 3);
        ball.PickUp(p.owner.Value.id.value);
        Host.Run(.3f);
        Throw();
        Assert.False(ball);
        // Being hit by the ball must cut q's one-second walk to under half the earlier one.
        Assert.True(Stroll(q) < walk / 2);
        // A fresh scene in the same test, for the second half on the dummy and the slime.
        Local("Training Area");
        var dummy = Object.FindFirstObjectByType<TrainingDummy>();
        var slime = Object.FindFirstObjectByType<EnemyHealth>();
        // Each ball is dropped from above its target (3.5 and 2.5 units), so it falls onto it
        // during the next second.
        Make<Transform>("Slime Ball", dummy.transform.position + Vector3.up * 3.5f);
        Make<Transform>("Slime Ball", slime.transform.position + Vector3.up * 2.5f);
        Host.Run(1f);
        Assert.True(dummy.transform.Find("Effects/slime").gameObject.activeSelf);
        Assert.True(slime.slimeTimer.isTimerRunning);
    }

    [Fact]
    public void DummyShowsSwordEffectsAndBouncyMushroomLaunches()
    {
        var p = Local("Training Area");
        var dummy = Object.FindFirstObjectByType<TrainingDummy>();
        p.transform.position = dummy.transform.position + new Vector3(0, 1, -1.5f);
        Host.Run(.2f);
        Sword(p).swordEnchantments.currentState = new SwordEnchantments.State { isEnchanted = true, enchantmentType = SwordEnchantments.EnchantmentType.Frost };
        Host.Key("mouse1", true, true); Host.Run(.4f);
        // A frost hit turns on the dummy's freeze effect and leaves its flame effect off.
        Assert.True(dummy.transform.Find("Effects/freeze").gameObject.activeSelf);
        Assert.False(dummy.transform.Find("Effects/flame").gameObject.activeSelf);

        var b = Object.FindFirstObjectByType<BouncyObject>().transform.position;
        // Steps 90 frames and keeps the greatest height of t above the bouncy object's starting
        // position.
        float Peak(Transform t) { float h = 0; for (int i = 0; i < 90; i++) { Host.Frame(); h = Mathf.Max(h, t.position.y - b.y); } return h; }
        Assert.True(Peak(Make<Transform>("Iron Ore", b + Vector3.up * 2)) > 10);
        p.transform.position = b + Vector3.up * 2.5f;
        // Ore dropped from 2 units must be thrown past 10; the player, placed 2.5 above, past 4.
        Assert.True(Peak(p.transform) > 4);
    }
}
