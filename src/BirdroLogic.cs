/*
 * Runs a flying boss fight. Start hooks this component into the ArcadeBody's update and damage
 * callbacks, fills the boss life bar while the player is frozen, and registers a feather
 * projectile pool. Once the bar tween completes, each LUpdate runs a StateScriptFMS stack. When
 * that stack empties, ReloadPattern pushes the next attack chunk, built from small sub-state
 * machines whose points come from BirdroStageLocations. TakeDamage and LUpdate share the stunned
 * flag and stunTimer, and a fatal hit knocks the body back, drops loot and schedules the area
 * clear.
 */
using DG.Tweening;
using UnityEngine;

[System.Serializable]
public class BirdroStageLocations{
	public Transform topRightFeatherAngle;

	public Transform [] rightFeatherLandSpots;

	public Transform topLeftFeatherAngle;

	public Transform [] leftFeatherLandSpots;

	public Transform [] rightDive;

	public Transform [] leftDive;

	public Transform centerUnleash;

	public Transform leftHover;
	public Transform rightHover;
}

public class BirdroLogic:MonoBehaviour{
	/// <summary>
	/// Key under which Start registers the feather pool; every shoot sub-state here passes it to
	/// pick that projectile.
	/// </summary>
	const string feathersUniqueId = "feathersId";
	const string skullsUniqueId = "skullsId";

	public BirdroStageLocations stageLocations;

	public float featherTossMoveSpeed;
	public float feathersSpeed;
	public float featherWaitDelay;

	public LinearProjectile feather;

	public float skullSpeed;

	public float diveSpeed;
	public float diveCurveMultiplier;

	public AudioClip voiceClip;

	public ArcadeBody arcadeBody;

	[HideInInspector]
	public PlayerController playerController;
	/// <summary>
	/// Random 1 or -1 from Start, written to the sprite group's x scale to mirror the sprite.
	/// </summary>
	int facing;

	/// <summary>
	/// Life captured in Start; life / startLife sets the bar width (300 at full life) and triggers
	/// the burst below 40% in ReloadPattern.
	/// </summary>
	float startLife;
	public bool stunned;
	/// <summary>
	/// fixedElapsedTime of the last accepted hit; LUpdate ends the stun once more than 0.9 seconds
	/// have passed.
	/// </summary>
	float stunTimer;

	bool bossLifeFilled;

	StateScriptFMS stateMachine;

	int currentPath;

	void Start(){
		// Order matters here: arcadeBody must be fetched before LUpdate and TakeDamage are hooked,
		// and startLife must be read before the bar tween divides by it.
		playerController = FindObjectOfType<PlayerController>();

		arcadeBody = GetComponent<ArcadeBody>();
		arcadeBody.onUpdate += LUpdate;

		// Generating initial facing direction
		facing = Random.Range(0f, 1f) < 0.5f ? 1 : -1;

		arcadeBody.spriteGroup.transform.localScale = new Vector3(facing, 1, 1);

		// Set up take damage, unkillable, no stompable
		arcadeBody.overideTakeDamage += TakeDamage;
		arcadeBody.unkillable = false;
		arcadeBody.noStompable = false;

		BootUpStateMachine();

		StateDispatcher.uiAdapter.bossLife.gameObject.SetActive(true);
		startLife = arcadeBody.life;

		currentPath = 0;

		bossLifeFilled = false;

		arcadeBody.tk2dSpriteAnimator.Play("Intro");
		// The bar starts at zero width and grows to 300 * life / startLife, which is 300 at full
		// life, over 2.7 seconds; its completion callback unfreezes the player and lets LUpdate
		// start the fight.
		StateDispatcher.uiAdapter.bossLife.transform.localScale = new Vector3(0, StateDispatcher.uiAdapter.bossLife.transform.localScale.y);
		StateDispatcher.uiAdapter.bossLife.transform.DOScaleX(300 * (arcadeBody.life / startLife), 2.7f).OnComplete(OnBossLifeFill);

		StateDispatcher.gameLoop.freezePlayer = true;

		// make projectile factories here (boo)
		StateDispatcher.gameLoop.projectileFactory.MakeNewEmployee(feathersUniqueId, 18, feather);
	}

	void OnBossLifeFill(){
		StateDispatcher.gameLoop.freezePlayer = false;
		bossLifeFilled = true;
	}

