/*
 * Drives the Training Area scene through Host to check items and forging end to end: holding and
 * throwing, smelting, which stations accept which items, hammering, reheating, quenching, fitting
 * handles, sharpening, enchanting, the HUD stats and the tutorial. Every test calls Begin first,
 * which loads the scene and runs frames until the local player's camera is ready. Face and GoTo
 * then place the player, AimAt turns the view through look-axis input, and Tap or Strike press
 * keys. Blade creates a weapon through the PredictionManager's hierarchy and gives it to the
 * player. Heat restarts the blade's cool-down timer, so a test can bring a blade to any heat
 * before it visits a station.
 */
using System.Linq;
using PurrNet.Prediction;
using Steamworks;
using TMPro;
using UnityEngine;
using Xunit;

// Items and forging (jobs J7-J15) in the Training Area: the player walks up to the stations, looks and presses keys.
public class ForgingTests
{
    /// <summary>
    /// Collects component T from every live GameObject; the Where uses Unity's object-to-bool test,
    /// so objects without a T add nothing.
    /// </summary>
    static T[] Live<T>() where T : Component => GameObject.allLive.Select(g => g.GetComponent<T>()).Where(c => c).ToArray();

    /// <summary>
    /// First throws when no live T exists, so every test that calls One needs the scene to hold at
    /// least one.
    /// </summary>
    static T One<T>() where T : Component => Live<T>().First();
    /// <summary>
    /// Read again on every access; with the truthiness filter it stays null until a live player
    /// exists, which is what Begin's loop waits for.
    /// </summary>
    static PlayerManager P => PlayerManager.players.Values.FirstOrDefault(x => x);
    /// <summary>
    /// The owner's numeric id, the value passed to PickUp and LocalPlayerCanInteract.
    /// </summary>
    static ulong Id(PlayerManager p) => p.owner.Value.id.value;
    static string Popup(PlayerManager p) => Host.Get<TMP_Text>(p.hudPopUpManager, "popUp").text;

    /// <summary>
    /// Returns the local player once the scene is running; if nothing spawns within the frame limit
    /// it returns whatever P is, and the test fails at its first use.
    /// </summary>
    static PlayerManager Begin()
    {
        Host.Start("Training Area");
        // Caps the wait at 600 frames so a scene that never spawns a player cannot hang the test.
        for (int i = 0; i < 600 && !(P && P.CameraMovement.initialized); i++) Host.Frame();
        // Extra settling time after the camera is ready, before any input is sent.
        Host.Run(.3f);
        return P;
    }

    static void Put(Component c, Vector3 pos)
    {
        // Sets the body's position as well as the transform and zeroes its speed, so physics does
        // not carry an old position or motion into the next step.
        if (c.TryGetComponent(out Rigidbody rb)) { rb.position = pos; rb.velocity = Vector3.zero; }
        c.transform.position = pos;
    }

    // Turns the player's view toward a point with the look axes.
    static void AimAt(PlayerManager p, Vector3 target)
    {
        var m = p.CameraMovement;
        var d = target - m.cameraTransform.position;
        var rot = Host.Get<Vector3>(m, "cameraRotation");
        // cp maps the stored pitch from 0..360 to -180..180, e.g. 350 becomes -10, so it can be
        // compared with the signed pitch below.
        float s = Host.Get<float>(m, "cameraSensitivity"), cp = rot.x > 180 ? rot.x - 360 : rot.x;
        // Degrees from atan2, with yaw 0 along +z; pitch is negative when the target is above the
        // eye, to match the sign of the camera's x rotation.
        float yaw = System.MathF.Atan2(d.x, d.z) * 57.29578f, pitch = -System.MathF.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * 57.29578f;
        // The yaw difference is wrapped into -180..180 so the view turns the short way: wanted 170
        // and current 190 give ((-20 % 360) + 540) % 360 - 180 = -20. Both amounts are divided by
        // the sensitivity to turn degrees into look input, and the vertical amount is current
        // minus wanted pitch.
        Host.Look((((yaw - rot.y) % 360 + 540) % 360 - 180) / s, (cp - pitch) / s);
        // Lets the look input be applied before the caller acts on the new view.
        Host.Run(.1f);
    }

