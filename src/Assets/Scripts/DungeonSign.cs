using System.Collections.Generic;
using PurrLobby;
using PurrNet;
using TMPro;
using UnityEngine;

/// <summary>
/// This script is for the dungeon sign that displays lobby info. (Lobby code, visibility, and max players)
/// </summary>
public class DungeonSign : NetworkIdentity {
	[SerializeField] private TMP_Text _roomCode;
	[SerializeField] private TMP_Text _roomVisibility;
	[SerializeField] private TMP_Text _roomMaxPlayers;
	
	private readonly SyncVar<string> _visibility = new SyncVar<string>("Unknown");
	private readonly SyncVar<string> _code = new SyncVar<string>("-");
	private readonly SyncVar<int> _maxPlayers = new SyncVar<int>(-1);

	/// <summary>
	/// Each handler is run once after subscribing, so the sign shows the defaults right away
	/// ("Unknown", "-", and "-" for the -1 max players) before any sync arrives.
	/// </summary>
	void Awake() {
		_visibility.onChanged += OnVisibilityChanged;
		OnVisibilityChanged(_visibility.value);

		_code.onChanged += OnCodeChanged;
		OnCodeChanged(_code.value);

		_maxPlayers.onChanged += OnMaxPlayersChanged;
		OnMaxPlayersChanged(_maxPlayers.value);
	}

	/// <summary>
	/// Unsubscribes all three handlers, since they write to TMP text objects that are being
	/// destroyed.
	/// </summary>
	protected override void OnDestroy() {
		base.OnDestroy();
		_visibility.onChanged -= OnVisibilityChanged;
		_code.onChanged -= OnCodeChanged;
		_maxPlayers.onChanged -= OnMaxPlayersChanged;
	}
	
	// Called whenever the visibility SyncVar changes.
	private void OnVisibilityChanged(string visibility) {
		// "Private" or "Public"
		_roomVisibility.text = visibility;
	}

	// Called whenever the room code SyncVar changes.
	private void OnCodeChanged(string code) {
		// The code text depends on the visibility value at the moment the code changes. A later
		// visibility change does not rewrite this text.
		bool privateLobby = _visibility.value == "Private";
		
		// Invite-only lobbies still have a room code value synced, but hide it.
		_roomCode.text = privateLobby ? "Invites Only" : "Room Code: " + code;
	}
	
	// Called whenever the max players SyncVar changes.
	private void OnMaxPlayersChanged(int maxPlayers) {
		// Zero or less, including the -1 default, is shown as "-".
		_roomMaxPlayers.text = "Max Players: " + (maxPlayers <= 0 ? "-" : maxPlayers.ToString());
	}

	/// <summary>
	/// Only the server writes the SyncVars. Clients get the values through the onChanged handlers.
	/// </summary>
	protected override void OnSpawned(bool asServer) {
		// Server boye will get the data from the NetworkStarter
		if (!asServer) return;

		if (InstanceHandler.TryGetInstance<NetworkStarter>(out var networkStarter)) {
			if (networkStarter.lobbyData != null) {
				UpdateViewMode(networkStarter.lobbyData.Value);
				return;
			}
		}
		// Reached when there is no NetworkStarter instance or it has no lobby data.
		NoLobbyView();
	}

	/// <summary>
	/// Replace all information with what the Lobby provides
	/// </summary>
	/// <param name="lobby">Any Lobby Result</param>
	private void UpdateViewMode(Lobby lobby) {
		// Update the sign automatically from PurrLobby created properties on the server (authoritative)
		_visibility.value = lobby.Properties?.GetValueOrDefault("visibility", "Unknown") ?? "Unknown";
		// Visibility is assigned before the code, so OnCodeChanged already sees "Private" when
		// deciding whether to hide the code.
		_code.value       = lobby.Properties?.GetValueOrDefault("code", "-") ?? "-";
		_maxPlayers.value = lobby.MaxPlayers;
	}

	/// <summary>
	/// There is no Lobby... all information will be reset to its defaults
	/// </summary>
	private void NoLobbyView() {
		// Same values as the SyncVar defaults.
		_visibility.value = "Unknown";
		_code.value       = "-";
		_maxPlayers.value = -1;
	}
}
