/*
 * Punch state driven by sprite animator callbacks. Entry plays Punch, subscribes to completion and
 * frame events, zeroes y, cuts x to 30% and slows effects time to 0.7. Frame events open the hit
 * window and mark the spirit frame, and completion sets animDone. RunState has two phases. During
 * the punch it applies reduced gravity and steering and can go straight to the ground state. Once
 * punchDone is set, it plays PunchBounceBack and falls after 0.06 s. ExitState reverses the
 * subscriptions, the hit flag and the time scale.
 */
using UnityEngine;

public class PlayerAttackState : PlayerState, IPlayerState {
    /// <summary>
    /// This is the vertical speed at entry. If it was nonzero, the punch hangs in place for the
    /// first 0.11 s.
    /// </summary>
    private float lastVelocityY;
    private float timer;
    private float horTimer;
    private float spiritTimer;
    public bool longHit;
    public bool animDone;
    private bool spiritOn;
    private bool punchDone;

    public bool IsStateLocked() {
        return false;
    }

    public void EnterState() {
        punchDone = false;
        spiritOn  = false;
        tkSpriteAnimator.Play( "Punch" );
        // Each entry adds these handlers again, so ExitState must remove them or they would stack
        // up.
        tkSpriteAnimator.AnimationCompleted += OnAttackAnimDone;
        tkSpriteAnimator.AnimationEventTriggered += HandleAnimationEvent;

        playerController.checkHit = false;
        playerController.currentState = "AttackState";
        lastVelocityY = playerController.velocity.y;
        playerController.velocity.y = 0;
        timer = fixedElapsedTime;
        horTimer = fixedElapsedTime;
        spiritTimer = fixedElapsedTime;

        // With no jump charges left, a punch restores one charge. This only happens while
        // canPunchAgain is true, and the line below clears that flag.
        if( playerController.jumpCharges == 0 && playerController.canPunchAgain ) {
            playerController.canPunchAgain = false;
            playerController.attributeProvider.SetIn( "jumpCharges", 1 );
        }

        longHit = false;
        playerController.velocity.x *= 0.3f;
        StateDispatcher.gameLoop.effectsTimeScale = 0.7f;
        animDone = false;
    }

    public void ExitState() {
        tkSpriteAnimator.AnimationCompleted -= OnAttackAnimDone;
        tkSpriteAnimator.AnimationEventTriggered -= HandleAnimationEvent;
        playerController.checkHit = false;
        StateDispatcher.gameLoop.effectsTimeScale = 1f;
    }

    public void RunState() {
        if( punchDone ) {
            if( fixedElapsedTime - timer > 0.06f ) {
                playerController.ToFallState();
            }

            playerController.AttemptJump();
        }
        else {
            // The (int) cast truncates, so a speed between -1 and 1 counts as zero and no hang is
            // applied.
            if( fixedElapsedTime - timer < 0.11f && (int)lastVelocityY != 0 ) {
                playerController.velocity.y = 0;
            }
            else {
                // The glidepunch power-up or the punchslide item halves the gravity multiplier
                // from 0.5 to 0.25.
                if( StateDispatcher.playerUpgradeProvider.powerUpsProvider.HasPowerUp("glidepunch") || StateDispatcher.usableItemProvider.HasItem("punchslide") ) {
                    ApplyGravity( 0.25f );
                }
                else {
                   ApplyGravity( 0.5f );
                }

                // Releasing Fire ends the punch only once the clip has finished or the spirit
                // frame has fired. Holding Fire keeps the punch running.
                if( playerActions.Fire.IsPressed == false ) {
                    if( animDone || spiritOn ) {
                        punchDone = true;
                        timer = fixedElapsedTime;
                        tkSpriteAnimator.Play( "PunchBounceBack" );
                        return;
                    }
                }
            }

            

            GetGroundCheck( 1f, false );
            if( isGrounded ) {
                // On the ground, steering is damped to 55% of its result. In the air, the player
                // drives forward at full moveSpeed in the facing direction.
                GetHorizontalMovement( 1f, false, true, 1f );
                playerController.velocity.x *= 0.55f;
            }
            else {
                playerController.velocity.x = playerController.facing * playerController.moveSpeed;
            }

            if( animDone ) {
                if( playerController.isGrounded || playerController.touchContacts.left || playerController.touchContacts.right || playerController.touchContacts.up ) {
                    playerController.ToGroundState();
                }
                else { // if in air we see if player is trying to move. 
                    // && binds tighter than ||, so this is true when the pressed direction is
                    // opposite to the facing.
                    if( playerActions.Left.IsPressed && playerController.facing == 1 || playerActions.Right.IsPressed && playerController.facing == -1 ) {
                        playerController.ToGroundState();
                    }
                }
            }

            playerController.AttemptJump();
        }
    }

    public void OnAttackAnimDone( tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip ) {
        animDone = true;
    }

    public void HandleAnimationEvent( tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNo ) {
        tk2dSpriteAnimationFrame frame = clip.GetFrame( frameNo );
        // The hit event enables hit checks and plays the punch sound. The spirit event launches a
        // projectile at 400 only with spiritpunch, but it sets spiritOn in every case, which lets
        // a Fire release end the punch.
        if( frame.eventInfo != string.Empty ) {
            if( frame.eventInfo == "hit" ) {
                playerController.checkHit = true;
                StateDispatcher.audioManager.PlayOneShot( "Punch" );
            }
            else if( frame.eventInfo == "spirit" ) {
                if( StateDispatcher.playerUpgradeProvider.powerUpsProvider.HasPowerUp("spiritpunch") ) {
                    playerController.LaunchSpiritProjectile( 400 );
 
                    
                }
                spiritOn = true;
            }
        }
    }

    public override void GizmosDraw() {
    }
}
