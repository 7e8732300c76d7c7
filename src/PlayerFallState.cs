/*
 * Falling state. Entry plays a clip chosen by whether jump charges remain and sets y to -50.
 * RunState then moves through time phases measured from enterTime.
 */
using UnityEngine;

public class PlayerFallState : PlayerState, IPlayerState {
    private float timer;
    private float enterTime;

    public bool IsStateLocked() {
        return false;
    }

    public void EnterState() {
        enterTime = fixedElapsedTime;
        playerController.currentState = "FallState";

        if( playerController.jumpCharges > 0 ) {
            tkSpriteAnimator.Play( "FallCharges" );
        }
        else {
            tkSpriteAnimator.Play( "FallNoCharges" );
        }

        timer = fixedElapsedTime;
        playerController.velocity.y = -50;
    }

    public void ExitState() {
    }

    public void RunState() {
        // Below 0.032 s the player hangs at y 0 while x loses 3% per step. Between 0.032 and 0.050
        // s, y is -100. After that, gravity, steering, landing and wall grabs apply; at exactly
        // 0.032 s this third branch already runs. Attack and jump are tried in every phase.
        if( fixedElapsedTime - enterTime < 0.032f ) {
            playerController.velocity.y = 0;
            playerController.velocity.x *= 0.97f;
            playerController.TryAttack();
            playerController.AttemptJump();
        }
        else if( fixedElapsedTime - enterTime > 0.032f && fixedElapsedTime - enterTime < 0.050f ) {
            playerController.velocity.y = -100;
            playerController.TryAttack();
            playerController.AttemptJump();
        }
        else {
            GetGroundAndApplyGravity();

            GetHorizontalMovement(0.87f);

            if( isGrounded ) {
                playerController.velocity.x = 0;
                playerController.ToGroundState();
            }
            else {
                playerController.TryAttack();
                GrabWallAction();

                // With plumbercape or cape, holding Jump with no charges left sets y to -35 each
                // step, which caps the descent. Otherwise a normal jump attempt runs.
                if( StateDispatcher.playerUpgradeProvider.powerUpsProvider.HasPowerUp("plumbercape") || StateDispatcher.usableItemProvider.HasItem("cape") ) {
                    if( playerController.jumpCharges <= 0 && playerActions.Jump.IsPressed  ) {
                        playerController.velocity.y = -35f;
                    }
                    else {
                        playerController.AttemptJump();
                    }
                }
                else {
                    playerController.AttemptJump();
                }
            }
        }
    }
}
