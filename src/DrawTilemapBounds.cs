/*
 * Outlines the tilemap area in red, at 16 units per tile, with the tilemap position as the
 * lower-left corner.
 */
using UnityEngine;


public class DrawTilemapBounds : MonoBehaviour {
	public tk2dTileMap tilemap;

	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		// When no tilemap is assigned, the first one found is stored and reused.
		if(tilemap == null) { tilemap = FindObjectOfType<tk2dTileMap>(); }
		Vector3 newPos = tilemap.transform.position;
		Vector3 size = new Vector3(tilemap.width * 16, tilemap.height * 16);
		newPos.x += size.x * 0.5f;
		newPos.y += size.y * 0.5f;
		Gizmos.DrawWireCube(newPos, size);
	}
}
