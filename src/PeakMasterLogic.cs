/*
 * Runs a teleporting boss on an ArcadeBody. Start hooks LUpdate and TakeDamage into the body,
 * hides the swipe boxes and beam caps, registers the blast projectile pool, loads the first
 * pattern and tweens the boss life bar in while the player is frozen; OnBossLifeFill then
 * unfreezes the player and lets LUpdate start the pattern. When the state machine empties,
 * ReloadPattern pushes the next chunk of small sub-machines, chosen by a counter that cycles
 * through six steps, and adds a beam attack at low life. TakeDamage keeps a 0.9 second stun
 * window, shrinks the life bar and plays the death sequence at zero life.
 */
using UnityEngine;
using DG.Tweening;

public class PeakMasterLogic : MonoBehaviour
{
	/// <summary>
	/// Key under which the blast projectile is registered with the projectile factory and later
	/// requested by ShootAt.
	/// </summary>
	const string uniqueId = "peakmasterid";

	public PeakMasteStageLocations stageLocations;

	public LinearProjectile peakMasterBlast;


	public BoxCollisionMask firstSwipe;
	public BoxCollisionMask secondSwipe;
	public BoxCollisionMask lastSwipe;

	/// <summary>
	/// Renderer for the special beam; BeamBlast hands it, together with this object, to the beam
	/// state.
	/// </summary>
	public LineRenderer beamBlast;
	public GameObject beamStartCap;
	public GameObject beamEndCap;

	public ArcadeBody arcadeBody;

	[HideInInspector]
	public PlayerController playerController;
	public AudioClip voiceClip;

	int facing;

	float startLife;

	public bool stunned;

	float stunTimer;

	bool beamBegin;

	/// <summary>
	/// Index of the next pattern chunk, 0 to 5; ReloadPattern advances it and wraps it.
	/// </summary>
	int currentPath;


	StateScriptFMS stateMachine;

	bool bossLifeFilled;

	void Start()
	{
		beamStartCap.SetActive (false);
		beamEndCap.SetActive (false);

		playerController = FindObjectOfType<PlayerController>();
		arcadeBody = GetComponent<ArcadeBody>();
        arcadeBody.onUpdate += LUpdate;
		// The starting facing is a coin flip.
		facing = Random.Range (0f, 1f) < 0.5f ? 1 : -1;
		arcadeBody.spriteGroup.transform.localScale = new Vector3(facing, 1f, 1f);

		arcadeBody.overideTakeDamage += TakeDamage;

		arcadeBody.unkillable = false;
		arcadeBody.noStompable = false;

		currentPath = 0;
		// The first pattern is loaded here, but LUpdate does not run it until the intro life bar
		// fill completes.
		BootUpStateMachine ();

		firstSwipe.gameObject.SetActive (false);
		secondSwipe.gameObject.SetActive (false);
		lastSwipe.gameObject.SetActive (false);

		StateDispatcher.uiAdapter.bossLife.gameObject.SetActive (true);
		startLife = arcadeBody.life;

		bossLifeFilled = false;

		arcadeBody.tk2dSpriteAnimator.Play ("Intro");
		StateDispatcher.uiAdapter.bossLife.transform.localScale = new Vector3 (0f, StateDispatcher.uiAdapter.bossLife.transform.localScale.y);
		StateDispatcher.uiAdapter.bossLife.transform.DOScaleX (300f * (arcadeBody.life / startLife), 2.7f).OnComplete (OnBossLifeFill);

		StateDispatcher.gameLoop.freezePlayer = true;

		// Registers a pool of 20 blasts under uniqueId; the shoot states refer to it only by that
		// key.
		StateDispatcher.gameLoop.projectileFactory.MakeNewEmployee (uniqueId, 20, peakMasterBlast);
	}

	void OnBossLifeFill()
	{
		StateDispatcher.gameLoop.freezePlayer = false;
		bossLifeFilled = true;
	}

	void BootUpStateMachine()
	{
		stateMachine = new StateScriptFMS ();

		ReloadPattern ();
	}

	/// <summary>
	/// Single-state sub-machine that teleports to the left corner with facing -1; InstaMoveRight
	/// mirrors it.
	/// </summary>
	SubStateScriptFMS InstaMoveLeft()
	{
		SubStateScriptFMS ss = new SubStateScriptFMS ();
		InstaMoveStateScript move = new InstaMoveStateScript (arcadeBody);

		move.clipToPlay = voiceClip;

		move.SetTeleportParams (stageLocations.leftCorner.position,0.3f,-1);
		move.anime = "Teleport";
		ss.Push (move);
		return ss;
	}

