/*
 * Patrols horizontally, starting toward the player, and turns when a short ray in its facing
 * direction hits ground geometry. It only sets speed while the player is within
 * activationDistance.
 */
using UnityEngine;

public class SpinHead : MonoBehaviour
{
	public float walkSpeed;
	public ArcadeBody arcadeBody;
	public GameObject spriteGroup;


	int facing;
	string state;
	public float activationDistance;

	PlayerController playerController;

	void Awake ()
	{
		playerController = FindObjectOfType<PlayerController> ();
	}

	void Start ()
	{
		arcadeBody = GetComponent<ArcadeBody> ();

		state = "WALK";
		// Mathf.Sign returns 1 for zero, so a player directly above still gives a facing of 1.
		facing = (int)Mathf.Sign (playerController.transform.position.x - transform.position.x);

		spriteGroup.transform.localScale = new Vector3 (facing, 1, 1);

		arcadeBody.onUpdate += LUpdate;
	}

	void LUpdate ()
	{
		WalkState ();
	}

	void WalkState ()
	{
		// A length of 0.55 of the collider width reaches just past the body's half-width, so only
		// a wall right at its side triggers a turn.
		if (Physics2D.Raycast (transform.position, Vector2.right * facing, arcadeBody.ColliderWidth * 0.55f, arcadeBody.groundMask).collider != null) {
			facing *= -1;
			spriteGroup.transform.localScale = new Vector3 (facing, 1, 1);
		}

		if (Vector3.Distance (playerController.transform.position, transform.position) < activationDistance) {
			// Outside the range the velocity is left unchanged rather than set to zero.
			arcadeBody.velocity.x = facing * walkSpeed;
		}
	}
}
