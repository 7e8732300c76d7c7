// The player's settings, kept across scene loads and reached through StateDispatcher.settingsAdapter.
using UnityEngine;

/// <summary>
/// Lives in the data scene, which the title screen loads once. Without IsBordered the touch
/// controls stay off (VirtualController.ToggleControls).
/// </summary>
public class SettingsAdapter : MonoBehaviour {
	public bool IsBordered;

	void Awake() {
		DontDestroyOnLoad(gameObject);
		StateDispatcher.settingsAdapter = this;
	}
}
