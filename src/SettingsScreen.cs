// The settings panel of the pause menu.
using UnityEngine;

/// <summary>
/// Shows the current settings when the pause menu opens it.
/// </summary>
public class SettingsScreen : MonoBehaviour {
	public tk2dTextMesh borderedText;

	public void OpenSettings() {
		SettingsAdapter settings = StateDispatcher.settingsAdapter;
		borderedText.text = "Border: " + ((settings != null && settings.IsBordered) ? "On" : "Off");
	}
}
