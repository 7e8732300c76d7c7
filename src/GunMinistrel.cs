using UnityEngine;

/// <summary>
/// Walking enemy that turns at walls and ledges and stops to fire at the player when one is found
/// in its detect box, at most once every four seconds.
/// </summary>
public class GunMinistrel : MonoBehaviour
{
    public float walkSpeed;

    public ArcadeBody arcadeBody;

    public GameObject spriteGroup;

    public GameObject Rod;

    public BoxCollider2D playerDetectArea;

    public LayerMask playerMask;

    public float activationArea;

    private int facing;

    private string state;

    private float timer;

    private PlayerController player;

    private FowardLauncher fowardLauncher;

    private void Start()
    {
        fowardLauncher = GetComponent<FowardLauncher>();

        // Starting the timer here means the first shot can come no sooner than four seconds after
        // spawn.
        timer = Time.time;

        arcadeBody = GetComponent<ArcadeBody>();

		arcadeBody.onRecoverStun += OnRecoverStun;
		arcadeBody.onDamage += OnDamage;

		state = "WALK";

		// Each instance starts facing a random side, so identical spawns spread out.
		facing = UnityEngine.Random.Range(0f, 1f) < 0.5f ? 1 : -1;
		spriteGroup.transform.localScale = new Vector3(facing, 1f, 1f);

		arcadeBody.velocity.x = facing* walkSpeed;

		player = GameObject.FindObjectOfType<PlayerController>();

		// Behaviour is driven by the body's update callback rather than by Unity's Update, so it
		// runs only when the body updates.
		arcadeBody.onUpdate += LUpdate;
	}

    /// <summary>
    /// Called when the arcadeBody is updated.
    /// Calls the specific state function depending on state
    /// This is a very simple FSM style where we have this if-else structure
    /// instead of explicit transitions between states
    /// </summary>
    private void LUpdate()
    {
        // Outside the activation area no state runs at all, so the walker keeps whatever velocity
        // it last had.
        if(Vector3.Distance(player.transform.position, transform.position) < activationArea)
        {
            switch (state)
            {
                case "WALK":
                    WalkState();
                    break;
                case "SHOOT":
                    ShootState();
                    break;
                // Stunned: nothing runs until the recover callback puts it back to walking.
                case "STUN":

                    break;
            }
        }
        
    }

    /// <summary>
    /// Continous checkups on the shoot state
    /// The function calculates direction towards the player based on where the projectile will launch
    /// After two and a half seconds it will recover to walkstate and force the rod to natural state
    /// It also resets the timer
    /// </summary>
    private void ShootState()
    {
        if (player.transform.position.x > transform.position.x) // flip dir towards player
        {
            facing = 1;
        }
        else if (player.transform.position.x < transform.position.x)
        {
            facing = -1;
        }
        spriteGroup.transform.localScale = new Vector3(facing, 1f, 1f);

        Vector3 direction = (player.transform.position - fowardLauncher.LaunchSpot.transform.position).normalized;
        // Horizontal aim is snapped to plus or minus one; only the vertical part keeps the
        // player's angle.
        direction.x = Mathf.Sign(direction.x) ;
        // The vertical part is capped at 0.45 and then jittered by up to 0.23, so it stays within
        // 0 to 0.68 and keeps its sign. For example, a vertical of 0.8 becomes 0.45 plus the
        // jitter.
        direction.y = (Mathf.Clamp(Mathf.Abs(direction.y), 0f, 0.45f) + Random.Range(0f, 0.23f)) * Mathf.Sign(direction.y);
        // This is called on every update while shooting; any limit on the fire rate has to come
        // from the launcher.
        fowardLauncher.LaunchProjectile(direction);

        if (Time.time - timer > 2.5f)
        {
            state = "WALK";
            // This sets world rotation, while entering the shoot state sets local rotation.
            Rod.transform.rotation = Quaternion.Euler(0, 0, 0);
            // Resetting here starts the four second wait before the player can be detected again.
            timer = Time.time;
        }
    }

    /// <summary>
    /// Continous Checkups on the Walk State.
    /// Will walk towards a direction and check for hole and walls ahead
    /// Will reverse direction if hole (in front, not bottom-in-front) or wall is detected
    /// Thinks the player is near when theres a box size ahead.
    /// </summary>
    private void WalkState()
    {
        if (arcadeBody.isGrounded)
        {
            // Both probes start 4.5 units below the pivot, which is meant to be near the feet, and
            // reach 7 units. The gizmo draws its ray at 4.75 instead.
            RaycastHit2D forwarddetect = Physics2D.Raycast(transform.position - Vector3.up * 4.5f, Vector2.right * facing, 7, arcadeBody.groundMask);
            // This ray points diagonally down and forward. When it finds no ground, the walker
            // treats it as a ledge.
            RaycastHit2D downwarddetect = Physics2D.Raycast(transform.position - Vector3.up * 4.5f, new Vector2(facing, -1f), 7, arcadeBody.groundMask);

            // It turns on a wall ahead or on no ground ahead, whichever comes first.
            if (forwarddetect.collider != null || downwarddetect.collider == null)
            {
                facing *= -1;
                spriteGroup.transform.localScale = new Vector3(facing, 1f, 1f);
            }

            arcadeBody.velocity.x = facing * walkSpeed;
        }

        Collider2D detected = Physics2D.OverlapBox(playerDetectArea.transform.position, playerDetectArea.size, 0, playerMask);

        // The four second gap since the last shoot or recover is what keeps it from re-entering
        // the shoot state at once.
        if(detected != null && Time.time - timer > 4f)
        {
            Debug.Log("player detected " + detected.name);
            Debug.Log(Vector3.Distance(transform.position, detected.transform.position));
            
            state = "SHOOT";
            arcadeBody.velocity.x = 0;

            if (detected.transform.position.x > transform.position.x)
            {
                facing = 1;
            }
            else
            {
                facing = -1;
            }
            spriteGroup.transform.localScale = new Vector3(facing, 1f, 1f);

            Rod.transform.localRotation = Quaternion.Euler(0, 0, 270);
            timer = Time.time;

            // The player reference is replaced with the detected collider's controller. If that
            // object has no PlayerController, this becomes null and the distance check above will
            // throw.
            player = detected.GetComponent<PlayerController>();
        }

    }

    private void OnRecoverStun()
    {
        state = "WALK";
        // Restarting the timer gives a four second grace period after a stun before it can shoot.
        timer = Time.time;

    }

    private void OnDamage()
    {
        state = "STUN";

    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawRay(transform.position - Vector3.up * 4.75f, Vector3.right * facing * 7f);
    }
}
