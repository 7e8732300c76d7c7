/*
 * A walking enemy that patrols, turns at side contacts while grounded and, when the player is near
 * at a similar height, turns toward them, stands still briefly and then runs at them. ArcadeBody
 * drives it: onUpdate calls LUpdate every step, onDamage switches to STUN and onRecoverStun
 * returns to WALK. postStun is shared between OnDamage and WalkState to hold the enemy still for a
 * while after each stun, and chaseTimer carries the wind-up of a charge across updates.
 */
using UnityEngine;

public class Kalpo : MonoBehaviour
{
    public string walkAnime;

	public string stunAnime;

	public string dieAnime;

	public string attackAnime;

    public float walkSpeed;

    public float runSpeed;

    public ArcadeBody arcadeBody;

    public GameObject spriteGroup;

    public float chaseDistance;

    private int facing;

    private string state;

    private float postStun;

    private float chaseTimer;

    /// <summary>
    /// Read through the game loop on every access, so it follows whichever player controller the
    /// loop holds at that moment.
    /// </summary>
    public PlayerController playerController => StateDispatcher.gameLoop.playerController;

    private void Start()
    {
        arcadeBody = GetComponent<ArcadeBody>();

		arcadeBody.onRecoverStun += OnRecoverStun;
		arcadeBody.onDamage += OnDamage;

		state = "WALK";

		facing = UnityEngine.Random.Range(0f, 1f) < 0.5f ? 1 : -1;

		arcadeBody.tk2dSpriteAnimator.Sprite.scale = new Vector3(facing, 1f, 1f);

		arcadeBody.velocity.x = facing * walkSpeed;

		arcadeBody.onUpdate += LUpdate;

		// Any value at or above 0.15 turns the post-stun pause off, so a fresh enemy walks at
		// once; OnDamage sets it to -1 to start the pause.
		postStun = 6;
		arcadeBody.deathAnime = dieAnime;

		arcadeBody.tk2dSpriteAnimator.Play(walkAnime);
	}

    /// <summary>
    /// Called when the arcadeBody is updated.
    /// Calls the specific state function depending on state
    /// </summary>
    private void LUpdate()
    {
        switch (state)
        {
            case "WALK":
                    WalkState();
                break;
            case "STUN":
                    arcadeBody.velocity.x = 0;
                break;
        }
    }
    
    /// <summary>
    /// Continous checkups on the walk state
    /// This watches for presence of player, direction change towards player
    /// Turning around when collided with something that isn't ground (walls etc)
    /// and also attack the player when nearby (with cooldown)
    /// It also animates it
    /// </summary>
    private void WalkState()
    {
        // Post-stun pause: starting from -1, the enemy stands still until more than 1.15 of
        // accumulated step has passed, e.g. 70 updates at a step of 1/60, then postStun jumps to 5
        // so this branch stays off until the next damage.
        if (postStun < 0 || postStun < 0.15f)
        {
            arcadeBody.velocity.x = 0;
            postStun += StateDispatcher.gameLoop.scaledTimeStep;
            if (postStun > 0.15f)
            {
                postStun = 5f;
            }
            return;
        }

        // Turning only while grounded keeps a mid-air side contact from flipping it; after the
        // flip it takes one horizontal step of the current scaled timestep.
        if (arcadeBody.CheckSides() && arcadeBody.touchContacts.down)
        {
            facing *= -1;
            arcadeBody.tk2dSpriteAnimator.Sprite.scale = new Vector3(facing, 1f, 1f);
            arcadeBody.MoveStepHorizontal(StateDispatcher.gameLoop.scaledTimeStep);
        }

        if (Vector3.Distance(playerController.transform.position, transform.position) < chaseDistance)
        {
            // The 8-unit vertical window ignores a player on another floor, and such a player
            // leaves it walking as if nobody were near.
            if(Mathf.Abs(playerController.transform.position.y - transform.position.y) < 8)
            {
                // Mathf.Sign returns 1 for zero, so a player directly above or below makes it face
                // right.
                facing = (int)Mathf.Sign(playerController.transform.position.x - transform.position.x);
                arcadeBody.tk2dSpriteAnimator.Sprite.scale = new Vector3(facing, 1f, 1f);
                // Wind-up: chaseTimer climbs from 0 while it stands still, and running starts once
                // it passes 0.4; the clamp to 1 keeps the run going without the value growing
                // further.
                if (chaseTimer > 0.4f)
                {
                    arcadeBody.velocity.x = facing * runSpeed;
                    arcadeBody.tk2dSpriteAnimator.Play(attackAnime);
                }
                else
                {
                    arcadeBody.velocity.x = 0f;
                }
                chaseTimer = Mathf.Clamp(chaseTimer + StateDispatcher.gameLoop.scaledTimeStep, 0f, 1f);
            }
            else
            {
                arcadeBody.velocity.x = facing * walkSpeed;
                chaseTimer = 0;
            }
        }
        else
        {
            // Leaving range resets the wind-up, so the next approach waits the full 0.4 again.
            arcadeBody.velocity.x = facing * walkSpeed;
            chaseTimer = 0;
        }

    }
    private void OnRecoverStun()
    {
        state = "WALK";
        arcadeBody.velocity.y = 0;
        arcadeBody.tk2dSpriteAnimator.Play(walkAnime);

    }

    private void OnDamage()
    {
        postStun = -1;
        arcadeBody.velocity.y = 30;
        state = "STUN";
        arcadeBody.tk2dSpriteAnimator.Play(stunAnime);

	}


}
