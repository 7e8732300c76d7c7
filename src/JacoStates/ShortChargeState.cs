/*
 * Short hopping charge. Each time it is on the ground it faces the player, waits 0.5 seconds, then
 * leaps toward them at 280 across and 250 up. Landing stops horizontal motion, and once more than
 * 0.6 seconds have passed since the leap it counts one hop; IsDone needs four hops.
 */
using UnityEngine;

namespace JacoStates
{
	public class ShortChargeState : JacoBaseState, RegularStateMachine.IState
	{

		float timer;

		int times;

		Vector3 direction;

		string state;
		public ShortChargeState (JacoLogic jacolog) : base (jacolog)
		{
			direction = Vector3.zero;
		}

		public void Run()
		{

			timer += StateDispatcher.gameLoop.scaledTimeStep;
			Debug.Log ("short");
			switch (state) 
			{
			case "idle":
				if (jacoLogic.arcadeBody.touchContacts.down)
				{
					direction.x = jacoLogic.GetPlayerDirection ();
					jacoLogic.LookAtPlayer ();
					state = "d_attack";
					timer = 0;
				}
				break;

			case "d_attack":
				if (timer > 0.5f) {
					arcadeBody.velocity.x = direction.x * 280f;
					arcadeBody.velocity.y = 250f;
					timer = 0;
					state = "attack";
				}
				break;
			case "attack":
				arcadeBody.velocity.x = direction.x * 280f;
				// Within 64 units of the player horizontally, an extra downward pull of twice
				// gravity per step makes the leap come down sooner.
				if (Mathf.Abs (jacoLogic.GetPlayerDirectionBase ()) < 64f)
				{
					arcadeBody.velocity.y -= arcadeBody.gravity * 2 * StateDispatcher.scaledtimeStep;
				}

				if (arcadeBody.touchContacts.down) {
					
					arcadeBody.velocity.x = 0;
					if (timer > 0.6f) {
						times++;
						state = "idle";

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
			if (times > 3) {
				return true;
			}
			return false;
		}
	}
}
