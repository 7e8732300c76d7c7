/*
 * Air dash. Entry launches the player sideways at 280 times facing with a lift of 3 and spawns an
 * explosion effect. RunState counts time in StateDispatcher.timeStep units and then hands off to
 * the ground or fall state.
 */
using UnityEngine;

public class PlayerAirDashState : PlayerState, IPlayerState {
    private float timer;

    public bool IsStateLocked() {
        return false;
    }

    public void EnterState() {
        timer = 0;
        playerController.velocity.x = 280 * playerController.facing;
        playerController.velocity.y = 3;
        tkSpriteAnimator.Play("AirDash");
        
        EffectsManager effectManager = Object.FindObjectOfType<EffectsManager>();
        effectManager.SpawnMainExplosion(
            playerController.transform.position,
            "MainExplosion",
            1
        );

        Debug.Log("enter dash state");
    }

    public void ExitState() {
        
    }

    public void RunState() {
        timer += StateDispatcher.timeStep;
        // Until 0.15 s the entry velocity is left alone. After that, y is forced to 20 and
        // steering applies. Gravity and the ground check start after 0.19 s. Landing goes to the
        // ground state; still airborne after 0.24 s goes to the fall state.
        if( timer > 0.15f ) {
            playerController.velocity.y = 20;
            
            if( timer > 0.19f  ) {
                GetGroundAndApplyGravity();
            }

            GetHorizontalMovement( 0.87f );

            if( isGrounded ) {
                playerController.velocity.x = 0;
                playerController.ToGroundState();
            }
            else if( timer > 0.24f ) {
                playerController.ToFallState();
            }
        }
    }
}