	SubStateScriptFMS InstaMoveRight()
	{
		SubStateScriptFMS ss = new SubStateScriptFMS ();
		InstaMoveStateScript move = new InstaMoveStateScript (arcadeBody);

		move.clipToPlay = voiceClip;

		move.SetTeleportParams (stageLocations.rightCorner.position,0.3f,1);
		move.anime = "Teleport";
		ss.Push (move);
		return ss;
	}


	/// <summary>
	/// Single-state dash to the right corner at speed 210; DashLeft mirrors it.
	/// </summary>
	SubStateScriptFMS DashRight()
	{
		SubStateScriptFMS ss = new SubStateScriptFMS ();
		MoveToPositionStateScript move = new MoveToPositionStateScript (arcadeBody);

		move.clipToPlay = voiceClip;

		move.SetDestination (stageLocations.rightCorner.position, 210f);
		move.anime = "Dash";
		ss.Push (move);
		return ss;
	}

	SubStateScriptFMS DashLeft()
	{
		SubStateScriptFMS ss = new SubStateScriptFMS ();
		MoveToPositionStateScript move = new MoveToPositionStateScript (arcadeBody);

		move.clipToPlay = voiceClip;

		move.SetDestination (stageLocations.leftCorner.position, 210f);
		move.anime = "Dash";
		ss.Push (move);
		return ss;
	}

	/// <summary>
	/// Pause of the given length; the short holds between shots use the Shoot animation.
	/// </summary>
	SubStateScriptFMS HoldPosition(float delay, string anime = "Idle")
	{
		SubStateScriptFMS ss = new SubStateScriptFMS ();
		HoldPositionStateScript hold = new HoldPositionStateScript (arcadeBody);
		hold.SetUpDelay (delay);
		hold.anime = anime;
		ss.Push (hold);

		return ss;
	}

	/// <summary>
	/// Fires one blast at the given angle from the pooled projectile; the anime value is passed as
	/// it stands.
	/// </summary>
	SubStateScriptFMS ShootAt(float angle)
	{
		SubStateScriptFMS ss = new SubStateScriptFMS ();
		ShootTowardsStateScript shoot = new ShootTowardsStateScript (arcadeBody);

		shoot.clipToPlay = voiceClip;

		shoot.SetDirection (angle, Vector3.one * 160f);
		shoot.SetProjectilePrefab (uniqueId);
		shoot.anime = "-";
		ss.Push (shoot);

		return ss;
	}

	/// <summary>
	/// Beam positions: the stage center, then three points at height 250, one above center, one 400
	/// to its left and one 360 to its right.
	/// </summary>
	SubStateScriptFMS BeamBlast()
	{
		SubStateScriptFMS ss = new SubStateScriptFMS ();
		PeakSpecialBeamStateScript shoot = new PeakSpecialBeamStateScript (arcadeBody);
		shoot.peakMaster = this;

		Vector3[] posList = new Vector3[4] { stageLocations.center.position,
											 new Vector3(stageLocations.center.position.x,250f,0f),
											new Vector3(stageLocations.center.position.x-400f,250f,0f),
											new Vector3(stageLocations.center.position.x+360f,250f)};


		shoot.SetUpPositions (posList, stageLocations.center.position);
		shoot.beamBlast = beamBlast;
		ss.Push (shoot);

		return ss;
	}

	/// <summary>
	/// Play order: teleport left, dash right, 0.4 second pause, teleport left.
	/// </summary>
	void PatternChunk_1()
	{
		stateMachine.Push (InstaMoveLeft());
		stateMachine.Push (DashRight());
		stateMachine.Push (HoldPosition(0.4f));
		stateMachine.Push (InstaMoveLeft ());
	}


	void PatternChunk_2()
	{
		stateMachine.Push (DashRight());
		stateMachine.Push (HoldPosition(0.7f));
		stateMachine.Push (InstaMoveLeft ());
		stateMachine.Push (InstaMoveRight());
		stateMachine.Push (InstaMoveRight());
		stateMachine.Push (InstaMoveLeft ());
	}

