// The knight's lobbed shadow ball, which bursts into a fan of small shots where it lands.
using UnityEngine;

/// <summary>
/// Lives on an ArcadeBody whose velocity the thrower sets; the game loop moves it and lands it on
/// the tiles. On landing it fires splitCount small shots in a half circle upward and is removed.
/// </summary>
public class ShadowBallMainProjectile : MonoBehaviour
{
	public LinearProjectile smallBall;
	public int splitCount = 5;

	ArcadeBody arcadeBody;
	float spawnTime;

	void Awake()
	{
		arcadeBody = GetComponent<ArcadeBody>();
		arcadeBody.onUpdate += LUpdate;
		spawnTime = StateDispatcher.fixedElapsedTime;
	}

	void LUpdate()
	{
		// The short wait keeps it from bursting on the floor it is thrown from.
		if (!arcadeBody.touchContacts.down || StateDispatcher.fixedElapsedTime - spawnTime < 0.2f) {
			return;
		}

		for (int i = 0; i < splitCount; i++) {
			// Spread evenly from 0 to 180 degrees.
			float angle = (splitCount > 1 ? 180f * i / (splitCount - 1) : 90f) * Mathf.Deg2Rad;
			LinearProjectile shot = Instantiate(smallBall, transform.position + Vector3.up * 4f, Quaternion.identity);
			shot.destroyWhenDone = true;
			shot.Launch(transform.position + Vector3.up * 4f, new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)));
		}

		arcadeBody.HardKill();
		Destroy(gameObject);
	}
}
