/*
 * Outlines a box of the given size, centred on the object, in the scene view.
 */
using UnityEngine;


public class DrawCubeWireFrame : MonoBehaviour {
	public Vector3 size;
	public Color color;

	void OnDrawGizmos() {
		Gizmos.color = color;
		Gizmos.DrawWireCube(transform.position, size);
	}
}
