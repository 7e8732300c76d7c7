/*
 * Fires one linear projectile from the body's position on Enter and then finishes. Because Done is
 * always true, the stack pops this state after one Run. The direction comes from a vector, from an
 * angle in degrees, or, with UsePlayerLocation, from the unit vector toward the player at Enter.
 * Each axis of that direction is then scaled by its own entry in the speed map. The projectile id
 * must be set before Enter.
 */
using UnityEngine;

public class ShootTowardsStateScript : StateScript, IStateScript
{
	string projectileUniqueId;
	LinearProjectile headProjectile;
	Vector3 direction;
	Vector3 speedMap;

	public AudioClip clipToPlay;

	public string anime;

	public bool useFacing;
	public float tofacing;

	float angle;

	bool usePlayerLocation;

	public ShootTowardsStateScript(ArcadeBody ab) : base(ab)
	{

	}

	public void SetProjectilePrefab(string uniqueId)
	{
		projectileUniqueId = uniqueId;
	}

	public void SetDirection(Vector3 dir, Vector3 spdMap)
	{
		direction = dir;
		speedMap = spdMap;
	}

	public void UsePlayerLocation(Vector3 spdMap)
	{
		usePlayerLocation = true;
		speedMap = spdMap;

	}

	public void SetDirection(float ang, Vector3 spdMap)
	{
		direction = new Vector3();
		// An angle of 0 points right and 90 points up, before speed scaling.
		direction.x = Mathf.Clamp(Mathf.Cos((ang) * Mathf.Deg2Rad), -1, 1);
		direction.y = Mathf.Clamp(Mathf.Sin((ang) * Mathf.Deg2Rad), -1, 1);
		speedMap = spdMap;
	}

	private void LaunchProjectile()
	{
		headProjectile = StateDispatcher.gameLoop.projectileFactory.GetNewGameObject<LinearProjectile>(projectileUniqueId);
		headProjectile.speed = 1;
		// The speed map scales each axis separately: direction (0.6, 0.8) with map (200, 100)
		// launches at (120, 80).
		headProjectile.Launch(arcadeBody.transform.position, new Vector2(direction.x * speedMap.x, direction.y * speedMap.y));
	}
	private void GetPlayerLocation()
	{
		direction = StateDispatcher.gameLoop.playerController.transform.position - arcadeBody.transform.position;
		// Normalized so that the map alone sets the speed.
		direction.Normalize();
	}

	#region IStateScript
	bool IStateScript.Done()
	{
		return true;
	}

	void IStateScript.Enter()
	{
		if (useFacing)
		{
			if (tofacing == 1)
			{
				arcadeBody.tk2dSpriteAnimator.Sprite.FlipX = true;
			}
			else
			{
				arcadeBody.tk2dSpriteAnimator.Sprite.FlipX = false;
			}
		}

		if (usePlayerLocation)
		{
			GetPlayerLocation();
		}
		LaunchProjectile();

		if (anime != "-")
		{
			arcadeBody.tk2dSpriteAnimator.Play(anime);
		}

		if (clipToPlay != null)
		{
			StateDispatcher.audioManager.PlayOneShot(clipToPlay);
		}

	}

	void IStateScript.Exit()
	{
	}

	void IStateScript.Run()
	{

	}
	#endregion
}