    // Stands the player `d` m from a point on the floor (toward `from`) and looks at it, `h` m up.
    static void Face(PlayerManager p, Vector3 at, Vector3 from, float d = 1.6f, float h = .8f)
    {
        // Flattened so the player stands level with the point; when from is straight above or
        // below at, the direction is zero and the player stands on the point.
        var dir = from - at; dir.y = 0;
        var feet = at + dir.normalized * d;
        // The body is placed 1 m above the floor point and the camera at 1.75 m, so AimAt measures
        // from the final eye height without waiting for the camera to follow.
        Put(p, feet + Vector3.up);
        p.CameraMovement.cameraTransform.position = feet + Vector3.up * 1.75f;
        // The player settles at the new place before the view is turned.
        Host.Run(.2f);
        AimAt(p, at + Vector3.up * h);
    }

    /// <summary>
    /// Approaches from the side of the station that faces the world origin: 1.6 m away, looking 0.8
    /// m above the station's pivot.
    /// </summary>
    static void GoTo(PlayerManager p, Component station) => Face(p, station.transform.position, Vector3.zero);

    /// <summary>
    /// Presses the key, then waits `wait` seconds (0.4 by default) for the game to react before the
    /// caller asserts.
    /// </summary>
    static void Tap(string key, float wait = .4f) { Host.Key(key, true, true); Host.Run(wait); }

    /// <summary>
    /// The heat is a fraction of the full cool-down time: 0.5 starts the timer at half of
    /// coolDownTime. The HUD test reads GetHeat() × 1200 as °C.
    /// </summary>
    static void Heat(InteractableSword s, float heat) =>
        Host.Get<TimerModule>(s.swordHeat, "coolDownTimer").StartTimer(heat * Host.Get<float>(s.swordHeat, "coolDownTime"));

    // A weapon as the smelter makes it (optionally quenched, with a handle), put into the player's hands.
    static InteractableSword Blade(PlayerManager p, string type = "Sword", string metal = "Iron", bool quenched = false, bool handle = false)
    {
        var pm = One<PredictionManager>();
        // Created through the prediction hierarchy, 25 m up and out of the way; Create returns an
        // id that GetGameObject turns back into the object.
        var s = pm.hierarchy.GetGameObject(pm.hierarchy.Create(Host.prefabs[type], Vector3.up * 25, Quaternion.identity)).GetComponent<InteractableSword>();
        // The metal is assigned before heating, and the quench stats are set only after the quench
        // itself.
        s.swordStats.AssignMetalData(Host.metalData[metal]);
        s.swordHeat.Heat();
        if (quenched) { s.swordHeat.Quench(); s.swordStats.UpdateQuenchStats(.69f); }
        // The handle flag is written straight into the state, without the handle board.
        s.swordHandle.currentState.HasHandle = handle;
        // With a null player, as in the weapon-names test, the blade stays where it was created
        // and the caller moves it; otherwise 0.1 s lets the pickup register.
        if (p) { s.interactableItem.PickUp(Id(p)); Host.Run(.1f); }
        return s;
    }

    /// <summary>
    /// Counts the vertices that moved more than 1e-5 (sqrMagnitude &gt; 1e-10); after must be at
    /// least as long as before.
    /// </summary>
    static int Moved(Vector3[] before, Vector3[] after) => before.Where((v, i) => (v - after[i]).sqrMagnitude > 1e-10f).Count();

    // Holds the hammer's charge for `charge` s, lets go and waits for the blow.
    static void Strike(float charge) { Host.Key("mouse1", true); Host.Run(charge); Host.Key("mouse1", false); Host.Run(.4f); }