	void BootUpStateMachine(){
		stateMachine = new StateScriptFMS();
	}

	/// <summary>
	/// Sub-states run last-pushed-first. The dive builders push the curve before the move
	/// to its start point, which needs that order. Here the short idle, then the right dive, then
	/// the left dive run.
	/// </summary>
	void PatternChunk_1(){
		stateMachine.Push(LeftDiveSubState());
		stateMachine.Push(RightDiveSubState());
		stateMachine.Push(HoldPositions(0.3f, "Idle"));
	}

	/// <summary>
	/// Runs a 0.2 second idle, then three dashes at the player, each preceded by its own 0.5 second
	/// hold.
	/// </summary>
	void PatternChunk_2(){
		stateMachine.Push(DashAtPlayerSubState());
		stateMachine.Push(DashAtPlayerSubState());
		stateMachine.Push(DashAtPlayerSubState());
		stateMachine.Push(HoldPositions(0.2f, "Idle"));
	}

	/// <summary>
	/// Pushed in reverse, so shots from the top-left point go out at -145, then -125, then -105, 20
	/// apart, with 0.1 second idles between.
	/// </summary>
	void PatternChunk_3(){
		stateMachine.Push(ShootFromLeft(-105));
		stateMachine.Push(HoldPositions(0.1f, "Idle"));
		stateMachine.Push(ShootFromLeft(-125));
		stateMachine.Push(HoldPositions(0.1f, "Idle"));
		stateMachine.Push(ShootFromLeft(-145));
	}

	/// <summary>
	/// Runs right-side shots at -35, -55 and then -75, each after a move to the top-right point,
	/// and ends with a 0.05 second idle.
	/// </summary>
	void PatternChunk_4(){
		stateMachine.Push(HoldPositions(0.05f, "Idle"));
		stateMachine.Push(ShootFromRight(-75));
		stateMachine.Push(ShootFromRight(-55));
		stateMachine.Push(ShootFromRight(-35));
	}

	/// <summary>
	/// Called from LUpdate when the stack is empty. currentPath 0 to 4 maps to chunks 2, 1, 4, 3
	/// and 2, so the dash chunk comes twice per cycle.
	/// </summary>
	void ReloadPattern(){
		if(currentPath == 0 || currentPath == 4){
			PatternChunk_2();
		}else if(currentPath == 1){
			PatternChunk_1();
		}else if(currentPath == 2){
			PatternChunk_4();
		}else if(currentPath == 3){
			PatternChunk_3();
		}

		// Pushed after the chunk, so the burst runs first. Example: startLife 100 and life 39 give
		// 0.39. The run order is MoveToCenter, then for i from 11 down to 0 a 0.05 second hold and
		// a shot at i * 30 (330, 300, ..., 0), then a 0.1 second idle, then the chunk.
		if(arcadeBody.life / startLife < 0.4f){
			stateMachine.Push(HoldPositions(0.1f, "Idle"));
			float spans = 12;
			float sep = 360 / spans;
			for(int i = 0; i < spans; i++){
				stateMachine.Push(ShootFromCenter(i*sep));
				stateMachine.Push(HoldPositions(0.05f, "-"));
			}
			stateMachine.Push(MoveToCenter());
		}

		currentPath++;
		if(currentPath >= 5){
			currentPath = 0;
		}

		stateMachine.EnterPeekState();
	}

	/// <summary>
	/// dive is pushed first so that the 200-speed move to leftDive[0] runs before the 210-speed
	/// curve through the three leftDive points. RightDiveSubState mirrors this with rightDive and
	/// facing 1.
	/// </summary>
	SubStateScriptFMS LeftDiveSubState(){
		SubStateScriptFMS sm = new SubStateScriptFMS();

		MoveToPositionStateScript moveToStart = new MoveToPositionStateScript(arcadeBody);
		moveToStart.anime = "Idle";
		moveToStart.SetDestination(stageLocations.leftDive[0].position, 200.0f);

		MoveThroughCurveStateScript dive = new MoveThroughCurveStateScript(arcadeBody);
		dive.clipToPlay = voiceClip;
		dive.anime = "Fly";
		dive.SetSpeed(210.0f);
		dive.SetCurve(stageLocations.leftDive[0].position, stageLocations.leftDive[1].position, stageLocations.leftDive[2].position);
		dive.SetFacing(-1);

		sm.Push(dive);
		sm.Push(moveToStart);

		return sm;
	}

