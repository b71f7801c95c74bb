/*
 * Drives the Lobby and Main Menu scenes through Host: masking of chat words, wardrobe hats and
 * their persistence, option sliders and their saved values, pause, menu tabs and queued messages,
 * music and sounds, and push to talk with lip sync. xUnit builds a new instance for each test. The
 * constructor points PlayerPrefs at a temp file named after the process and resets the shared
 * statics: queued message, overlay flag, push to talk and the fake microphone list. Dispose puts
 * the environment variable back and clears those statics again. Lobby starts the scene and can
 * join a second client. Until runs frames against a 5 s clock for code that waits in real time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PurrNet;
using PurrNet.Prediction;
using PurrNet.Voice;
using PurrNet.Voice.LipSync;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// J22-J28: chat, cosmetics, options, pause menu, menu flow, audio, voice. PlayerPrefs go to a temp file for these tests.
public class MenuAndSocialTests : IDisposable
{
    const string PrefsVar = "UNITY_PLAYERPREFS_PATH";
    /// <summary>
    /// The value before the tests, restored in Dispose; when it was unset, setting null removes the
    /// variable again.
    /// </summary>
    readonly string oldPrefs = Environment.GetEnvironmentVariable(PrefsVar);
    /// <summary>
    /// The process id in the name keeps test processes that run at the same time from sharing one
    /// prefs file.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), "j13-prefs-" + Environment.ProcessId);

    public MenuAndSocialTests()
    {
        // File.Delete does nothing when the file is missing, so every test starts with empty
        // prefs.
        File.Delete(prefs);
        Environment.SetEnvironmentVariable(PrefsVar, prefs);
        QueueMenuMessage.Clear();
        SteamManager.SetOverlay(false);
        AudioOptions.UsePushToTalk = false;
        // Two fake microphones; the options test expects the dropdown to list them in this order.
        AudioDevices.SetDevices("Mic A", "Mic B");
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable(PrefsVar, oldPrefs);
        File.Delete(prefs);
        AudioDevices.SetDevices();
        // Cleared because the Quit Game button sets it.
        EngineLoop.quitRequested = false;
    }

    // The Lobby with its players spawned (and a second, client player); returns the local player.
    static PlayerManager Lobby(bool client = false)
    {
        // Half a second passes before the client joins, then 4.5 s lets both players spawn.
        Host.Start("Lobby");
        Host.Run(.5f);
        if (client) Host.Join();
        Host.Run(4.5f);
        // Returns the first live owned player, the host's local one.
        return PlayerManager.players.Values.First(p => p && p.isOwner);
    }

    /// <summary>
    /// The first live player not owned here, which is the joined client after Lobby(client: true).
    /// </summary>
    static PlayerManager Other() => PlayerManager.players.Values.First(p => p && !p.isOwner);

    // Frames until cond holds: the game's async code waits real time (Task.Delay).
    static void Until(Func<bool> cond)
    {
        // Sleeps 2 ms between frames so real time passes for Task.Delay; after 5000 ms it stops,
        // and the assert below reports the failure.
        for (var w = Stopwatch.StartNew(); !cond() && w.ElapsedMilliseconds < 5000; System.Threading.Thread.Sleep(2)) Host.Frame();
        Assert.True(cond());
    }

    // The active object at a path (or the end of one).
    static GameObject Find(string path) => Host.Live().FirstOrDefault(g => Host.Path(g.transform).EndsWith(path));

    [Fact]
    public void ChatMessagesAreMaskedAndShownToEveryone()
    {
        var me = Lobby(client: true);
        var chat = me.GetComponent<PlayerChatManager>();
        // The expected text shows that matching ignores case and works on whole words: the longer
        // capitalised word is left as it is, while the others become four asterisks.
        Host.Type("Damn, you DAMNED ShIt mist");
        Assert.True(me.InputManager.canRegisterInputSecondary);
        Host.Run(1.5f);
        Assert.Equal("****, you DAMNED **** mist", Host.Get<TMP_Text>(chat, "typedText").text);

        // the client's message, typed on its own keyboard, appears over its head; chat opened and closed empty sends nothing
        var other = Other().GetComponent<PlayerChatManager>();
        var bubble = Host.Get<TMP_Text>(other, "messagePopUp");
        // Enter is pressed twice as client 2, opening and closing chat with nothing typed, so the
        // bubble must stay hidden.
        Host.Command("as 2 tap enter");
        Host.Run(.2f);
        Host.Command("as 2 tap enter");
        Host.Run(.5f);
        Assert.False(bubble.transform.parent.gameObject.activeInHierarchy);
        Host.Command("as 2 type crap!");
        Host.Run(1.5f);
        Assert.True(bubble.transform.parent.gameObject.activeInHierarchy);
        Assert.Equal("****!", bubble.text);
    }

    [Fact]
    public void WardrobeHatIsAppliedSavedAndKeptAfterARestart()
    {
        var me = Lobby();
        // Moved to a spot where pressing e opens the customization menu, which also blocks
        // movement input.
        me.GetComponent<Rigidbody>().position = new Vector3(6, 21, 4.5f);
        Host.Run(.5f);
        Host.Key("e", true, true);
        Host.Run(.1f);
        Assert.False(me.InputManager.canRegisterInput);
        Assert.True(Host.Click("Customization/Tabs/Hat"));
        Assert.True(Host.Click("Pages/Hat/Helmet"));
        Host.Run(.2f);
        var c = me.GetComponent<PlayerCosmetics>();
        Assert.Equal("Helmet", c.currentState.currentHatID);
        Assert.Equal("Hat Helmet", c.observerHatParent.GetChild(0).name.Replace("(Clone)", ""));
        // The selected hat's button is shown at scale 1.1.
        Assert.Equal(1.1f, Find("Pages/Hat/Helmet").transform.localScale.x, 3);
        // Crown is achievement-locked: without Steam the lock stays shut (no highlight) but the button still works
        Assert.True(Host.Click("Pages/Hat/Crown"));
        Host.Run(.2f);
        Assert.Equal("Crown", c.currentState.currentHatID);
        Assert.Equal(1f, Find("Pages/Hat/Crown").transform.localScale.x);
        Assert.True(Host.Click("Customization/Close"));
        Assert.True(me.InputManager.canRegisterInput);

        // A new Lobby session, with a client this time, must load the Crown from the saved prefs.
        me = Lobby(client: true);
        c = me.GetComponent<PlayerCosmetics>();
        Assert.Equal("Crown", c.currentState.currentHatID);
        Assert.Single(Enumerable.Range(0, c.observerHatParent.childCount), i => c.observerHatParent.GetChild(i).name.StartsWith("Hat Crown"));
        // a client's choice reaches its player through its input and shows on the body others see
        var other = Other().GetComponent<PlayerCosmetics>();
        // The client's hat change must show on its observer body but must not touch the local
        // prefHat, which stays Crown.
        other.UpdateHat("Helmet");
        Host.Run(.2f);
        Assert.StartsWith("Hat Helmet", other.observerHatParent.GetChild(0).name);
        Assert.Equal("Crown", PlayerPrefs.GetString("prefHat"));
    }

    [Fact]
    public void OptionsAreSavedAndApplied()
    {
        var me = Lobby();
        Host.Key("escape", true, true);
        Assert.True(Host.Click("Main/Settings"));
        Assert.True(Host.Click("Settings/Tabs/Graphics"));
        // In the expected results, FOV 90 reaches the camera lens and a bobbing slider of 1 turns
        // head bobbing off.
        Assert.True(Host.Slide("Graphics/FOV", 90));
        Assert.True(Host.Slide("Graphics/Camera Bobbing", 1));
        Assert.Equal("90", Find("Graphics/FOV/Value").GetComponent<TMP_Text>().text);
        Assert.True(Host.Click("Settings/Tabs/Controls"));
        // 40 on the slider becomes a sensitivity of 0.4.
        Assert.True(Host.Slide("Controls/Camera Sensitivity", 40));
        Assert.Equal("40", Find("Controls/Camera Sensitivity/Value").GetComponent<TMP_Text>().text);
        Assert.True(Host.Click("Settings/Tabs/Audio"));
        // 10 becomes -20 dB in the mixer, as 20·log10(10/100) gives; slider 1 on Microphone picks
        // the second device, Mic B.
        Assert.True(Host.Slide("Audio/Music", 10));
        Assert.True(Host.Slide("Audio/Microphone", 1));
        Assert.True(Host.Slide("Audio/Push To Talk", 1));
        Host.Run(.1f);

        var cam = me.GetComponent<PlayerCameraMovement>();
        Assert.Equal(90, cam.cameraTransform.GetComponent<CinemachineCamera>().Lens.FieldOfView);
        Assert.Equal(.4f, Host.Get<float>(cam, "cameraSensitivity"), 4);
        Assert.False(Host.Get<bool>(cam, "headBobbingOn"));
        var audio = Find("Pages/Audio").GetComponent<AudioOptions>();
        Host.Get<AudioMixer>(audio, "audioMixer").GetFloat("Music", out var music);
        Assert.Equal(-20f, music, 3);
        Assert.Equal(new[] { "Mic A", "Mic B" }, Host.Get<TMP_Dropdown>(audio, "microphonesDropdown").options.Select(o => o.text));
        Assert.True(AudioOptions.UsePushToTalk);

        // saved: after quitting the game, a restart shows the same settings
        Assert.True(Host.Click("Settings/Back"));
        Assert.True(Host.Click("Main/Quit Game"));
        // The quit button only sets this flag, so the test can go on and reload the menu.
        Assert.True(EngineLoop.quitRequested);
        // Cleared before the restart so the assert after it proves the saved value is loaded at
        // start-up.
        AudioOptions.UsePushToTalk = false;
        Host.Start("Main Menu");
        Host.Run(.1f);
        Assert.True(AudioOptions.UsePushToTalk); // in force before any options page is opened
        Assert.True(Host.Click("Tabs/Settings"));
        Assert.True(Host.Click("Settings/Tabs/Audio"));
        Assert.Equal(10, Find("Audio/Music").GetComponent<Slider>().value);
        Assert.Equal("Mic B", Find("Audio/Microphone").GetComponent<TMP_Dropdown>().options[Find("Audio/Microphone").GetComponent<TMP_Dropdown>().value].text);
        Assert.True(Host.Click("Settings/Tabs/Graphics"));
        Assert.Equal(90, Find("Graphics/FOV").GetComponent<Slider>().value);
        Assert.Equal(1, Find("Graphics/Camera Bobbing").GetComponent<Slider>().value);

        // with no microphone plugged in, the audio page still sets up push to talk
        AudioDevices.SetDevices();
        Host.Start("Main Menu");
        Host.Run(.1f);
        Assert.True(Host.Click("Tabs/Settings"));
        Assert.True(Host.Click("Settings/Tabs/Audio"));
        Assert.True(Host.Slide("Audio/Push To Talk", 0));
        Assert.False(AudioOptions.UsePushToTalk);
    }

    [Theory]
    [InlineData(0, -80f, "0")]
    public void VolumeSliderSetsTheMixerInDecibels(float slider, float db, string text)
    {
        Host.Start("Main Menu");
        Host.Run(.1f);
        Host.Click("Tabs/Settings");
        Host.Click("Settings/Tabs/Audio");
        Host.Slide("Audio/SFX", slider);
        Host.Get<AudioMixer>(Find("Pages/Audio").GetComponent<AudioOptions>(), "audioMixer").GetFloat("SFX", out var v);
        Assert.Equal(db, v, 2);
        Assert.Equal(text, Find("Audio/SFX/Value").GetComponent<TMP_Text>().text);
    }

    [Fact]
    public void PauseStopsInputAndQuitsToTheMenu()
    {
        var me = Lobby(client: true);
        var pause = me.GetComponent<PlayerPause>();
        Host.Key("escape", true, true);
        // w is held down while paused: the input must read 0, and once resumed it must read 1 with
        // the key still held.
        Host.Key("w", true);
        Host.Run(.2f);
        Assert.True(pause.Paused);
        Assert.Equal(0, me.InputManager.vertical);
        Assert.NotNull(Find("Pause Menu/Main/Invite"));
        Assert.True(Host.Click("Main/Invite"));
        Assert.True(Host.Click("Main/Resume"));
        Host.Run(.1f);
        Assert.False(pause.Paused);
        Assert.Null(Find("Pause Menu/Main"));
        Assert.Equal(1, me.InputManager.vertical);
        Host.Key("w", false);

        Host.Key("escape", true, true);
        Assert.True(Host.Click("Main/Quit To Menu"));
        Assert.Equal("Quitting to main menu...", Find("Loading Screen/Screen/Content/Text").GetComponent<TMP_Text>().text);
        // Quitting to the menu is async, so Until waits in real time for the scene to change.
        Until(() => SceneManager.GetActiveScene().name == "Main Menu");
        Host.Run(.5f);
        Assert.DoesNotContain(PlayerManager.players.Values, p => p);
        Assert.False(LoadingScreen.isLoading);
        // a lobby others joined: the host's quitting sends everyone back
        Assert.NotNull(Find("Messages/Shutdown"));
        // After returning to the menu, no NetworkManager may still be a server or client.
        Assert.DoesNotContain(GameObject.allLive.SelectMany(g => g.GetComponents<NetworkManager>()), m => m.isServer || m.isClient);
    }

    [Fact]
    public void MenuTabsButtonsOverlayAndSceneLoading()
    {
        Host.Start("Main Menu");
        Host.Run(.2f);
        Assert.True(Host.Click("Menu/Tabs/Credits"));
        Assert.NotNull(Find("Menu/Pages/Credits"));
        Assert.Null(Find("Menu/Pages/Play"));
        // The tab that was clicked has its button disabled, and a click sound plays.
        Assert.False(Find("Menu/Tabs/Credits").GetComponent<Button>().interactable);
        Assert.True(AudioManager.instance.IsPlaying("Button Click"));

        // while the Steam overlay is open the menu takes no clicks
        SteamManager.SetOverlay(true);
        // Host.Click returns false while the overlay flag is on.
        Assert.False(Host.Click("Menu/Tabs/Play"));
        SteamManager.SetOverlay(false);
        Assert.True(Host.Click("Menu/Tabs/Play"));

        Assert.True(Host.Click("Play/Training"));
        Assert.True(LoadingScreen.isLoading);
        // Loading the training area shows this text, and Until waits for the scene to become
        // active.
        Assert.Equal("Loading training area...", Find("Loading Screen/Screen/Content/Text").GetComponent<TMP_Text>().text);
        Until(() => SceneManager.GetActiveScene().name == "Training Area");
    }

    [Theory]
    [InlineData(MenuMessageType.Kicked, "Kicked")]
    [InlineData(MenuMessageType.Banned, "Banned")]
    [InlineData(MenuMessageType.Shutdown, "Shutdown")]
    [InlineData(MenuMessageType.Offline, "Offline")]
    [InlineData(MenuMessageType.VersionMismatch, "Version Mismatch")]
    [InlineData(null, null)]
    public void MenuShowsTheQueuedMessageOnce(MenuMessageType? type, string view)
    {
        // The null row queues nothing and expects no view; every row expects the queue to be empty
        // after the menu has loaded.
        if (type is { } t) QueueMenuMessage.Set(t);
        Host.Start("Main Menu");
        Host.Run(.1f);
        var shown = Find("Menu/Messages").GetComponentsInChildren<PurrLobby.View>().Select(v => v.name);
        Assert.Equal(view == null ? new string[0] : new[] { view }, shown);
        Assert.Null(QueueMenuMessage.messageType);
    }

    [Fact]
    public void MusicAndAmbienceFollowTheSceneAndSoundsPlayAtAPlace()
    {
        Host.Start("Main Menu");
        Host.Run(.1f);
        var music = Host.Get<AudioSource>(MusicManager.instance, "musicAudioSource");
        var ambience = Host.Get<AudioSource>(UnityEngine.Object.FindFirstObjectByType<AmbienceManager>(), "ambienceSource");
        Assert.Equal("Menu Music", music.clip.name);
        Assert.True(music.isPlaying);

        var place = new GameObject("Place").transform;
        place.position = new Vector3(1, 2, 3);
        AudioManager.instance.Play("Item Thud", place);
        var thud = place.GetComponentInChildren<AudioSource>();
        Assert.Equal("Item Thud 1", thud.clip.name);
        Assert.Equal(place.position, thud.transform.position);
        Assert.True(AudioManager.instance.IsPlaying("Item Thud"));
        AudioManager.instance.Play("Item Thud", place);
        // Playing the same sound again adds a second source under the same transform.
        Assert.Equal(2, place.GetComponentsInChildren<AudioSource>().Length);
        Host.Run(.3f);
        // Within 0.3 s the sound has finished and no longer counts as playing.
        Assert.False(AudioManager.instance.IsPlaying("Item Thud"));
        AudioManager.instance.Play("Item Thud", place);
        AudioManager.instance.Stop("Item Thud");
        Assert.False(AudioManager.instance.IsPlaying("Item Thud"));

        SceneManager.LoadSceneAsync("Lobby");
        Host.Run(3f);
        Assert.Equal("Lobby Music", music.clip.name);
        // In the expected results, the lobby plays its music at half volume with its own ambience,
        // and the first map silences the music and plays an ambience named after the map.
        Assert.Equal(.5f, music.volume, 2);
        Assert.Equal("Lobby Ambience", ambience.clip.name);
        Assert.True(ambience.isPlaying);

        var map = Host.mapDatabase.maps[0];
        SceneManager.LoadSceneAsync(map);
        Host.Run(3f);
        Assert.Equal(0, music.volume);
        Assert.Equal(map + " Ambience", ambience.clip.name);
        SceneManager.LoadSceneAsync("Main Menu");
        Host.Run(3f);
        // Back in the main menu, the ambience stops.
        Assert.False(ambience.isPlaying);
    }

    [Fact]
    public void PushToTalkMutesTheVoiceAndTheMouthSetsTheLipSync()
    {
        var me = Lobby();
        var voice = me.GetComponent<PurrVoicePlayer>();
        Host.Run(.1f);
        Assert.False(voice.muted);
        // With push to talk on, the voice is muted except while v is held.
        AudioOptions.UsePushToTalk = true;
        Host.Run(.1f);
        Assert.True(voice.muted);
        Host.Key("v", true);
        Host.Run(.1f);
        Assert.False(voice.muted);
        Host.Key("v", false);
        Host.Run(.1f);
        Assert.True(voice.muted);

        // Choosing a mouth at the wardrobe must set the matching lip-sync material on the player.
        UnityEngine.Object.FindFirstObjectByType<InteractableWardrobe>().SelectMouth("Open");
        Host.Run(.1f);
        Assert.Equal("Open", Host.Get<PurrLipSyncSprite>(me.GetComponent<PlayerCosmetics>(), "purrLipSyncSprite")._materialPreset.name);
    }
}
