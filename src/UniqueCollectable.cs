/*
 * A currency or attribute pickup that pops out in a random direction when enabled and bounces to
 * rest. After 0.7 seconds it homes toward the player when close or when a magnet effect is active.
 * Rotate runs on each ArcadeBody update and also drives blinking and expiry. Collect applies the
 * value by key and returns the object to its owner.
 */
using UnityEngine;

public class UniqueCollectable : MonoBehaviour, ICollect, ISpawnThis {
	public float float_variable;
	public string key;
	public SpawnEmployee owner;
	public bool dead;
	PlayerController playerController;
	ArcadeBody arcadeBody;
	float startBounce;
	float rotSpeed;
	float spawnTime;
	float disappearStart;
	public float disappearTime = 3.1f;

	void Awake() {
		arcadeBody = GetComponent<ArcadeBody>();
		arcadeBody.onUpdate += Rotate;
		playerController = FindObjectOfType<PlayerController>();
	}

	void Rotate() {
		if(!arcadeBody.touchContacts.down) { arcadeBody.spriteGroup.transform.Rotate(0, 0, 190 * StateDispatcher.timeStep); }
		// Top
		if(arcadeBody.touchContacts.down && startBounce > 0) {
			arcadeBody.velocity.y = startBounce;
			arcadeBody.MovePosition(transform.position + Vector3.up);
			startBounce *= 0.87f;
			// Each floor hit rebounds at 87% of the previous speed. Once that speed drops under
			// 10, it becomes -1 and the bounce branch stops. Example: a launch of 200 gives
			// rebounds of 150, then 130.5, then 113.5.
			if(startBounce < 10) { startBounce = -1; }
		}
		
		// Hor
		if(arcadeBody.touchContacts.left) { arcadeBody.velocity.x = startBounce * 0.5f; }
		else if(arcadeBody.touchContacts.right) { arcadeBody.velocity.x = -startBounce * 0.5f; }
		arcadeBody.velocity.x *= 0.98f;

		if(StateDispatcher.fixedElapsedTime - spawnTime > 0.7f) {
			bool hasMag = StateDispatcher.playerUpgradeProvider.powerUpsProvider.HasPowerUp("cashcharm") || StateDispatcher.usableItemProvider.HasItem("magnet");
			// This triggers within 21 units horizontally or with the "cashcharm" power-up or
			// "magnet" item. Tile collision is then switched off and velocity cleared, so the
			// pickup slides straight to the player at 220 units per scaled second.
			if(Mathf.Abs(playerController.transform.position.x - transform.position.x) < 21 || hasMag) {
				arcadeBody.noCollideTilemap = true;
				arcadeBody.velocity = Vector3.zero;
				arcadeBody.MovePosition(Vector3.MoveTowards(arcadeBody.transform.position, playerController.transform.position, StateDispatcher.scaledtimeStep * 220));
			}
		}

		// With the default of 3.1, blinking starts 2.1 seconds after spawn.
		if(StateDispatcher.fixedElapsedTime - disappearStart > disappearTime - 1) { 
			arcadeBody.spriteGroup.gameObject.SetActive(!arcadeBody.spriteGroup.gameObject.activeInHierarchy); 
		}

		if(StateDispatcher.fixedElapsedTime - disappearStart > disappearTime) { owner.DisableSpawn(this); }
	}

	public void Collect() {
		if(StateDispatcher.fixedElapsedTime - spawnTime > 0.7f) {
			if(key == "gems") {
				StateDispatcher.playerUpgradeProvider.attributeProvider.Gems += float_variable;
				StateDispatcher.audioManager.PlayOneShot("COinPickUp2");
			} else if(key == "cash") {
				StateDispatcher.playerUpgradeProvider.attributeProvider.Cash = float_variable;
				StateDispatcher.audioManager.PlayOneShot("COinPickUp");
			} else {
				// Any other key is treated as an attribute name: its runtime value is read,
				// increased by float_variable and written back.
				float v = StateDispatcher.playerUpgradeProvider.attributeProvider.GetRuntimeValue(key);
				v += float_variable;
				StateDispatcher.playerUpgradeProvider.attributeProvider.SetIn(key, v);
			}
			owner.DisableSpawn(this); //DISABLE
		}
	}

	void Reset() {
		arcadeBody.velocity.x = 0;	arcadeBody.velocity.y = 0;
		arcadeBody.ResetTouchContacts();
		gameObject.SetActive(true);
		arcadeBody.spriteGroup.gameObject.SetActive(true);
		dead = false;
		spawnTime = StateDispatcher.fixedElapsedTime;
		// The integer overload excludes its maximum, so speeds range from 50 to 179 sideways and
		// 50 to 209 upward.
		arcadeBody.velocity.x = Random.Range(50, 180) * (Random.Range(0f,1f) < 0.5 ? 1 : -1);
		arcadeBody.velocity.y = Random.Range(50, 210);
		startBounce = arcadeBody.velocity.y * 0.75f;
		rotSpeed = Random.Range(80,200) * Random.Range(0f,1f) < 0.5? -1 : 1;
		disappearStart = StateDispatcher.fixedElapsedTime;
		// This is cleared because homing turns tile collision off, and a reused pickup must
		// collide again.
		arcadeBody.noCollideTilemap = false;
	}

	public void HardKill() {
		dead = true;
		arcadeBody.velocity = Vector2.zero;
		gameObject.SetActive(false);
		arcadeBody.MovePosition(new Vector3(-1000, -1000));
	}

	public void OnSpawnDisable() {
		HardKill();
	}

	public void OnSpawnEnable() {
		Reset();
	}

	public void SetOwner(SpawnEmployee sp) {
		owner = sp;
	}

	public SpawnEmployee GetOwner() {
		return owner;
	}

	public GameObject GetGameObject() {
		return gameObject;
	}
}