	void PatternChunk_3()
	{
		stateMachine.Push (HoldPosition(0.4f));
		stateMachine.Push (DashLeft ());
		stateMachine.Push (InstaMoveRight());
		stateMachine.Push (InstaMoveLeft ());
		stateMachine.Push (InstaMoveLeft());
		stateMachine.Push (InstaMoveRight ());
		stateMachine.Push (InstaMoveLeft());

	}

	void PatternChunk_4()
	{
		stateMachine.Push (InstaMoveLeft ());
		stateMachine.Push (InstaMoveRight());
		stateMachine.Push (InstaMoveLeft());
		stateMachine.Push (InstaMoveLeft());
		stateMachine.Push (InstaMoveRight());
		stateMachine.Push (InstaMoveLeft());
		stateMachine.Push (InstaMoveRight());
		stateMachine.Push (InstaMoveLeft());
	}

	/// <summary>
	/// Play order: teleport right, a 0.1 second shooting pose, then shots at 135, 165, 180 and 195
	/// degrees.
	/// </summary>
	void PatternChunk_5()
	{
		stateMachine.Push (ShootAt(195f));
		stateMachine.Push (ShootAt(180f));
		stateMachine.Push (ShootAt(165f));
		stateMachine.Push (ShootAt(135f));
		stateMachine.Push (HoldPosition(0.1f, "Shoot"));
		stateMachine.Push (InstaMoveRight ());
	}

	/// <summary>
	/// Play order: pose, shot at 135, pose, shot at 165, pose, shot at 195, then a 1.4 second idle.
	/// </summary>
	void PatternChunk_6()
	{
		stateMachine.Push (HoldPosition(1.4f,"Idle"));
		stateMachine.Push (ShootAt(195f));
		stateMachine.Push (HoldPosition(0.1f, "Shoot"));
		stateMachine.Push (ShootAt(165f));
		stateMachine.Push (HoldPosition(0.1f, "Shoot"));
		stateMachine.Push (ShootAt(135f));
		stateMachine.Push (HoldPosition(0.1f, "Shoot"));
	}

	/// <summary>
	/// Chooses the next chunk from currentPath. Path 0 always gives chunk 1, and path 1 splits
	/// chunks 2 and 3 evenly. Path 2 gives chunk 4 one time in five and chunk 3 otherwise, while
	/// path 3 gives chunk 4 four times in five and chunk 2 otherwise. Paths 4 and 5 give the
	/// shooting chunks. After path 5 the counter wraps to 0, so one full loop takes six refills.
	/// </summary>
	void ReloadPattern()
	{
		if (currentPath == 0) {
			PatternChunk_1 ();
		} else if (currentPath == 1) {
			if (UnityEngine.Random.Range (0f, 1f) < 0.5f) {
				PatternChunk_2 ();
			} else {
				PatternChunk_3 ();
			}
		} 
		else if (currentPath == 2) 
		{
			if (UnityEngine.Random.Range (0f, 1f) < 0.2f) {
				PatternChunk_4 ();
			} else {
				PatternChunk_3 ();
			}
		}
		else if (currentPath == 3) 
		{
			if (UnityEngine.Random.Range (0f, 1f) < 0.8f) {
				PatternChunk_4 ();
			} else {
				PatternChunk_2 ();
			}
		}
		else if (currentPath == 4) 
		{
			PatternChunk_5 ();
		}
		else if (currentPath == 5) 
		{
			PatternChunk_6 ();
		}
		
		// The beam is pushed after the chunk, so the machine, which pops last-pushed first, runs it
		// before the chunk; it repeats every loop once life is under 40%.
		if (arcadeBody.life / startLife < 0.4f) {
			stateMachine.Push (BeamBlast());
		}
		stateMachine.EnterPeekState ();

		currentPath++;
		if (currentPath >= 6) {
			currentPath = 0;
		}
	}

	/// <summary>
	/// Called from the body's update event. It clears the stun after 0.9 seconds and runs the
	/// pattern only after the intro and while life is above zero. When the machine is empty it
	/// refills it.
	/// </summary>
	public void LUpdate()
	{
		if(stunned && StateDispatcher.fixedElapsedTime - stunTimer > 0.9f)
		{
			stunned = false;
			arcadeBody.unkillable = false;
			arcadeBody.noStompable = false;
			arcadeBody.invincible = false;
		}
		if(bossLifeFilled && arcadeBody.life > 0)
		{
			stateMachine.Run ();
			if (stateMachine.empty)
			{
				ReloadPattern ();
			}
		}
		// Stage hazard: while the player is below height 290, the player takes damage on every
		// update, whatever the boss is doing.
		if (StateDispatcher.gameLoop.playerController.transform.position.y < 290f) {
			StateDispatcher.gameLoop.playerController.TakeDamage (arcadeBody);
		}
	}

