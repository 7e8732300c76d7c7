/*
 * Walks the body horizontally toward the player at a set speed for a set time. It re-reads which
 * side the player is on at most every 0.8 seconds, so the body does not flip every frame.
 * SetChaseParams and SetStageLimits must be called before use. When the next step would cross a
 * stage limit, the body re-faces the player and hops if grounded. Done turns true once the
 * accumulated time exceeds the delay.
 */
using UnityEngine;
public class ChasePlayerStateScript : StateScript, IStateScript
{

	private float timer;
	private float speed;
	private float delay;
	private Transform targetPlayer;
	private Vector3 stageLimitLeft;
	private Vector3 stageLimitRight;

	public AudioClip clipToPlay;
	public string anime;

	/// <summary>
	/// Cached facing that drives velocity between refreshes; Enter does not reset it, so it carries
	/// over into a later entry.
	/// </summary>
	private int lastFacing;
	private float facingTimer;

	public ChasePlayerStateScript(ArcadeBody ab) : base(ab)
	{
		targetPlayer = StateDispatcher.gameLoop.playerController.transform;
	}

	public void SetStageLimits(Vector3 rightLimit, Vector3 leftLimit)
	{
		stageLimitLeft = leftLimit;
		stageLimitRight = rightLimit;

	}

	public void SetChaseParams(float spd, float _delay)
	{
		delay = _delay;
		speed = spd;
	}

	private int GetPlayerDirection()
	{
		// Mathf.Sign returns 1 for zero, so a player directly above counts as being on the right.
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
		timer = 0;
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
	}

	void IStateScript.Run()
	{
		timer += StateDispatcher.timeStep;
		if (StateDispatcher.fixedElapsedTime - facingTimer > .8f)
		{
			LookAtPlayer();
			lastFacing = arcadeBody.facing;
			facingTimer = StateDispatcher.fixedElapsedTime;
		}
		arcadeBody.velocity.x = lastFacing * speed;
		// Predicts the next frame's x: at x 100 with velocity 60 and step 0.02, it tests 101.2
		// against the limit.
		float px = arcadeBody.transform.position.x + arcadeBody.velocity.x * StateDispatcher.timeStep;
		if ((lastFacing == 1 && px > stageLimitRight.x) || (lastFacing == -1 && px < stageLimitLeft.x))
		{
			LookAtPlayer();
			lastFacing = arcadeBody.facing;
			facingTimer = StateDispatcher.fixedElapsedTime;
			if (arcadeBody.isGrounded)
			{
				// Setting vertical velocity only when grounded keeps the hop from repeating in
				// midair.
				arcadeBody.velocity.y = 5;
			}
		}
	}

	#endregion

}
