/*
 * A walking enemy whose direction is owned by ArcadeBody.facing: it only reads that value, sets
 * velocity from it and stands still for a short moment each time it changes. OnDamage and
 * OnRecoverStun switch between STUN and WALK through ArcadeBody events, and postStun keeps it
 * still for a while after each stun before walking resumes.
 */
using UnityEngine;

public class Murtle : MonoBehaviour
{
    public float walkSpeed;
    public ArcadeBody arcadeBody;


    private float waitTimer;
    private string state;

    private float postStun;

    public string dieAnime = "MurtleDie";
    public string walkAnime = "MurtleWalk";
    public string stunAnime = "MurtleStun";

    /// <summary>
    /// Changed outside this class; lastFacing remembers the value last walked with so WalkState can
    /// spot a turn.
    /// </summary>
    private int facing => arcadeBody.facing;
    private int lastFacing;

    private void Start()
    {
        arcadeBody = GetComponent<ArcadeBody>();

		arcadeBody.onRecoverStun += OnRecoverStun;
		arcadeBody.onDamage += OnDamage;
        arcadeBody.deathAnime = dieAnime;

		state = "WALK";

		arcadeBody.facing = UnityEngine.Random.Range(0f, 1f) < 0.5f ? 1 : -1;
		arcadeBody.tk2dSpriteAnimator.Sprite.scale = new Vector3(facing, 1f, 1f);
		arcadeBody.velocity.x = facing * walkSpeed;

		arcadeBody.onUpdate += LUpdate;

		postStun = 6;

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
    /// Waits a moment after the facing changes before walking on
    /// Checkups to stun and recoverstun and animate it.
    /// </summary>
    private void WalkState()
    {
        // lastFacing starts at 0, so the first WalkState counts as a turn and the enemy waits
        // before its first step. Once waitTimer passes 0.3 it falls through and walks in that same
        // update.
        if(lastFacing != facing)
        {
            waitTimer += StateDispatcher.scaledtimeStep;
            if(waitTimer > 0.3f)
            {
                arcadeBody.tk2dSpriteAnimator.Play(walkAnime);
                waitTimer = 0;
                lastFacing = facing;
            }
            else
            {
                arcadeBody.velocity.x = 0;
                arcadeBody.tk2dSpriteAnimator.Play(walkAnime);
                return;
            }
        }
        
        // Same pause as after damage: from -1, postStun must climb past 0.15 before walking
        // resumes, then the value 5 keeps this branch off until the next damage.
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

        arcadeBody.velocity.x = facing * walkSpeed;
        lastFacing = facing;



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