	SubStateScriptFMS RightDiveSubState(){
		SubStateScriptFMS sm = new SubStateScriptFMS();

		MoveToPositionStateScript moveToStart = new MoveToPositionStateScript(arcadeBody);
		moveToStart.anime = "Idle";
		moveToStart.SetDestination(stageLocations.rightDive[0].position, 200.0f);

		MoveThroughCurveStateScript dive = new MoveThroughCurveStateScript(arcadeBody);
		dive.clipToPlay = voiceClip;
		dive.anime = "Fly";
		dive.SetSpeed(210.0f);
		dive.SetCurve(stageLocations.rightDive[0].position, stageLocations.rightDive[1].position, stageLocations.rightDive[2].position);
		dive.SetFacing(1);

		sm.Push(dive);
		sm.Push(moveToStart);

		return sm;
	}

	/// <summary>
	/// hold is pushed last, so each dash waits 0.5 seconds on Idle before diving at speed 260
	/// toward the player.
	/// </summary>
	SubStateScriptFMS DashAtPlayerSubState(){
		SubStateScriptFMS sm = new SubStateScriptFMS();

		MoveToPositionStateScript dash = new MoveToPositionStateScript(arcadeBody);
		dash.clipToPlay = voiceClip;
		dash.anime = "Dive";
		dash.TargetThePlayer(260f);

		HoldPositionStateScript hold = new HoldPositionStateScript(arcadeBody);
		hold.anime = "Idle";
		hold.SetUpDelay(0.5f);

		sm.Push(dash);
		sm.Push(hold);

		return sm;
	}

	/// <summary>
	/// Moves to the top-left feather point at speed 300 and then fires one feather at angle, with
	/// feathersSpeed in each component of the speed vector; ShootFromRight does the same from the
	/// top-right point.
	/// </summary>
	SubStateScriptFMS ShootFromLeft(float angle){
		SubStateScriptFMS sm = new SubStateScriptFMS();

		MoveToPositionStateScript move = new MoveToPositionStateScript(arcadeBody);
		move.anime = "Idle";
		move.SetDestination(stageLocations.topLeftFeatherAngle.position, 300.0f);

		ShootTowardsStateScript shoot = new ShootTowardsStateScript(arcadeBody);
		shoot.clipToPlay = voiceClip;
		shoot.anime = "Shoot";
		shoot.SetDirection(angle, Vector3.one*feathersSpeed);
		shoot.SetProjectilePrefab(feathersUniqueId);

		sm.Push(shoot);
		sm.Push(move);

		return sm;
	}

	SubStateScriptFMS ShootFromRight(float angle){
		SubStateScriptFMS sm = new SubStateScriptFMS();

		MoveToPositionStateScript move = new MoveToPositionStateScript(arcadeBody);
		move.anime = "Idle";
		move.SetDestination(stageLocations.topRightFeatherAngle.position, 300.0f);

		ShootTowardsStateScript shoot = new ShootTowardsStateScript(arcadeBody);
		shoot.clipToPlay = voiceClip;
		shoot.anime = "Shoot";
		shoot.SetDirection(angle, Vector3.one*feathersSpeed);
		shoot.SetProjectilePrefab(feathersUniqueId);

		sm.Push(shoot);
		sm.Push(move);

		return sm;
	}

	SubStateScriptFMS MoveToCenter(){
		SubStateScriptFMS sm = new SubStateScriptFMS();

		MoveToPositionStateScript move = new MoveToPositionStateScript(arcadeBody);
		move.anime = "Power";
		move.SetDestination(stageLocations.centerUnleash.position, 400.0f);

		sm.Push(move);

		return sm;
	}

	/// <summary>
	/// Makes no move, so the shot leaves from wherever the body is; ReloadPattern runs MoveToCenter
	/// before these.
	/// </summary>
	SubStateScriptFMS ShootFromCenter(float angle){
		SubStateScriptFMS sm = new SubStateScriptFMS();

		ShootTowardsStateScript shoot = new ShootTowardsStateScript(arcadeBody);
		shoot.clipToPlay = voiceClip;
		shoot.anime = "-";
		shoot.SetDirection(angle, Vector3.one*feathersSpeed);
		shoot.SetProjectilePrefab(feathersUniqueId);

		sm.Push(shoot);

		return sm;
	}

