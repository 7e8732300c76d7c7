// The game loop's pools of projectiles and loot, one SpawnEmployee per id.
using System.Collections.Generic;
using UnityEngine;

public class ProjectileFactory {
	Dictionary<string, SpawnEmployee> employees = new Dictionary<string, SpawnEmployee>();

	public bool HasEmployee(string uniqueId) {
		return employees.ContainsKey(uniqueId);
	}

	/// <summary>
	/// Makes count inactive copies. An id already in use gets count more copies of its first
	/// prefab, so every spawner sharing an id adds to the one pool.
	/// </summary>
	public void MakeNewEmployee(string uniqueId, int count, Component prefab) {
		SpawnEmployee employee;
		if (!employees.TryGetValue(uniqueId, out employee)) {
			employee = new SpawnEmployee(uniqueId, prefab);
			employees.Add(uniqueId, employee);
		}
		employee.Hire(count);
	}

	public T GetNewGameObject<T>(string uniqueId) where T : Component {
		return employees[uniqueId].Employ().GetComponent<T>();
	}
}
