/*
 * One row in a per-player voice list, holding a volume slider and kick and ban buttons. Setup
 * binds the row to a player and fills in the name and saved volume. UpdateVolume applies and saves
 * slider changes, and Kick and Ban pass the bound player to the callbacks given in Setup.
 */
using PurrNet;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerVolumeSlider : MonoBehaviour
{
    public TMP_Text username;
    public Slider slider;
    public GameObject kickButton;
    public GameObject banButton;

    [HideInInspector] public PlayerManager player;
    private Action<PlayerManager> _kick;
    private Action<PlayerManager> _ban;

    public void UpdateVolume(float newVolume)
    {
        if (player != null && player.voiceAudioSource != null)
            player.voiceAudioSource.volume = newVolume;

        // Volume is saved under a key built from the displayed name, so players who share a name
        // also share a setting.
        PlayerPrefs.SetFloat($"Player Volume: {username.text}", newVolume);
        PlayerPrefs.Save();
    }

    static string GetUsername(PlayerManager playerManager)
    {
        // Uses the name database entry when the player has an owner with a known name, and
        // otherwise the username held in the player's state.
        return playerManager.owner.HasValue && PlayerNamesDatabase.TryGetPlayerName(playerManager.owner.Value, out string result) ? result : playerManager.currentState.username;
    }

    public void Setup(bool isServer, PlayerManager playerManager, Action<PlayerManager> kick, Action<PlayerManager> ban)
    {
        _kick = kick;
        _ban = ban;

        kickButton.SetActive(isServer);
        banButton.SetActive(isServer);

        string username = GetUsername(playerManager);

        player = playerManager;
        this.username.text = username;
        // Falls back to 0.45 when no volume has been saved for this name.
        slider.value = PlayerPrefs.GetFloat($"Player Volume: {username}", 0.45f);
    }

    public void Kick() => _kick?.Invoke(player);
    public void Ban() => _ban?.Invoke(player);
}