	SubStateScriptFMS HoldPositions(float time, string anime = "Idle"){
		SubStateScriptFMS sm = new SubStateScriptFMS();

		HoldPositionStateScript hold = new HoldPositionStateScript(arcadeBody);
		hold.anime = anime;
		hold.SetUpDelay(time);

		sm.Push(hold);

		return sm;
	}

	public void LUpdate(){
		// The stun lasts 0.9 seconds from the hit that started it. Until it ends, TakeDamage drops
		// hits and the body stays invincible.
		if(stunned){
			if(StateDispatcher.fixedElapsedTime - stunTimer > 0.9f){
				stunned = false;
				arcadeBody.unkillable = false;
				arcadeBody.noStompable = false;
				arcadeBody.invincible = false;
			}
		}

		// Ignore gravity!
		arcadeBody.velocity.y = 0;
		arcadeBody.velocity.x = 0.0f;

		// Nothing runs before the intro tween completes; after that, an empty stack is refilled on
		// the same tick it runs out.
		if(bossLifeFilled){
			stateMachine.Run();
			if(stateMachine.empty){
				ReloadPattern();
			}
		}
	}

	/// <summary>
	/// Returns 1 or -1; Unity's Mathf.Sign returns 1 for zero, so a player at the same x counts as
	/// being to the right.
	/// </summary>
	public int GetPlayerDirection(){
		return (int)Mathf.Sign(playerController.transform.position.x - transform.position.x);
	}

	public float GetPlayerDirectionBase(){
		return playerController.transform.position.x - transform.position.x;
	}

	public void LookAtPlayer(){
		int t_dir = GetPlayerDirection();

		// Change spriteGroup localScale
		arcadeBody.spriteGroup.transform.localScale = new Vector3(t_dir, 1, 1);
	}

	public void LookAt(int face){
		arcadeBody.spriteGroup.transform.localScale = new Vector3(face, 1, 1);
	}

	void OnDead(){
		arcadeBody.tk2dSpriteAnimator.Play("Death");
	}

	/// <summary>
	/// A hit while stunned returns before the sound, the life loss or the bar update, so hits
	/// inside the 0.9 second window cost nothing.
	/// </summary>
	public void TakeDamage(float damage){
		EffectsManager effectsManager = FindObjectOfType<EffectsManager>();
		float prevLife = arcadeBody.life;

		if(stunned){
			return;
		}

		// Play Sound
		StateDispatcher.audioManager.PlayOneShot("EnemyHurt");

		stunTimer = StateDispatcher.fixedElapsedTime;
		arcadeBody.invincible = true;

		arcadeBody.life -= damage;
		stunned = true;
		arcadeBody.unkillable = false;
		arcadeBody.noStompable = false;

		// Example: startLife 100 and life 40 tween the bar to 120 over one second; the clamp keeps
		// overkill from giving a negative width.
		StateDispatcher.uiAdapter.bossLife.transform.DOScaleX(Mathf.Clamp(300 * (arcadeBody.life / startLife), 0, 400), 1.0f);

		if(arcadeBody.life <= 0){
			// BOSS DEAD
			OnDead();

			// Knockback: the offset is negated and applied relative over 0.1 seconds before Kill,
			// so the body moves 25 units horizontally away from the player and 5 down. The int
			// Random.Range excludes 5, so the loot count is 0 to 4.
			Vector3 t_direction = StateDispatcher.gameLoop.playerController.transform.position - transform.position;
			t_direction.x = Mathf.Sign(t_direction.x) * 25;
			t_direction.y = 5;

			StateDispatcher.DropLoot(transform.position, UnityEngine.Random.Range(0, 5), -0.3f);
			arcadeBody.transform.DOLocalMove(-t_direction, 0.1f).SetRelative(true).OnComplete(arcadeBody.Kill);

			StateDispatcher.gameLoop.AddNewGameEvent(0.55f, StateDispatcher.gameModeProvider.ClearArea);
			return;
		}
	}

