using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Attach this to a Steam Manager script or a Game Manager script to disable UI when Steam Overlay is enacted.
/// </summary>
public class DisableUIWithSteamOverlay : MonoBehaviour {
	private EventSystem _eventSystem;

	/// <summary>
	/// Call this one when enabling... which also occurs at game start'ish
	/// </summary>
	void OnEnable() {
		// If there is no current EventSystem when enabled, overlay toggles do nothing.
		_eventSystem = EventSystem.current;
		SteamManager.onOverlayToggled += OnOverlayToggled;
		// Applies the overlay state that already exists, not just later toggles.
		OnOverlayToggled(SteamManager.isOverlayActive);
	}

	void OnDisable() {
		SteamManager.onOverlayToggled -= OnOverlayToggled;
	}

	private void OnOverlayToggled(bool overlayActive) {
		if (_eventSystem) {
			// Blocks UI input while the overlay is open.
			_eventSystem.enabled = !overlayActive;
		}
	}
}
