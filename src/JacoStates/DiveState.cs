/*
 * Repeated dive attack. With gravity off, the body flies to the first center hook, pauses 0.8
 * seconds, then launches in a straight line at the player at speed 300. After landing it waits 0.2
 * seconds before the next cycle. The string field state tracks the phase, times counts finished
 * cycles, and Exit restores gravity to 450.
 */
using UnityEngine;

namespace JacoStates
{
	public class DiveState : JacoBaseState, RegularStateMachine.IState
	{

		float timer;

		int times;

		Vector3 direction;

		string state;
		public DiveState (JacoLogic jacolog) : base (jacolog)
		{

		}

		GameObject centerHook{ get{return jacoLogic.centerHooks [0].gameObject;}}

		public void Run()
		{

			timer += StateDispatcher.gameLoop.scaledTimeStep;

			if (state == "moveTowards") {
				arcadeBody.velocity.x = 0;
				arcadeBody.velocity.y = 0;
				Vector3 position = arcadeBody.transform.position;
				position = Vector3.MoveTowards (position, centerHook.transform.position, StateDispatcher.gameLoop.scaledTimeStep * 500);
				arcadeBody.MovePosition (position);
			
				// Being within 3 units of the hook counts as arrived.
				if (Vector3.Distance (position, centerHook.transform.position) < 3) {
					state = "d_attack";
					timer = 0;
				}
			} else if (state == "d_attack") {
				if (timer > 0.8f) {
					// The aim is fixed once here. For example, a normalized (0.6, -0.8) gives a
					// velocity of (180, -240) for the whole flight.
					direction = (jacoLogic.playerController.transform.position - jacoLogic.transform.position).normalized;
					arcadeBody.velocity.x = direction.x * 300f;
					arcadeBody.velocity.y = direction.y * 300f;
					state = "attack";
					timer = 0;
				}
			} else if (state == "attack") {
				arcadeBody.velocity.x = direction.x * 300f;
				arcadeBody.velocity.y = direction.y * 300f;
				if (arcadeBody.touchContacts.down) {
					state = "grounded";
					timer = 0;
				}
			} else if (state == "grounded")
			{
				if (timer > 0.2f) {
					state = "moveTowards";
					times++;
				}
			}
		}

		public void Enter()
		{
			timer = 0f;
			arcadeBody.velocity.x = 0;
			arcadeBody.velocity.y = 0f;
			times = 0;
			state = "moveTowards";
			arcadeBody.gravity = 0f;
		}

		public void Exit()
		{
			arcadeBody.gravity = 450f;
		}

		public bool IsDone()
		{
			// Done after four cycles, since times must exceed 3.
			if (times > 3f) {
				return true;
			}
			return false;
		}
	}
}