    /// <summary>
    /// Two ores are thrown with a short and a long charge of q, and their top horizontal speeds are
    /// compared. A blade that is dropped must then land on the floor and be picked up again.
    /// </summary>
    [Fact]
    public void PickUpHoldAndChargeThrow()
    {
        var p = Begin();
        var ores = Live<InteractableItem>().Where(i => i.itemID == "Ore").Take(2).ToArray();
        var cam = p.CameraMovement.cameraTransform.position;
        // Both ores sit 1.5 m in front of the camera and 1 m apart, so each can be aimed at on its
        // own.
        Put(ores[0], new Vector3(cam.x, 20.2f, cam.z + 1.5f));
        Put(ores[1], new Vector3(cam.x + 1, 20.2f, cam.z + 1.5f));
        Host.Run(.2f);

        float Throw(InteractableItem item, float charge)
        {
            AimAt(P, item.transform.position);
            Tap("e", .5f);
            Assert.Equal(item.id, P.InteractManager.currentState.heldItem);
            Assert.Equal(P.owner, item.owner);
            Assert.True((item.transform.position - P.ItemSlot.ownerItemSlot.position).magnitude < .01f);
            Host.Key("q", true); Host.Run(charge); Host.Key("q", false);
            float v = 0;
            // The highest horizontal speed over 30 frames is kept, because the item slows once it
            // lands.
            for (int i = 0; i < 30; i++) { Host.Frame(); var u = item.GetComponent<Rigidbody>().velocity; v = Mathf.Max(v, new Vector2(u.x, u.z).magnitude); }
            Assert.Null(P.InteractManager.currentState.heldItem);
            Assert.Null(item.owner);
            return v;
        }
        float tossed = Throw(ores[0], .05f), thrown = Throw(ores[1], 1.5f);
        // A 0.05 s tap must still move the ore faster than 1, and a 1.5 s charge must throw more
        // than 2.5 times as fast.
        Assert.True(tossed > 1 && thrown > 2.5f * tossed, $"{tossed} {thrown}");

        // a blade let go lands on the floor, and is picked up from there
        var blade = Blade(P);
        Host.Run(.5f);
        // A 0.05 s press of q lets go of the blade, and the 1.5 s wait gives it time to fall.
        Host.Key("q", true); Host.Run(.05f); Host.Key("q", false); Host.Run(1.5f);
        Assert.Null(blade.interactableItem.owner);
        // The floor lies near y = 20, where the ores were placed at 20.2.
        Assert.InRange(blade.transform.position.y, 19.9f, 20.5f);
        // Stands 1.2 m from the blade, on the player's current side, and looks at floor height (h
        // = 0).
        Face(P, blade.transform.position, P.transform.position, 1.2f, 0);
        Tap("e", .5f);
        Assert.Equal(P.owner, blade.interactableItem.owner);
    }

