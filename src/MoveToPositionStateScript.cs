/*
 * Moves the body to a destination in one of three modes: straight at a fixed speed, by
 * interpolating toward the player's position read at Enter, or by physics velocity proportional to
 * the remaining horizontal distance. SetDestination or TargetThePlayer, UsePhysics and the public
 * flags must be set before Enter. Enter resolves the target, optionally offsets it from the
 * current position, faces the body, and zeroes gravity in the non-physics modes. Done also moves
 * the body, because it snaps it onto the target once it is close enough.
 */
using UnityEngine;

public class MoveToPositionStateScript : StateScript, IStateScript
{

	public AudioClip clipToPlay;

	public Vector3 destination;
	public Vector3 startPos;
	public float timer;
	public float speed;

	public bool targetPlayer;
	public string anime;

	public float tofacing;
	public bool useFacing;

	/// <summary>
	/// The destination is an offset from where the body stands at Enter.
	/// </summary>
	public bool fromCurrentPosition;

	private bool usePhysics;

	public MoveToPositionStateScript(ArcadeBody ab) : base(ab)
	{

	}

	public void SetDestination(Vector3 dest, float spd)
	{
		destination = dest;
		speed = spd;
	}

	public void TargetThePlayer(float spd)
	{
		targetPlayer = true;
		speed = spd;
	}

	public void UsePhysics()
	{
		usePhysics = true;
	}

	private void GetPlayerLocation()
	{
		destination = StateDispatcher.gameLoop.playerController.transform.position;
	}


	private int GetPlayerDirection()
	{
		return (int)Mathf.Sign(StateDispatcher.gameLoop.playerController.transform.position.x - arcadeBody.transform.position.x);
	}

	private void LookAtPlayer()
	{
		int facing = GetPlayerDirection();
		arcadeBody.spriteGroup.transform.localScale = new Vector3(facing, 1, 1);
		arcadeBody.facing = facing;
	}

	private void SetFacing()
	{
		// A tofacing of 1 flips the sprite horizontally; any other value clears the flip.
		if (tofacing == 1)
		{
			arcadeBody.tk2dSpriteAnimator.Sprite.FlipX = true;
		}
		else
		{
			arcadeBody.tk2dSpriteAnimator.Sprite.FlipX = false;
		}
	}

	#region IStateScript
	bool IStateScript.Done()
	{

		if (usePhysics)
		{
			// Physics mode compares only x, with a threshold of 3 units.
			if (Mathf.Abs(arcadeBody.transform.position.x - destination.x) < 3)
			{
				arcadeBody.MovePosition(destination);
				return true;
			}
		}
		else
		{
			// Player targeting ends once the lerp parameter passes 1; Vector3.Lerp clamps, so the
			// body is already on the target by then.
			if (targetPlayer && timer > 1f)
			{
				return true;
			}
			// Within 8 units the body is snapped exactly onto the destination.
			if (Vector3.Distance(arcadeBody.transform.position, destination) < 8)
			{
				arcadeBody.MovePosition(destination);
				return true;
			}
		}

		return false;

	}

	void IStateScript.Enter()
	{
		if (useFacing)
		{
			SetFacing();
		}
		else
		{
			LookAtPlayer();
		}

		if (targetPlayer)
		{
			GetPlayerLocation();
			startPos = arcadeBody.transform.position;
		}

		if (fromCurrentPosition)
		{
			// Turns the configured destination into an offset from where the body stands now.
			destination += arcadeBody.transform.position;
		}

		if (!usePhysics)
		{
			arcadeBody.gravity = 0;
			arcadeBody.velocity.x = 0;
			arcadeBody.velocity.y = 0;
		}

		timer = 0;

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
		if (!usePhysics)
		{
			// Restores gravity to 450 only in the modes where Enter zeroed it.
			arcadeBody.gravity = 450;
		}
	}

	void IStateScript.Run()
	{
		if (usePhysics)
		{
			float offsetX = destination.x - arcadeBody.transform.position.x;
			// Velocity scales with distance, so the approach slows near the target: 50 units away
			// with speed 2 gives 100 per second.
			arcadeBody.velocity.x = offsetX * speed;
		}
		else
		{
			Vector3 pos = arcadeBody.transform.position;
			if (targetPlayer)
			{
				// The parameter grows by speed over the start-to-target distance: speed 300 over
				// 150 units finishes in half a second.
				timer += StateDispatcher.timeStep * speed / Vector3.Distance(startPos, destination);
				pos = Vector3.Lerp(startPos, destination, timer);

			}
			else
			{
				pos = Vector3.MoveTowards(pos, destination, speed * StateDispatcher.gameLoop.timeStep);
			}

			arcadeBody.MovePosition(pos);

		}

	}
	#endregion
}