	/// <summary>
	/// Quadratic Bezier through two linear blends, with t clamped to 0..1. Example: p0 (0,0), p1
	/// (2,4), p2 (4,0) and t 0.5 give Q1 (1,2), Q2 (3,2) and a result of (2,2).
	/// </summary>
	public Vector3 GetBezierPoint(Vector3 p0, Vector3 p1, Vector3 p2, float t){
		t = Mathf.Clamp01(t);
 		float OneMinusT = 1f - t;
 		Vector3 Q1 = OneMinusT * p0 + t * p1;
 		Vector3 Q2 = OneMinusT * p1 + t * p2;
 		return OneMinusT * Q1 + t * Q2;
 	}

 	/// <summary>
 	/// Editor helper run from the component's context menu. Each call creates a new PositionsWidget
 	/// holder and parents only the missing points to it. An array that is null or shorter than 3 is
 	/// replaced whole, so its old entries are dropped from the field.
 	/// </summary>
 	[ContextMenu("Update Stage Location Names")]
	public void UpdateStageLocationNames(){
		GameObject holder = new GameObject("PositionsWidget");
		if(stageLocations.topLeftFeatherAngle == null){
			stageLocations.topLeftFeatherAngle = new GameObject("TopLeftFeatherAngle").transform;
			stageLocations.topLeftFeatherAngle.transform.SetParent(holder.transform);
		}
		if(stageLocations.topRightFeatherAngle == null){
			stageLocations.topRightFeatherAngle = new GameObject("TopRightFeatherAngle").transform;
			stageLocations.topRightFeatherAngle.transform.SetParent(holder.transform);
		}
		if(stageLocations.leftHover == null){
			stageLocations.leftHover = new GameObject("leftHover").transform;
			stageLocations.leftHover.transform.SetParent(holder.transform);
		}
		if(stageLocations.rightHover == null){
			stageLocations.rightHover = new GameObject("rightHover").transform;
			stageLocations.rightHover.transform.SetParent(holder.transform);
		}

		if(stageLocations.centerUnleash == null){
			stageLocations.centerUnleash = new GameObject("CenterUnleash").transform;
			stageLocations.centerUnleash.transform.SetParent(holder.transform);
		}


		if(stageLocations.rightFeatherLandSpots == null || stageLocations.rightFeatherLandSpots.Length < 3){
			stageLocations.rightFeatherLandSpots = new Transform[3];
			stageLocations.rightFeatherLandSpots[0] = new GameObject("RightFeather_1").transform;
			stageLocations.rightFeatherLandSpots[0].transform.SetParent(holder.transform);
			stageLocations.rightFeatherLandSpots[1] = new GameObject("RightFeather_2").transform;
			stageLocations.rightFeatherLandSpots[1].transform.SetParent(holder.transform);
			stageLocations.rightFeatherLandSpots[2] = new GameObject("RightFeather_3").transform;
			stageLocations.rightFeatherLandSpots[2].transform.SetParent(holder.transform);
		}

		if(stageLocations.leftFeatherLandSpots == null || stageLocations.leftFeatherLandSpots.Length < 3){
			stageLocations.leftFeatherLandSpots = new Transform[3];
			stageLocations.leftFeatherLandSpots[0] = new GameObject("LeftFeather_1").transform;
			stageLocations.leftFeatherLandSpots[0].transform.SetParent(holder.transform);
			stageLocations.leftFeatherLandSpots[1] = new GameObject("LeftFeather_2").transform;
			stageLocations.leftFeatherLandSpots[1].transform.SetParent(holder.transform);
			stageLocations.leftFeatherLandSpots[2] = new GameObject("LeftFeather_3").transform;
			stageLocations.leftFeatherLandSpots[2].transform.SetParent(holder.transform);
		}

		if(stageLocations.leftDive == null || stageLocations.leftDive.Length < 3){
			stageLocations.leftDive = new Transform[3];
			stageLocations.leftDive[0] = new GameObject("LeftDiveBegin").transform;
			stageLocations.leftDive[0].transform.SetParent(holder.transform);
			stageLocations.leftDive[1] = new GameObject("LeftDiveWeight").transform;
			stageLocations.leftDive[1].transform.SetParent(holder.transform);
			stageLocations.leftDive[2] = new GameObject("LeftDiveEnd").transform;
			stageLocations.leftDive[2].transform.SetParent(holder.transform);
		}

		if(stageLocations.rightDive == null || stageLocations.rightDive.Length < 3){
			stageLocations.rightDive = new Transform[3];
			stageLocations.rightDive[0] = new GameObject("RightDiveBegin").transform;
			stageLocations.rightDive[0].transform.SetParent(holder.transform);
			stageLocations.rightDive[1] = new GameObject("RightDiveWeight").transform;
			stageLocations.rightDive[1].transform.SetParent(holder.transform);
			stageLocations.rightDive[2] = new GameObject("RightDiveEnd").transform;
			stageLocations.rightDive[2].transform.SetParent(holder.transform);
		}
	}