    /// <summary>
    /// Carries one ore to the axe smelter and checks that the smelter consumes it and produces a
    /// single hot, unquenched axe of the ore's metal beside the smelter's Item Spawn point, and
    /// that the usage stats are updated.
    /// </summary>
    [Fact]
    public void SmeltingTurnsAnOreIntoAHotBladeOfItsMetal()
    {
        var p = Begin();
        // The per-metal usage stats are zeroed first, so this one smelt has to read as exactly 1.
        foreach (var m in Host.metals) SteamUserStats.SetStat("USED_" + m.ToUpper(), 0);
        var ore = One<InteractableOre>();
        int ores = Live<InteractableOre>().Length;
        ore.GetComponent<InteractableItem>().PickUp(Id(p));
        // Chooses the smelter whose object name starts with "Axe", which is why the product must
        // be an axe.
        var smelter = Live<InteractableSmelter>().First(s => s.name.StartsWith("Axe"));
        GoTo(p, smelter);
        Tap("e");
        Assert.Equal(ore.GetComponent<InteractableItem>().id, smelter.currentState.heldItemID);
        Assert.Null(p.InteractManager.currentState.heldItem);
        Host.Run(5f);

        var axe = Assert.Single(Live<InteractableSword>());
        Assert.Equal("Axe", axe.interactableItem.itemID);
        Assert.Equal(ore.metalData.metalName, axe.swordStats.currentState.packedMetalData.Value.metalName);
        Assert.True(axe.swordHeat.GetHeat() > .9f && !axe.swordHeat.currentState.IsQuenched);
        Assert.True(Vector3.Distance(axe.transform.position, smelter.transform.Find("Item Spawn").position) < 1.5f);
        // Unity's null test: the used ore object has been destroyed.
        Assert.False(ore);
        // The ore count is the same even though one ore was destroyed, so a new ore has appeared.
        Assert.Equal(ores, Live<InteractableOre>().Length);
        Assert.True(SteamUserStats.GetStat("USED_" + ore.metalData.metalName.ToUpper(), out int used) && used == 1);
        Assert.True(SteamUserStats.GetStat("ORES_USED", out int kinds) && kinds == 1);
    }

    /// <summary>
    /// Can prints one character per station, in the order smelter, anvil, forge, barrel, bench,
    /// shrine: x where the player may interact. Ore goes to the smelter only. A blade at 0.9 heat
    /// goes to the anvil and barrel, at 0.5 also to the forge, and at 0.05 to the anvil and forge
    /// but not the barrel. Once quenched it goes to the bench, with a handle to the bench and
    /// shrine, and once enchanted back to the bench only.
    /// </summary>
    [Fact]
    public void StationsAcceptOnlyTheirItems()
    {
        var p = Begin();
        ulong id = Id(p);
        var (smelter, anvil, forge, barrel, bench, shrine) = (One<InteractableSmelter>(), One<InteractableAnvil>(), One<InteractableForge>(),
            One<InteractableQuenchBarrel>(), One<InteractableWorkbench>(), One<InteractableShrineStand>());
        string Can() => string.Concat(new[] { smelter.LocalPlayerCanInteract(id), anvil.LocalPlayerCanInteract(id), forge.LocalPlayerCanInteract(id),
            barrel.LocalPlayerCanInteract(id), bench.LocalPlayerCanInteract(id), shrine.LocalPlayerCanInteract(id) }.Select(b => b ? 'x' : '.'));
        Assert.Equal("......", Can());
        One<InteractableOre>().GetComponent<InteractableItem>().PickUp(id);
        Assert.Equal("x.....", Can());
        var s = Blade(p);
        Heat(s, .9f);
        Assert.Equal(".x.x..", Can());
        Heat(s, .5f);
        Assert.Equal(".xxx..", Can());
        Heat(s, .05f);
        Assert.Equal(".xx...", Can());
        s.swordHeat.Quench();
        Assert.Equal("....x.", Can());
        s.swordHandle.currentState.HasHandle = true;
        Assert.Equal("....xx", Can());
        s.swordEnchantments.EnchantSword();
        Assert.Equal("....x.", Can());
    }

