/*
 * Wall-to-wall bouncing charge. On the ground the body faces the player, then hops toward a
 * randomly chosen side until it touches that wall. It turns around, steps one unit off the wall,
 * waits 0.2 seconds and bounces across the stage: a first jump of 370, then 300 on every landing.
 * Reaching the far wall returns it to idle and counts one crossing; IsDone needs five crossings.
 */
using System;
using UnityEngine;

namespace JacoStates
{
	public class LongChargeState : JacoBaseState, RegularStateMachine.IState
	{

		float timer;

		int times;

		Vector3 direction;

		string state;
		public LongChargeState (JacoLogic jacolog) : base (jacolog)
		{
			direction = Vector3.zero;
		}

		public void Run()
		{

			timer += StateDispatcher.gameLoop.scaledTimeStep;

			switch (state) 
			{
			case "idle":
				if (jacoLogic.arcadeBody.touchContacts.down)
				{
					// The body faces the player only while it waits; after 0.2 seconds a coin flip
					// replaces that direction. The timer is not reset on the return from attack,
					// so later waits are counted from the last jump.
					direction.x = jacoLogic.GetPlayerDirection ();
					jacoLogic.LookAtPlayer ();
					if (timer > 0.2f) {

						direction.x = UnityEngine.Random.Range (0f, 1f) < 0.5f ? 1 : -1;
						jacoLogic.LookAt ((int)direction.x);
						state = "headToSide";
						arcadeBody.velocity.x = direction.x * 120f;
						arcadeBody.velocity.y = 190f;
					}
				}
				break;
			
			case "headToSide":
				arcadeBody.velocity.x = direction.x * 120f;
				if (direction.x < 0)
				{
					if (arcadeBody.touchContacts.left) {
						state = "d_attack";
						timer = 0f;
						arcadeBody.velocity.x = 0f;
						direction.x = 1;
						arcadeBody.MovePosition (arcadeBody.transform.position + Vector3.right);
					}
				}
				else if (direction.x > 0)
				{
					if (arcadeBody.touchContacts.right) {
						state = "d_attack";
						timer = 0f;
						arcadeBody.velocity.x = 0f;
						direction.x = -1;
						arcadeBody.MovePosition (arcadeBody.transform.position + Vector3.right * -1);
					}
				}
				jacoLogic.LookAt ((int)direction.x);
				break;

			case "d_attack":
				if (timer > 0.2f) {
					arcadeBody.velocity.x = direction.x * 80f;
					arcadeBody.velocity.y = 370f;
					timer = 0;
					state = "attack";
				}
				break;
			case "attack":
				arcadeBody.velocity.x = direction.x * 80f;
				if (arcadeBody.touchContacts.down) {
					arcadeBody.velocity.y = 300f;

					// A crossing ends only while the body is grounded and against the wall ahead,
					// and more than 0.02 seconds after the first jump.
					if (direction.x < 0) {
						if (arcadeBody.touchContacts.left) {
							arcadeBody.velocity.x = 0;
							if (timer > 0.02f) {
								times++;
								state = "idle";
								arcadeBody.MovePosition (arcadeBody.transform.position + Vector3.right);
							}
						}
					} 
					else if (direction.x > 0) {
						if (arcadeBody.touchContacts.right) {
							arcadeBody.velocity.x = 0;
							if (timer > 0.02f) {
								times++;
								state = "idle";
								arcadeBody.MovePosition (arcadeBody.transform.position + Vector3.right * -1);
							}
						}
					}

				}
				break;
			}
		}

		public void Enter()
		{
			timer = 0f;
			state = "idle";
			times = 0;
			direction.x = 0;
		}

		public void Exit()
		{
		}

		public bool IsDone()
		{
			if (times > 4) {
				return true;
			}
			return false;
		}
	}
}
