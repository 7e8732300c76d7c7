// One pool of the projectile factory: inactive copies of a prefab, handed out and taken back.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A copy is free while its GameObject is inactive; the pool grows when every copy is busy.
/// </summary>
public class SpawnEmployee {
	public string uniqueId;
	public Component prefab;
	List<Component> workers = new List<Component>();

	public SpawnEmployee(string id, Component original) {
		uniqueId = id;
		prefab = original;
	}

	public void Hire(int count) {
		for (int i = 0; i < count; i++) {
			Component worker = Object.Instantiate(prefab);
			worker.gameObject.SetActive(false);
			ISpawnThis spawn = worker.GetComponent<ISpawnThis>();
			if (spawn != null) { spawn.SetOwner(this); }
			workers.Add(worker);
		}
	}

	public Component Employ() {
		Component worker = workers.Find(w => w != null && !w.gameObject.activeSelf);
		if (worker == null) {
			Hire(1);
			worker = workers[workers.Count - 1];
		}
		worker.gameObject.SetActive(true);

		// A body that left play when it last died is alive and back in the game loop.
		ArcadeBody body = worker.GetComponent<ArcadeBody>();
		if (body != null) {
			body.isDead = false;
			StateDispatcher.gameLoop.AddToPlay(body);
		}

		ISpawnThis spawn = worker.GetComponent<ISpawnThis>();
		if (spawn != null) { spawn.OnSpawnEnable(); }
		return worker;
	}

	public void DisableSpawn(ISpawnThis spawn) {
		spawn.OnSpawnDisable();
		spawn.GetGameObject().SetActive(false);
	}
}