    /// <summary>
    /// One charged blow aimed at local x 0.9 on a hot blade lying on the anvil must move only
    /// vertices that started between x 0.6 and 1.2. It must update the collider's mesh the same way
    /// and show no Too Cold! popup.
    /// </summary>
    [Fact]
    public void HammeringAHotBladeOnTheAnvilShapesItWhereItIsHit()
    {
        var p = Begin();
        var s = Blade(p);
        var anvil = One<InteractableAnvil>();
        GoTo(p, anvil);
        Tap("e");
        Assert.Equal(s.interactableItem.id, anvil.currentState.heldItemID);
        Assert.True(p.PlayerInventory.currentState.holdingHammer);
        // A copy taken before the blow, to compare with the mesh afterwards in Moved.
        var v0 = (Vector3[])s.swordMesh.vertices.Clone();
        AimAt(p, s.transform.TransformPoint(new Vector3(.9f, 0, 0)));
        Strike(.5f);
        Assert.Equal(1, p.Hammer.currentState.HammerCount);
        var v = s.swordMesh.vertices;
        Assert.True(Moved(v0, v) > 0);
        Assert.All(Enumerable.Range(0, v.Length).Where(i => v0[i] != v[i]), i => Assert.InRange(v0[i].x, .6f, 1.2f));
        // The collider's shared mesh must carry the same shaped vertices, so later hits and aiming
        // match the visible blade.
        Assert.Equal(v, s.swordMesh.meshCollider.sharedMesh.vertices);
        Assert.NotEqual("Too Cold!", Popup(p));
    }

    [Fact]
    public void HammerShapesAboveATenthOfHeatAndFindsUnderThreeTenthsTooCold()
    {
        var p = Begin();
        var s = Blade(p);
        GoTo(p, One<InteractableAnvil>());
        Tap("e");
        AimAt(p, s.transform.TransformPoint(new Vector3(.9f, 0, 0)));
        // Each row is a heat, whether the blow should shape the blade, and whether the Too Cold!
        // popup should appear. At 0.05 nothing moves and the popup shows, at 0.2 the blade is
        // shaped yet the popup still shows, and at 0.5 the blade is shaped with no popup.
        foreach (var (heat, shapes, tooCold) in new[] { (.05f, false, true), (.2f, true, true), (.5f, true, false) })
        {
            Heat(s, heat);
            // The popup is cleared before each blow so every row judges only its own text.
            Host.Get<TMP_Text>(p.hudPopUpManager, "popUp").text = "";
            var v0 = (Vector3[])s.swordMesh.vertices.Clone();
            Strike(.3f);
            Assert.Equal(shapes, Moved(v0, s.swordMesh.vertices) > 0);
            Assert.Equal(tooCold, Popup(p) == "Too Cold!");
        }
        // The blow that shaped nothing still counts, so three blows give 3.
        Assert.Equal(3, p.Hammer.currentState.HammerCount);
    }

    [Fact]
    public void ForgeReheatsOnlyABladeThatHasCooled()
    {
        // At 0.9 heat the forge refuses the blade; at 0.5 it takes it and, after 3 s, hands it
        // back nearly fully hot (above 0.98) with no station set.
        var p = Begin();
        var s = Blade(p);
        var forge = One<InteractableForge>();
        Heat(s, .9f);
        GoTo(p, forge);
        Tap("e");
        Assert.Null(forge.currentState.heldItemID);
        Heat(s, .5f);
        Tap("e");
        Assert.Equal(s.interactableItem.id, forge.currentState.heldItemID);
        Host.Run(3f);
        Assert.Null(forge.currentState.heldItemID);
        Assert.Null(s.interactableItem.currentState.stationID);
        Assert.True(s.swordHeat.GetHeat() > .98f);
    }

    [Fact]
    public void QuenchingAHotBladeSetsItsStatsFromTheHeat()
    {
        var p = Begin();
        int made = p.currentState.weaponsMade;
        var s = Blade(p);
        var barrel = One<InteractableQuenchBarrel>();
        GoTo(p, barrel);
        // The target is 825 on the HUD's scale (heat × 1200 = °C), with the same added term the
        // next test uses; the 2.3 s wait covers the quench.
        Heat(s, 825 / 1200f + 2.07f / 60);
        Tap("e", 2.3f);
        var st = s.swordStats.currentState;
        Assert.True(s.swordHeat.currentState.IsQuenched);
        Assert.Equal("Perfect!", Popup(p));
        Assert.Equal(made + 1, p.currentState.weaponsMade);
        Assert.True(p.TutorialManager.currentState.HasQuenched);
        // The blade's range is read from the width of its mesh bounds along x.
        Assert.Equal(s.swordMesh.mesh.bounds.size.x, st.range);
        Assert.True(st.attackSpeed > 5 && st.durability >= 5 && st.durability == st.maxDurability && st.edgeRetention > 0);
        Assert.Null(barrel.currentState.heldItemID);
    }

