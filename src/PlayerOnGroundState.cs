/*
 * Grounded state. Entry plays Land with a landing tween. After Land completes, RunState picks
 * StartRun, Run or Idle from the x speed each step. Run is used only once StartRun has completed
 * since the last idle, because Idle clears canRun.
 */
using UnityEngine;

public class PlayerOnGroundState : PlayerState, IPlayerState {
    bool outOfLand;
    private bool canRun;

    public bool IsStateLocked() {
        return false;
    }

    public void EnterState()  {
        outOfLand = false;
        playerController.currentState = "OnGroundState";
        playerController.playerTweener.TweenSplatFloor();
        tkSpriteAnimator.Play( "Land" );
        tkSpriteAnimator.AnimationCompleted += OnAnimationDone;
    }

    public void ExitState() {
        tkSpriteAnimator.AnimationCompleted -= OnAnimationDone;
    }

    public void RunState() {
        if( outOfLand ) {
            if( playerController.velocity.x != 0 ) {
                if( !canRun ) {
                    playerController.tkSpriteAnimator.Play( "StartRun" );
                }
                else {
                    playerController.tkSpriteAnimator.Play( "Run" );
                }
            }
            else {
                playerController.tkSpriteAnimator.Play( "Idle" );
                canRun = false;
            }
        }

        // GetVerticalCheck runs here and again inside GetGroundAndApplyGravity. Leaving the ground
        // switches to falling, and attack and jump are tried on every step.
        playerController.GetVerticalCheck( 1f, true );
        GetGroundAndApplyGravity();

        playerController.GetHorizontalMovement( 1f, true, true, 0.6f );

        if( false == isGrounded ) {
            playerController.ToFallState();
        }

        playerController.TryAttack();

        playerController.AttemptJump();
    }

    public void OnAnimationDone( tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip ) {
        if( clip.name == "Land" ) {
            outOfLand = true;
        }
        else if( clip.name == "StartRun" ) {
            canRun = true;
        }
    }
}
