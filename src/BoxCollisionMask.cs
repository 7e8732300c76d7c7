// An axis-aligned collision box that follows its transform.
using UnityEngine;

/// <summary>
/// A box of the given size centred on this transform. rectangleCollider is that box in world
/// space, as Unity's Rect reads it: x and y are the lower-left corner, so CollisionSolver's
/// rectangleCollider.y + size.y is the top edge. It is worked out on every read, so it is never
/// behind the transform.
/// </summary>
public class BoxCollisionMask : MonoBehaviour
{
	public Vector2 size;

	public Rect rectangleCollider
	{
		get
		{
			Vector3 pos = transform.position;
			return new Rect(pos.x - size.x * 0.5f, pos.y - size.y * 0.5f, size.x, size.y);
		}
	}
}