    /// <summary>
    /// A blade at 0.05 heat is refused by the barrel. Then 1000, 700 and 890 (°C, heat × 1200) must
    /// give Too Hot!, Too Cold! and Good!. Edge retention and durability must match the stats
    /// functions for that heat, within 0.05 and 1.
    /// </summary>
    [Fact]
    public void QuenchPopupAndStatsFollowTheBladesHeat()
    {
        var p = Begin();
        var barrel = One<InteractableQuenchBarrel>();
        var cold = Blade(p);
        Heat(cold, .05f);
        GoTo(p, barrel);
        Tap("e");
        Assert.Null(barrel.currentState.heldItemID);
        // Moved 30 m up so the refused blade is out of the way of the next blades.
        Put(cold, Vector3.up * 30);
        foreach (var (c, text) in new[] { (1000, "Too Hot!"), (700, "Too Cold!"), (890, "Good!") })
        {
            var s = Blade(p);
            GoTo(p, barrel);
            Heat(s, c / 1200f + 2.07f / 60);
            Tap("e", 2.3f);
            Assert.Equal(text, Popup(p));
            Assert.Equal(s.swordStats.GetEdgeRetention(c / 1200f), s.swordStats.currentState.edgeRetention, .05f);
            Assert.Equal(s.swordStats.GetDurability(c / 1200f), s.swordStats.currentState.durability, 1f);
            Put(s, Vector3.up * 30);
        }
    }

    [Fact]
    public void HandleBoardFitsAHandleToTheBladeOnTheWorkbench()
    {
        var p = Begin();
        var s = Blade(p, quenched: true);
        var bench = One<InteractableWorkbench>();
        var board = One<InteractableHandleBoard>();
        GoTo(p, bench);
        Tap("e");
        Assert.Equal(s.interactableItem.id, bench.currentState.heldItemID);
        Assert.True(p.PlayerInventory.currentState.holdingWhetstone);
        // 2 × board − bench mirrors the bench across the board, so the player stands 1.2 m from
        // the board on its far side from the bench and looks 0.6 m up.
        Face(p, board.transform.position, 2 * board.transform.position - bench.transform.position, 1.2f, .6f);
        Assert.True(board.interactable.IsInteractable);
        Tap("e");
        Assert.True(s.swordHandle.currentState.HasHandle);
        Assert.True(p.TutorialManager.currentState.HasEquippedHandle);
        // Once a handle is fitted, the board can no longer be used.
        Assert.False(board.interactable.IsInteractable);
    }

    [Fact]
    public void WhetstoneSharpensTheBladeOnTheWorkbench()
    {
        var p = Begin();
        var s = Blade(p, quenched: true);
        GoTo(p, One<InteractableWorkbench>());
        Tap("e");
        Assert.True(p.PlayerInventory.currentState.holdingWhetstone);
        float damage = s.swordStats.currentState.damage;
        Assert.Equal(0, damage);
        for (int k = 0; k < 4; k++)
        {
            // Four passes at local x 0.6, 0.75, 0.9 and 1.05, at z 0.09, each one 0.5 s apart;
            // damage must never drop from one pass to the next.
            AimAt(p, s.transform.TransformPoint(new Vector3(.6f + .15f * k, 0, .09f)));
            Tap("mouse1", .5f);
            Assert.True(s.swordStats.currentState.damage >= damage);
            damage = s.swordStats.currentState.damage;
        }
        Assert.True(damage > 0);
        Assert.Equal(4, p.Whetstone.currentState.GrindCount);
        // Any vertex with some green must be pure white.
        Assert.All(s.swordMesh.vertexColors.Where(c => c.g > 0), c => Assert.True(c.g == 1 && c.b == 1 && c.r == 1));
        // a vertex no triangle uses has no sharpness
        Assert.Equal(0, VertexOperations.GetVertexSharpness(0, new() { [0] = new() }, new[] { Vector3.up }));
    }

