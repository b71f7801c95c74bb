/*
 * Drives the running game through the Host harness, one scenario per test. Each test starts a host
 * in a scene, may join client instances, moves time on with Host.Run and Host.Frame, and then
 * checks scene names, UI objects, player state and Steam stats. The static helpers all read shared
 * live state: every live GameObject and the PlayerManager.players table. Match brings a host and
 * its clones into a running round, Lives and Kill change who survives, and EndText waits for the
 * match to finish. The fixed Run durations matter, because several assertions land inside narrow
 * timing windows.
 */
using System.Collections.Generic;
using System.Linq;
using PurrLobby;
using PurrNet;
using PurrNet.Prediction;
using PurrNet.Prediction.StateMachine;
using PurrNet.Transports;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// J1-J6: start, authentication, ready-up shrine, match flow, kick and ban, spectating.
public class NetworkAndMatchTests
{
    static T Find<T>() where T : Object => Object.FindFirstObjectByType<T>();
    static string Scene => SceneManager.GetActiveScene().name;
    static IEnumerable<GameObject> All => GameObject.allLive;
    /// <summary>
    /// Matches on the end of the hierarchy path, so the first object whose path ends with the text
    /// wins. First throws when nothing matches, which fails the test.
    /// </summary>
    static GameObject Ui(string path) => All.First(g => Host.Path(g.transform).EndsWith(path));
    /// <summary>
    /// A missing component converts to false, so only objects that carry InteractableOre are
    /// counted.
    /// </summary>
    static int Ores => All.Count(g => g.GetComponent<InteractableOre>());
    /// <summary>
    /// Returns null both for an unknown id and for a destroyed PlayerManager, because Unity's bool
    /// conversion is false for destroyed objects; killed players therefore read as null.
    /// </summary>
    static PlayerManager P(ulong id) => PlayerManager.players.GetValueOrDefault(id) is { } p && p ? p : null;
    static void Until(System.Func<bool> cond)
    {
        // Checks the condition, then steps one frame and sleeps 2 ms, for at most 5 s of wall
        // time. The closing assert turns a timeout into a test failure.
        for (var w = System.Diagnostics.Stopwatch.StartNew(); !cond() && w.ElapsedMilliseconds < 5000; System.Threading.Thread.Sleep(2)) Host.Frame();
        Assert.True(cond());
    }
    /// <summary>
    /// Moves the player to a fixed point and runs 0.1 s. The tests then expect that player to lose
    /// a life or be removed.
    /// </summary>
    static void Kill(ulong id) { P(id).transform.position = new Vector3(0, 5, 0); Host.Run(0.1f); }
    static void Lives(ulong id, int n)
    {
        var s = Find<SpawningStructuresAndPlayersState>().currentState.spawnedPlayers;
        // Each matching entry is copied, changed and written back, so the new count sticks even if
        // the entries are value types.
        for (int i = 0; i < s.Count; i++) if (s[i].player.id.value == id) { var p = s[i]; p.lives = n; s[i] = p; }
    }

    // Host and `clients` clones in a match on the Mines map, past the wait and spawn states.
    static void Match(int clients = 1)
    {
        Host.Start("Lobby");
        for (int i = 0; i < clients; i++) Host.Join();
        NetworkManager.main.sceneModule.LoadSceneAsync("Mines");
        Host.Run(3.7f);
    }

    static string EndText()
    {
        var m = Find<PredictedStateMachine>();
        // Steps at most 400 frames waiting for MoveToSceneState, then one more frame. If the state
        // never comes, the method carries on and reads whatever is there.
        for (int i = 0; i < 400 && m.currentStateNode is not MoveToSceneState; i++) Host.Frame();
        Host.Frame();
        // Returns null when no EndGameState exists, which fails the string comparisons in the
        // callers.
        return Find<EndGameState>() ? Host.Get<TMP_Text>(Find<EndGameState>(), "winnerText").text : null;
    }

