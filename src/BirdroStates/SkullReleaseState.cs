/*
 * Moves the body toward the stage's center point, pauses there, then fires one ring of feather
 * projectiles at a randomly chosen angle step. Run is a small string-keyed phase machine: "m"
 * moves, "wait" holds for 2.5 seconds, and "unl" fires the ring. Enter must run first because it
 * resets the shot count, clears gravity and sets the first phase. IsDone reports true once any
 * projectile has been launched.
 */
using System;
using UnityEngine;

namespace BirdroStates
{
	public class SkullReleaseState : BirdroBaseState, RegularStateMachine.IState
	{
		float timer;
		String state;

		/// <summary>
		/// Counts launched projectiles, and IsDone reads it.
		/// </summary>
		int times;

		/// <summary>
		/// Degrees between shots in the ring, so a smaller step gives a denser ring.
		/// </summary>
		float[] angleIncrements = { 17, 23, 34, 50 };

		public SkullReleaseState(BirdroLogic birdroLog) : base(birdroLog)
		{
		}

		public void Run()
		{
			switch (state)
			{
				case "m":
					{
						Vector3 pos = arcadeBody.transform.position;
						pos = Vector3.MoveTowards(pos, logic.stageLocations.centerUnleash.position, StateDispatcher.timeStep * logic.featherTossMoveSpeed);
						// Within 10 units the body snaps onto the point, and the pause timer
						// restarts from the moment of arrival.
						if (Vector3.Distance(pos, logic.stageLocations.centerUnleash.position) < 10)
						{
							state = "wait";
							timer = StateDispatcher.fixedElapsedTime;
							pos = logic.stageLocations.centerUnleash.position;
						}
						arcadeBody.MovePosition(pos);
					}
					break;
				case "wait":
					{
						if (StateDispatcher.fixedElapsedTime - timer > 2.5f)
						{
							state = "unl";
						}
					}
					break;
				case "unl":
					{
						float angle = 0;
						Vector3 dir = Vector3.zero;
						// The int range excludes Length, so every index is in the array.
						float incr = angleIncrements[UnityEngine.Random.Range(0, angleIncrements.Length)];
						// The check runs before each step, so the last shot lands past 360: a step
						// of 50 fires 8 shots (50 to 400 degrees), and a step of 17 fires 22.
						while (angle < 360)
						{
							angle += incr;
							dir.x = Mathf.Cos(angle * Mathf.Deg2Rad);
							dir.y = Mathf.Sin(angle * Mathf.Deg2Rad);
							LinearProjectile lp = UnityEngine.Object.Instantiate(logic.feather, arcadeBody.transform.position, Quaternion.identity);
							lp.gameObject.SetActive(true);
							lp.speed = 1;
							lp.Launch(arcadeBody.transform.position, dir * logic.skullSpeed);

							state = "despas";
							times++;
						}
					}
					break;

			}

		}
		public void Enter()
		{
			times = 0;
			arcadeBody.gravity = 0;
			timer = StateDispatcher.fixedElapsedTime;
			arcadeBody.velocity.x = 0;
			state = "m";
			arcadeBody.noCollideTilemap = true;
		}
		public void Exit()
		{
			arcadeBody.noCollideTilemap = false;
		}

		public bool IsDone()
		{
			if (times > 0)
			{
				return true;
			}

			return false;
		}
	}
}