    [Fact]
    public void ShrineStandEnchantsAFinishedWeapon()
    {
        // A quenched blade with a handle, placed on the shrine stand, must be enchanted and handed
        // back after 4 s.
        var p = Begin();
        var s = Blade(p, quenched: true, handle: true);
        var shrine = One<InteractableShrineStand>();
        GoTo(p, shrine);
        Tap("e");
        Assert.Equal(s.interactableItem.id, shrine.currentState.heldItemID);
        Assert.False(s.swordEnchantments.currentState.isEnchanted);
        Host.Run(4f);
        Assert.True(s.swordEnchantments.currentState.isEnchanted);
        Assert.Null(shrine.currentState.heldItemID);
    }

    /// <summary>
    /// Holding a hot blade shows its °C in the HUD. Taking up a quenched gold spear with half its
    /// durability hides that text and shows the stats panel instead, while the first blade shows
    /// its heat on its own label. After the spear is dropped with q, its label shows its name.
    /// </summary>
    [Fact]
    public void HeldWeaponShowsItsStatsAndHeatInTheHud()
    {
        var p = Begin();
        var hot = Blade(p);
        Host.Run(.2f);
        var heat = Host.Get<TMP_Text>(p.InteractManager, "statsHeatText");
        Assert.True(heat.gameObject.activeInHierarchy);
        Assert.Equal((int)(hot.swordHeat.GetHeat() * 1200) + "°C", heat.text);
        var s = Blade(p, "Spear", "Gold", true, true);
        // Halved so the durability bar must read 0.5.
        s.swordStats.currentState.durability /= 2;
        Host.Run(.2f);
        Assert.False(heat.gameObject.activeInHierarchy);
        var label = Host.Get<GameObject>(hot, "swordHeatDisplay").transform.Find("Backdrop/Name").GetComponent<TMP_Text>();
        Assert.Equal((int)(hot.swordHeat.GetHeat() * 1200) + "°C", label.text);
        var hud = Host.Get<GameObject>(p.InteractManager, "swordStatsUI");
        Assert.True(hud.activeInHierarchy);
        Assert.Equal("HUD/Bottom Left/Sword Stats", Host.Path(hud.transform));
        Assert.Equal(s.swordStats.GetDamageString(), hud.transform.Find("Damage/Text").GetComponent<TMP_Text>().text);
        Assert.Equal(s.swordStats.GetDuralityString(), hud.transform.Find("Durability/Text").GetComponent<TMP_Text>().text);
        Assert.Equal(.5f, hud.transform.Find("Durability Bar").GetComponent<UnityEngine.UI.Slider>().value, .01f);
        Assert.StartsWith("Range: <color=#", hud.transform.Find("Range/Text").GetComponent<TMP_Text>().text);

        // q drops the spear, and its own stats display then shows its name.
        Tap("q", .6f);
        var name = Host.Get<GameObject>(s, "swordStatsDisplay").transform.Find("Backdrop/Name").GetComponent<TMP_Text>();
        Assert.Equal("- Gold Spear -", name.text);
    }

