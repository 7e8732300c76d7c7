/*
 * Keeps the object snapped to a 16-unit grid, even in edit mode, and outlines a room of width by
 * height tiles.
 */
using UnityEngine;

[ExecuteInEditMode]
public class VisualRoom : MonoBehaviour {
	public int width;
	public int height;
	public Color color;

	public void Update() {
		Vector3 gPos = transform.position;
		// Floor rounds toward negative infinity: x 37 becomes 32, and x -5 becomes -16.
		gPos.x = Mathf.Floor(gPos.x / 16) * 16;
		gPos.y = Mathf.Floor(gPos.y / 16) * 16;
		transform.position = gPos;
	}	

	void OnDrawGizmos() {
		Gizmos.color = color;
		Vector3 newPos = transform.position;
		Vector3 size = new Vector3(width * 16, height * 16);
		newPos.x += size.x * 0.5f;
		newPos.y += size.y * 0.5f;
		Gizmos.DrawWireCube(newPos, size);
	}
}
