/*
 * Stops the body, turns it toward the player, and enables a hit box for the set delay. The player
 * takes damage on each frame that box overlaps the player. SetParams must supply the mask before
 * Enter, which activates it, and Exit deactivates it again. Done turns true once the accumulated
 * time exceeds the delay.
 */
using UnityEngine;

public class MeleeTowardsPlayerStateScript : StateScript, IStateScript
{
	private float timer;
	private float delay;
	private Transform targetPlayer;
	private BoxCollisionMask boxMask;

	private bool canAttack;

	public AudioClip clipToPlay;
	public string anime;

	public MeleeTowardsPlayerStateScript(ArcadeBody ab) : base(ab)
	{
		targetPlayer = StateDispatcher.gameLoop.playerController.transform;
	}

	public void SetParams(BoxCollisionMask mask, float _delay)
	{
		delay = _delay;
		boxMask = mask;
	}

	private int GetPlayerDirection()
	{
		// Returns -1 or 1, and a zero offset gives 1.
		return (int)Mathf.Sign(targetPlayer.position.x - arcadeBody.transform.position.x);
	}

	private void LookAtPlayer()
	{
		int facing = GetPlayerDirection();
		arcadeBody.spriteGroup.transform.localScale = new Vector3(facing, 1, 1);
		arcadeBody.facing = facing;
	}

	#region IStateScript
	bool IStateScript.Done()
	{
		if (timer > delay)
		{
			return true;
		}
		return false;
	}

	void IStateScript.Enter()
	{
		canAttack = true;
		LookAtPlayer();
		timer = 0;
		arcadeBody.velocity.x = 0;
		arcadeBody.velocity.y = 0;
		boxMask.gameObject.SetActive(true);

		if (anime != string.Empty)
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
		boxMask.gameObject.SetActive(false);
	}

	void IStateScript.Run()
	{
		timer += StateDispatcher.gameLoop.timeStep;

		if (canAttack)
		{
			// The overlap test runs on every frame of the state, not just once per attack.
			if (StateDispatcher.gameLoop.CollideWithPlayer(boxMask))
			{
				StateDispatcher.gameLoop.playerController.TakeDamage(arcadeBody);
			}
		}
	}

	#endregion
}
