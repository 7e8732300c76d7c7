// The player's settings, kept across scene loads and reached through StateDispatcher.settingsAdapter.
using UnityEngine;

/// <summary>
/// Lives in the data scene, which the title screen loads once. IsBordered hides the touch
/// controls.
/// </summary>
public class SettingsAdapter : MonoBehaviour {
	public bool IsBordered;

	void Awake() {
		DontDestroyOnLoad(gameObject);
		StateDispatcher.settingsAdapter = this;
	}
}
