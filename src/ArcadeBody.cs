/*
 * Runs a gravity-driven body that an outside game loop ticks through LogicalUpdate instead of
 * Unity's own update. Awake registers the body with the game loop as a consumable or an obstacle,
 * and CleanUp must later remove it from that same list. Each tick applies gravity, reads ground
 * contact from touchContacts and ends any stun that has timed out. TakeDamage lowers life and
 * stuns the body, and at zero life it hands off to onDead or to a short knockback tween that ends
 * in Kill; Kill and HardKill then take the body out of play.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

public class ArcadeBody: MonoBehaviour, ILogical
{

	public bool unkillable;
	public bool noStompable;
	public bool killFromBack;
	public bool noCollideTilemap;
	public bool useFriction;
	public bool invincible;
	public bool isStatic;

	public float frictionAmount;
	public float life;

	public float stunTime = 0.3f;

	[Space(10)]
	public float gravity;

	public float speed;

	public string explosion = string.Empty;

	[Space(10)]
	public Vector3 velocity;

	public LayerMask groundMask;

	public bool isGrounded;

	public Vector3 maxVelocity;

	public int dealDamage = 1;

	public GameObject	 spriteGroup;

	public tk2dSpriteAnimator tk2dSpriteAnimator;

	public bool useNormalTimeStep;

	[HideInInspector]
	public string deathAnime;

	public bool isDead;

	public bool setFacing = true;

	public Action onRecoverStun;
	public Action onDamage;
	public Action onDead;
	public Action onUpdate;
	public Action onFixedUpdate;

	public BoxCollisionMask hitBox;
	public BoxCollisionMask collisionBox;
	public TouchContacts touchContacts;

	public Vector3 velocity3d
	{
		get
		{
			return velocity;
		}
	}

	public float ColliderWidth
	{
		get
		{
			return collisionBox.size.x;
		}
	}

	public float ColliderHeight
	{
		get
		{
			return collisionBox.size.y;
		}
	}

	public int facing;

	public Action<float> overideTakeDamage;

	public bool isConsumable;

	float maxLife;

	public List<ILogical> ownerList;

	void Awake()
	{
		GameObject objectsSortGroup = GameObject.FindGameObjectWithTag ("ObjectsSortGroup");

		if (transform.parent == null) {

			transform.parent = objectsSortGroup.transform;
		}

		isDead = false;

		velocity = Vector3.zero;
		// ChangeFacing uses facing directly as the sprite's x scale, so the starting value of -1
		// shows the sprite mirrored.
		facing = -1;
		stunned = false;
		// Whatever stunTime holds in the inspector, it becomes 1.3 seconds here.
		stunTime = 1.3f;

		// CleanUp picks the list to leave by this same flag, so isConsumable must not change
		// between Awake and CleanUp.
		if (isConsumable) {

			StateDispatcher.gameLoop.AddToConsumables (this);

		} else {

			StateDispatcher.gameLoop.AddToObstacles (this);
		}


		tk2dSpriteAnimator = GetComponentInChildren<tk2dSpriteAnimator> ();
	}

	public void LogicalUpdate()
	{
		if (isDead) {

			return;
		}

		if (!useNormalTimeStep) {

			velocity.y -= gravity * StateDispatcher.scaledtimeStep;

		} else {

			velocity.y -= gravity * StateDispatcher.timeStep;
		}

		// This runs after gravity, so on a grounded tick the gravity just added is replaced by the
		// fixed ground velocity.
		GetGroundCheck ();

		if (stunned) {

			// Example: hit at fixedElapsedTime 10.0 with stunTime 1.3, the body recovers on the
			// first tick after 11.3.
			if ((StateDispatcher.fixedElapsedTime - stunTimer) > stunTime) {

				stunned = false;

				if (onRecoverStun != null) {

					onRecoverStun ();
				}
			}
		}

		if (onUpdate != null) {

			onUpdate ();
		}
	}

	float stunTimer;
	bool stunned;

	public bool isStunned()
	{
		return stunned;
	}

	public void MoveStep(float delta)
	{
		transform.position = transform.position + velocity * delta;
	}

	public void MoveStepHorizontal(float delta)
	{
		Vector3 vel = new Vector3 (velocity.x, 0f, 0f);

		transform.position = transform.position + vel * delta;
	}

	public void MovePosition(Vector3 position)
	{
		transform.position = position;
	}

	public void GetGroundCheck(float multiplier = 1f, bool changeState = true)
	{
		if (CheckGround ()) {

			// A grounded body keeps a fixed downward speed of -170 rather than building up
			// gravity.
			velocity.y = -170;
			isGrounded = true;

		} else {

			isGrounded = false;
		}
	}

	bool CheckGround()
	{		
		// This reads the down flag as last written into touchContacts; ResetTouchContacts clears
		// it.
		return touchContacts.down;
	}

	public bool CheckSides()
	{
		if (touchContacts.left || touchContacts.right) {

			return true;
		}

		return false;
	}

	public void ResetTouchContacts()
	{
		touchContacts.canGrabWall = false;
		touchContacts.up = false;
		touchContacts.down = false;
		touchContacts.left = false;
		touchContacts.right = false;
	}

	public void TakeDamage(float damage)
	{
		// When this override is set it replaces all other handling here, including the sound,
		// life, stun and death.
		if (overideTakeDamage != null) {

			overideTakeDamage (damage);

			return;
		}

		StateDispatcher.audioManager.PlayOneShot ("EnemyHurt");

		// When the max_damage attribute equals exactly 1, every hit kills at once, whatever life
		// or unkillable hold.
		if (StateDispatcher.playerUpgradeProvider.attributeProvider.GetMaxValue ("max_damage") == 1f) {

			if (onDead != null) {

				onDead ();

			} else {

				Kill ();
			}

			return;
		}

		// Once life is depleted, later hits return here without stunning, so the death sequence
		// starts only once.
		if (life <= 0) {
			
			return;
		}

		life -= damage;

		stunned = true;
		stunTimer = StateDispatcher.fixedElapsedTime;

		// An unkillable body can fall to zero life; it then gets onDamage instead of dying, and
		// the early return above ignores every later hit.
		if (life <= 0 && !unkillable) {

			if (onDead != null) {

				onDead ();

			} else {

				Vector3 toPlayer = StateDispatcher.gameLoop.playerController.transform.position - transform.position;
				// Example: with the player to the right, x becomes +25; the relative move by
				// -toPlayer then shifts the body 25 left and 5 down over 0.15 s before Kill.
				toPlayer.x = Mathf.Sign (toPlayer.x) * 25;
				toPlayer.y = 5;

				// The integer Random.Range excludes its upper bound, so this passes 0 to 4.
				StateDispatcher.DropLoot (transform.position, UnityEngine.Random.Range(0, 5), -0.3f);

				transform.DOLocalMove (-toPlayer, 0.15f).SetRelative ().OnComplete (Kill);

				if (tk2dSpriteAnimator != null) {

					tk2dSpriteAnimator.Play (deathAnime);
				}
			}


		} else {

			if (onDamage != null) {

				onDamage ();
			}
		}
	}

	public void Kill()
	{
		EffectsManager e = FindObjectOfType<EffectsManager> ();
		e.SpawnMainExplosion (transform.position, explosion);

		// The explosion, kill sound and toll run on every call, but only the first call removes
		// the body from play.
		if (!isDead) {

			isDead = true;

			StateDispatcher.gameLoop.RemoveFromPlay (this);

		}


		StateDispatcher.audioManager.PlayOneShot ("EnemyKill");
		StateDispatcher.gameLoop.AddToEnemyToll ();
	}

	/// <summary>
	/// The "---" value selects the body's own explosion. Unlike Kill, this plays no sound and adds
	/// nothing to the toll.
	/// </summary>
	public void HardKill(string altExplosion = "---")
	{
		EffectsManager e = FindObjectOfType<EffectsManager> ();

		if (altExplosion != "---") {

			e.SpawnMainExplosion (transform.position, altExplosion);

		} else {
			
			e.SpawnMainExplosion (transform.position, explosion);
		}

		if (!isDead) {

			isDead = true;				
			StateDispatcher.gameLoop.RemoveFromPlay (this);				
		}


	}

	public void CleanUp()
	{
		if (isConsumable) {

			StateDispatcher.gameLoop.RemoveFromConsumables (this);

		} else {

			StateDispatcher.gameLoop.RemoveFromObstacles (this);	
		}

		gameObject.SetActive (false);
	}

	public void GetPunched(int direction)
	{
		// TakeDamage sets stunned, so a punch that comes after damage, within the stun time, does
		// nothing.
		if (!stunned) {

			velocity.x = direction * 140;
			velocity.y = 150;
		}
	}

	public void PunchOverlapDisplace()
	{
		Vector3 diff = (StateDispatcher.gameLoop.playerController.transform.position - transform.position).normalized;
		// Only the sign and size of the normalized x are used. Example: with the player straight
		// to the right, dir is 1 and the body moves 12 units left.
		float dir = diff.x;

		Vector3 pos = transform.position;
		pos.x += 12 * -dir;

		MovePosition (pos);
	}

	public ArcadeBody GetControllingBody()
	{
		return this;
	}

	public void ChangeFacing(int newFacing)
	{
		facing = newFacing;

		if (tk2dSpriteAnimator != null && setFacing) {

			tk2dSpriteAnimator.Sprite.scale = new Vector3 (facing, 1f, 1f);
		}


	}



}