    [Fact]
    public void WeaponNamesAndStatColoursFollowTypeMetalAndValues()
    {
        var p = Begin();
        var cam = p.CameraMovement.cameraTransform.position;
        // Range picks the sword variant in these rows: 1.8 gives Long Sword, 1.1 gives Short
        // Sword, 1.5 gives the plain name. Axes keep their type name whatever their range.
        var rows = new (string type, string metal, float range, string name)[] { ("Sword", "Iron", 1.5f, "- Iron Sword -"), ("Sword", "Gold", 1.8f, "- Gold Long Sword -"),
            ("Sword", "Tin", 1.1f, "- Tin Short Sword -"), ("Axe", "Copper", 1, "- Copper Axe -"), ("Double Axe", "Steel", 1, "- Steel Double-Headed Axe -") };
        var blades = rows.Select((r, i) =>
        {
            var s = Blade(null, r.type, r.metal, true, true);
            // A row of blades 2 m apart, 3 m in front of the camera, so each one's name label is
            // shown.
            Put(s, new Vector3(cam.x - 4 + 2 * i, 20.3f, cam.z + 3));
            s.swordStats.currentState.range = r.range;
            return s;
        }).ToArray();
        Host.Run(.3f);
        for (int i = 0; i < rows.Length; i++)
            Assert.Equal(rows[i].name, Host.Get<GameObject>(blades[i], "swordStatsDisplay").transform.Find("Backdrop/Name").GetComponent<TMP_Text>().text);

        var st = blades[0].swordStats;
        // The colour at the top end of the rarity gradient, expected for a very high damage.
        string top = ColorUtility.ToHtmlStringRGB(Host.rarityData.gradient.Evaluate(1));
        // Rows: 0.5 is white and marked Unsharpened, 3 is white, and 75 takes the top gradient
        // colour.
        foreach (var (dmg, text) in new[] { (.5f, "Damage: <color=#FFFFFF>0.5 (Unsharpened)"), (3f, "Damage: <color=#FFFFFF>3"), (75f, $"Damage: <color=#{top}>75") })
        {
            st.currentState.damage = dmg;
            Assert.Equal(text, st.GetDamageString());
        }
    }

    [Fact]
    public void TutorialFollowsTheSmithingStepsAndCanBeReset()
    {
        // Steps the tutorial by setting counts and calling the register methods, reading the title
        // after each step. It checks that finishing stores FIRST_WEAPON = 1 and hides the panel,
        // and that ResetTutorial clears the pref and starts again from Find Ore.
        var p = Begin();
        var t = p.TutorialManager;
        var title = Host.Get<TMP_Text>(t, "tutorialTitle");
        t.ResetTutorial();
        // 0.1 s is given for the tutorial to move on before the title is read.
        void Step(string expected) { Host.Run(.1f); Assert.Equal(expected, title.text); }
        // from Sharpen on: after Fight! the tutorial completes and hides
        void Finish()
        {
            p.Whetstone.currentState.GrindCount = 4;
            Step("Handle");
            t.RegisterHandle();
            Step("Fight!");
            // 5.5 s after Fight! is shown, the tutorial must have completed and hidden itself.
            Host.Run(5.5f);
            Assert.Equal(1, PlayerPrefs.GetInt("FIRST_WEAPON", 0));
            Assert.False(Host.Get<GameObject>(t, "tutorialGameObject").activeSelf);
        }
        Step("Find Ore");
        One<InteractableOre>().GetComponent<InteractableItem>().PickUp(Id(p));
        Step("Smelt");
        Blade(p);
        Step("Forge");
        // Setting the hammer count to 4 moves Forge to Quench without any hammering.
        p.Hammer.currentState.HammerCount = 4;
        Step("Quench");
        t.RegisterQuench();
        Step("Sharpen");
        Finish();
        t.ResetTutorial();
        Assert.Equal(0, PlayerPrefs.GetInt("FIRST_WEAPON", 0));
        Step("Find Ore");
        Assert.True(Host.Get<GameObject>(t, "tutorialGameObject").activeSelf);
        One<InteractableOre>().GetComponent<InteractableItem>().PickUp(Id(p));
        Step("Smelt");
        Blade(p);
        Step("Forge");
        // The second pass registers a quench straight after Forge, with no new hammer count, and
        // still expects Sharpen.
        t.RegisterQuench();
        Step("Sharpen");
        Finish();
    }
}
