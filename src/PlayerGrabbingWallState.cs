/*
 * Wall cling. Entry turns the player toward the touched wall, zeroes velocity and plays
 * StartGrabWall. No gravity is applied until that clip completes and sets beginFall. After that,
 * CheckOffWall slides the player down at 40% gravity, and once 0.09 s have passed, steering away
 * from the wall drops them into the fall state. A jump pushes off whichever wall is touched.
 * Losing both side contacts or touching the ground after beginFall switches to the ground state.
 */
using UnityEngine;

public class PlayerGrabbingWallState : PlayerState, IPlayerState {
    private bool grabbingWall;
    private float delayTimer;
    private bool beginFall;

    public bool IsStateLocked() {
        return false;
    }

    public void EnterState() {
        beginFall = false;
        playerController.currentState = "GrabWallState";
        GrabbedWall();
        grabbingWall = true;

        tkSpriteAnimator.Play("StartGrabWall");
        tkSpriteAnimator.AnimationCompleted += OnAnimationDone;

        delayTimer = 0;

        // This overrides the x speed that GrabbedWall just set toward the wall.
        playerController.velocity.x = 0;
    }

    public void ExitState() {
        grabbingWall = false;
        tkSpriteAnimator.AnimationCompleted -= OnAnimationDone;
    }

    public void RunState() {
        CheckOffWall();

        // A successful jump kicks off at 100 away from the touched wall and shifts the player 2
        // units out. The contact flags and canGrabWall are then cleared so they no longer read as
        // touching.
        if( playerController.AttemptJump() ) {
            if( playerController.touchContacts.left ) {
                playerController.velocity.x = 100;
                playerController.MovePosition( playerController.transform.position + Vector3.right * 2 );
            }
            else if( playerController.touchContacts.right ) {
                playerController.velocity.x = -100;
                playerController.MovePosition( playerController.transform.position - Vector3.right * 2 );
            }

            playerController.touchContacts.left = false;
            playerController.touchContacts.right = false;
            playerController.touchContacts.canGrabWall = false;
        }
        else {
            // && binds tighter than ||, so this is true when neither side wall is touched or the
            // ground is. Before beginFall it only logs. After beginFall it switches to the ground
            // state with y at half the max fall speed, pointing down.
            if( !playerController.touchContacts.left && !playerController.touchContacts.right || playerController.touchContacts.down ) {
                Debug.Log( "failed to grabb " + playerController.touchContacts.left + "  " + playerController.touchContacts.right );
                if(beginFall ) {
                    playerController.ToGroundState();
                    velocity = new Vector2( 0, -maxVelocity.y * 0.5f );
                    grabbingWall = false;
                } 
            }
        }
    }

    public void CheckOffWall() {
        if( beginFall && grabbingWall ) {
            // delayTimer only counts after the grab clip has finished. Steering away from the wall
            // is ignored for the first 0.09 s of sliding.
            delayTimer += playerController.timeStep;

            GetGroundAndApplyGravity( 0.4f );
            GetHorizontalMovement( 1f, false );

            if( delayTimer > 0.09f ) {
                if( playerController.touchContacts.right  ) {
                    // With the wall on the right, a negative x means steering left, away from it.
                    // The player moves 2 units off, switches to falling, and gets moveSpeed
                    // leftward with half the max fall speed downward. The left-wall branch mirrors
                    // this.
                    if( velocity.x < 0 ) {
                        Debug.Log( "get off wall" );
                        playerController.MovePosition( playerController.transform.position - Vector3.right * 2 );
                        playerController.ToFallState();
                        velocity = new Vector3( -playerController.moveSpeed, -maxVelocity.y * 0.5f );
                        grabbingWall = false;
                    }
                }
                else if( playerController.touchContacts.left ) {
                    if( velocity.x > 0 ) {
                        Debug.Log( "get off wall" );
                        playerController.MovePosition( playerController.transform.position + Vector3.right * 2 );
                        playerController.ToFallState();
                        velocity = new Vector3( playerController.moveSpeed, -maxVelocity.y * 0.5f );
                        grabbingWall = false;
                    }   
                }
            }
        }
    } 

    public void GrabbedWall() {
        if( playerController.touchContacts.left ) {
            // Facing points into the wall: -1 for a left wall and 1 for a right wall. It stays
            // unchanged if neither side is touched.
            playerController.facing = -1;
        }
        else if( playerController.touchContacts.right ) {
            playerController.facing = 1;
        }

        // regOne's x takes the facing sign and then becomes the sprite group's scale, which flips
        // the sprite horizontally.
        playerController.regOne.x = playerController.facing;
        playerController.spriteGroup.transform.localScale = playerController.regOne;
        playerController.playerTweener.TweenShrinkExpand();

        playerController.velocity.x = playerController.facing * playerController.moveSpeed;
        playerController.velocity.y = 0;
    }

    public void OnAnimationDone( tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip ) {
        // Only the end of StartGrabWall switches to GrabbingWall and enables sliding.
        if( clip.name == "StartGrabWall" ) {
            tkSpriteAnimator.Play( "GrabbingWall" );
            beginFall = true;
        }
    }
}
