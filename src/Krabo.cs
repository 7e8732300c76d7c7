using UnityEngine;

/// <summary>
/// Stationary thrower. Its single boomerang instance is reused: out for 0.4 seconds, held for 0.3
/// seconds, then flown back and hidden.
/// </summary>
public class Krabo : MonoBehaviour
{
    public float boomSpeed;

    public float activationDistance;

    public ArcadeBody boomerang;

    public ArcadeBody arcadeBody;

    public GameObject spriteGroup;

    private ArcadeBody kraboBoomerang;

    private int facing;

    private string state;

    private float timer;

    private PlayerController playerController;

    private void Awake()
    {
        playerController = FindObjectOfType<PlayerController>();
        // This runs in Awake so the boomerang exists before Start, or any damage, can touch it.
        kraboBoomerang = Instantiate(boomerang, transform.position, Quaternion.identity);
        kraboBoomerang.velocity = Vector3.zero;
        kraboBoomerang.gameObject.SetActive(false);
        // This uses the arcadeBody field as set in the inspector, because Start has not fetched
        // the component yet.
        arcadeBody.onUpdate += LUpdate;
    }


    private void Start()
    {
        arcadeBody = GetComponent<ArcadeBody>();

		arcadeBody.onRecoverStun += OnRecoverStun;
		arcadeBody.onDamage += OnDamage;

		state = "WAITING";
        timer = Time.time;
        facing = UnityEngine.Random.Range(0f, 1f) < 0.5f ? 1 : -1;
        spriteGroup.transform.localScale = new Vector3(facing, 1f, 1f);
	}

    /// <summary>
    /// Called when the arcadeBody is updated.
    /// Calls the specific state function depending on state
    /// </summary>
    private void LUpdate()
    {
        switch (state)
        {
            case "LAUNCHBOOM":
                    LaunchBoom();
                break;
            case "BOOMGOING":
                    BoomGoing();
                break;
            case "BOOMHOLD":
                    BoomHold();
                break;
            case "BOOMCOMEBACK":
                    BoomComeBack();
                break;
            case "WAITING":
                    WaitingState();
                break;
            case "STUN":

                break;
        }    
    }

    /// <summary>
    /// Continous checkups on the boom going state
    /// Makes the boomer stop in place
    /// After delaying through some amount of time.
    /// </summary>
    private void BoomGoing()
    {
        if (Time.time - timer > 0.4f)
        {
            kraboBoomerang.velocity.x = 0;
            kraboBoomerang.velocity.y = 0;
            // The stop is time based, so the distance travelled is boomSpeed times 0.4 seconds
            // plus one frame.
            state = "BOOMHOLD";
            timer = Time.time;

        }
    }

    /// <summary>
    /// Checkups on the holding state
    /// After delaying through some amount of time
    /// </summary>
    private void BoomHold()
    {
        if(Time.time - timer > 0.3f)
        {
            // The return direction is worked out once when the hold ends. If the thrower moves
            // afterwards, the boomerang misses it and never gets within 3 units.
            Vector3 returnDirection = (transform.position - kraboBoomerang.transform.position);
            returnDirection.Normalize();
            kraboBoomerang.velocity.x = returnDirection.x * boomSpeed;
            kraboBoomerang.velocity.y = returnDirection.y * boomSpeed;
            timer = Time.time;

            state = "BOOMCOMEBACK";
        }
    }


    /// <summary>
    ///  Checking when the boomer is near the krabo 
    ///  It Locks to the Krabo position and deactivation of the boomer object
    /// </summary>
    private void BoomComeBack()
    {
        // It is caught within 3 units. The value must be larger than one frame's travel at
        // boomSpeed, or the boomerang can fly past.
        if(Vector3.Distance(transform.position, kraboBoomerang.transform.position) < 3f)
        {
            kraboBoomerang.transform.position = transform.position;
            kraboBoomerang.gameObject.SetActive(false);
            state = "WAITING";
            timer = Time.time;
        }
    }

    /// <summary>
    /// Launch boomer state.
    /// Locks boomer to krabo position and activation of boomer
    /// It Has Direction set toward the player and switches
    /// the boomer to the next state
    /// </summary>
    private void LaunchBoom()
    {
        Debug.Log("Launched Boom");
        Vector3 direction = playerController.transform.position - transform.position;
        kraboBoomerang.gameObject.SetActive(true);
        // The boomerang is placed at the thrower each launch, so it always starts from the
        // thrower's current position.
        kraboBoomerang.transform.position = transform.position;
        direction.Normalize();
        kraboBoomerang.velocity.x = direction.x * boomSpeed;
        kraboBoomerang.velocity.y = direction.y * boomSpeed;
        Debug.Log("Launched Boom " + kraboBoomerang.velocity);
        state = "BOOMGOING";
        timer = Time.time;
    }

    /// <summary>
    /// Checkups whether the krabo is near the player.
    /// Changing direction
    /// Changing state to prelaunch state
    /// Updating timer
    /// </summary>
    private void WaitingState()
    {
        // A new random threshold is drawn every frame, so the effective wait leans toward the low
        // end of the 2.3 to 4 second range.
        if (Time.time - timer > Random.Range(2.3f, 4f) && Vector3.Distance(playerController.transform.position, transform.position) < activationDistance)
        {
            // Facing flips on each throw instead of turning toward the player, and the aim doesn't
            // depend on it.
            facing *= -1;
            spriteGroup.transform.localScale = new Vector3(facing, 1f, 1f);
            timer = Time.time;
            state = "LAUNCHBOOM";

        }
    }

    private void OnRecoverStun()
    {
        state = "WAITING";
        timer = Time.time;
    }

    private void OnDamage()
    {
        // Damage cancels any throw in flight by hiding the boomerang at the thrower.
        state = "STUN";
        kraboBoomerang.transform.position = transform.position;
        kraboBoomerang.gameObject.SetActive(false);
    }


    private void OnDrawGizmos()
    {
        Gizmos.DrawRay(transform.position - Vector3.up * 4.75f, Vector3.right * facing * 7f);
    }
}
