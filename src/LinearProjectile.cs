// A shot that flies straight on its body's velocity and hurts what it meets.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lives on an ArcadeBody (the game loop moves it by its velocity, with the body's gravity, so a
/// shot launched upward arcs) and is driven by the body's update. Enemy shots hurt the player
/// through the game loop; player shots (fromPlayer; tag the body "Passable" and make it
/// unkillable so the player's own checks pass over it) hurt bodies through
/// PlayerController.HurtOther with hurtType. A shot ends on a hit (unless it pierces), on a solid
/// tile (unless passWalls) or after lifeTime; it then goes inactive, ready for its pool.
/// </summary>
public class LinearProjectile : MonoBehaviour
{
	/// <summary>
	/// Launch velocity is direction * speed; callers that put the speed in the direction set 1.
	/// </summary>
	public float speed = 200f;
	public float lifeTime = 2f;
	public bool fromPlayer;
	/// <summary>
	/// PlayerController.HurtOther kind: 2 weapon projectile, 3 spirit punch.
	/// </summary>
	public int hurtType = 2;
	public bool pierce;
	public bool passWalls;
	/// <summary>
	/// Destroyed when done, for shots made outside a pool.
	/// </summary>
	[HideInInspector] public bool destroyWhenDone;

	ArcadeBody arcadeBody;
	BoxCollisionMask box;
	float launchTime;
	List<ArcadeBody> alreadyHit = new List<ArcadeBody>();

	void Awake()
	{
		arcadeBody = GetComponent<ArcadeBody>();
		box = (arcadeBody.hitBox != null) ? arcadeBody.hitBox : GetComponentInChildren<BoxCollisionMask>();
		arcadeBody.onUpdate += LUpdate;
		launchTime = StateDispatcher.fixedElapsedTime;
	}

	public void Launch(Vector3 position, Vector2 direction)
	{
		gameObject.SetActive(true);
		transform.position = position;
		arcadeBody.isDead = false;
		arcadeBody.velocity = new Vector3(direction.x, direction.y) * speed;
		arcadeBody.ChangeFacing(direction.x < 0 ? -1 : 1);
		launchTime = StateDispatcher.fixedElapsedTime;
		alreadyHit.Clear();
	}

	/// <summary>
	/// Ends the shot at once, with its body's explosion and no score.
	/// </summary>
	public void HardKill()
	{
		FindObjectOfType<EffectsManager>().SpawnMainExplosion(transform.position, arcadeBody.explosion);
		Finish();
	}

	void LUpdate()
	{
		if (!gameObject.activeInHierarchy) {
			return;
		}

		if (StateDispatcher.fixedElapsedTime - launchTime > lifeTime) {
			Finish();
			return;
		}

		tk2dTileMap tilemap = StateDispatcher.gameLoop.tilemap;
		if (!passWalls && tilemap != null && tilemap.GetTileIdAtPosition(transform.position, 0) > -1) {
			HardKill();
			return;
		}

		if (fromPlayer) {
			HurtBodies();
		}
		else if (StateDispatcher.gameLoop.CollideWithPlayer(box)) {
			StateDispatcher.gameLoop.playerController.TakeDamage(arcadeBody);
			if (!pierce) {
				HardKill();
			}
		}
	}

	void HurtBodies()
	{
		ArcadeBody[] bodies;
		if (!StateDispatcher.gameLoop.CollideWithObjects(box, out bodies)) {
			return;
		}

		for (int i = 0; i < bodies.Length; i++) {
			// A piercing shot hurts each body once.
			if (CanHurt(bodies[i]) && bodies[i] != arcadeBody && !alreadyHit.Contains(bodies[i])) {
				alreadyHit.Add(bodies[i]);
				StateDispatcher.gameLoop.playerController.HurtOther(bodies[i], hurtType);
				if (!pierce) {
					HardKill();
					return;
				}
			}
		}
	}

	/// <summary>
	/// The bodies a player attack may hurt: the ones the punch would, less passable ones.
	/// </summary>
	public static bool CanHurt(ArcadeBody body)
	{
		return !(body.isDead || body.unkillable || body.invincible || body.CompareTag("Exit") || body.CompareTag("Collectable")
			|| body.CompareTag("Merchant") || body.CompareTag("Teleporter") || body.CompareTag("Passable"));
	}

	void Finish()
	{
		arcadeBody.velocity = Vector3.zero;
		// Out of the game loop's lists and inactive: free for its pool to hand out again.
		arcadeBody.CleanUp();
		if (destroyWhenDone) {
			Destroy(gameObject);
		}
	}
}
