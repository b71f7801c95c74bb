using System.Linq;
using PurrNet;
using PurrNet.Prediction;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class FightingTests
{
    readonly ITestOutputHelper o;
    public FightingTests(ITestOutputHelper o) => this.o = o;

    [Fact]
    public void Probe()
    {
        Host.Start("Training Area");
        var sw = System.Diagnostics.Stopwatch.StartNew();
        for (int i = 0; i < 50 && !PlayerManager.players.Values.Any(x => x); i++) Host.Run(.1f);
        o.WriteLine($"t {UnityEngine.Time.time} real {sw.ElapsedMilliseconds}");
        var p = PlayerManager.players.Values.First(x => x);
        var rb = p.GetComponent<PredictedRigidbody>();
        o.WriteLine($"{p.owner} {p.isOwner} {p.transform.position} grounded {p.GetComponent<PlayerGroundedCheck>().IsGrounded()} inv {p.PlayerHealth.invulnerabilityTimer.remaining}");
        Host.Key("w", true);
        for (int i = 0; i < 10; i++) { Host.Run(.2f); o.WriteLine($"{p.transform.position} v {rb.linearVelocity} st {p.Stamina.currentState.stamina} speed {p.RigidbodyMovement.currentState.currentSpeed}"); }
        Host.Key("shift", true);
        for (int i = 0; i < 5; i++) { Host.Run(.2f); o.WriteLine($"{p.transform.position} v {rb.linearVelocity} st {p.Stamina.currentState.stamina}"); }
        Host.Key("shift", false); Host.Key("w", false);
        Host.Key("space", true, true);
        for (int i = 0; i < 8; i++) { Host.Run(.1f); o.WriteLine($"{p.transform.position} v {rb.linearVelocity} st {p.Stamina.currentState.stamina}"); }
    }
}
