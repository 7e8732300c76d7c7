/*
 * Three standalone boss states for a RegularStateMachine; each drives the body through a
 * string-keyed phase switch on every Run call and reports completion through IsDone. They share
 * BirdroBaseState, which reaches the body through the BirdroLogic reference and reads scene
 * points, speeds and delays from that logic. Enter resets each state's phase and counters, so a
 * state can be entered again.
 */
using UnityEngine;
using BirdroStates;
	
namespace BirdroStates{
	public class BirdroBaseState{
		public BirdroLogic logic;
		public ArcadeBody arcadeBody{
			get{
				return logic.arcadeBody;
			}
		}

		public BirdroBaseState(BirdroLogic birdroLogic){
			logic = birdroLogic;
		}
	}

	/// <summary>
	/// Alternates an approach to a random side's dive start with either a Bezier dive through that
	/// side's points or a straight dash at the player; done after four dashes.
	/// </summary>
	public class DiveState: BirdroBaseState, RegularStateMachine.IState{
		float timer;
		string state;
		int side;
		int times;
		int currentDive;

		/// <summary>
		/// Shifts the upper bound of the dive-or-dash roll: +4 after each curve dive and -10 after
		/// each dash.
		/// </summary>
		int chance;

		Vector3 lastPlayerPos;
		float dashSpeed;

		public DiveState(BirdroLogic birdroLog): base(birdroLog){
			
		}

		public void Run(){
			switch(state){
				case "m":
					Vector3 t_pos = arcadeBody.transform.position;
					if(side == 1){
						t_pos = Vector3.MoveTowards(t_pos, logic.stageLocations.leftDive[0].position, StateDispatcher.timeStep * logic.featherTossMoveSpeed);
						if(Vector3.Distance(t_pos, logic.stageLocations.leftDive[0].position) < 10){
							t_pos = logic.stageLocations.leftDive[0].position;
							state = "wait";
							timer = StateDispatcher.fixedElapsedTime;
						}
					}else{
						t_pos = Vector3.MoveTowards(t_pos, logic.stageLocations.rightDive[0].position, StateDispatcher.timeStep * logic.featherTossMoveSpeed);
						if(Vector3.Distance(t_pos, logic.stageLocations.rightDive[0].position) < 10){
							t_pos = logic.stageLocations.rightDive[0].position;
							state = "wait";
							timer = StateDispatcher.fixedElapsedTime;
						}
					}

					arcadeBody.MovePosition(t_pos);
					break;
				case "wait":
					if(StateDispatcher.fixedElapsedTime - timer > 0.09f){
						state = "Dive";
						timer = 0;
						// The player position is taken again at launch, so a dash aims at where
						// the player is after the approach.
						if(currentDive >= 14){
							lastPlayerPos = logic.playerController.transform.position;
						}
					}
					break;
				case "Dive":
					// timer is the curve parameter from 0 to 1. For a dash it only times the
					// phase, so a dash lasts as long as a curve dive whether or not it reaches the
					// player.
					timer += StateDispatcher.timeStep * logic.diveCurveMultiplier;

					t_pos = MoveToPlace(timer);

					arcadeBody.MovePosition(t_pos);

					if(timer >= 1.0f){
						side = Random.Range(0f, 1f) < 0.5f ? 1 : -1;
						state = "m";

						// The int Random.Range excludes its max, and a roll of 14 or more means a
						// dash. Example: chance 0 gives 0..20, a dash on 7 of 21 values. After a
						// dash chance is -10, giving 0..10, so the next dive is a curve; then -6
						// gives 0..14, a dash only on 14.
						currentDive = Random.Range(0, 21 + chance);

						if(currentDive >= 14){
							chance -= 10;
							times++;
							lastPlayerPos = logic.playerController.transform.position;
						}else{
							chance += 4;
							dashSpeed += 30;
						}
					} 
					break;
			}
		}

		public Vector3 MoveToPlace(float timer){
			Vector3 t_pos = arcadeBody.transform.position;
			// currentDive is 0 after Enter, so the first dive is always a curve; side 1 uses
			// leftDive and -1 uses rightDive.
			if(currentDive < 14){
			
				// Find position
				if(side == 1){
					t_pos = logic.GetBezierPoint(logic.stageLocations.leftDive[0].position, logic.stageLocations.leftDive[1].position, logic.stageLocations.leftDive[2].position, timer);
				}else{
					t_pos = logic.GetBezierPoint(logic.stageLocations.rightDive[0].position, logic.stageLocations.rightDive[1].position, logic.stageLocations.rightDive[2].position, timer);
				}
			}else{
				t_pos = Vector3.MoveTowards(t_pos, lastPlayerPos, StateDispatcher.timeStep * dashSpeed);
			}
			return t_pos;
		}

