/*
 * A state that does nothing and finishes at once: Enter and Run are empty, and IsDone always
 * returns true.
 */
using System;
using UnityEngine;

namespace JacoStates
{
	public class PatternDecideState : JacoBaseState, RegularStateMachine.IState
	{

		float timer;

		public PatternDecideState (JacoLogic jacolog) : base (jacolog)
		{

		}

		public void Run()
		{
		}

		public void Enter()
		{

		}

		public void Exit()
		{
			float patternDecider = UnityEngine.Random.Range (0f, 1f);
		}

		public bool IsDone()
		{
			return true;
		}
	}
}
