/*
 * Runs at 280 toward a randomly chosen side until it touches that wall, which latches atWall. From
 * then on, each time more than 1.2 seconds have built up, it turns to face the player and counts a
 * tick; IsDone needs four ticks.
 */
using System;
using UnityEngine;

namespace JacoStates
{
	public class ThrowRockState : JacoBaseState, RegularStateMachine.IState
	{

		float timer;

		int times;

		bool atWall;

		Vector3 direction;
		public ThrowRockState (JacoLogic jacolog) : base (jacolog)
		{

		}

		LinearProjectile rock{ get{return jacoLogic.medRock;}}

		public void Run()
		{
			Debug.Log ("throw");
			timer += StateDispatcher.gameLoop.scaledTimeStep;

			if (direction.x > 0)
			{
				if (arcadeBody.touchContacts.right) {
					atWall = true;
				}
			}
			else if (direction.x < 0)
			{
				if (arcadeBody.touchContacts.left) {
					atWall = true;
				}
			}


			if (atWall == false) {
				arcadeBody.velocity.x = direction.x * 280f;
				return;
			}

			// The timer is not reset on reaching the wall, so after a long run the first tick can
			// come right away.
			if (timer > 1.2f) {
				int dir = jacoLogic.GetPlayerDirection ();
				jacoLogic.LookAt (dir);

				timer = 0;
				times++;
			}
		}

		public void Enter()
		{
			timer = 0f;
			times = 0;

			direction.x = UnityEngine.Random.Range (0f, 1f) < 0.5f ? 1 : -1;
			jacoLogic.LookAt ((int)direction.x);
			arcadeBody.velocity.x = direction.x * 280f;

			atWall = false;



		}

		public void Exit()
		{
		}

		public bool IsDone()
		{
			if (times > 3f) {
				return true;
			}
			return false;
		}
	}
}
