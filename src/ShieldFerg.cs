/*
 * Drives a ground walker that starts in a random direction and patrols. It turns at side contacts
 * while grounded, and otherwise after a random 2.2–4 time-unit interval. Damage puts it in a stun
 * state, and after recovery it pauses briefly before walking again.
 */
using UnityEngine;

public class ShieldFerg : MonoBehaviour
{
	public float walkSpeed;
	public ArcadeBody arcadeBody;

	int facing;
	string state;

	float postStun;

	float turnInterval;

	float randomdirectiontimer;

	void Start ()
	{
		arcadeBody = GetComponent<ArcadeBody> ();
		arcadeBody.onRecoverStun += OnRecoverStun;
		arcadeBody.onDamage += OnDamage;

		state = "WALK";
		facing = Random.Range (0f, 1f) < 0.5f ? 1 : -1;
		arcadeBody.spriteGroup.transform.localScale = new Vector3 (facing, 1, 1);
		arcadeBody.velocity.x = facing * walkSpeed;

		arcadeBody.onUpdate += LUpdate;

		// Any value above 0.15 skips the post-stun pause on the first frames.
		postStun = 6;

		randomdirectiontimer = 0;
		turnInterval = Random.Range (2.2f, 4f);

		arcadeBody.deathAnime = "ShieldFergDie";

	}

	void LUpdate ()
	{
		switch (state) {
		case "WALK":
			WalkState ();
			break;

		case "STUN":
			arcadeBody.velocity.x = 0f;
			break;
		}
	}

	void WalkState ()
	{
		// OnDamage sets postStun to -1, so after recovery the walker stands still until about 1.15
		// scaled time has accumulated. Then postStun jumps to 5 to end the pause.
		if (postStun < 0 || postStun < 0.15f) {
			arcadeBody.velocity.x = 0;
			postStun += StateDispatcher.gameLoop.scaledTimeStep;
			if (postStun > 0.15f) {
				postStun = 5f;
			}
			return;
		} else {
			if (arcadeBody.CheckSides () && arcadeBody.touchContacts.down) {
				facing *= -1;
				arcadeBody.spriteGroup.transform.localScale = new Vector3 (facing, 1, 1);
				// Moving one step right after turning is likely meant to pull the body off the
				// contact, so the turn does not repeat next frame.
				arcadeBody.MoveStepHorizontal (StateDispatcher.gameLoop.scaledTimeStep);
			} else {
				randomdirectiontimer += StateDispatcher.gameLoop.scaledTimeStep;
				if (randomdirectiontimer > turnInterval) {
					turnInterval = Random.Range (2.2f, 4f);
					randomdirectiontimer = 0;
					facing *= -1;
					arcadeBody.spriteGroup.transform.localScale = new Vector3 (facing, 1, 1);
				}
			}
		}
		arcadeBody.velocity.x = facing * walkSpeed;
	}

	void OnRecoverStun ()
	{
		state = "WALK";
		arcadeBody.velocity.y = 0;
	}

	void OnDamage ()
	{
		postStun = -1;
		arcadeBody.velocity.y = 30f;
		state = "STUN";
	}

}
