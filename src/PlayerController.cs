/*
 * Drives one player character frame by frame. LUpdate handles item use, runs the current state
 * object of a state machine, then moves the transform by velocity (or by forceVelocity) through
 * MovePosition, which keeps x inside the world or camera limits. InitStates gives each state a
 * back-reference to this controller, so the states call back into the public helpers (AttemptJump,
 * GetHorizontalMovement, ApplyGravity, ResolveCollisionWithTilemap, GetVerticalCheck,
 * HandleObjectCollision) and the To...State switches. ResolveCollisionWithTilemap fills
 * touchContacts, and the ground, ceiling, side and wall checks read whatever it last wrote. Speed,
 * gravity, hp and jump charges come from the upgrade attribute provider on StateDispatcher, and
 * damage runs through TakeDamage, which stuns, knocks back and can end the game after the death
 * animation.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Start must run before LUpdate, because it creates the state machine, the states, the tweener and
/// the input actions that LUpdate and the helpers use.
/// </summary>
public class PlayerController : MonoBehaviour
{
    //Player attributes
    public string currentState;
    public float jumpPower;
    /// <summary>
    /// Maximum change of velocity.x per second on the ground in GetHorizontalMovement, cut to a
    /// tenth during the first 0.06 s after input starts.
    /// </summary>
    public float horizontalAcceleration;
    /// <summary>
    /// Same role as horizontalAcceleration, but used while not grounded.
    /// </summary>
    public float airControl;
    /// <summary>
    /// Largest downward speed ApplyGravity allows; upward speed is not capped by it.
    /// </summary>
    public float terminalVelocity;

    public LayerMask doDamageMask;
    public LayerMask hitBoxes;
    /// <summary>
    /// Per-axis clamp LUpdate applies to velocity only; forceVelocity moves are not clamped.
    /// </summary>
    public Vector2 maxVelocity;

    public SpriteGroup spriteGroup;

    public PlayerActions playerActions;
    /// <summary>
    /// Units per second; LUpdate multiplies it by timeStep before moving.
    /// </summary>
    public Vector3 velocity;
    /// <summary>
    /// Used in place of velocity while hasForceVelocity is true; tilemap collision zeroes its
    /// blocked axes just like velocity's.
    /// </summary>
    [HideInInspector]public Vector3 forceVelocity;
    public bool isGrounded;
    /// <summary>
    /// Overlap area tested by HandlePunchCollisions, only while checkHit is true.
    /// </summary>
    public BoxCollisionMask punchCollisionBox;
    /// <summary>
    /// Box the tilemap collision solver moves and tests in ResolveCollisionWithTilemap.
    /// </summary>
    public BoxCollisionMask collisionBox;
    public float wallHoldSaveTime;

    /// <summary>
    /// Either 1 (right) or -1 (left); it mirrors the sprite through regOne and sets punch,
    /// projectile and effect directions.
    /// </summary>
    [HideInInspector]public float facing;
    public CameraFollow cameraFollow;
    public tk2dCamera playCamera;
    /// <summary>
    /// Body overlap used for teleporters, collectables and taking contact damage.
    /// </summary>
    public BoxCollisionMask hitbox;
    public bool hasForceVelocity;

    /// <summary>
    /// Stomp detection box, checked only while falling faster than 80 units per second.
    /// </summary>
    public BoxCollisionMask shoeBox;

    /// <summary>
    /// Only x is used, holding -1, 0 or 1 from the last controlled input.
    /// </summary>
    private Vector2 direction;
    public PlayerTweener playerTweener;

    // Projectiles, launching points, etc.
    public Transform spiritPunchLaunchSpot;
    public LinearProjectile spiritPunch;
    public LinearProjectile giantPunch;
    public LinearProjectile swordSwipe;
    public LinearProjectile throwAxes;
    /// <summary>
    /// Pool key registered in Start and read in LaunchSpiritProjectile; both uses must stay the
    /// same string.
    /// </summary>
    private string spiritPunchPoolId = "spiritPunch";

    //Da player state machine!
    private PlayerStateMachine playerStateMachine;

    //States
    private PlayerOnGroundState onGroundState;
    private PlayerJumpState jumpState;
    private PlayerFallState fallState;
    private PlayerGrabbingWallState grabWallState;
    private PlayerAttackState attackingState;
    private PlayerBounceOffState bounceOffState;

    private PlayerUseItemState useItemState;
    private PlayerAirDashState airDashState;
    private PlayerJetPackState jetpackState;
    private PlayerHurtState playerHurtState;

    /// <summary>
    /// Start overwrites any inspector value with 0.98; UnstunRoutine spreads this time over nine
    /// equal blink steps.
    /// </summary>
    public float stunTime;

    [HideInInspector]public tk2dTileMap tilemap;
    /// <summary>
    /// Set true on landing; AttemptJump reads it to pick the jump animation.
    /// </summary>
    [HideInInspector]public bool canPunchAgain;

    /// <summary>
    /// While true, TakeDamage ignores hits; UnstunRoutine clears it at the end of the blink.
    /// </summary>
    [HideInInspector]public bool stunned;
    /// <summary>
    /// While true, items cannot be used, damage is ignored and LUpdate flickers the sprite.
    /// </summary>
    public bool stillStunned;
    /// <summary>
    /// Multiplies the gravity attribute; Start sets it to 1, so a value of 0.5 halves gravity.
    /// </summary>
    [HideInInspector]public float gravityReducer;
    /// <summary>
    /// When true, HandleObjectCollision tests the punch box and skips the stomp test.
    /// </summary>
    [HideInInspector]public bool checkHit;

    public TouchContacts touchContacts;

    /// <summary>
    /// Time of the last controlled frame with no horizontal input; for 0.06 s after it,
    /// acceleration toward the target speed is a tenth of normal.
    /// </summary>
    private float gainSpeedTimer;

    /// <summary>
    /// Set when the death animation starts; LUpdate and HandleObjectCollision then return at once.
    /// </summary>
    private bool isDead;
    /// <summary>
    /// Time of the last accepted jump, used to reject a second jump within 0.002 s.
    /// </summary>
    private float lastJump;

    private bool atExit;

    [HideInInspector]
    public Vector3 regOne = Vector3.one;

    public AttributeProvider attributeProvider
    {
        get
        {
            return StateDispatcher.playerUpgradeProvider.attributeProvider;
        }
    }

    /// <summary>
    /// Example: a "speed" max of 50 gives 50, or 60 while the "fastmove" item is held.
    /// </summary>
    public float moveSpeed
    {
        get
        {
            float max = StateDispatcher.playerUpgradeProvider.attributeProvider.GetMaxValue("speed");
            if(StateDispatcher.usableItemProvider.HasItem("fastmove"))
            {
                max *= 1.2f;
            }
            return max;
        }
    }

    public tk2dSprite tkSprite
    {
        get
        {
            return spriteGroup.tkSprite;
        }
    }

    public tk2dSpriteAnimator tkSpriteAnimator
    {
        get
        {
            return spriteGroup.tk2dAnimator;
        }
    }

    public tk2dSpriteAttachPoint _attachPoints
    {
        get
        {
            return spriteGroup.tk2dAttachPoints;
        }
    }

    /// <summary>
    /// Example: a gravity max of 300 with gravityReducer 0.5 gives 150.
    /// </summary>
    public float gravity
    {
        get
        {
            float max = StateDispatcher.playerUpgradeProvider.attributeProvider.GetMaxValue("gravity");
            return max * gravityReducer;
        }
    }

    /// <summary>
    /// Fixed step from the game loop; every per-second value here is multiplied by it.
    /// </summary>
    public float timeStep
    {
        get
        {
            return StateDispatcher.gameLoop.timeStep;
        }
    }

    public float fixedElapsedTime
    {
        get
        {
            return StateDispatcher.fixedElapsedTime;
        }
    }

    /// <summary>
    /// Rounded up, so a runtime value of 0.2 still counts as one charge.
    /// </summary>
    public int jumpCharges
    {
        get
        {
            return Mathf.CeilToInt(attributeProvider.GetRuntimeValue("jumpCharges"));
        }
    }

    // Use this for initialization
    void Awake()
    {
        atExit = false;
        checkHit = false;

        touchContacts.left = false;
        touchContacts.right = false;
        
        touchContacts.up = false;
        touchContacts.down = false;
    }

    /// <summary>
    /// Order matters: the tweener needs the sprite and controller, and the states must exist before
    /// BeginState starts the ground state.
    /// </summary>
    void Start()
    {
        isDead = false;
        playerTweener = new PlayerTweener();
        DOTween.Init(true, false, LogBehaviour.ErrorsOnly);
        //Create the State Machine
        playerStateMachine = new PlayerStateMachine();
        playerTweener.playerSprite = spriteGroup.tkSprite;
        playerTweener.playerController = this;
        //Create the player state
        InitStates();
        //Begin the state declared on the State Machine
        playerStateMachine.BeginState(onGroundState);
        //set default velocity
        velocity = Vector3.zero;
        forceVelocity = Vector3.zero;
        //Configure the playerActions (binds our player controls from inspector string bindings)
        playerActions = PlayerActions.CreateWithDefaultBindings();
        //Configure player direction
        facing = 1.0f;
        stunTime = 0.98f;

        gravityReducer = 1.0f;
        //Update the stats
        StateDispatcher.uiAdapter.UpdateAll();

        // Registers projectile pools of sizes 2, 1 and 10; LaunchSpiritProjectile draws from the
        // first by its id.
        StateDispatcher.gameLoop.projectileFactory.MakeNewEmployee(spiritPunchPoolId, 2, spiritPunch);
        StateDispatcher.gameLoop.projectileFactory.MakeNewEmployee("giantpunch", 1, giantPunch);
        StateDispatcher.gameLoop.projectileFactory.MakeNewEmployee("throwaxes", 10, throwAxes);
    }

    /// <summary>
    /// Creates one instance of each state and links it back to this controller. canUseItem is set
    /// to true only on the ground, jump, fall and attack states; the others keep their class
    /// default, which decides whether LUpdate lets an item be used in them.
    /// </summary>
    public void InitStates()
    {
        onGroundState = new PlayerOnGroundState();
        jumpState = new PlayerJumpState();
        fallState = new PlayerFallState();
        grabWallState = new PlayerGrabbingWallState();
        attackingState = new PlayerAttackState();
        bounceOffState = new PlayerBounceOffState();
        useItemState = new PlayerUseItemState();
        airDashState = new PlayerAirDashState();
        jetpackState = new PlayerJetPackState();
        playerHurtState = new PlayerHurtState();

        onGroundState.playerController = this;
        onGroundState.canUseItem = true;

        jumpState.playerController = this;
        jumpState.canUseItem = true;

        fallState.playerController = this;
        fallState.canUseItem = true;

        grabWallState.playerController = this;

        attackingState.playerController = this;
        attackingState.canUseItem = true;

        bounceOffState.playerController = this;

        useItemState.playerController = this;

        airDashState.playerController = this;

        jetpackState.playerController = this;

        playerHurtState.playerController = this;
        // Hurt state delay in seconds.
        playerHurtState.delay = .4f;
    }

    /// <summary>
    /// Per-frame order: item use, then the current state (which sets velocity and may switch
    /// state), then the move, then the stun flicker.
    /// </summary>
    public void LUpdate()
    {
        if(isDead)
        {
            return;
        }

         // Stunned players cannot use items; using one stops all movement first.
         if(!stillStunned)
         {
        //Only player can use item    
        if (playerActions.Item.WasPressed && playerStateMachine.CanUseItem())
        {
            if(StateDispatcher.usableItemProvider.HasItem())
            {
                velocity.x = 0;
                velocity.y = 0;
                StateDispatcher.UseItem();
                StateDispatcher.audioManager.PlayOneShot("ItemUse");
            }
        }
        }

        // The state sets velocity and handles collisions for this frame before the move below
        // applies it.
        playerStateMachine.RunState(); //Run THE state

        // Force movement skips the maxVelocity clamp.
        if(hasForceVelocity)
        {
            MovePosition(transform.position + forceVelocity * timeStep);
        }
        else
        {

            // Example: maxVelocity (100, 200) and velocity (-150, 50) clamp to (-100, 50) before
            // the move.
            velocity.x = Mathf.Clamp(velocity.x, -maxVelocity.x, maxVelocity.x);
            velocity.y = Mathf.Clamp(velocity.y, -maxVelocity.y, maxVelocity.y);
            //Apply player velocity
            MovePosition(transform.position + velocity * timeStep);
         }

        // Toggles white and clear on each call, so the blink rate follows the update rate; any
        // other color becomes white on the first call.
        if(stillStunned)
        {
            if(tkSprite.color == Color.white)
            {
                 tkSprite.color = Color.clear;
            }
            else
            {
                 tkSprite.color = Color.white;
            }
           
        }
    }

    /// <summary>
    /// Adjusts x only; y passes through unchanged. With world limits and no camera bounds, x past
    /// worldLimitsWidth goes to the width minus 0.5 and x below 0 goes to 0.5, so a width of 320
    /// turns x 325 into 319.5. Otherwise a camera bounds object clamps to MinX + 0.5 or MaxX - 0.5
    /// unless allowLeft or allowRight lets the player through that side.
    /// </summary>
    public void MovePosition(Vector3 position)
    {
        Vector3 newP = position;

        //left
        if(cameraFollow.hasWorldLimits 
            && !cameraFollow.hasCameraBounds)
        {
            if (position.x > cameraFollow.worldLimitsWidth)
            {
                newP.x = cameraFollow.worldLimitsWidth - 0.5f;
            }
            else if (position.x < 0.0f)
            {
                newP.x = 0.5f;
            }
        }
        else if(cameraFollow.refCameraBounds != null)
        {
            if (position.x > cameraFollow.refCameraBounds.MaxX
            && !cameraFollow.refCameraBounds.allowRight)
            {
                newP.x = cameraFollow.refCameraBounds.MaxX - 0.5f;
            }
            else if (position.x < cameraFollow.refCameraBounds.MinX
                && !cameraFollow.refCameraBounds.allowLeft)
            {
                newP.x = cameraFollow.refCameraBounds.MinX + 0.5f;
            }
        }

        transform.position = newP;
    }

    /// <summary>
    /// Needs a jump press, at least one charge and 0.002 s since the last accepted jump. It picks
    /// an animation, spends one charge, lifts the player 2 units through MovePosition and switches
    /// to the jump state; it returns false when any condition fails.
    /// </summary>
    public bool AttemptJump()
    {
        if(playerActions.Jump.WasPressed && jumpCharges > 0)
        {
            if(fixedElapsedTime - lastJump > 0.002f)
            {
                lastJump = fixedElapsedTime;
                

            // Branches are tested in order and the first match wins, so a wall jump takes priority
            // over every other animation.
            if(currentState == "GrabWallState")
            {
                jumpState.jumpStartAnimationName = "WallJump";
            }
            else if(isGrounded && canPunchAgain)
            {
                jumpState.jumpStartAnimationName = "StartJump";
            }
            //at max, perform back boost jump
            else if(jumpCharges == 1 && attributeProvider.GetCurrentProgress("jumpCharges") == 0 && !isGrounded && canPunchAgain)
            {
                jumpState.jumpStartAnimationName = "CannonJump";
                    StateDispatcher.gameLoop.DoShortPause(0.1f);

            }
            //at 2 charges, perform second backside boost jump
            else if(jumpCharges == 2 && attributeProvider.GetCurrentProgress("jumpCharges") == 1 && !isGrounded && canPunchAgain)
            {
                jumpState.jumpStartAnimationName = "CannonJump";
                    StateDispatcher.gameLoop.DoShortPause(0.06f);
            }
            //cost a charge and no max 
            else if(jumpCharges == 1 && attributeProvider.GetCurrentProgress("jumpCharges") == 1 && !isGrounded && canPunchAgain)
            {
                jumpState.jumpStartAnimationName = "SpinJump";
                    StateDispatcher.gameLoop.DoShortPause(0.1f);
            }
            else if(!canPunchAgain && jumpCharges == 1)
            {
                jumpState.jumpStartAnimationName = "PunchJump";
            }
            else
            {
                jumpState.jumpStartAnimationName = "Jump";
            }
          

            // With one charge, the runtime value reaches 0 and jumpCharges reads 0, so jumping
            // stops until landing (SetRMax) or a wall grab adds charges back.
            attributeProvider.DecreaseRvalue("jumpCharges", 1.0f);

            MovePosition(transform.position + Vector3.up * 2f);
            ToJumpState();
            
            StateDispatcher.audioManager.PlayPlayerYa();
            return true;
            }
        }

        return false;
    }

    public void TryAttack()
    {
        if (playerActions.Fire.WasPressed)
        {
            ToAttackState();
        }
    }

    //State changing
    public void ToJetPackState()
    {
        playerStateMachine.SwitchState(jetpackState);
    }

    public void ToAirDashState()
    {
        playerStateMachine.SwitchState(airDashState);
    }

    /// <summary>
    /// Stores the animation name on the state before switching, so the state can read it when it
    /// begins.
    /// </summary>
    public void ToUseItemState(string animationName  = "UseItem")
    {
        useItemState.useItemAnim = animationName;
        playerStateMachine.SwitchState(useItemState);
    }

    public void ToGroundState()
    {
        playerStateMachine.SwitchState(onGroundState);
    }
    public void ToJumpState()
    {
        playerStateMachine.SwitchState(jumpState);
    }

    public void ToBounceOffState()
    {
        playerStateMachine.SwitchState(bounceOffState);
    }

    public void ToFallState()
    {
        playerStateMachine.SwitchState(fallState);
    }

    public void ToHurtState()
    {
        playerStateMachine.SwitchState(playerHurtState);
    }

    /// <summary>
    /// Switches only when touchContacts.canGrabWall is set; each successful grab shakes the screen
    /// and adds one jump charge.
    /// </summary>
    public void ToGrabWallState()
    {
        if(touchContacts.canGrabWall)
        {
            StateDispatcher.audioManager.PlayOneShot("Land");
            DoScreenShake(.04f, 2f, 20);
            attributeProvider.IncreaseRValue("jumpCharges", 1.0f);
            playerStateMachine.SwitchState(grabWallState);
        }
    }

    public void ToAttackState()
    {
        playerStateMachine.SwitchState(attackingState);
    }

    // Handle the velocity for the player for jumping
    public void Jump(float jumpPowerPercent)
    {
        velocity = new Vector2(velocity.x, attributeProvider.GetMaxValue("gravity") * jumpPowerPercent);
        EffectsManager fx = FindObjectOfType<EffectsManager>();
        fx.EmitJumpParticles(transform.position, 12);
    }

    //Handle gravity for the player
    public void ApplyGravity(float multiplier)
    {
        //Gravity
        velocity.y -= gravity * timeStep * multiplier;
        //Terminal velocity
        if(velocity.y < 0)
        {
            // Example: terminalVelocity 150 and velocity.y -170 give -150 here; velocity.y +40
            // would be left alone.
            float sign = Mathf.Sign(velocity.y);
            velocity.y = Mathf.Clamp(Mathf.Abs(velocity.y), 0.0f, terminalVelocity) * sign;
        }
    }
    
    //Check the vertical tilemap collisions
    public void GetVerticalCheck(float multiplier = 1.0f, bool changeState = true)
    {
        if(CheckGround())
        {
            if(isGrounded == false)
            {
                DoScreenShake(.1f, 2f, 13);
                StateDispatcher.audioManager.PlayOneShot("Land");
            }            
            //Counteract all velocity
            velocity.y = -moveSpeed;
            isGrounded = true;
            canPunchAgain = true;

            attributeProvider.SetRMax("jumpCharges");
         }
         else
         {
             isGrounded = false;
         } 

        // Hitting a ceiling forces a downward speed of 100 and speeds x up by 1.2 times.
        if(CheckCeiling())
        {
            velocity.y = -100f;
            velocity.x *= 1.2f;
        }
    }

    //Rate at which the player should change directions
    public void GetHorizontalMovement(float multiplier = 1.0f, bool changefacing = true, bool canControl = true, float deltaSpeed = 1f)
    {
        if(canControl)
        {
            if (playerActions.Move.X > 0.3f)
            {
                if(facing == -1)
                {
                    playerTweener.TweenFaceChange();
                }
                direction.x = 1;

                if (changefacing)
                {
                    facing = 1;
                }
            }
            else if (playerActions.Move.X < -0.3f)
            {
                if (facing == 1)
                {
                    playerTweener.TweenFaceChange();
                }
                direction.x = -1;
                if (changefacing)
                {
                    facing =  -1;
                }
            }
            else
            {
                direction.x = 0;
                gainSpeedTimer = fixedElapsedTime;
            }

        }



        // Moves velocity.x toward direction times moveSpeed times multiplier, by at most timeStep
        // times the rate times deltaSpeed per call. Example: horizontalAcceleration 600 and
        // timeStep 1/60 give 10 per call, or 1 per call during the first 0.06 s after input
        // starts.
        if (isGrounded)
        {
            if(fixedElapsedTime - gainSpeedTimer < 0.06f && direction.x != 0)
            {  
                velocity.x = Mathf.MoveTowards(velocity.x, direction.x * moveSpeed * multiplier, timeStep * (horizontalAcceleration * 0.1f) * deltaSpeed);
            }
            else 
            {
                velocity.x = Mathf.MoveTowards(velocity.x, direction.x * moveSpeed * multiplier, timeStep * (horizontalAcceleration) * deltaSpeed);
            }
        }
        else
        {
            if(fixedElapsedTime - gainSpeedTimer < 0.06f && direction.x != 0)
            {  
               velocity.x = Mathf.MoveTowards(velocity.x, direction.x * moveSpeed * multiplier, timeStep * (airControl * 0.1f) * deltaSpeed);
            }
            else 
            {
               velocity.x = Mathf.MoveTowards(velocity.x, direction.x * moveSpeed * multiplier, timeStep * (airControl) * deltaSpeed);
            }
        }

        regOne.x = facing;

        //Face left or right
        spriteGroup.transform.localScale = regOne;

        // If the next step would cross the world limits, horizontal speed is stopped and the
        // player is nudged 0.1 units back inside.
        if(cameraFollow.hasWorldLimits)
        {
            //right
            if(transform.position.x + velocity.x * timeStep > cameraFollow.worldLimitsWidth)
            {
                velocity.x = 0f;
                MovePosition(transform.position - Vector3.right * 0.1f);
            }
            else if(transform.position.x + velocity.x * timeStep < 0.0f)
            {
                velocity.x = 0f;
                MovePosition(transform.position + Vector3.right * 0.1f);
            }
        }
    }

    /// <summary>
    /// Tries the grab only when touching a side, but always returns canGrabWall; that flag is
    /// cleared at the start of each tilemap resolve.
    /// </summary>
    public bool GrabWallAction()
    {
        if (SimpleCheckSides())
        {
            ToGrabWallState();
           
        }
        return touchContacts.canGrabWall;
    }

    public void Stun()
    {
        stunned = true;
    }

    public void Unstun()
    {
        stunned = false;
    }
    
    private void ResizePlayer()
    {
        if(tkSprite.transform.localScale != Vector3.one)
        {
             if(!DOTween.IsTweening(transform))
            {
                tkSprite.transform.localScale = Vector3.MoveTowards(tkSprite.transform.localScale, Vector3.one, timeStep * 3f);
            }
        }
    }

    //Handle all Object collision (including, one way collision).
    public void HandleObjectCollision()
    {
        if(isDead)
        {
            return;
        }

        ArcadeBody[] arcadeBodies;

        if(checkHit)
        {
            HandlePunchCollisions(out arcadeBodies);
        }

        // Stomps need a fall faster than 80, no ground contact and no active punch; each stompable
        // body found is hurt with damage type 0, which also bounces the player.
        if(velocity.y < -80f && !isGrounded && !checkHit && StateDispatcher.gameLoop.CollideWithObjects(shoeBox, out arcadeBodies))
        {
           for (int i = 0; i < arcadeBodies.Length; i++)         
            {

                if(arcadeBodies[i].unkillable 
                || arcadeBodies[i].noStompable ||
                arcadeBodies[i].CompareTag("Exit") ||
                 arcadeBodies[i].CompareTag("Collectable") 
                 || arcadeBodies[i].invincible)
                {
                    continue;
                }
                else
                {
                    
                    HurtOther(arcadeBodies[i], 0);
                }
     
            }
        }

        // Exits are ignored here (they are entered by punching); passables and merchants are
        // passed through; any other body damages the player unless it is stunned or invincible.
        if (StateDispatcher.gameLoop.CollideWithObjects(hitbox, out arcadeBodies))
        {
            for (int i = 0; i < arcadeBodies.Length; i++)
            {

                if (arcadeBodies[i].CompareTag("Exit"))
                {
                    continue;
                }

                //Teleport to next destination / a door, etc
                if(arcadeBodies[i].CompareTag("Teleporter"))
                {
                    TeleporterComponent tp = arcadeBodies[i].GetComponent<TeleporterComponent>();
                    // Sets the position before RecenterFinalArea and then again through
                    // MovePosition, so the final x is clamped to the limits after recentering.
                    transform.position = tp.destination.transform.position;
                    //recenter the vital map objects
                    StateDispatcher.gameLoop.RecenterFinalArea();
                    MovePosition(tp.destination.transform.position);
                    if(tp.tackFinalAct)
                    {
                        StateDispatcher.audioManager.PlayFinalAct();
                    }
                }
                //Collect this collectable
                else if(arcadeBodies[i].CompareTag("Collectable"))
                {
                    ICollect collectable = arcadeBodies[i].GetComponent<ICollect>();
                    collectable.Collect();
                }     
                else if(arcadeBodies[i].CompareTag("Passable") || 
                arcadeBodies[i].CompareTag("Merchant"))
                {
                    continue;
                }
                else
                {
                    //Take damage from this body
                    if(!arcadeBodies[i].isStunned() && !arcadeBodies[i].invincible)
                    {
                        TakeDamage(arcadeBodies[i]);
                    }
                }
            }
        }
    }

    //Punch collision is for finding all of the collisions for
    private bool HandlePunchCollisions(out ArcadeBody[] bodies)
    {
        bool hitSomething = false;
        //check the punch list to see if there are 
        if (StateDispatcher.gameLoop.CollideWithObjects(punchCollisionBox, out bodies))
        {
            for (int i = 0; i < bodies.Length; i++)
            {
                if (bodies[i].CompareTag("Exit"))
                {
                   StateDispatcher.ClearArea();
                   DOTween.KillAll();

                    atExit = true;

                   StateDispatcher.audioManager.PlayOneShot("Teleport");

                    bodies[i].tk2dSpriteAnimator.Play("TeleportDie");
                    break;
                }
                else if (bodies[i].CompareTag("Merchant"))
                {
                    INonPlayerCharacter merchant = bodies[i].GetComponent<INonPlayerCharacter>();
                    Debug.Log("Talk to vending Machine");
                    merchant.StartConversation();
                    hitSomething = true;
                }
                else if (bodies[i].CompareTag("Collectable"))
                {
                    // With a held item and the "swap_punch" power-up the collectable is cloned
                    // into; otherwise it is launched randomly.
                    if (StateDispatcher.usableItemProvider.HasItem() 
                    && StateDispatcher.playerUpgradeProvider.powerUpsProvider.HasPowerUp("swap_punch"))
                    {
                        ItemCollectable itemCollectable = bodies[i].GetComponent<ItemCollectable>();
                        if (itemCollectable != null)
                        {
                            itemCollectable.CloneInto();
                        }
                    }
                    else
                    {
                        ItemCollectable itemCollectable = bodies[i].GetComponent<ItemCollectable>();
                        if (itemCollectable != null)
                        {
                            itemCollectable.LaunchRandom();
                        }
                    }
                }
                else if (bodies[i].unkillable || bodies[i].invincible)
                {
                    continue;
                }
                else
                {
                    HurtWithPunch(bodies[i]);
                    hitSomething = true;
                }
            }
        }
        return hitSomething;
    }
    
    //Project taking damage to another ArcadeBody
    private void HurtWithPunch(ArcadeBody aBody)
    {
        HurtOther(aBody, 1);
        if(attackingState.animDone)
        {
            ToGroundState();

        }
        //Push te body away
        if (!aBody.isStatic)
        {
            if (transform.position.x < aBody.transform.position.x)
            {
                MovePosition(transform.position - Vector3.right * 2f);
                velocity.x = 0;
            }
            else
            {
                MovePosition(transform.position + Vector3.right * 2f);
                velocity.x = 0;
            }
        }
        EffectsManager fx = FindObjectOfType<EffectsManager>();

        // The splash appears 5 units above the launch spot and 2 units behind the facing
        // direction.
        fx.SpawnMainExplosion(spiritPunchLaunchSpot.position + (Vector3.up * 5f) + (Vector3.right * -facing * 2f), "PunchSplashEffect", (int)facing);
    }

    //Kind of self-explantory
    public void TakeDamage(ArcadeBody arcadeBody)
    {
        if(stillStunned)
        {
            return;
        }

        if (stunned)
        {
            return;
        }

        float damageTaken = -arcadeBody.dealDamage;

        if(StateDispatcher.playerUpgradeProvider.powerUpsProvider.HasPowerUp("armor"))
        {
            damageTaken = -1f;
        }

        bool spikeResistance = false;
        bool isSpike = false;


        if(arcadeBody.CompareTag("spike"))
        {
            if(isGrounded)
            {
                return;
            }
            if(velocity.y > -95f)
            {
                return;
            }
            float resistance = attributeProvider.GetMaxValue("spikeresitance");
            float spikeDamage = 1f;
            if(Mathf.FloorToInt(resistance) == 0)
            {
                spikeDamage = StateDispatcher.playerUpgradeProvider.attributeProvider.GetRuntimeValue("hp"); 
            }
            else if( Mathf.FloorToInt(resistance) == 1)
            {
                spikeDamage = StateDispatcher.playerUpgradeProvider.attributeProvider.GetRuntimeValue("hp") - 1f; 
                spikeResistance = true;
            }

            damageTaken = -spikeDamage;
            isSpike = true;
        }
  

        // A held item always breaks and changes the damage. With "escapedoll" or spike resistance
        // it becomes 0, a non-spike hit becomes -1, and a spike hit is raised by one, for example
        // -3 to -2.
        if (StateDispatcher.usableItemProvider.HasItem())
        {
            if(StateDispatcher.usableItemProvider.HasItem("escapedoll") || spikeResistance)
            {
                damageTaken = 0f;
            }
            else if (isSpike == false)
            {
                damageTaken = -1f;
            }
            else
            {
                damageTaken++; 
            }

            StateDispatcher.usableItemProvider.ItemBreak();
            StateDispatcher.audioManager.PlayOneShot("ItemBroken");
        }

        //How the player should take damage
        TakeDamage(arcadeBody, damageTaken);
    }

    //How much the player should take damage
    void TakeDamage(ArcadeBody arcadeBody, float amount)
    {
        velocity = Vector3.zero;
        
        playerTweener.ResetPlayerScale();
        Stun();
        //player starts blinking and is progressively unstunned
        BeginUnstun();
        //PARTICLES

        EffectsManager fx = FindObjectOfType<EffectsManager>();
        fx.SpawnMainExplosion(transform.position, "BloodSplot", (int)facing);
        //SOUND
        StateDispatcher.audioManager.PlayOneShot("PlayerHurt");
        //stop game for a sec
         if(StateDispatcher.playerUpgradeProvider.powerUpsProvider.HasPowerUp("freezebadge"))
         {
             StateDispatcher.gameLoop.DoShortPause(0.6f);
         }
         else
         {
             StateDispatcher.gameLoop.DoShortPause(0.3f);
         }
 

        StateDispatcher.playerUpgradeProvider.attributeProvider.DecreaseRvalue("hp", amount);
        //ANIMATE
        playerTweener.TweenTakeDamage((int)Mathf.Sign(transform.position.x - arcadeBody.transform.position.x));
        //change to hurt state
        ToHurtState();
       
        //PUSHEDVelocity
        if (arcadeBody.transform.position.x > transform.position.x)
        {
            MovePosition(transform.position - Vector3.right * 3f);

            // Unkillable or non-stompable attackers stay where they are; others are pushed 5 units
            // the other way.
            if(!arcadeBody.unkillable && !arcadeBody.noStompable)
            {
                arcadeBody.MovePosition(arcadeBody.transform.position + Vector3.right * 5f);
            }

        }
        else if (arcadeBody.transform.position.x < transform.position.x)
        {
            MovePosition(transform.position + Vector3.right * 3f);

             if(!arcadeBody.unkillable && !arcadeBody.noStompable)
            {
            arcadeBody.MovePosition(arcadeBody.transform.position - Vector3.right * 5f);
             }
        }
        //If player is dead
        if (StateDispatcher.PlayerDead())
        {
            //Dead
            if ( StateDispatcher.playerUpgradeProvider.powerUpsProvider.HasPowerUp("pigeondown"))
            {
                //player half health
                StateDispatcher.playerUpgradeProvider.attributeProvider.IncreaseRValue("hp", 2);
                StateDispatcher.playerUpgradeProvider.powerUpsProvider.PigeonDownUsed();
            }
            else
            {
                //Play death animation
                tkSprite.color = Color.white;
                StopAllCoroutines();
                DG.Tweening.DOTween.Clear();
                playerTweener.ResetPlayerScale();
                isDead = true;
                tkSpriteAnimator.AnimationCompleted += OnAnimationDone;

                //Game completely over, return to logo screen
                StateDispatcher.audioManager.ClearMusicState();
                tkSpriteAnimator.Play("Death");
                StateDispatcher.audioManager.PlayOneShot("Death");

            }

        }

        // This runs even after a death: with "beserktouch", a non-boss attacker that is not
        // unkillable is killed.
        if(!arcadeBody.CompareTag("Boss"))
        {
            if(StateDispatcher.playerUpgradeProvider.powerUpsProvider.HasPowerUp("beserktouch"))
            {
                  if(!arcadeBody.unkillable)
                {
                    arcadeBody.Kill();
                } 
            }
        }


    }

    //If animation is Death, game over, kill the fucking player, man.

    void OnAnimationDone(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        if(clip.name == "Death")
        {
            StateDispatcher.GameOver();
        }
    }

    /// <summary>
    /// Type 0 is a stomp, 1 a direct punch, 2 a weapon projectile and 3 a spirit punch; any other
    /// value does nothing.
    /// </summary>
    public void HurtOther(ArcadeBody arcadeBody, int typeDamage = 0)
    {
        if(typeDamage == 0) //Stomp heirarchy
        {
            // Stomp damage is the "stomppower" max, or 4 against a non-boss while "onestomp" is
            // held; the target is pushed down 2 units with a downward speed of 50 and the player
            // bounces off.
            float damage = attributeProvider.GetMaxValue("stomppower");
            if(!arcadeBody.CompareTag("Boss") && StateDispatcher.usableItemProvider.HasItem("onestomp"))
            {
                damage = 4f;
            }
            arcadeBody.TakeDamage(damage);
            Vector3 forcePush;
            forcePush = new Vector3();
            forcePush.y = -2f;
            arcadeBody.MovePosition(arcadeBody.transform.position + forcePush);
            arcadeBody.velocity.y = -50f;

            ToBounceOffState();

            StateDispatcher.gameLoop.DoShortPause(0.02f);

            DoScreenShake(0.09f, 2, 14);

            EffectsManager fx = FindObjectOfType<EffectsManager>();

            fx.SpawnMainExplosion(transform.position - Vector3.up * 8, "StompFx", 1);
        }
        else if(typeDamage == 1) //Punch but not a projectile
        {
            // Punch damage is the "power" max; "ironfist" changes only the shake. Non-static
            // targets are pushed 3 units toward the facing side and 2 up, then resolved against
            // the tilemap.
            float damage = attributeProvider.GetMaxValue("power");
            if(StateDispatcher.playerUpgradeProvider.powerUpsProvider.HasPowerUp("ironfist"))
            {
                DoScreenShake(.11f, 2.5f, 150);
            }
            else
            {
                DoScreenShake(.12f, 3f, 90);
            }
            arcadeBody.TakeDamage(damage);
            Vector3 forcePush;
            forcePush = new Vector3();

            forcePush.x = 3 * facing;
            forcePush.y = 2f;

            arcadeBody.velocity.x = facing;

            if(!arcadeBody.isStatic)
            {
            
                arcadeBody.MovePosition(arcadeBody.transform.position + forcePush);
            }

            StateDispatcher.gameLoop.HandleTilemapCollisionWith(arcadeBody);
            StateDispatcher.gameLoop.DoShortPause(0.08f);
        }
        else if(typeDamage == 2) //PunchProjectile
        {
            // GetPunched runs only while life is above 1, before damage is applied; unlike the
            // punch, this push skips the isStatic check.
            float damage = attributeProvider.GetMaxValue("weaponpower");
            if(arcadeBody.life - 1 > 0)
            {
                arcadeBody.GetPunched((int)facing);
            }
           
            Vector3 forcePush;
            forcePush = new Vector3();
            forcePush.x = 5 * facing;
            forcePush.y = 1f;

            arcadeBody.velocity.x = facing;
            
            arcadeBody.MovePosition(arcadeBody.transform.position + forcePush);
            arcadeBody.TakeDamage(damage);
            StateDispatcher.gameLoop.DoShortPause(0.2f);

        }
        else if(typeDamage == 3) //Spirit punch projectile
        {
            // Spirit punches damage without pushing the target.
            float damage = attributeProvider.GetMaxValue("spiritpunch");

            if(arcadeBody.life - 1 > 0)
            {
                arcadeBody.GetPunched((int)facing);
            }

            arcadeBody.TakeDamage(damage);
            StateDispatcher.gameLoop.DoShortPause(0.03f);
        }
    }


    //Launch a spirit punch projectile in the facing direction
    public void LaunchSpiritProjectile(float speed = 200)
    {
        LinearProjectile projectile = StateDispatcher.gameLoop.projectileFactory.GetNewGameObject<LinearProjectile>(spiritPunchPoolId);
        projectile.Launch(spiritPunchLaunchSpot.position, new Vector2(facing, 0));
    }

    //Renable controls from the player
    void BeginUnstun()
    {
        StartCoroutine(UnstunRoutine());
    }

    /// <summary>
    /// Nine waits of stunTime / 9 alternate red and black (about 0.109 s each with 0.98), then the
    /// sprite turns white, its local position is reset and stunned is cleared. WaitForSeconds uses
    /// scaled time.
    /// </summary>
    IEnumerator UnstunRoutine()
    {
        float timerDur = stunTime / 9f;
        spriteGroup.tkSprite.color = Color.red;
        yield return new WaitForSeconds(timerDur);

        spriteGroup.tkSprite.color = Color.black;
        yield return new WaitForSeconds(timerDur);

        spriteGroup.tkSprite.color = Color.red;
        yield return new WaitForSeconds(timerDur);

        spriteGroup.tkSprite.color = Color.black;
        yield return new WaitForSeconds(timerDur);

        spriteGroup.tkSprite.color = Color.red;
        yield return new WaitForSeconds(timerDur);

        spriteGroup.tkSprite.color = Color.black;
        yield return new WaitForSeconds(timerDur);

        spriteGroup.tkSprite.color = Color.red;
        yield return new WaitForSeconds(timerDur);
        
        spriteGroup.tkSprite.color = Color.black;
        yield return new WaitForSeconds(timerDur);

        spriteGroup.tkSprite.color = Color.red;
        yield return new WaitForSeconds(timerDur);

        spriteGroup.tkSprite.color = Color.white;
        spriteGroup.tkSprite.transform.localPosition = new Vector3(0f,-0.29999992f, 0f);

        stunned = false;
    }

    /// <summary>
    /// Shakes the camera relative to its position with strength (1.5, 1.4, 0) times power. Two yoyo
    /// loops run the shake forward then back, so the total time is twice dur.
    /// </summary>
    void DoScreenShake(float dur, float power, int vibrato)
    {   
        playCamera.transform.DOShakePosition(dur, new Vector3(1.5f, 1.4f, 0f) * power, vibrato).SetRelative(true).SetLoops(2, LoopType.Yoyo);
    }

    /// <summary>
    /// Clears every contact flag, then solves horizontal and vertical tilemap overlap using the
    /// current velocity and gets a correction for each axis. The wall-touch test runs only when
    /// there is no ground contact. A wall can be grabbed only while the direction toward it is
    /// held, and blocked axes of both velocities are zeroed before the corrections move the
    /// transform.
    /// </summary>
    public void ResolveCollisionWithTilemap()
    {
        touchContacts.left = false;
        touchContacts.right = false;
        touchContacts.down = false;
        touchContacts.up = false;
        touchContacts.canGrabWall = false;

        float contactMagnitudeX;
        float contactMagnitudeY;

        // Makes the solver work with unscaled boxes for the player.
        StateDispatcher.gameLoop.collisionSolver.useScaled = false;

        StateDispatcher.gameLoop.collisionSolver.HandleHorizontalTilemapCollision(transform, collisionBox, velocity, out contactMagnitudeX, ref touchContacts);

        StateDispatcher.gameLoop.collisionSolver.HandleVerticalTilemapCollision(transform, collisionBox, velocity, out contactMagnitudeY, ref touchContacts);
        if (!touchContacts.down)
        {
            // The probe vector is facing times (1, 180), so it changes sign with facing.
            StateDispatcher.gameLoop.collisionSolver.HandleTouchWalls(transform, collisionBox, facing * new Vector3(1f, 180f),  ref touchContacts);
        }

        Vector3 newPosition = transform.position;

        if (touchContacts.left && !playerActions.Left.IsPressed)
        {
            touchContacts.canGrabWall = false;
        }

        if (touchContacts.right && !playerActions.Right.IsPressed)
        {
            touchContacts.canGrabWall = false;
        }
       
        if(touchContacts.left || touchContacts.right)
        {
            forceVelocity.x = 0f;
            velocity.x = 0f;
        }

        if(touchContacts.down || touchContacts.up)
        {
            forceVelocity.y = 0f;
            velocity.y = 0f;
        }
        newPosition.x += contactMagnitudeX;
        newPosition.y += contactMagnitudeY;

        transform.position = newPosition;
    }

    /// <summary>
    /// Reads the flag set by the last ResolveCollisionWithTilemap, not a new test.
    /// </summary>
    bool CheckCeiling()
    {
        return touchContacts.up;
    }

    bool CheckGround()
    {
        return touchContacts.down;
    }

    /// <summary>
    /// True when either side touched the tilemap in the last resolve, whether or not a grab is
    /// allowed.
    /// </summary>
    public bool SimpleCheckSides()
    {
        if (touchContacts.left || touchContacts.right)
            return true;

        return false;
    }
}
