using Steamworks;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Requires the Steam Achievement to be unlocked in order to use this button.
/// </summary>
public class ButtonSteamAchievementLock: MonoBehaviour {
	[SerializeField] string achievementName;
    
	// Use this unser to determine the state of the achievement.
	[HideInInspector] public bool achievementUnlocked;

	void OnEnable() {
		// Without Steam, the button and the "Locked" child keep their scene state.
		if (!SteamManager.Initialized) { return; }

		// Check the current state of the achievement
		SteamUserStats.GetAchievement(achievementName, out achievementUnlocked);
		
		// Use this to update graphical user interfaces or others in the menu, upon unlocking of Checking State
		transform.Find("Locked").gameObject.SetActive(!achievementUnlocked);
		
		// Requires a Button on the same object.
		GetComponent<Button>().interactable = achievementUnlocked;
	}
}