    /// <summary>
    /// The first half has no lobby, so both the player and the names database fall back to
    /// "Steamless Player".
    /// </summary>
    [Fact]
    public void LobbyStartsTheHostAndASteamLobbyFallsBackToTheMenu()
    {
        Host.Start("Lobby");
        Host.Run(4f);
        var nm = NetworkManager.main;
        Assert.True(nm.isHost);
        Assert.Equal("Steamless Player", P(1).currentState.username);
        Assert.True(PlayerNamesDatabase.TryGetPlayerName(nm.playerModule.localPlayerId.Value, out var name) && name == "Steamless Player");

        Host.Start();
        // A lobby holder kept across loads makes Lobby pick the Steam transport. The run then
        // drops back to the menu with the Offline message, and no live players remain.
        var holder = new GameObject("Lobby Data").AddComponent<LobbyDataHolder>();
        holder.CurrentLobby = new Lobby { LobbyId = "42", IsOwner = true, MaxPlayers = 4 };
        Object.DontDestroyOnLoad(holder.gameObject);
        SceneManager.LoadSceneAsync("Lobby");
        Host.Frame();
        Assert.IsType<PurrNet.Steam.SteamTransport>(NetworkManager.main.transport);
        Host.Run(1f);
        Assert.Equal("Main Menu", Scene);
        Assert.True(Ui("Messages/Offline").activeSelf);
        Assert.Empty(PlayerManager.players.Values.Where(p => p));
    }

    [Theory]
    [InlineData("0.9", false, "Version Mismatch")]
    [InlineData(null, true, "Banned")]
    [InlineData(null, false, null)]
    public void SecondClientIsAuthenticated(string version, bool banned, string refusal)
    {
        Host.Start("Lobby");
        // The ban goes on id 2 because the joined client receives id 2, as the accepted case
        // asserts.
        if (banned) NetworkManager.main.GetComponent<GameAuthenticator>().bannedUserIDs.Add(2);
        var c = Host.Join(version, true);
        Host.Run(1f);
        // A refused join leaves only the host, and that instance is sent back to Main Menu showing
        // the reason.
        Assert.Equal(refusal == null ? 2 : 1, NetworkManager.main.playerCount);
        Assert.Equal(refusal == null ? "Lobby" : "Main Menu", Scene);
        if (refusal != null) Assert.True(Ui("Messages/" + refusal).activeSelf);
        else Assert.Equal(2ul, c.playerModule.localPlayerId.Value.id.value);
    }

    // Player 2 is a joined instance acting on its own keyboard (`as 2 ...`), named by the game as a clone.
    [Fact]
    public void ReadyUpShrineTogglesAndLoadsTheNextMap()
    {
        Host.Start("Lobby");
        Host.Join();
        Host.Run(3.5f);
        Assert.Equal("Steamless Clone", P(2).currentState.username);
        Assert.True(PlayerNamesDatabase.TryGetPlayerName(new PlayerID(2), out var name) && name == "Steamless Clone");
        var shrine = Find<ReadyUpShrine>();
        var text = Host.Get<TMP_Text>(shrine, "readyPlayersText");
        // Both players stand at the shrine, 0.6 to either side of centre.
        P(1).transform.position = new Vector3(-.6f, 21, 4.3f);
        P(2).transform.position = new Vector3(.6f, 21, 4.3f);
        Host.Run(0.5f);
        Assert.Equal("0/2", text.text);
        // The first press readies the host (1/2), and the second press un-readies it (0/2).
        Host.Key("Interact", true, true);
        Host.Run(0.4f);
        Assert.Equal("1/2", text.text);
        Assert.True(Ui("Status/Checkmark").activeSelf);
        Assert.True(Ui("Candles/Candle 1").activeSelf);
        Host.Key("Interact", true, true);
        Host.Run(0.4f);
        Assert.Equal("0/2", text.text);
        // Once both players are ready the text switches to Starting..., and the next map follows.
        Host.Key("Interact", true, true);
        Host.Command("as 2 tap e");
        Host.Run(0.3f);
        Assert.Equal("Starting...", text.text);
        Assert.True(Ui("Candles/All").activeSelf);
        Host.Run(1.9f);
        Assert.Equal("Preparing game", Ui("Content/Text").GetComponent<TMP_Text>().text);
        Host.Run(0.5f);
        Assert.Contains(Scene, Host.mapDatabase.maps);
        Assert.True(MapPool.hasLastMap);
        Host.Run(3.5f);
        // Only the clone pressed w, so only the clone moves; the host stays put. Input therefore
        // stays local to each instance.
        var (a, b) = (P(1).transform.position, P(2).transform.position);
        Host.Command("as 2 press w");
        Host.Run(0.5f);
        Host.Command("as 2 release w");
        Assert.Equal(a, P(1).transform.position);
        Assert.True(Vector3.Distance(b, P(2).transform.position) > 1);
    }

