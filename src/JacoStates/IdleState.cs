/*
 * Standing pause: Enter stops horizontal movement, Run adds up scaled time, and IsDone reports
 * true once more than one second has passed.
 */
using UnityEngine;

namespace JacoStates
{
	public class IdleState : JacoBaseState, RegularStateMachine.IState
	{

		float timer;

		public IdleState (JacoLogic jacolog) : base (jacolog)
		{
		
		}

		public void Run()
		{
			Debug.Log ("idle");
			timer += StateDispatcher.gameLoop.scaledTimeStep;
		}

		public void Enter()
		{
			timer = 0f;
			arcadeBody.velocity.x = 0;
		}

		public void Exit()
		{
		}

		public bool IsDone()
		{
			if (timer > 1f) {
				return true;
			}
			return false;
		}
	}
}
