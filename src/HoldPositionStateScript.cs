/*
 * Holds the body in place for the last delay added through SetUpDelay, with an optional start
 * animation, landing animation and sound. The stopGravity flag zeroes gravity and velocity as
 * well. If no delays were added, Done is true at once; otherwise it turns true when the
 * accumulated time passes the newest delay. The string "-" marks an animation as absent.
 */
using UnityEngine;
using System.Collections.Generic;

public class HoldPositionStateScript : StateScript, IStateScript
{
	public AudioClip clipToPlay;
	public bool stopGravity;
	public string anime;
	public string groundAnime;
	private List<float> delays;
	private float timer;
	private bool timerDone;

	public HoldPositionStateScript(ArcadeBody ab) : base(ab)
	{
		delays = new List<float>();
		groundAnime = "-";
	}

	/// <summary>
	/// Only the newest delay counts; -1 stands for an empty list.
	/// </summary>
	private float lastDelay
	{
		get
		{
			if (delays.Count > 0)
			{
				return delays[delays.Count - 1];

			}
			return -1;
		}
	}


	public void SetUpDelay(float delay)
	{
		delays.Add(delay);
	}

	private void StopGravity()
	{
		arcadeBody.gravity = 0;
		arcadeBody.velocity.x = 0;
		arcadeBody.velocity.y = 0;
	}

	#region IStateScript

	bool IStateScript.Done()
	{
		if (lastDelay == -1)
		{
			return true;
		}
		return timerDone;
	}

	void IStateScript.Enter()
	{
		if (clipToPlay != null)
		{
			StateDispatcher.audioManager.PlayOneShot(clipToPlay);
		}
		timer = 0;
		timerDone = false;
		if (stopGravity)
		{
			StopGravity();
		}

		if (anime != "-")
		{
			arcadeBody.tk2dSpriteAnimator.Play(anime);
		}
	}

	void IStateScript.Exit()
	{
		// Exit sets gravity to 450 whether or not Enter zeroed it.
		arcadeBody.gravity = 450;
	}

	void IStateScript.Run()
	{
		timer += StateDispatcher.gameLoop.timeStep;

		if (timer > lastDelay)
		{
			timerDone = true;
		}

		// Replays the ground animation on every frame the body is grounded.
		if (arcadeBody.isGrounded && groundAnime != "-")
		{
			arcadeBody.tk2dSpriteAnimator.Play(groundAnime);
		}
	}

	#endregion

}
