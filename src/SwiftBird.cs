/*
 * Drives a gravity-free flier that starts in a random direction and turns at ground geometry. It
 * moves only while the player is within activationDistance and stops otherwise. Damage switches it
 * to a stun state, in which LUpdate leaves velocity alone, until recovery returns it to walking.
 */
using UnityEngine;

public class SwiftBird : MonoBehaviour
{
	public float walkSpeed;
	public ArcadeBody arcadeBody;

	public GameObject spriteGroup;
	public float activationDistance;

	int facing;
	string state;
	PlayerController playerController;

	void Awake ()
	{
		playerController = FindObjectOfType<PlayerController> ();
	}

	void Start ()
	{
		arcadeBody = GetComponent<ArcadeBody> ();
		arcadeBody.onRecoverStun += OnRecoverStun;
		arcadeBody.onDamage += OnDamage;
		// Zero gravity keeps it at its spawn height, and only horizontal velocity is ever set.
		arcadeBody.gravity = 0f;

		state = "WALK";
		facing = Random.Range (0f, 1f) < 0.5f ? 1 : -1;

		spriteGroup.transform.localScale = new Vector3 (facing, 1, 1);
		arcadeBody.velocity.x = facing * walkSpeed;

		arcadeBody.onUpdate += LUpdate;

	}

	void LUpdate ()
	{
		switch (state) {
		case "WALK":
			WalkState ();
			break;

		case "STUN":
			break;
		}
	}

	void WalkState ()
	{
		if (Physics2D.Raycast (transform.position, Vector2.right * facing, arcadeBody.ColliderWidth * 0.55f, arcadeBody.groundMask).collider != null) {
			facing *= -1;
			spriteGroup.transform.localScale = new Vector3 (facing, 1, 1);
		}
		
		if (Vector3.Distance (playerController.transform.position, transform.position) < activationDistance) {
			arcadeBody.velocity.x = facing * walkSpeed;
		}
		else{
			// Unlike SpinHead, it stops whenever the player is out of range.
			arcadeBody.velocity.x = 0;
		}
	}

	void OnRecoverStun ()
	{
		state = "WALK";
	}

	void OnDamage ()
	{
		state = "STUN";
	}

	void OnDrawGizmos()
    {
        Gizmos.DrawRay(transform.position - Vector3.up * 4.75f,  Vector3.right * facing * 7);
    }
}
