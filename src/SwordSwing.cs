// The sword item's slash: a short-lived box in front of the player that hurts what it touches.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Made from the prefab at Resources "Projectiles/Player/SwordSwipe", which holds a
/// BoxCollisionMask. It faces and follows the player's launch spot, hurts each body once as a
/// weapon hit (PlayerController.HurtOther kind 2) and removes itself after duration seconds of
/// game time.
/// </summary>
public class SwordSwing : MonoBehaviour
{
	public float duration = 0.3f;

	BoxCollisionMask box;
	float startTime;
	List<ArcadeBody> alreadyHit = new List<ArcadeBody>();

	PlayerController player
	{
		get { return StateDispatcher.gameLoop.playerController; }
	}

	void Awake()
	{
		box = GetComponentInChildren<BoxCollisionMask>();
		startTime = StateDispatcher.fixedElapsedTime;
	}

	void Update()
	{
		transform.position = player.spiritPunchLaunchSpot.position;
		transform.localScale = new Vector3(player.facing, 1f, 1f);

		ArcadeBody[] bodies;
		if (StateDispatcher.gameLoop.CollideWithObjects(box, out bodies)) {
			for (int i = 0; i < bodies.Length; i++) {
				if (LinearProjectile.CanHurt(bodies[i]) && !alreadyHit.Contains(bodies[i])) {
					alreadyHit.Add(bodies[i]);
					player.HurtOther(bodies[i], 2);
				}
			}
		}

		if (StateDispatcher.fixedElapsedTime - startTime > duration) {
			Destroy(gameObject);
		}
	}
}
