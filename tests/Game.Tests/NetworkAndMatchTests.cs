using System.Linq;
using PurrNet;
using PurrNet.Transports;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class NetworkAndMatchTests
{
    readonly ITestOutputHelper o;
    public NetworkAndMatchTests(ITestOutputHelper o) => this.o = o;

    static NetworkManager Client()
    {
        var g = new GameObject("Client");
        var nm = g.AddComponent<NetworkManager>();
        nm.transport = g.AddComponent<LocalTransport>();
        Host.Set(g.AddComponent<GameAuthenticator>(), "_manager", nm);
        Host.Frame();
        nm.StartClient();
        return nm;
    }

    [Fact]
    public void Explore()
    {
        Host.Start("Lobby");
        Host.Run(1f);
        var c = Client();
        for (int i = 0; i < 20; i++) { Host.Frame(); o.WriteLine($"{i} {c.clientState} {c.playerModule.localPlayerId} {NetworkManager.main.playerCount}"); }
        Host.Run(3f);
        o.WriteLine(Host.Screen());
    }
}
