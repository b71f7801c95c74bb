using System.Linq;
using PurrNet;
using PurrNet.Prediction;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ForgingTests
{
    readonly ITestOutputHelper o;
    public ForgingTests(ITestOutputHelper o) => this.o = o;

    static T[] Live<T>() where T : Component =>
        ((System.Collections.Generic.IEnumerable<GameObject>)typeof(GameObject).GetProperty("allLive", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null))
        .Select(g => g.GetComponent<T>()).Where(c => c).ToArray();

    [Fact]
    public void Probe()
    {
        Host.Start("Training Area");
        Host.Run(2f);
        var p = PlayerManager.players.Values.First(x => x);
        var cam = p.CameraData.currentState;
        o.WriteLine($"{p.transform.position} cam {cam.CameraPosition} fwd {cam.CameraForward}");
        foreach (var s in Live<InteractableItem>()) o.WriteLine($"item {s.name} {s.transform.position}");
        foreach (var s in Live<InteractableStationReferences>()) o.WriteLine($"station {s.name} {s.transform.position}");
        Host.Look(0, -300); Host.Run(.1f);
        cam = p.CameraData.currentState;
        o.WriteLine($"{p.transform.position} cam {cam.CameraPosition} fwd {cam.CameraForward}");
    }
}
