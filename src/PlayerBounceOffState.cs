/*
 * Bounce after a stomp. Entry squishes the sprite, plays StompJump, clears forceVelocity, emits 12
 * jump particles and calls UpwardMovement, which sets y to 185 and moves the player up 4 units.
 * RunState applies gravity and the ground check. Unless a wall grab takes over, it steers at 1.1,
 * subtracts gravity once more scaled by Time.deltaTime, and switches to the fall state as soon as
 * y turns negative.
 */
using UnityEngine;

public class PlayerBounceOffState : PlayerState, IPlayerState {
    private float timer;
    float timedJump;
    private float jumpTimer;

    public bool IsStateLocked() {
        return false;
    }

    public void EnterState() {
        playerController.currentState = "BounceOffState";
        playerController.playerTweener.TweenSquishHorizontal();
        playerController.tkSpriteAnimator.Play("StompJump");
        timer = 0;
        playerController.forceVelocity = Vector2.zero;

        EffectsManager efm = Object.FindObjectOfType<EffectsManager>();
        efm.EmitJumpParticles( playerController.transform.position, 12 );

        UpwardMovement();
    }

    public void ExitState() {
    }

    public void RunState() {      
        GetGroundAndApplyGravity();

        if( isGrounded ) {
            playerController.ToGroundState();
            return;
        }
        
        if( false == GrabWallAction() ) {
            isGrounded = false;
            GetHorizontalMovement( 1.1f );
            playerController.velocity.y -= playerController.gravity * Time.deltaTime;
            if( playerController.velocity.y < 0 ) {
                playerController.ToFallState();
            }

            playerController.TryAttack();
        }
    }

    public void UpwardMovement() {
        velocity = new Vector2( velocity.x, 185  );
        playerController.MovePosition( playerController.transform.position + Vector3.up * 4 );
        isGrounded = false;
        jumpTimer = 0;
        timedJump = 0;
    }

    /// <summary>
    /// Releasing Jump sets timedJump to -1, which blocks further boosts until UpwardMovement resets
    /// it. While Jump is held, y is set to 30% of gravity for up to 0.2 s of accumulated
    /// Time.deltaTime.
    /// </summary>
    public void CheckJumpHold() {
        if( !playerActions.Jump.IsPressed ) {
            timedJump = -1;
        }		
        else if( playerActions.Jump.IsPressed && jumpTimer < 0.2f && timedJump > -1 )
        {
            velocity = new Vector3( velocity.x, gravity * 0.3f  );
            
            jumpTimer = jumpTimer + Time.deltaTime;
        }
    }
}
