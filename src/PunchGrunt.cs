using UnityEngine;

/// <summary>
/// Enemy that waits, then leaps horizontally at a player who is near and within 64 units
/// vertically. It cannot be killed during the leap unless the player has the "ironfist" power-up.
/// </summary>
public class PunchGrunt : MonoBehaviour
{
    public string idleAnime;

    public string punchAnime;

    public string dieAnime;

    public ArcadeBody arcadeBody;

    public float detectDistance;

    public float moveSpeed;

    public GameObject spriteGroup;

    public float attackDelay;

    private float attackTimer;

    private string currentState;

    private Vector3 direction;

    public PlayerController playerController => StateDispatcher.gameLoop.playerController;

    private void Start()
    {
        // Only the x component is used, and it always holds plus or minus one.
        direction = Vector3.zero;
        currentState = "idle";
        attackTimer = 0;
        arcadeBody = GetComponent<ArcadeBody>();
        arcadeBody.onUpdate += LUpdate;
		arcadeBody.onDamage += OnDamage;
		arcadeBody.onRecoverStun += OnRecoverStun;
 		arcadeBody.deathAnime = dieAnime;

		LookAtPlayer();
       
    }

    /// <summary>
    /// This function takes reference of the player position
    /// and flips the sprite toward the player.
    /// This assumes that the creator always flips the sprite ad intended to be a left facing sprite.
    /// </summary>
	public void LookAtPlayer()
    {
        Vector3 directionToPlayer = (playerController.transform.position - transform.position).normalized;
		direction.x = Mathf.Sign(directionToPlayer.x);
		arcadeBody.tk2dSpriteAnimator.Sprite.scale = new Vector3(direction.x, 1f, 1f);
	}

    /// <summary>
    /// Called when the arcadeBody is updated.
    /// Calls the specific state function depending on state
    /// </summary>
    private void LUpdate()
    {
       switch (currentState)
        {
            case "idle":
                IdleState();
                    break;
            case "d_attack":
                    DelayAttackState();
                break;
            case "attack":
                    AttackState();
                break;
            case "cooloff":
                    AttackCooloffState();
                break;
        }
    }

    /// <summary>
    /// This function checks for the player for the enemy
    /// and also checks if the player is on the above or below
    /// then changes state if the player is near.
    /// </summary>
    private void IdleState()
    {
        // It leaps only from the ground, so it can't start an attack in mid-air.
        if (Vector2.Distance(transform.position, playerController.transform.position) < detectDistance && arcadeBody.touchContacts.down)
        {
            if (Mathf.Abs(playerController.transform.position.y - transform.position.y) < 64)
            {
                attackTimer = 0;
                currentState = "d_attack";

                Vector3 directionToPlayer = (playerController.transform.position - transform.position).normalized;
				direction.x = Mathf.Sign(directionToPlayer.x);
				arcadeBody.tk2dSpriteAnimator.Sprite.scale = new Vector3(direction.x, 1f, 1f);

				arcadeBody.tk2dSpriteAnimator.Play(punchAnime);
			}
		}
    }

    /// <summary>
    /// This function waits for some amount of time to launch also
    /// has logic to check if player has ironfist upgrade. If not the punchgroont become unkillable
    /// when attacking the player (suprisually). 
    /// </summary>
    private void DelayAttackState()
    {
		attackTimer += StateDispatcher.gameLoop.scaledTimeStep;
		if (attackTimer > attackDelay)
		{
		    if (!StateDispatcher.playerUpgradeProvider.powerUpsProvider.HasPowerUp("ironfist"))
		    {
		        // This stays set until cooloff clears it, for the whole leap and the landing.
		        arcadeBody.unkillable = true;
		    }
		    arcadeBody.velocity.x = direction.x * moveSpeed;
		    // The upward kick also lifts it off the floor, so the landing check in AttackState
		    // doesn't end the attack on the first frame.
		    arcadeBody.velocity.y = 120;
		    currentState = "attack";
		    arcadeBody.tk2dSpriteAnimator.Sprite.scale = new Vector3(direction.x, 1f, 1f);
		}
	}

    /// <summary>
    /// Continous checks to see if it's ground to make the
    /// the punchgroont to idle again.
    /// </summary>
    private void AttackState()
    {
        if (arcadeBody.touchContacts.down)
        {
            arcadeBody.velocity.x = 0;
            arcadeBody.velocity.y = 0;
            currentState = "cooloff";
            attackTimer = 0;
            arcadeBody.tk2dSpriteAnimator.Play(idleAnime);
        }
    }

    private void AttackCooloffState()
    {
        attackTimer += StateDispatcher.gameLoop.scaledTimeStep;
        // Cleared every frame in cooloff, which makes it killable again as soon as it lands.
        arcadeBody.unkillable = false;
        if (attackTimer > 1.4f)
        {
            currentState = "idle";
        }
    }

    private void OnRecoverStun()
    {
        currentState = "cooloff";
        attackTimer = 0f;
        arcadeBody.velocity.y = 0;

    }

    private void OnDamage()
    {
        arcadeBody.velocity.y = 30;
        // "STUN" has no case in the dispatcher, so nothing runs until recovery moves it to
        // cooloff. unkillable is not cleared here.
        currentState = "STUN";
        arcadeBody.tk2dSpriteAnimator.Play(idleAnime);
	}
}
