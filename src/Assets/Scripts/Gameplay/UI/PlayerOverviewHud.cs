/*
 * Shows a player list while Tab is held during the running round. Update shows or hides the HUD
 * when that condition changes, and while it is shown it rebuilds the rows whenever the state
 * version changes; username updates also trigger a rebuild. Rows come from the verified state,
 * else the view state, and existing rows are reused.
 */
using System.Collections.Generic;
using PurrNet;
using PurrNet.Pooling;
using PurrNet.Prediction;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerOverviewHud : MonoBehaviour
{
    [SerializeField]
    private SpawningStructuresAndPlayersState _state;
    [SerializeField]
    private RoundRunningState _roundRunningState;
    [SerializeField]
    private GameObject _hud;
    [SerializeField]
    private PlayerHudEntry _prefab;
    [SerializeField]
    private RectTransform _parent;
    
    private bool _wasPressingTab;
    private uint _lastVisual;
    
    private readonly List<PlayerHudEntry> _uiEntries = new List<PlayerHudEntry>();
    
    private void Awake()
    {
        InstanceHandler.RegisterInstance(this);
        PlayerManager.onAnyUsernameUpdated += OnAnyUsernameUpdated;
    }

    private void OnDestroy()
    {
        InstanceHandler.UnregisterInstance<PlayerOverviewHud>();
        PlayerManager.onAnyUsernameUpdated -= OnAnyUsernameUpdated;
    }

    private void OnAnyUsernameUpdated()
    {
        var state = _state.verifiedState ?? _state.viewState;
        UpdateEntries(state.spawnedPlayers);
    }

    private bool IsPressingTab()
    {
        // Returns false when no keyboard is connected.
        return Keyboard.current?.tabKey.isPressed ?? false;
    }
    
    private void Update()
    {
        // Tab only counts while the round-running state is active, so releasing the key or leaving
        // the round both hide the HUD.
        var pressingTab = IsPressingTab() && _roundRunningState.isTheActiveState;

        if (_wasPressingTab != pressingTab)
        {
            _wasPressingTab = pressingTab;
            ToggleUI(pressingTab);
            var state = _state.verifiedState ?? _state.viewState;
            UpdateEntries(state.spawnedPlayers);
        }
        
        if (pressingTab)
        {
            var state = _state.verifiedState ?? _state.viewState;
            // Checking stateVersion stops an unchanged state from setting up every row again each
            // frame.
            if (_lastVisual != state.stateVersion)
            {
                _lastVisual = state.stateVersion;
                UpdateEntries(state.spawnedPlayers);
            }
        }
    }

    private void ToggleUI(bool toggle)
    {
        _hud.SetActive(toggle);
    }

    private PlayerHudEntry GetOrCreateEntry(int index)
    {
        // Instantiates rows under the parent until the index exists.
        while (_uiEntries.Count <= index)
        {
            _uiEntries.Add(UnityProxy.Instantiate(_prefab, _parent));
        }
        return _uiEntries[index];
    }

    private void UpdateEntries(DisposableList<SpawningStructuresAndPlayersState.PlayerInfo> entries)
    {
        // A disposed list is skipped, leaving the rows as they were.
        if (entries.isDisposed)
            return;
        
        // Trims from the end: with 5 rows and 3 players, rows 4 and 3 are destroyed.
        for (var i = _uiEntries.Count - 1; i >= entries.Count; i--)
        {
            UnityProxy.Destroy(_uiEntries[i].gameObject);
            _uiEntries.RemoveAt(i);
        }
        
        for (var i = 0; i < entries.Count; i++)
        {
            GetOrCreateEntry(i).Setup(entries[i]);
        }
    }
}