    /// <summary>
    /// Examples: 1 player shows 0/2, 3 players show 0/3, and 5 players show 0/4.
    /// </summary>
    [Theory]
    [InlineData(0, "0/2")]
    [InlineData(2, "0/3")]
    [InlineData(4, "0/4")]
    public void ShrineTargetIsPlayersClampedTo2To4(int clients, string shown)
    {
        Host.Start("Lobby");
        for (int i = 0; i < clients; i++) Host.Join();
        Host.Run(0.2f);
        Assert.Equal(shown, Host.Get<TMP_Text>(Find<ReadyUpShrine>(), "readyPlayersText").text);
        // With no lobby the room code shows a dash.
        Assert.Equal("Room Code: -", Ui("Dungeon Sign/Canvas/Code").GetComponent<TMP_Text>().text);
    }

    [Fact]
    public void MapPoolPlaysEveryMapBeforeRepeatingAndNeverTwiceInARow()
    {
        Host.Start("Lobby");
        var maps = Enumerable.Range(0, 30).Select(_ => MapPool.GetNextMap()).ToList();
        // Each consecutive block of three draws, once sorted, must equal the sorted map list, so
        // the test assumes exactly three maps.
        for (int i = 0; i < 30; i += 3) Assert.Equal(Host.mapDatabase.maps.OrderBy(m => m), maps.Skip(i).Take(3).OrderBy(m => m));
        // Adjacent draws must differ even across block edges, so a new cycle cannot open with the
        // map that ended the last one.
        for (int i = 1; i < 30; i++) Assert.NotEqual(maps[i - 1], maps[i]);
    }

    [Fact]
    public void MatchRunsFromWaitToEndAndBackToTheLobby()
    {
        // Reads the stat before the match so the win can be counted as a difference afterwards.
        Steamworks.SteamUserStats.GetStat("WINS", out int wins);
        Match();
        var gm = GameManager.Instance;
        Assert.IsType<RoundRunningState>(Find<PredictedStateMachine>().currentStateNode);
        Assert.Equal(new[] { 3, 3 }, Find<SpawningStructuresAndPlayersState>().currentState.spawnedPlayers.Select(p => p.lives));
        Assert.True(Ui("Lives HUD/HUD").activeSelf && Ui("HUD/Life 3").activeSelf);
        Assert.NotEqual(0, Ores);
        Keyboard("tab", true);
        Assert.Equal(2, Ui("Player Overview/HUD/List").transform.childCount);
        Keyboard("tab", false);

        // The clone is gone after 2.8 s (0.1 in Kill plus 2.7) and back by 3.2 s, which places the
        // respawn inside that window.
        Kill(2);
        Assert.Null(P(2));
        Assert.Equal(2, Find<SpawningStructuresAndPlayersState>().currentState.spawnedPlayers[1].lives);
        Host.Run(2.7f);
        Assert.Null(P(2));
        Host.Run(0.4f);
        Assert.NotNull(P(2));
        // One life left makes the next death final, so the host is the last player standing.
        Lives(2, 1);
        Kill(2);
        Host.Run(3.1f);
        Assert.Null(P(2));
        Assert.Equal("Steamless Player Wins!", EndText());
        Assert.Empty(gm.spawnedObjects);
        Assert.Equal(0, Ores);
        Assert.True(Steamworks.SteamUserStats.GetStat("WINS", out int now) && now == wins + 1);
        // The host never died, so NO_DIE must be granted along with one extra win.
        Assert.True(Steamworks.SteamUserStats.GetAchievement("NO_DIE", out bool noDie) && noDie);
        Assert.Equal("Back to lobby", Ui("Content/Text").GetComponent<TMP_Text>().text);
        Host.Run(0.5f);
        Assert.Equal("Lobby", Scene);
    }

    /// <summary>
    /// Presses or releases a key, then runs 0.1 s so the change takes effect.
    /// </summary>
    static void Keyboard(string key, bool down) { Host.Key(key, down); Host.Run(0.1f); }

