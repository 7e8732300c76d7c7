/*
 * Jump state. Entry squishes the sprite, subscribes to clip completion and calls Jump, which asks
 * the controller to jump with 0.4 and plays jumpStartAnimationName. When any of the four start
 * clips ends, the Jump clip follows.
 */
using UnityEngine;

public class PlayerJumpState : PlayerState, IPlayerState {
    float timedJump;
    private float jumpTimer;
    public string jumpStartAnimationName;

    public bool IsStateLocked() {
        return false;
    }

    public void EnterState() {
        playerController.currentState = "JumpState";
        playerController.playerTweener.TweenSquishHorizontal();

        tkSpriteAnimator.AnimationCompleted += OnAnimationDone;

        Jump();
    }

    public void ExitState() {
        tkSpriteAnimator.AnimationCompleted -= OnAnimationDone;
    }

    public void RunState() {
        GetGroundAndApplyGravity();

        // Unless a wall grab takes over, gravity is subtracted once more on top of
        // GetGroundAndApplyGravity, and the state switches to falling as soon as y goes negative.
        // AttemptJump runs in both cases.
        if( false == GrabWallAction() ) {
            isGrounded = false;
            GetHorizontalMovement( 1.1f );
            playerController.velocity.y -= playerController.gravity * playerController.timeStep;
            if( playerController.velocity.y < 0 ) {
                playerController.ToFallState();
            }
            CheckJumpHold();
            playerController.TryAttack();
        }

        playerController.AttemptJump();
    }

    public void Jump() {
        playerController.Jump( 0.4f );
        isGrounded = false;
        jumpTimer = 0;
        timedJump = 0;
        playerController.tkSpriteAnimator.Play( jumpStartAnimationName );
    }

    public void OnAnimationDone( tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip ) {
        if( clip.name == "StartJump" || clip.name == "PunchJump" || clip.name == "WallJump"  || clip.name == "StompJump" ) {
            playerController.tkSpriteAnimator.Play( "Jump" );
        }
    }

    /// <summary>
    /// Holding Jump sets y to 30% of the max gravity attribute for up to 0.2 s of timeSteps. A
    /// single release sets timedJump to -1, so pressing again gives no further boost until Jump
    /// resets it.
    /// </summary>
    public void CheckJumpHold() {
        if( false == playerActions.Jump.IsPressed ) {
            timedJump = -1;
        }		
        else if( playerActions.Jump.IsPressed && jumpTimer < 0.2f && timedJump > -1  ) {
            velocity = new Vector2( velocity.x, StateDispatcher.playerUpgradeProvider.attributeProvider.GetMaxValue("gravity") * 0.3f );
            jumpTimer = jumpTimer + playerController.timeStep;
        }
    }
}
