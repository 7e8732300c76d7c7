// Places what the room templates name: the player, the exit, crates, enemies and obstacles.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps each template character to a prefab under Resources: digits to crates (with the given
/// prefix, "BreakBoxes/"), letters to enemies and obstacles (with the area prefix, e.g.
/// "Enemies/NegaJail/"). The player is already in the scene and only moves.
/// </summary>
public class WorldObjectManifesto {

	public const string EXIT = "Objects/Exit";

	public static Dictionary<string, string> objects = new Dictionary<string, string> {
		{ "4", "Crate" },
		{ "5", "GemCrate" },
		{ "6", "ExpCrate" }
	};

	/// <summary>
	/// 'z' (spikes) is the obstacle the generator sets 4 units into the floor.
	/// </summary>
	public static Dictionary<string, string> obstacles = new Dictionary<string, string> {
		{ "b", "SwiftBird" },
		{ "c", "Krabo" },
		{ "f", "ShieldFerg" },
		{ "g", "PunchGrunt" },
		{ "h", "Hopper" },
		{ "k", "Kalpo" },
		{ "m", "Murtle" },
		{ "n", "GunMinistrel" },
		{ "q", "QuickDropper" },
		{ "r", "RodMinister" },
		{ "s", "SpinHead" },
		{ "t", "MultiShotBot" },
		{ "v", "VendingMachine" },
		{ "z", "Spikes" }
	};

	public void PlacePlayer(Vector3 pos) {
		Object.FindObjectOfType<PlayerController>().transform.position = pos;
	}

	public void PlaceExit(Vector3 pos) {
		Spawn(EXIT, pos);
	}

	public void ParseObjectData(string data, Vector3 pos, string prefix) {
		Place(objects, data, pos, prefix);
	}

	public void ParseObstacleData(string data, Vector3 pos, string prefix) {
		Place(obstacles, data, pos, prefix);
	}

	void Place(Dictionary<string, string> names, string data, Vector3 pos, string prefix) {
		string prefabName;
		if (names.TryGetValue(data, out prefabName)) {
			Spawn(prefix + prefabName, pos);
		} else {
			Debug.Log("No object for template char '" + data + "'");
		}
	}

	void Spawn(string path, Vector3 pos) {
		GameObject prefab = Resources.Load<GameObject>(path);
		if (prefab == null) {
			Debug.Log("Missing prefab " + path);
			return;
		}
		Object.Instantiate(prefab, pos, Quaternion.identity);
	}
}