	/// <summary>
	/// Scene view markers: dive points are drawn as solid cubes joined in order by yellow lines,
	/// which shows the control polygon of each curve. Landing spots and dive arrays are drawn only
	/// when their length is exactly 3.
	/// </summary>
	void OnDrawGizmos(){
		Gizmos.color = Color.red;
		if(stageLocations.topLeftFeatherAngle != null){
			Gizmos.DrawWireCube(stageLocations.topLeftFeatherAngle.position, Vector3.one);
		}
		if(stageLocations.topRightFeatherAngle != null){
			Gizmos.DrawWireCube(stageLocations.topRightFeatherAngle.position, Vector3.one);
		}

		Gizmos.color = Color.cyan;
		if(stageLocations.leftHover != null && stageLocations.rightHover != null){
			Gizmos.DrawWireCube(stageLocations.leftHover.position, Vector3.one);
			Gizmos.DrawWireCube(stageLocations.rightHover.position, Vector3.one);
			Gizmos.DrawLine(stageLocations.leftHover.position, stageLocations.rightHover.position);
		}

		Gizmos.color = Color.black;
		if(stageLocations.centerUnleash != null){
			Gizmos.DrawWireCube(stageLocations.centerUnleash.position, Vector3.one);
		}

		Gizmos.color = Color.magenta;
		if(stageLocations.topRightFeatherAngle != null && stageLocations.rightFeatherLandSpots != null && stageLocations.rightFeatherLandSpots.Length == 3){
			for(int i = 0; i < stageLocations.rightFeatherLandSpots.Length; i++){
				Gizmos.color = Color.blue;
				Gizmos.DrawWireCube(stageLocations.rightFeatherLandSpots[i].position, Vector3.one*0.5f);
				Gizmos.color = Color.green;
				Gizmos.DrawLine(stageLocations.topRightFeatherAngle.position, stageLocations.rightFeatherLandSpots[i].position);
			}
		}

		if(stageLocations.topLeftFeatherAngle != null && stageLocations.leftFeatherLandSpots != null && stageLocations.leftFeatherLandSpots.Length == 3){
			for(int i = 0; i < stageLocations.leftFeatherLandSpots.Length; i++){
				Gizmos.color = Color.blue;
				Gizmos.DrawWireCube(stageLocations.leftFeatherLandSpots[i].position, Vector3.one*0.5f);
				Gizmos.color = Color.green;
				Gizmos.DrawLine(stageLocations.topLeftFeatherAngle.position, stageLocations.leftFeatherLandSpots[i].position);
			}
		}

		if(stageLocations.leftDive != null && stageLocations.leftDive.Length == 3){
			for(int i = 0; i < stageLocations.leftDive.Length; i++){
				Gizmos.color = Color.blue;
				Gizmos.DrawCube(stageLocations.leftDive[i].position, Vector3.one);
				if(i + 1 < stageLocations.leftDive.Length){
					Gizmos.color = Color.yellow;
					Gizmos.DrawLine(stageLocations.leftDive[i].position, stageLocations.leftDive[i+1].position);
				}
			}
		}

		if(stageLocations.rightDive != null && stageLocations.rightDive.Length == 3){
			for(int i = 0; i < stageLocations.rightDive.Length; i++){
				Gizmos.color = Color.blue;
				Gizmos.DrawCube(stageLocations.rightDive[i].position, Vector3.one);
				if(i + 1 < stageLocations.rightDive.Length){
					Gizmos.color = Color.yellow;
					Gizmos.DrawLine(stageLocations.rightDive[i].position, stageLocations.rightDive[i+1].position);
				}
			}
		}
	}
}
