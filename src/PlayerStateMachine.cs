using UnityEngine;

/// <summary>
/// Holds exactly one active state; BeginState must be called before any other method, because
/// currentState starts null.
/// </summary>
public class PlayerStateMachine {
    private IPlayerState currentState;

    public PlayerStateMachine() {

    }

    //Moves StateMachine out of "Entry State"
    public void BeginState(IPlayerState playerState) {
        currentState = playerState;
        currentState.EnterState();
    }

    //Changes to Another State
    public void SwitchState(IPlayerState playerState) {
        // A locked state ignores switch requests entirely; the request is dropped rather than
        // queued.
        if( currentState.IsStateLocked() == false ) {
            currentState.ExitState();
            currentState = playerState;
            currentState.EnterState();
        }
    }

    //Runs the CurrentState Function in Fixed Update.
    public void RunState() {
        currentState.RunState();
    }

    //Draws Gizmos in OnDrawGizmos(). Used only for Debugging at this time
    public void GizmosDraw() {
        currentState.GizmosDraw();
    }

    //Checks if the item can be used in this state.
    public bool CanUseItem() {
        return currentState.CanUseItem();
    }

}
