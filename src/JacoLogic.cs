/*
 * Drives a boss enemy on an ArcadeBody. Start hooks LUpdate into the body's update and TakeDamage
 * into its damage override, then tweens the boss life bar in over 2.7 seconds while the player is
 * frozen. Once that tween completes, LUpdate runs a stack-based state machine on every update and
 * refills it through ReloadPattern whenever it empties, so the attack pattern loops. TakeDamage
 * opens a stun window that keeps the body invincible until LUpdate sees stunTime elapse, rescales
 * the life bar and plays the death sequence at zero life.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using JacoStates;


public class JacoLogic : MonoBehaviour
{
	public float walkSpeed;
	public float toEdgeSpeed;
	public float stompSpeed;
	public float stompHeight;
	public ArcadeBody arcadeBody;
	/// <summary>
	/// Anchor points for the air dive. AirDiveSubFMS picks one at random, so the list must hold at
	/// least one entry.
	/// </summary>
	public List<Transform> centerHooks;
	public Transform stageLeftLimit;
	public Transform stageRightLimit;
	/// <summary>
	/// Hit box for the punch; it is hidden in Start and handed to each jab state.
	/// </summary>
	public BoxCollisionMask jabBox;

	[HideInInspector]
	public PlayerController playerController;
	public AudioClip voiceClip;

	public LinearProjectile medRock;

	public float sideToSideTime;

	bool secondPhase;

	int facing;
	float timer;

	string lastState;

	float moveDirection;

	/// <summary>
	/// Seconds the boss stays invincible after a hit; a tenth of this value is also the length of
	/// the life bar tween.
	/// </summary>
	public float stunTime;

	public bool stunned;

	float stunTimer;

	float startLife;

	/// <summary>
	/// Stays false until the intro life bar tween ends, and LUpdate runs no states before that.
	/// </summary>
	bool bossLifeFilled;


	StateScriptFMS stateMachine;

	void Start()
	{
		playerController = FindObjectOfType<PlayerController>();
		arcadeBody = GetComponent<ArcadeBody>();
        arcadeBody.onUpdate += LUpdate;
		facing = -1;
		arcadeBody.spriteGroup.transform.localScale = new Vector3(facing, 1f, 1f);
		timer = StateDispatcher.fixedElapsedTime;
		secondPhase = false;

		arcadeBody.overideTakeDamage += TakeDamage;

		arcadeBody.unkillable = false;
		arcadeBody.noStompable = false;

		arcadeBody.useNormalTimeStep = true;
		jabBox.gameObject.SetActive (false);

		StateDispatcher.uiAdapter.bossLife.gameObject.SetActive (true);

		stateMachine = new StateScriptFMS ();

		// Captured once so that every later life bar width is a fraction of the starting life.
		startLife = arcadeBody.life;

		bossLifeFilled = false;

		arcadeBody.tk2dSpriteAnimator.Play ("Intro");
		// The bar starts at zero width and grows to 300 times the life fraction; OnBossLifeFill at
		// the end releases the player and starts the pattern.
		StateDispatcher.uiAdapter.bossLife.transform.localScale = new Vector3 (0f, StateDispatcher.uiAdapter.bossLife.transform.localScale.y);
		StateDispatcher.uiAdapter.bossLife.transform.DOScaleX (300f * (arcadeBody.life / startLife), 2.7f).OnComplete(OnBossLifeFill);

		StateDispatcher.gameLoop.freezePlayer = true;
	}

	void OnBossLifeFill()
	{
		StateDispatcher.gameLoop.freezePlayer = false;
		bossLifeFilled = true;
	}


	/// <summary>
	/// Pushes happen in reverse of play order, since the machine pops last-pushed first, the same as
	/// the sub-machines built below, where the jab is pushed first and runs last.
	/// </summary>
	void ReloadPattern()
	{
		// Resulting play order: air dive, jab, three air dives, then two jabs.
		stateMachine.Push (JabAtPlayerSubFMS());
		stateMachine.Push (JabAtPlayerSubFMS());
		stateMachine.Push (AirDiveSubFMS());
		stateMachine.Push (AirDiveSubFMS());
		stateMachine.Push (AirDiveSubFMS());
		stateMachine.Push (JabAtPlayerSubFMS());
		stateMachine.Push (AirDiveSubFMS());

		stateMachine.EnterPeekState ();
	}

	/// <summary>
	/// Builds one jab run: a 0.2 second idle, a dash that chases the player within the stage
	/// limits, then a punch that uses jabBox.
	/// </summary>
	SubStateScriptFMS JabAtPlayerSubFMS()
	{
		SubStateScriptFMS ss = new SubStateScriptFMS ();

		HoldPositionStateScript hold = new HoldPositionStateScript (arcadeBody);
		hold.anime = "Idle";
		hold.SetUpDelay (0.2f);

		ChasePlayerStateScript move = new ChasePlayerStateScript (arcadeBody);
		move.anime = "Dash";
		move.clipToPlay = voiceClip;
		move.SetChaseParams (130f, 2f);
		// The right limit is passed first, then the left.
		move.SetStageLimits (stageRightLimit.position, stageLeftLimit.position);

		MeleeTowardsPlayerStateScript jab = new MeleeTowardsPlayerStateScript (arcadeBody);
		jab.anime = "Punch";
		jab.SetParams (jabBox, 0.9f);
		jab.clipToPlay = voiceClip;


		ss.Push (jab);
		ss.Push (move);
		ss.Push (hold);
		ss.EnterPeekState ();

		return ss;
	}

	/// <summary>
	/// Builds one dive: hold, jump to a center hook, hold again, then dash at the player. The same
	/// hold object is pushed twice, so both pauses share its settings.
	/// </summary>
	SubStateScriptFMS AirDiveSubFMS()
	{
		SubStateScriptFMS ss = new SubStateScriptFMS ();

		HoldPositionStateScript hold = new HoldPositionStateScript (arcadeBody);
		hold.anime = "Idle";
		hold.SetUpDelay (0.3f);

		hold.SetUpDelay (0.2f);

		MoveToPositionStateScript move = new MoveToPositionStateScript (arcadeBody);
		// The hook is chosen when this sub-machine is built, that is each time ReloadPattern runs,
		// not when the move starts.
		move.SetDestination (centerHooks[Random.Range(0,centerHooks.Count)].position, walkSpeed * 2f);
		move.anime = "JumpInAir";

		MoveToPositionStateScript dashAtPlayer = new MoveToPositionStateScript (arcadeBody);
		dashAtPlayer.TargetThePlayer (walkSpeed * 1.3f);
		dashAtPlayer.anime = "Dash";
		dashAtPlayer.clipToPlay = voiceClip;


		ss.Push (dashAtPlayer);
		ss.Push (hold);
		ss.Push (move);
		ss.Push (hold);
		return ss;
	}
	



	/// <summary>
	/// Called from the body's update event. It clears the stun flags once more than stunTime has
	/// passed since the last accepted hit. After the intro it advances the state machine and
	/// reloads the pattern when the machine runs dry.
	/// </summary>
	public void LUpdate()
	{
		if (stunned && StateDispatcher.fixedElapsedTime - stunTimer > stunTime) {
			stunned = false;
			arcadeBody.unkillable = false;
			arcadeBody.noStompable = false;
			arcadeBody.invincible = false;
		}
		if(bossLifeFilled)
		{
			stateMachine.Run ();
			if (stateMachine.empty)
			{
				ReloadPattern ();
			}
		}
	}

	/// <summary>
	/// Returns 1 or -1 for the side the player is on. Mathf.Sign gives 1 at zero, so an equal x
	/// counts as right.
	/// </summary>
	public int GetPlayerDirection()
	{
		return (int)Mathf.Sign (playerController.transform.position.x - transform.position.x);
	}

	/// <summary>
	/// Signed horizontal distance to the player, for callers that need the magnitude.
	/// </summary>
	public float GetPlayerDirectionBase()
	{
		return playerController.transform.position.x - transform.position.x;
	}

	public void LookAtPlayer()
	{
		int dir = GetPlayerDirection ();
		arcadeBody.spriteGroup.transform.localScale = new Vector3(dir,1f,1f);
	}

	/// <summary>
	/// Flips the sprite through its x scale. face is expected to be 1 or -1, because any other
	/// value would also stretch the sprite.
	/// </summary>
	public void LookAt(int face)
	{
		arcadeBody.spriteGroup.transform.localScale = new Vector3(face,1f,1f);
	}

	void OnDead()
	{
		arcadeBody.tk2dSpriteAnimator.Play ("Death");
	}

	/// <summary>
	/// Damage hook for the body. A hit during a stun is ignored outright; any other hit lowers
	/// life, makes the body invincible and restarts the stun timer.
	/// </summary>
	public void TakeDamage(float damage)
	{

		EffectsManager effectMan = FindObjectOfType<EffectsManager> ();

		if (stunned) {
			return;
		}

		stunTimer = StateDispatcher.fixedElapsedTime;

		StateDispatcher.audioManager.PlayOneShot ("EnemyHurt");
		arcadeBody.invincible = true;

		arcadeBody.life -= damage;

		stunned = true;
		arcadeBody.unkillable = false;
		arcadeBody.noStompable = false;
		// Example: startLife 100 and life 40 give a bar scale of 120. The clamp keeps the scale
		// between 0 and 400, so overkill damage shows an empty bar.
		StateDispatcher.uiAdapter.bossLife.transform.DOScaleX (Mathf.Clamp(300f * (arcadeBody.life / startLife),0,400)	, stunTime*0.1f);

		if (arcadeBody.life <= 0)
		{
			OnDead ();
			// Knockback points away from the player: the offset to the player is reduced to 25
			// units sideways and 5 up, then negated in the relative move below.
			Vector3 blownAway = (StateDispatcher.gameLoop.playerController.transform.position - transform.position);
			blownAway.x = Mathf.Sign (blownAway.x) * 25f;
			blownAway.y = 5f;

			StateDispatcher.DropLoot (transform.position, Random.Range (0, 5), -0.3f);

			// Kill runs only after the 0.1 second knockback tween, and the area is cleared 0.4
			// seconds after the hit.
			arcadeBody.transform.DOLocalMove (-blownAway, 0.1f).SetRelative(true).OnComplete(arcadeBody.Kill);

			StateDispatcher.gameLoop.AddNewGameEvent (0.4f, StateDispatcher.gameModeProvider.ClearArea);
		}
	}

}
