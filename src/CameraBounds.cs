/*
 * Defines a rectangle in 16-unit tiles whose lower-left corner is the object's position.
 * SetUpPosition caches that corner and the size. The Min/Max properties and the point tests read
 * those cached values, so SetUpPosition must run before any containment query. OnDrawGizmos
 * rebuilds the same rectangle from the live transform to outline it.
 */
using UnityEngine;
using DG.Tweening;

[ExecuteInEditMode]
public class CameraBounds : MonoBehaviour {
	public int width;
	public int height;
	public Color color;
	public Vector3 size;
	Vector3 originalPos;
	public Vector3 newPos;
	public bool allowRight = false;
	public bool allowLeft = false;

	void Start() {
	}

	public void Update() {
	}

	public float MinX { get { return originalPos.x; }}
	public float MinY { get { return originalPos.y; }}
	public float MaxX { get { return originalPos.x + size.x; }}
	public float MaxY { get { return originalPos.y + size.y; }}

	/// <summary>
	/// Both tests use strict comparisons, so a point lying exactly on an edge counts as outside.
	/// </summary>
	public bool ContainsPoint(Vector3 position) {
		return PointInsideVertical(position) && PointInsideHorizontal(position);
	}

	public bool PointInsideHorizontal(Vector3 position) {
		if(position.x > MinX && position.x < MinX + size.x) { return true; }
		return false;
	}

	public bool PointInsideVertical(Vector3 position) {
		if(position.y > MinY && position.y < MinY + size.y) { return true; }
		return false;
	}

	public void SetUpPosition() {
		newPos = transform.position;
		// Example: width 10 and height 6 give 160 by 96, which puts the centre 80 and 48 units
		// from the corner.
		size = new Vector3(width * 16, height * 16);
		newPos.x += size.x * 0.5f;
		newPos.y += size.y * 0.5f;
		originalPos = transform.position;
	}

	void SnapToGrid() {
		Vector3 gPos = transform.position;
		gPos.x = Mathf.Floor(gPos.x / 16) * 16;
		gPos.y = Mathf.Floor(gPos.y / 16) * 16;
		transform.position = gPos;
	}

	void OnDrawGizmos() {
		Gizmos.color = color;
		newPos = transform.position;
		size = new Vector3(width * 16, height * 16);
		newPos.x += size.x * 0.5f;
		newPos.y += size.y * 0.5f;
		Gizmos.DrawWireCube(newPos, size);
	}

}
