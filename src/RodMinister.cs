/*
 * A patrolling enemy that charges when the player enters its detection box. LUpdate, called from
 * ArcadeBody's onUpdate, does nothing while the player is outside activationArea; inside it, WALK
 * patrols and turns at walls and ledges, and a detection switches to CHARGE, which hops, faces the
 * player, lowers the rod and runs at chargeSpeed until 1.9 seconds of Time.time have passed since
 * the charge began. onDamage parks it in STUN, where no state logic runs, until onRecoverStun
 * returns it to WALK.
 */
using UnityEngine;

public class RodMinister : MonoBehaviour
{
    public float walkSpeed;

    public float chargeSpeed;

    public ArcadeBody arcadeBody;

    public GameObject spriteGroup;

    public GameObject Rod;

    public BoxCollider2D playerDetectArea;

    public LayerMask playerMask;

    public float activationArea;

    private int facing;

    private string state;

    private float timer;

    private PlayerController playerController;

    private void Start()
    {
        timer = Time.time;

        arcadeBody = GetComponent<ArcadeBody>();

		arcadeBody.onRecoverStun += OnRecoverStun;
		arcadeBody.onDamage += OnDamage;

		state = "WALK";

		facing = UnityEngine.Random.Range(0f, 1f) < 0.5f ? 1 : -1;
		spriteGroup.transform.localScale = new Vector3(facing, 1f, 1f);

		arcadeBody.velocity.x = facing* walkSpeed;

		// Looked up once; LUpdate reads its position every update, so a PlayerController must
		// exist in the scene when Start runs.
		playerController = FindObjectOfType<PlayerController>();

		arcadeBody.onUpdate += LUpdate;
	}
    /// <summary>
    /// Called when the arcadeBody is updated.
    /// Calls the specific state function depending on state
    /// </summary>
    private void LUpdate()
    {
        // Outside this range no state logic runs, so the state and the velocity last set are left
        // unchanged.
        if (Vector3.Distance(playerController.transform.position, transform.position) < activationArea)
        {
            switch (state)
            {
                case "WALK":
                        WalkState();
                    break;
                case "CHARGE":
                        ChargeState();
                    break;
                case "STUN":
                    break;
            }
        }
    }

    /// <summary>
    /// Continous checkups while grounded and
    /// check for walls in front
    /// to make state decisions.
    /// </summary>
    
    private void ChargeState()
    {

        // The charge begins with an upward hop and zero horizontal speed, so chargeSpeed only
        // applies after landing, and the 1.9 limit includes the time in the air. Only a wall ahead
        // turns it here: there is no ledge ray, so a charge can run off an edge.
        if (arcadeBody.isGrounded)
        {
			RaycastHit2D forwarddetect = Physics2D.Raycast(transform.position - Vector3.up * 4.5f, Vector2.right * facing, 7, arcadeBody.groundMask);

			if (forwarddetect.collider != null)
            {
                facing *= -1;
                spriteGroup.transform.localScale = new Vector3(facing, 1f, 1f);
            }

            arcadeBody.velocity.x = facing * chargeSpeed;
           
        }

        // timer was set when the charge began and is not reset here; the next detection in
        // WalkState sets it again.
        if(Time.time - timer > 1.9f)
        {
            state = "WALK";
            Rod.transform.rotation = Quaternion.Euler(0, 0, 0);
        }
        
    }

    /// <summary>
    /// Continous checkups on the Walk State
    /// Will walk towards a direction and check for hole and walls ahead
    /// Will reverse direction if hole (in front, not bottom-in-front) or wall is detected
    /// and changes state when player has been detected ahead
    /// 
    /// Resets Timer too.
    /// </summary>
    private void WalkState()
    {
		if (arcadeBody.isGrounded)
		{
			RaycastHit2D forwarddetect = Physics2D.Raycast(transform.position - Vector3.up * 4.5f, Vector2.right * facing, 7, arcadeBody.groundMask);
			// Both rays start 4.5 below the origin and reach 7 units: the one straight ahead finds
			// a wall, the diagonal down-forward one must find ground, and a miss there means a
			// ledge ahead.
			RaycastHit2D downwarddetect = Physics2D.Raycast(transform.position - Vector3.up * 4.5f, new Vector2(facing, -1f), 7, arcadeBody.groundMask);

			if (forwarddetect.collider != null || downwarddetect.collider == null)
			{
				facing *= -1;
				spriteGroup.transform.localScale = new Vector3(facing, 1f, 1f);
			}

			arcadeBody.velocity.x = facing * walkSpeed;		
		}


        // Runs even while airborne. With no cooldown, a player still inside the box when a charge
        // ends starts another charge on the next update.
        Collider2D detected = Physics2D.OverlapBox(playerDetectArea.transform.position, playerDetectArea.size, 0, playerMask);

        if(detected != null)
        {
            Debug.Log("player detected " + detected.name);
            Debug.Log(Vector3.Distance(transform.position, detected.transform.position));
            state = "CHARGE";

            arcadeBody.velocity.y = 90; 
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
        }

    }

    private void OnRecoverStun()
    {
        state = "WALK";

    }

    private void OnDamage()
    {
        state = "STUN";

    }


    private void OnDrawGizmos()
    {
        // Editor-only rays: one forward from just below the origin and one straight down from 2
        // units ahead.
        Gizmos.DrawRay(transform.position - Vector3.up * 4.75f, Vector3.right * facing * 7f);
        Gizmos.DrawRay(transform.position + new Vector3(facing * 2f, 0), new Vector3(0, -1) * 7f);
    }
}