    [Theory]
    [InlineData(true, false, "Steamless Clone Wins!")]
    [InlineData(true, true, "Nobody Wins!")]
    public void LastPlayerStandingWins(bool hostDies, bool cloneDies, string shown)
    {
        Steamworks.SteamUserStats.GetStat("WINS", out int wins);
        Match();
        Lives(1, 1); Lives(2, 1);
        if (hostDies) Kill(1);
        if (cloneDies) Kill(2);
        Assert.Equal(shown, EndText());
        Steamworks.SteamUserStats.GetStat("WINS", out int now);
        // The host wins in neither case, so WINS stays the same.
        Assert.Equal(wins, now);
    }

    // Kick and ban reach the joined instance: its connection closes and its menu (the one screen) shows why; the host's server
    // runs on, so Play Online takes the host back into its lobby, where a kicked player may join again and a banned one may not.
    [Fact]
    public void HostKicksAndBansFromThePlayersList()
    {
        Host.Start("Lobby");
        var c = Host.Join(null, true);
        Host.Run(3.5f);
        // Round 0 kicks and round 1 bans the same clone.
        for (int round = 0; round < 2; round++)
        {
            Host.Key("OpenPause", true, true);
            Host.Run(0.1f);
            Assert.True(Host.Click("Main/Settings") && Host.Click("Tabs/Players"));
            Host.Run(0.1f);
            var row = Assert.Single(Ui("Players/List").GetComponentsInChildren<PlayerVolumeSlider>());
            Assert.Equal("Steamless Clone", row.username.text);
            Assert.True(row.kickButton.activeSelf && row.banButton.activeSelf);
            row.slider.value = .8f;
            // The volume is saved under a key built from the username and is also applied to that
            // player's voice source.
            Assert.Equal(.8f, PlayerPrefs.GetFloat("Player Volume: Steamless Clone"));
            Assert.Equal(.8f, row.player.voiceAudioSource.volume);
            Assert.True(UnityEngine.EventSystems.EventSystem.Click(round == 0 ? row.kickButton : row.banButton));
            Until(() => Scene == "Main Menu");
            Host.Run(0.5f);
            Assert.Equal(ConnectionState.Disconnected, c.clientState);
            Assert.Equal(1, NetworkManager.main.playerCount);
            Assert.True(Ui(round == 0 ? "Messages/Kicked" : "Messages/Banned").activeSelf);
            Assert.Equal(round == 1, NetworkManager.main.GetComponent<GameAuthenticator>().bannedUserIDs.Contains(2));
            Assert.True(Host.Click("Play Online"));
            Until(() => Scene == "Lobby");
            c = Host.Join(null, true);
            Host.Run(3.5f);
            // The rejoin succeeds after a kick and fails after a ban.
            Assert.Equal(round == 0, c.isClient);
        }
        // After the loop, the refused rejoin leaves the Banned message showing.
        Assert.True(Ui("Messages/Banned").activeSelf);
    }

    [Fact]
    public void DeadPlayerSpectatesOthersAndSeesTheirHud()
    {
        // Two clones make three players, with ids 1, 2 and 3.
        Match(2);
        var sm = Find<SpectatingManager>();
        Lives(1, 1);
        Kill(1);
        Host.Run(0.1f);
        var first = sm.spectatingPlayer;
        Assert.Contains(first, new ulong[] { 2, 3 });
        Assert.Equal("Spectating Steamless Clone...", Ui("Spectating Manager/HUD/Text").GetComponent<TMP_Text>().text);
        Assert.True(Host.Get<GameObject>(P(first).InteractManager, "HUD").activeSelf);
        Assert.True(Host.Click("Buttons/Next"));
        Host.Run(0.1f);
        // 5 - first picks the other clone: 2 gives 3, and 3 gives 2.
        Assert.Equal(5 - first, sm.spectatingPlayer);
        // Switching target hides the HUD of the player watched before.
        Assert.False(Host.Get<GameObject>(P(first).InteractManager, "HUD").activeSelf);
        Assert.True(Host.Click("Buttons/Previous"));
        Host.Run(0.1f);
        Assert.Equal(first, sm.spectatingPlayer);
    }
}
