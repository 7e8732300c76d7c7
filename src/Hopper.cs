using UnityEngine;

/// <summary>
/// Enemy that stands still between short hops, bounces off walls and freezes briefly after a stun.
/// </summary>
public class Hopper : MonoBehaviour
{
    public float walkSpeed;

    public float jumpPower;

    public ArcadeBody arcadeBody;

    private int facing;

    private string state;

    private float postStun;

    private float hopTimer;

    private void Start()
    {
        arcadeBody = GetComponent<ArcadeBody>();

		arcadeBody.onRecoverStun += OnRecoverStun;
		arcadeBody.onDamage += OnDamage;

		state = "idle";
        facing = UnityEngine.Random.Range(0f, 1f) < 0.5f ? 1 : -1;
        arcadeBody.tk2dSpriteAnimator.Sprite.scale = new Vector3(facing, 1f, 1f);
        arcadeBody.velocity.x = facing * walkSpeed;
        arcadeBody.onUpdate += LUpdate;
        // postStun above 0.15 means no post-stun freeze. Damage sets it to -1 to start one.
        postStun = 6;
        arcadeBody.tk2dSpriteAnimator.Play("HopperHop");
		arcadeBody.deathAnime = "HopperDie";
	}

    /// <summary>
    /// Called when the arcadeBody is updated.
    /// Calls the specific state function depending on state
    /// </summary>
    private void LUpdate()
    {
       // Every state except STUN runs the walk logic, including "idle" and "injump".
       switch (state)
        {
            case "STUN":
                    arcadeBody.velocity.x = 0;
                break;
            default:
                    WalkState();
                break;
        }
    }

    /// <summary>
    /// Continous state checks on the Walk State
    /// It makes checks on whether the player hopper has stun or not
    /// It makes checks on the hoppers when it has collided on the sides and changes direction
    /// and jumps up a little
    /// It animates the hopper depending on grounded or not
    /// And make checks when to actually jump.
    /// </summary>
    private void WalkState()
    {
        // The freeze counts up from -1 to just past 0.15, about 1.15 seconds of scaled time, then
        // parks the value at 5 so the check stays false. The first condition is already covered by
        // the second.
        if(postStun < 0 || postStun < 0.15f)
        {
            arcadeBody.velocity.x = 0;
            postStun += StateDispatcher.gameLoop.scaledTimeStep;
            if(postStun > 0.15f)
            {
                postStun = 5f;
            }
            return;
        }

        if (arcadeBody.CheckSides())
        {
            facing *= -1;
            arcadeBody.tk2dSpriteAnimator.Sprite.scale = new Vector3(facing, 1f, 1f);
            arcadeBody.velocity.x = facing * walkSpeed;
            // Turning at a wall also adds a small hop, at 40% of jump power.
            arcadeBody.velocity.y = jumpPower * 0.4f;
            // Stepping one frame sideways right away moves the body off the wall, so the side
            // check doesn't flip it straight back next frame.
            arcadeBody.MoveStepHorizontal(StateDispatcher.gameLoop.scaledTimeStep);
        }

        if (arcadeBody.touchContacts.down)
        {
            arcadeBody.tk2dSpriteAnimator.Play("HopperIdle");
        }
        else
        {
            arcadeBody.tk2dSpriteAnimator.Play("HopperHop");
        }

        switch (state)
        {
            case "idle":
                arcadeBody.velocity.x = 0;
                // It can only hop after 0.4 seconds on the ground, and only while touching the
                // floor.
                if(hopTimer > 0.4f && arcadeBody.touchContacts.down)
                {
                    arcadeBody.velocity.y = jumpPower;
                    arcadeBody.velocity.x = facing * walkSpeed;
                    state = "injump";
                    hopTimer = 0f;
                }
                break;
            case "injump":
                // This is a fixed 0.5 second window after a jump, not a landing check.
                if (hopTimer > 0.5f)
                {
                    state = "idle";
                    hopTimer = 0f;
                }
                break;
          }

        hopTimer += StateDispatcher.gameLoop.scaledTimeStep;
    }

    private void OnRecoverStun()
    {
        state = "idle";
        // Vertical speed is cleared so it doesn't keep any leftover launch.
        arcadeBody.velocity.y = 0;
        arcadeBody.tk2dSpriteAnimator.Play("HopperHop");

    }

    private void OnDamage()
    {
        postStun = -1;
        // Damage knocks it upward. The freeze itself starts only after recovery, once WalkState
        // runs again.
        arcadeBody.velocity.y = 30;
        state = "STUN";
        arcadeBody.tk2dSpriteAnimator.Play("HopperStun");

	}


}