		public void Enter(){
			// Figure out Left or Right
			side = Random.Range(0f, 1f) < 0.5f ? 1 : -1;
			state = "m";
			timer = 0;
			times = 0;
			currentDive = 0;
			arcadeBody.velocity.x = 0.0f;
			arcadeBody.gravity = 0.0f;
			arcadeBody.noCollideTilemap = true;

			chance = 0;
			dashSpeed = logic.diveSpeed;
		}

		public void Exit(){
			arcadeBody.noCollideTilemap = false;
		}

		/// <summary>
		/// times counts only dashes, so this turns true after the fourth.
		/// </summary>
		public bool IsDone(){
			if(times > 3){
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Flies to the top-left (side 1) or top-right (side -1) feather point, waits featherWaitDelay,
	/// counts a toss in Launch, waits half that delay and switches sides; done after four tosses.
	/// </summary>
	public class FeatherTossState:BirdroBaseState, RegularStateMachine.IState{
		string state;
		int times;

		int side;
		float delayer;
		public FeatherTossState(BirdroLogic birdroLog): base(birdroLog){
		}

		public void Run(){
			switch(state){
				case "moveTowardsSpot":
					// Directional Calculator;
					Vector3 t_pos = arcadeBody.transform.position;
					Debug.Log("move");
					if(side == 1){
						t_pos = Vector3.MoveTowards(t_pos, logic.stageLocations.topLeftFeatherAngle.position, StateDispatcher.timeStep * logic.featherTossMoveSpeed);
						if(Vector3.Distance(t_pos, logic.stageLocations.topLeftFeatherAngle.position) < 10){
							t_pos = logic.stageLocations.topLeftFeatherAngle.position;
							state = "waitAbit";
							delayer = StateDispatcher.fixedElapsedTime;
						}
					}else{
						t_pos = Vector3.MoveTowards(t_pos, logic.stageLocations.topRightFeatherAngle.position, StateDispatcher.timeStep * logic.featherTossMoveSpeed);
						if(Vector3.Distance(t_pos, logic.stageLocations.topRightFeatherAngle.position) < 10){
							t_pos = logic.stageLocations.topRightFeatherAngle.position;
							state = "waitAbit";
							delayer = StateDispatcher.fixedElapsedTime;
						}
					}

					arcadeBody.MovePosition(t_pos);
					break;
				case "waitAbit":
					if(StateDispatcher.fixedElapsedTime - delayer > logic.featherWaitDelay){
						state = "Launch";
					}
					break;
				case "Launch":
					float baseA = Random.Range(-120, 120) + logic.feathersSpeed;

					for(int i = 0; i < 3; i++){
					}

					Debug.Log("Launched Projectiles");
					times++;

					state = "wait2";
					delayer = StateDispatcher.fixedElapsedTime;
					break;
				case "wait2":
					if(StateDispatcher.fixedElapsedTime - delayer > logic.featherWaitDelay * 0.5f){
						state = "moveTowardsSpot";
						side *= -1;
					}
					break;
			}
		}

		public void Enter(){
			Debug.Log("set state");

			times = 0;
			arcadeBody.velocity.x = 0.0f;
			arcadeBody.gravity = 0.0f;
			state = "moveTowardsSpot";
			side = Random.Range(0f, 1f) < 0.5f ? 1 : -1;
			delayer = 0;

			arcadeBody.noCollideTilemap = true;
		}

		public void Exit(){
			arcadeBody.noCollideTilemap = false;
		}

		public bool IsDone(){
			if(times > 3f){
				return true;
			}
			return false;
		}
	}

	public class IdleState:BirdroBaseState, RegularStateMachine.IState{
		float timer;
		string state;
		float waitTime;
		public IdleState(BirdroLogic birdroLog): base(birdroLog){
		}

		public void Run(){
			Debug.Log("idle");

			// timer also grows during the approach, but arrival resets it, so the wait counts from
			// the center point.
			timer += StateDispatcher.gameLoop.scaledTimeStep;

			if(state == "m"){
				// Directional Calculator;
				Vector3 t_pos = arcadeBody.transform.position;

				t_pos = Vector3.MoveTowards(t_pos, logic.stageLocations.centerUnleash.position, StateDispatcher.timeStep * logic.featherTossMoveSpeed);
				if(Vector3.Distance(t_pos, logic.stageLocations.centerUnleash.position) < 10){
					state = "wait";
					timer = 0;
					t_pos = logic.stageLocations.centerUnleash.position;
				}

				arcadeBody.MovePosition(t_pos);
			}
		}

		public void Enter(){
			timer = 0;
			state = "m";
			arcadeBody.velocity.x = 0.0f;

			// The int overload gives 0..32: 12 values choose 6, 8 choose 10, and the other 13
			// choose 12.
			float t_r = Random.Range(0, 33);

			if(t_r < 12){
				waitTime = 6;
			}else if(t_r < 20){
				waitTime = 10;
			}else if(t_r < 40){
				waitTime = 12;
			}
		}

		public void Exit(){

		}

		public bool IsDone(){
			if(timer > waitTime){
				return true;
			}
			return false;
		}
	}
}
