using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    [Fact]
    public void LobbySpawnsTheSteamlessPlayer()
    {
        Host.Start("Lobby");
        Host.Run(5f);
        Assert.Equal("Lobby", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Contains(PlayerManager.players.Values, p => p && p.currentState.username == "Steamless Player");
    }
}
