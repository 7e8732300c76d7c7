/*
 * Base class for player states. It holds the PlayerController, and its properties read and write
 * isGrounded, velocity and maxVelocity on the controller itself. The short wrappers forward
 * gravity, ground check, movement and wall grab calls to the controller. Subclasses can override
 * GizmosDraw and CanUseItem.
 */
using UnityEngine;

public class PlayerState {
    //Player Controller
    public PlayerController playerController;

    //Provides check for whether an action can be done in a particular state
    public bool canUseItem;

    #region Copy Player Variables
    //It hurts my eyes to see "playerController.stuff' every time so these are Cached vars
    public bool isGrounded {
        get {
            return playerController.isGrounded;
        }
        set{
            playerController.isGrounded = value;
        }
    }
    public tk2dSpriteAnimator tkSpriteAnimator {
        get {
            return playerController.tkSpriteAnimator;
        }
    }
    /// <summary>
    /// Vector3 is a struct, so a single component cannot be assigned through this property. States
    /// either assign a whole vector or write playerController.velocity.x directly.
    /// </summary>
    public Vector3 velocity {
        get {
            return playerController.velocity;
        }
        set {
            playerController.velocity = value;
        }
    }
    public Vector3 maxVelocity {
        get {
            return playerController.maxVelocity;
        }
        set {
            playerController.maxVelocity = value;
        }
    }
    public float gravity {
        get {
            return playerController.gravity;
        }
    }
    public PlayerActions playerActions {
        get {
            return playerController.playerActions;
        }
    }
    public tk2dSpriteAttachPoint AttachPoints {
        get {
            return playerController._attachPoints;
        }
    }
    public float fixedElapsedTime {
        get {
            return playerController.fixedElapsedTime;
        }
    }
    #endregion


    //Changing Player Functions
    public void ApplyGravity( float multiplier ) {
        playerController.ApplyGravity( multiplier );
    }
    public void GetGroundCheck( float multiplier = 1f, bool changeState = true) {
        playerController.GetVerticalCheck( multiplier, changeState );
    }
    /// <summary>
    /// The same multiplier scales both the gravity step and the vertical check that follows it.
    /// </summary>
    public void GetGroundAndApplyGravity( float multiplier = 1f, bool changeState = true) {
        playerController.ApplyGravity( multiplier );
        playerController.GetVerticalCheck( multiplier, changeState );
    }
    public void GetHorizontalMovement(float multiplier = 1f, bool changefacing = true, bool canControl = true, float deltaSpeed = 1f) {
        playerController.GetHorizontalMovement( multiplier, changefacing, canControl, deltaSpeed);
    }
    public bool GrabWallAction() {
       return playerController.GrabWallAction();
    }

    //Overriden Functions
    public virtual void GizmosDraw() {}
    /// <summary>
    /// PlayerStateMachine.CanUseItem asks the current state through this method. By default it
    /// returns the canUseItem field.
    /// </summary>
    public virtual bool CanUseItem() {
        return canUseItem;
    }

    
}
