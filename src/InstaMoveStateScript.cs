/*
 * Plays an optional animation and sound, turns the body to a set facing, and keeps it unkillable
 * for a delay. On Exit it moves the body to the destination in one step. The move therefore
 * happens when the stack pops this state, after Done sees the timer pass the delay.
 */
using UnityEngine;

public class InstaMoveStateScript : StateScript, IStateScript
{

	public Vector3 destination;
	public float timer;

	private int facing;


	private float delay;

	public AudioClip clipToPlay;
	public string anime;

	public InstaMoveStateScript(ArcadeBody ab) : base(ab)
	{

	}

	public void SetTeleportParams(Vector3 dest, float _delay, int _facing)
	{
		destination = dest;
		delay = _delay;
		facing = _facing;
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

		if (anime != "-")
		{
			arcadeBody.tk2dSpriteAnimator.Play(anime);
		}

		arcadeBody.ChangeFacing(facing);
		arcadeBody.unkillable = true;

		if (clipToPlay != null)
		{
			StateDispatcher.audioManager.PlayOneShot(clipToPlay);
		}
	}

	void IStateScript.Exit()
	{
		arcadeBody.unkillable = false;
		arcadeBody.MovePosition(destination);
	}

	void IStateScript.Run()
	{
		timer += StateDispatcher.gameLoop.timeStep;
	}
	#endregion

}
