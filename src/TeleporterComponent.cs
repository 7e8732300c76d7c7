// Data of a teleporter: a body tagged "Teleporter".
using UnityEngine;

/// <summary>
/// When the player's hitbox meets this body, PlayerController moves the player to destination,
/// has the game loop recenter the final area (RecenterFinalArea) and, with tackFinalAct, starts
/// the final act music (AudioManager.PlayFinalAct).
/// </summary>
public class TeleporterComponent : MonoBehaviour
{
	public GameObject destination;
	public bool tackFinalAct;
}
