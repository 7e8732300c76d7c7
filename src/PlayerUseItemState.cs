/*
 * Item use. Entry plays the clip named by useItemAnim. Each step applies gravity and the ground
 * check. Any clip completing returns the player to the ground state, because both branches of
 * OnAnimationDone do the same thing.
 */
using UnityEngine;

public class PlayerUseItemState : PlayerState, IPlayerState {
    public string useItemAnim;

    public bool IsStateLocked() {
        return false;
    }

    public void EnterState() {
        tkSpriteAnimator.Play( useItemAnim );
        tkSpriteAnimator.AnimationCompleted += OnAnimationDone;
    }

    public void ExitState() {
        tkSpriteAnimator.AnimationCompleted -= OnAnimationDone;
    }

    public void RunState() {
        
        GetGroundAndApplyGravity();
    }

    public void OnAnimationDone( tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip ) {
        if( clip.name != "AirDash" ) {
            playerController.ToGroundState();
        }
        else {
            playerController.ToGroundState();
        }
    }
}