	public int GetPlayerDirection()
	{
		return (int)Mathf.Sign (playerController.transform.position.x - transform.position.x);
	}

	public float GetPlayerDirectionBase()
	{
		return playerController.transform.position.x - transform.position.x;
	}

	public void LookAtPlayer()
	{
		int dir = GetPlayerDirection ();
		arcadeBody.spriteGroup.transform.localScale = new Vector3(dir,1f,1f);
		// Unlike LookAt, this also updates the body's facing value.
		arcadeBody.facing = dir;

	}

	public void LookAt(int face)
	{
		arcadeBody.spriteGroup.transform.localScale = new Vector3(face,1f,1f);
	}

	void OnDead()
	{
		arcadeBody.tk2dSpriteAnimator.Play ("Death");
	}

	/// <summary>
	/// A hit while stunned is ignored outright. Any other hit makes the body invincible until
	/// LUpdate clears the stun 0.9 seconds later.
	/// </summary>
	public void TakeDamage(float damage)
	{

		EffectsManager effectMan = FindObjectOfType<EffectsManager> ();
		float beforeDamageLife = arcadeBody.life;

		if (stunned) {
			return;
		}
		StateDispatcher.audioManager.PlayOneShot ("EnemyHurt");

		stunTimer = StateDispatcher.fixedElapsedTime;

		arcadeBody.invincible = true;

		arcadeBody.life -= damage;

		stunned = true;
		arcadeBody.unkillable = false;
		arcadeBody.noStompable = false;
		// The bar width is 300 times the life fraction, reached over a 1 second tween; for
		// example, startLife 200 and life 50 give 75.
		StateDispatcher.uiAdapter.bossLife.transform.DOScaleX (Mathf.Clamp(300f * (arcadeBody.life / startLife),0,400)	, 1f);

		if (arcadeBody.life <= 0)
		{
			OnDead ();
			// Knockback away from the player: 25 sideways and 5 up, negated and applied as a
			// relative move over 0.3 seconds before Kill.
			Vector3 blownAway = (StateDispatcher.gameLoop.playerController.transform.position - transform.position);
			blownAway.x = Mathf.Sign (blownAway.x) * 25f;
			blownAway.y = 5f;

			StateDispatcher.DropLoot (transform.position, Random.Range (0, 5), -0.3f);

			arcadeBody.transform.DOLocalMove (-blownAway, 0.3f).SetRelative(true).OnComplete(arcadeBody.Kill);

			// Area clear is scheduled 0.55 seconds after the killing hit.
			StateDispatcher.gameLoop.AddNewGameEvent (0.55f, StateDispatcher.gameModeProvider.ClearArea);
		}
	}

	/// <summary>
	/// Editor aid that draws lines from the right corner to each of the four leftShots, then red
	/// lines to the four rightShots. A set is skipped unless it has exactly four entries.
	/// </summary>
	public void OnDrawGizmos()
	{
		if (stageLocations != null) {
			if (stageLocations.rightCorner != null && stageLocations.leftShots != null && stageLocations.leftShots.Length == 4)
				for (int i = 0; i < 4; ++i) {
					Gizmos.DrawLine (stageLocations.rightCorner.position, stageLocations.leftShots [i].position);
				}
			Gizmos.color = Color.red;
			if (stageLocations.rightCorner != null && stageLocations.rightShots != null && stageLocations.rightShots.Length == 4)
				for (int i = 0; i < 4; ++i) {
					Gizmos.DrawLine (stageLocations.rightCorner.position, stageLocations.rightShots [i].position);
				}
		}
	}
}

/// <summary>
/// Scene anchors for the boss: corners for teleports and dashes, and the center for the beam. The
/// shot targets are drawn here only as gizmos.
/// </summary>
[System.Serializable]
public class PeakMasteStageLocations
{
	public Transform leftCorner;
	public Transform rightCorner;
	public Transform[] rightShots;
	public Transform[] leftShots;
	public Transform center;
}
