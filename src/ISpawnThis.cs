// A pooled object: its SpawnEmployee hands it out and takes it back.
using UnityEngine;

public interface ISpawnThis {
	GameObject GetGameObject();
	void SetOwner(SpawnEmployee owner);
	void OnSpawnEnable();
	void OnSpawnDisable();
}
