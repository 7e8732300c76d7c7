/*
 * Runs a boss as a sequence of scripted moves. Start sets up the body, the boss health bar and a
 * projectile pool, and freezes the player until the bar has finished filling. From then on
 * LUpdate, which is called through ArcadeBody's onUpdate, runs a StateScriptFMS. Each time the
 * machine reports empty, ReloadPattern pushes a new cycle of substates built by helpers that wrap
 * hold, move and shoot scripts. Damage is routed through overideTakeDamage to TakeDamage. A hit
 * stuns the boss for a set time, during which further hits are ignored, and shrinks the bar; at
 * zero life it knocks the boss back, drops loot and clears the area.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class HironLogic : MonoBehaviour
{
    /// <summary>
    /// Key under which Start registers the omegaBlast pool and by which ShootAt requests
    /// projectiles.
    /// </summary>
    const string uniqueId = "hironid";

    public float walkSpeed;
    public float toEdgeSpeed;
    public float stompSpeed;
    public float stompHeight;
    public ArcadeBody arcadeBody;
    public List<Transform> centerHooks;
    public Transform stageLeftLimit;
    public Transform stageRightLimit;
    [HideInInspector]
    public PlayerController playerController;
    public AudioClip voiceClip;

    public LinearProjectile omegaBlast;
    public float sideToSideTime;
    private bool secondPhase;
    private int facing;
    private float timer;
    private string lastState;
    private float moveDirection;
    /// <summary>
    /// Length of a stun, measured on StateDispatcher.fixedElapsedTime. One tenth of it is also the
    /// length of the health-bar tween.
    /// </summary>
    public float stunTime;
    public bool stunned;
    private float stunTimer;
    /// <summary>
    /// Life at Start; the bar's x-scale is 300 times life over this value.
    /// </summary>
    private float startLife;
    /// <summary>
    /// Stays false until the intro bar tween completes; until then LUpdate does not run the state
    /// machine.
    /// </summary>
    private bool bossLifeFilled;
    private StateScriptFMS stateMachine;


    void Start()
    {
        playerController = FindObjectOfType<PlayerController>();
        arcadeBody = GetComponent<ArcadeBody>();
        // Boss logic runs in the body's update callback rather than a Unity Update method.
        arcadeBody.onUpdate += LUpdate;
        // Facing is set here through the spriteGroup scale.
        arcadeBody.setFacing = false;

        facing = 1;
        arcadeBody.spriteGroup.transform.localScale = new Vector3(facing, 1f, 1f);
        timer = StateDispatcher.fixedElapsedTime;
        secondPhase = false;

        arcadeBody.overideTakeDamage += TakeDamage;
        arcadeBody.unkillable = false;
        arcadeBody.noStompable = false;
        arcadeBody.useNormalTimeStep = true;
        StateDispatcher.uiAdapter.bossLife.gameObject.SetActive(true);

        stateMachine = new StateScriptFMS();
        startLife = arcadeBody.life;
        bossLifeFilled = false;

        arcadeBody.tk2dSpriteAnimator.Play("Slip");
        // The bar's x-scale starts at 0 and tweens to 300*(life/startLife), which is 300 just
        // after startLife is set, over 0.3 seconds. OnBossLifeFill then unfreezes the player and
        // lets the patterns start.
        StateDispatcher.uiAdapter.bossLife.transform.localScale = new Vector3(0, StateDispatcher.uiAdapter.bossLife.transform.localScale.y);
        StateDispatcher.uiAdapter.bossLife.transform.DOScaleX(300 * (arcadeBody.life / startLife), 0.3f).OnComplete(OnBossLifeFill);

        StateDispatcher.gameLoop.freezePlayer = true;

        // Registers omegaBlast with the projectile factory under uniqueId so ShootAt can ask for
        // it by key.
        StateDispatcher.gameLoop.projectileFactory.MakeNewEmployee(uniqueId, 20, omegaBlast);
    }

    void OnBossLifeFill()
    {
        StateDispatcher.gameLoop.freezePlayer = false;

        bossLifeFilled = true;
    }

    SubStateScriptFMS AirBargeArm()
    {
        SubStateScriptFMS substate = new SubStateScriptFMS();

        return substate;
    }

    SubStateScriptFMS Special()
    {
        SubStateScriptFMS substate = new SubStateScriptFMS();

        return substate;
    }

    SubStateScriptFMS Dash(int dir)
    {
        SubStateScriptFMS substate = new SubStateScriptFMS();

        HoldPositionStateScript holdPosition = new HoldPositionStateScript(arcadeBody);
        holdPosition.anime = "Base";
        holdPosition.SetUpDelay(0.3f);
        holdPosition.SetUpDelay(0.2f);

        MoveToPositionStateScript moveToPosition = new MoveToPositionStateScript(arcadeBody);

        // dir -1 dashes to the left limit and any other value to the right, at twice walkSpeed,
        // facing the direction of travel.
        if (dir == -1)
        {
            moveToPosition.tofacing = -1f;
            moveToPosition.SetDestination(stageLeftLimit.position, walkSpeed * 2f);
        }
        else
        {
            moveToPosition.tofacing = 1f;
            moveToPosition.SetDestination(stageRightLimit.position, walkSpeed * 2f);
        }
        moveToPosition.anime = "Dash";
        moveToPosition.useFacing = true;

        substate.Push(holdPosition);
        substate.Push(moveToPosition);
        substate.Push(holdPosition);
        return substate;
    }

    SubStateScriptFMS JumpInAir(int side)
    {
        SubStateScriptFMS substate = new SubStateScriptFMS();

        MoveToPositionStateScript moveToPosition = new MoveToPositionStateScript(arcadeBody);

        // The position is read when the substate is built, during ReloadPattern, so the rise goes
        // 35 units above where the boss stood then, at three times walkSpeed.
        Vector3 startPosition = transform.position;

        moveToPosition.useFacing = true;

        // side -1 faces right; any other side faces left.
        if (side == -1)
        {
            moveToPosition.tofacing = 1f;
        }
        else
        {
            moveToPosition.tofacing = -1f;

        }

        moveToPosition.SetDestination(startPosition + (Vector3.up * 35f), walkSpeed * 3f);
        moveToPosition.anime = "AirShot";

        substate.Push(moveToPosition);
        return substate;
    }
    SubStateScriptFMS ReverseFaceJump(int side)
    {
        SubStateScriptFMS substate = new SubStateScriptFMS();

        HoldPositionStateScript holdPosition = new HoldPositionStateScript(arcadeBody);
        holdPosition.anime = "AirShot";
        // Holds one second in AirShot with gravity left on, and switches to Base on the ground.
        holdPosition.SetUpDelay(1.0f);
        holdPosition.groundAnime = "Base";
        holdPosition.stopGravity = false;

        MoveToPositionStateScript moveToPosition = new MoveToPositionStateScript(arcadeBody);

        moveToPosition.useFacing = true;

        // Moves 120 units above the chosen stage limit while facing away from it: side -1 goes to
        // the left limit and faces right.
        if (side == -1)
        {
            moveToPosition.tofacing = 1f;
            moveToPosition.SetDestination(stageLeftLimit.position + (Vector3.up * 120f), walkSpeed * 2f);
        }
        else
        {
            moveToPosition.tofacing = -1f;
            moveToPosition.SetDestination(stageRightLimit.position + (Vector3.up * 120f), walkSpeed * 2f);
        }
        moveToPosition.anime = "AirShot";

        substate.Push(holdPosition);
        substate.Push(moveToPosition);
        return substate;
    }

    SubStateScriptFMS Slip()
    {
        SubStateScriptFMS substate = new SubStateScriptFMS();

        float slipDis = Random.Range(0.5f, 1f);
        // startPosition is read at build time, so the position checks against it compare equal and fall to
        // the else branch.
        Vector3 startPosition = transform.position;

        MoveToPositionStateScript moveToPosition = new MoveToPositionStateScript(arcadeBody);
        moveToPosition.useFacing = true;
        if (transform.position.x < startPosition.x)
        {
            moveToPosition.tofacing = -1f;
        }
        else
        {
            moveToPosition.tofacing = -1f;
        }
        moveToPosition.anime = "Dash";
        moveToPosition.SetDestination(startPosition, walkSpeed * 2f);

        MoveToPositionStateScript moveToPosition2 = new MoveToPositionStateScript(arcadeBody);
        moveToPosition2.useFacing = true;
        if (transform.position.x < startPosition.x)
        {
            moveToPosition2.tofacing = -1f;
        }
        else
        {
            moveToPosition2.tofacing = -1f;
        }

        moveToPosition2.anime = "AirShot";
        // A short rise from where the boss stands when the slip runs, not where it stood at reload.
        moveToPosition2.SetDestination(Vector3.up * 5f, walkSpeed * 0.4f);
        moveToPosition2.fromCurrentPosition = true;


        // A 1.4-second hold in the Slip animation and a 0.3-second hold in Base, both with gravity
        // left on.
        HoldPositionStateScript holdPosition = new HoldPositionStateScript(arcadeBody);
        holdPosition.anime = "Slip";
        holdPosition.SetUpDelay(1.4f);
        holdPosition.groundAnime = "-";
        holdPosition.stopGravity = false;

        HoldPositionStateScript holdPosition2 = new HoldPositionStateScript(arcadeBody);
        holdPosition2.anime = "Base";
        holdPosition2.SetUpDelay(0.3f);
        holdPosition2.groundAnime = "-";
        holdPosition2.stopGravity = false;

        substate.Push(holdPosition2);
        substate.Push(holdPosition);
        substate.Push(moveToPosition2);
        return substate;
    }

    SubStateScriptFMS ShootAt(int side, float angle, string anim = "GroundShot")
    {
        SubStateScriptFMS substate = new SubStateScriptFMS();

        // Wraps one shot: voice clip, facing side, the pattern's angle, and a projectile drawn
        // from the pool registered under uniqueId.
        ShootTowardsStateScript shootStateScript = new ShootTowardsStateScript(arcadeBody);
        shootStateScript.clipToPlay = voiceClip;
        shootStateScript.useFacing = true;
        shootStateScript.tofacing = side;
        shootStateScript.SetDirection(angle, Vector3.one * 160f);
        shootStateScript.SetProjectilePrefab(uniqueId);
        shootStateScript.anime = anim;

        substate.Push(shootStateScript);
        return substate;
    }

    SubStateScriptFMS HoldPosition(float delay, string anime = "Base", bool useGround = false, string groundAni = "Base")
    {
        SubStateScriptFMS substate = new SubStateScriptFMS();
        HoldPositionStateScript holdPosition = new HoldPositionStateScript(arcadeBody);
        holdPosition.SetUpDelay(delay);
        holdPosition.anime = anime;
        // Without useGround, the hold keeps its default groundAnime.
        if (useGround)
        {
            holdPosition.groundAnime = groundAni;
        }
        substate.Push(holdPosition);
        return substate;
    }

    SubStateScriptFMS HoldPositionNoGravity(float delay, string anime = "Base", bool useGround = false, string groundAni = "Base")
    {
        SubStateScriptFMS substate = new SubStateScriptFMS();

        HoldPositionStateScript holdPosition = new HoldPositionStateScript(arcadeBody);
        holdPosition.SetUpDelay(delay);
        holdPosition.anime = anime;
        // Same as HoldPosition except that gravity is stopped during the hold.
        holdPosition.stopGravity = true;
        if (useGround)
        {
            holdPosition.groundAnime = groundAni;
        }
        substate.Push(holdPosition);
        return substate;
    }
    SubStateScriptFMS AirShot()
    {
        SubStateScriptFMS substate = new SubStateScriptFMS();

        return substate;
    }

    /// <summary>
    /// Called when the state machine is empty. Pushes a fixed movement cycle (slip, dashes and
    /// jumps to both sides, another slip) and then one shot pattern.
    /// </summary>
    void ReloadPattern()
    { 
        stateMachine.Push(HoldPosition(0.02f, "Base", true, "Base"));
        stateMachine.Push(Slip());

        stateMachine.Push(ReverseFaceJump(1));
        stateMachine.Push(Dash(1));
        stateMachine.Push(ReverseFaceJump(-1));
        stateMachine.Push(Dash(-1));
        stateMachine.Push(Slip());

        // Coin flip; the two shot patterns differ only in a Special hold of 0.3 versus 0.345
        // seconds.
        if(UnityEngine.Random.Range(0f, 1f) > 0.5f)
        {
            AddBaseShotPattern();
        }
        else
        {
            AddBaseShotPatternAlt();
        }
    }

    void AddBaseShotPattern()
    {
        // Side and angle are fixed from the player's position at reload time. A player to the left
        // gives side -1 and angle 180; otherwise side 1 and angle 360.
        int side = 0;
        float onesideAngle = 180f;
        if (playerController.transform.position.x < transform.position.x)
        {
            side = -1;

        }
        else
        {
            side = 1;

            onesideAngle += 180f;
        }

        // Builds three shots, in the AirShot, Special and GroundShot animations, with a jump and
        // holds among them. All three reuse the same side and angle.
        stateMachine.Push(HoldPosition(0.1f, "AirShot", true, "Base"));
        stateMachine.Push(HoldPositionNoGravity(0.2f, "AirShot", true, "Base"));
        stateMachine.Push(ShootAt(side, onesideAngle, "AirShot"));
        stateMachine.Push(HoldPosition(0.3f, "Special", false, "Base"));
        stateMachine.Push(ShootAt(side, onesideAngle, "Special"));
        stateMachine.Push(JumpInAir(side));
        stateMachine.Push(HoldPosition(0.3f, "GroundShot", false, "Base"));
        stateMachine.Push(ShootAt(side, onesideAngle, "GroundShot"));
        stateMachine.Push(HoldPosition(0.1f, "GroundShot", false, "Base"));


    }

    /// <summary>
    /// Same build as AddBaseShotPattern except for the 0.345-second Special hold.
    /// </summary>
    void AddBaseShotPatternAlt()
    {
        int side = 0;
        float onesideAngle = 180f;
        if (playerController.transform.position.x < transform.position.x)
        {
            side = -1;

        }
        else
        {
            side = 1;

            onesideAngle += 180f;
        }

        stateMachine.Push(HoldPosition(0.1f, "AirShot", true, "Base"));
        stateMachine.Push(HoldPositionNoGravity(0.2f, "AirShot", true, "Base"));
        stateMachine.Push(ShootAt(side, onesideAngle, "AirShot"));
        stateMachine.Push(HoldPosition(0.345f, "Special", false, "Base"));
        stateMachine.Push(ShootAt(side, onesideAngle, "Special"));
        stateMachine.Push(JumpInAir(side));
        stateMachine.Push(HoldPosition(0.3f, "GroundShot", false, "Base"));
        stateMachine.Push(ShootAt(side, onesideAngle, "GroundShot"));
        stateMachine.Push(HoldPosition(0.1f, "GroundShot", false, "Base"));


    }

    public void LUpdate()
    {

        // The stun ends once more than stunTime has passed on fixedElapsedTime since the hit,
        // which makes the boss damageable again.
        if (stunned)
        {
            if ((StateDispatcher.fixedElapsedTime - stunTimer) > stunTime)
            {
                stunned = false;
                arcadeBody.unkillable = false;
                arcadeBody.noStompable = false;
                arcadeBody.invincible = false;
            }
        }


        // Run happens first and then the refill, so a new pattern is loaded in the same tick the
        // machine empties.
        if (bossLifeFilled)
        {
            stateMachine.Run();
            if (stateMachine.empty)
            {
                ReloadPattern();
            }
        }

    }
    
    public int GetPlayerDirection()
    {
        // Returns 1 or -1; Mathf.Sign gives 1 when the x positions are equal.
        return (int)Mathf.Sign(playerController.transform.position.x - transform.position.x);
    }

    /// <summary>
    /// Signed x distance to the player, positive when the player is to the right.
    /// </summary>
    public float GetPlayerDirectionBase()
    {
        return playerController.transform.position.x - transform.position.x;
    }

    public void LookAtPlayer()
    {
        int leftRight = GetPlayerDirection();
        arcadeBody.spriteGroup.transform.localScale = new Vector3(leftRight, 1f, 1f);
    }

     public void LookAt(int face)
    {
        arcadeBody.spriteGroup.transform.localScale = new Vector3(face, 1f, 1f);
    }

    private void OnDead()
    {
        // Only plays the Stun animation; knockback, removal and clearing the area are handled in
        // TakeDamage.
        arcadeBody.tk2dSpriteAnimator.Play("Stun");
    }

     public void TakeDamage(float damage)
    {
        EffectsManager effectsManager = FindObjectOfType<EffectsManager>();
        // Hits during a stun are ignored, because life is only reduced inside this branch.
        if (!stunned)
        {
            stunTimer = StateDispatcher.fixedElapsedTime;
            StateDispatcher.audioManager.PlayOneShot("EnemyHurt");

            arcadeBody.invincible = true;
            arcadeBody.life -= damage;
            stunned = true;
            arcadeBody.unkillable = false;
            arcadeBody.noStompable = false;
            // Example: startLife 100 and life 40 give an x-scale of 120. The clamp keeps it within
            // 0 to 400, and the tween lasts a tenth of stunTime.
            StateDispatcher.uiAdapter.bossLife.transform.DOScaleX(Mathf.Clamp(300 * (arcadeBody.life / startLife), 0f, 400f), stunTime * 0.1f);
            if (arcadeBody.life <= 0f)
            {
                OnDead();
                // Knockback: diff becomes 25 units toward the player's side and 5 up. The relative
                // move by -diff pushes the boss 25 units away from the player and 5 down over 0.1
                // seconds, then calls Kill.
                Vector3 diff = StateDispatcher.gameLoop.playerController.transform.position - transform.position;
                diff.x = Mathf.Sign(diff.x) * 25f;
                diff.y = 5f;
                // Random.Range with ints gives a loot value of 0 to 4.
                StateDispatcher.DropLoot(transform.position, UnityEngine.Random.Range(0, 5), -0.3f);
                arcadeBody.transform.DOLocalMove(-diff, 0.1f).SetRelative(true).OnComplete(arcadeBody.Kill);
                // ClearArea is registered as a game event with 0.4, alongside the knockback.
                StateDispatcher.gameLoop.AddNewGameEvent(0.4f, StateDispatcher.gameModeProvider.ClearArea);
            }
        }
    }
}
