// Fires straight shots from a launch spot, at most one every fireDelay seconds.
using UnityEngine;

/// <summary>
/// GunMinistrel calls LaunchProjectile on every update while it aims, so the fire rate is kept
/// here. Shots come from a projectile pool under one key shared by all launchers, as MultiShotBot
/// does.
/// </summary>
public class FowardLauncher : MonoBehaviour
{
	private const string uniqueId = "fowardLauncherId";

	public GameObject LaunchSpot;
	public LinearProjectile projectile;
	public float fireDelay = 0.8f;
	public int poolSize = 3;

	float lastShot = float.MinValue;

	void Start()
	{
		StateDispatcher.gameLoop.projectileFactory.MakeNewEmployee(uniqueId, poolSize, projectile);
	}

	public void LaunchProjectile(Vector3 direction)
	{
		if (Time.time - lastShot < fireDelay) {
			return;
		}
		lastShot = Time.time;

		LinearProjectile shot = StateDispatcher.gameLoop.projectileFactory.GetNewGameObject<LinearProjectile>(uniqueId);
		if (shot != null) {
			shot.Launch(LaunchSpot.transform.position, direction);
		}
	}
}
