/*
 * A usable-item pickup that a spawner drives through OnSpawnEnable and OnSpawnDisable. Enabling it
 * resets the pickup and may choose its item. Disabling it hides the pickup and parks it
 * off-screen. Each ArcadeBody update runs Rotate, which spins the pickup in the air, damps
 * sideways speed, blinks it near the end of its life and returns it to the owner when time runs
 * out. Collecting it either takes the item or swaps it with the held one and throws the pickup
 * back out.
 */
using UnityEngine;

public class ItemCollectable : MonoBehaviour, ICollect, ISpawnThis {
	public string itemKey;
	public bool useCurrent;
	public tk2dSprite itemSprite;
	public bool dead;
	public SpawnEmployee owner;
	float launchTime = 0;
	ArcadeBody arcadeBody;
	PlayerController playerController;
	float startBounce;
	float rotSpeed;
	float spawnTime;
	public float disappearTime = 5;

	void Awake() {
		playerController = FindObjectOfType<PlayerController>();
		arcadeBody = GetComponent<ArcadeBody>();
		arcadeBody.onUpdate += Rotate;
	}

	void Rotate() {
		if(!arcadeBody.touchContacts.down) { arcadeBody.spriteGroup.transform.Rotate(0, 0, 190 * StateDispatcher.timeStep); }
		// Top
		if(arcadeBody.touchContacts.down && startBounce > 0) {
			arcadeBody.velocity.y = startBounce;
			arcadeBody.MovePosition(transform.position + Vector3.up);
			startBounce *= 0.87f;
			if(startBounce < 10) { startBounce = -1; }
		}
		// Hor
		if(arcadeBody.touchContacts.left) { arcadeBody.velocity.x = startBounce * 0.5f; }
		else if(arcadeBody.touchContacts.right) { arcadeBody.velocity.x = -startBounce * 0.5f; }
		arcadeBody.velocity.x *= 0.98f;

		// With the default disappearTime of 5, the sprite toggles on every update from 4 seconds
		// after spawn, and the pickup is disabled after 5 seconds.
		if(StateDispatcher.fixedElapsedTime - spawnTime > disappearTime - 1) { arcadeBody.spriteGroup.gameObject.SetActive(!arcadeBody.spriteGroup.gameObject.activeInHierarchy); }

		if(StateDispatcher.fixedElapsedTime - spawnTime > disappearTime) {
			owner.DisableSpawn(this);
		}
	}

	public void Collect() {
		// Every launch stamps launchTime, so a freshly thrown item cannot be picked up again for
		// 0.8 seconds.
		if(Time.time - launchTime > 0.8f) {
			
			// This is read before PickUpItem, so it still names the previously carried item for
			// the swap.
			string heldItem = StateDispatcher.usableItemProvider.ActiveItem();
			StateDispatcher.audioManager.PlayOneShot("ItemPick");
			if(heldItem == string.Empty) {
				owner.DisableSpawn(this); 
				StateDispatcher.usableItemProvider.PickUpItem(itemKey);
			} else {
				StateDispatcher.usableItemProvider.PickUpItem(itemKey);
				itemKey = heldItem;
				itemSprite.SetSprite(StateDispatcher.usableItemProvider.usableItems[itemKey].displayBoxName);
				Launch();
			}
		}
	}

	public void CloneInto() {
		itemKey = StateDispatcher.usableItemProvider.ActiveItem();
		Launch();
	}

	public void Launch() {
		launchTime = Time.time;
		Vector2 launchDir = Vector2.one;
		// Example: with the player at x 100 and the item at 80, Sign(20) is 1, so the throw goes
		// left. Equal x also goes left, since Sign(0) is 1.
		float awayFromPlayer = -Mathf.Sign(playerController.transform.position.x - transform.position.x);
		launchDir.y *= 1;
		launchDir.x *= 1 * awayFromPlayer;
		arcadeBody.velocity = launchDir * 300;
		arcadeBody.MovePosition(arcadeBody.transform.position + Vector3.up * 2);
		FindObjectOfType<EffectsManager>().SpawnMainExplosion(transform.position, "BlueFastGrab", 1);
	}

	public void LaunchRandom() {
		launchTime = Time.time;
		Vector2 launchDir = Vector2.one;
		float awayFromPlayer = -Mathf.Sign(playerController.transform.position.x - transform.position.x);
		launchDir.y *= Random.Range(-1f,1f);
		launchDir.x *= 1 * awayFromPlayer;
		arcadeBody.velocity = launchDir * 200;
		arcadeBody.MovePosition(arcadeBody.transform.position + Vector3.up * 2);
	}

	public void LaunchVertical() {
		launchTime = Time.time;
		// The direction points from the player through the item. Y is forced upward and x is
		// shrunk, so the throw is mostly vertical.
		Vector2 launchDir = (transform.position - playerController.transform.position).normalized;
		launchDir.x *= 0.3f;
		launchDir.y = Mathf.Abs(launchDir.y);
		arcadeBody.velocity = launchDir * 180;
	}

	void Reset() {
		gameObject.SetActive(true);
		arcadeBody.spriteGroup.gameObject.SetActive(true);
		launchTime = Time.time;
		spawnTime = StateDispatcher.fixedElapsedTime;
		if(!useCurrent) {
			// A new item is drawn from the drop chart and its sprite updated only when useCurrent
			// is false. Otherwise the current key is kept.
			itemKey = StateDispatcher.usableItemProvider.DropChartItem("f");
			itemSprite.SetSprite(StateDispatcher.usableItemProvider.usableItems[itemKey].displayBoxName);
		}
		dead = false;
	}

	public void HardKil() {
		dead = true;
		arcadeBody.velocity = Vector2.zero;
		gameObject.SetActive(false);
		arcadeBody.MovePosition(new Vector3(-1000, -1000));
	}

	public void OnSpawnDisable() {
		HardKil();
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
