/*
 * Switches on-screen touch input on and off. Start finds the InControl manager on this object, its
 * child camera and its touch manager, then turns touch on only when the settings adapter reports
 * IsBordered. Callers show or hide the item and jump buttons separately.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class VirtualController : MonoBehaviour
{
    public InControlManager incontrolManager;
    public GameObject itemButton;
    public GameObject jumpButton;
    public Camera touchCamera;
    private TouchManager touchManager;

    /// <summary>
    /// True only when a settings adapter exists and reports IsBordered; a missing adapter counts as
    /// false.
    /// </summary>
    public bool controlsHidden
    {
        get
        {
            if (StateDispatcher.settingsAdapter != null && StateDispatcher.settingsAdapter.IsBordered)
                return true;
            else
                return false;
        }
    }

    private void Start()
    {
        SetupControl();
    }

    public void SetupControl()
    {
        incontrolManager = GetComponent<InControlManager>();
        // Passing true includes inactive children, so the camera is still found after
        // ToggleControls has disabled it.
        touchCamera = incontrolManager.GetComponentInChildren<Camera>(true);
        touchManager = incontrolManager.GetComponent<TouchManager>();

        ToggleControls(true);
    }

    public void UseNormalUpdate()
    {
        incontrolManager.useFixedUpdate = false;
    }

    public void ToggleControls(bool toggle)
    {
        if (incontrolManager != null)
        {
            if (controlsHidden)
            {
                touchCamera.gameObject.SetActive(toggle);
                touchManager.controlsEnabled = toggle;
            }
            else
            {
                // Touch stays off here whatever toggle asks for, unless controlsHidden is true.
                touchCamera.gameObject.SetActive(false);
                touchManager.controlsEnabled = false;
            }
        }
    }

    public void ToggleItemButton(bool turn)
    {
        itemButton.gameObject.SetActive(turn);
    }
    public void ToggleJumpButton(bool turn)
    {
        jumpButton.gameObject.SetActive(turn);
    }
}
