/*
 * Hurt state that locks the state machine. While stateLock is true, PlayerStateMachine.SwitchState
 * refuses every switch, and y is held at -200 each step. After delay seconds it unlocks and
 * switches to falling. ExitState then schedules DelayedEvent with 0.4 through the game loop, which
 * clears stillStunned and resets the sprite tint to white.
 */
using UnityEngine;

public class PlayerHurtState : PlayerState, IPlayerState {
    public string useItemAnim;
    public float timer;
    public float delay;
    private bool stateLock;

    public bool IsStateLocked() {
        return stateLock;
    }

    public void EnterState() {
        stateLock = true;
        timer = 0;
        playerController.stillStunned = true;
        playerController.velocity.y = -200;
        playerController.tkSpriteAnimator.Play( "Hurt" );
    }

    public void ExitState() {
        StateDispatcher.gameLoop.gameEventCollection.CreateNewEvent( 0.4f, DelayedEvent );
    }

    public void RunState() {
        playerController.velocity.y = -200;
        timer += StateDispatcher.timeStep;
        if( timer > delay ) {
            stateLock = false;
            playerController.ToFallState();
        }
    }

    public void DelayedEvent() {
        playerController.stillStunned = false;
        playerController.tkSprite.color = Color.white;
    }
}
