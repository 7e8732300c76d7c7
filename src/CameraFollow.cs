// Keeps the play camera on the player, inside the world's width or the current camera bounds.
using UnityEngine;

/// <summary>
/// Sits on the camera (or on a parent of it, so screen shakes on the camera itself add to the
/// follow) and moves in LateUpdate, after the player has moved. PlayerController reads the same
/// limits to keep the player inside them. With hasCameraBounds the view stays inside
/// refCameraBounds (the game loop sets the final area's current zone there). Otherwise, with
/// hasWorldLimits, it stays inside 0..worldLimitsWidth on x.
/// </summary>
public class CameraFollow : MonoBehaviour
{
	public Transform target;
	public Vector3 offset;
	/// <summary>
	/// Half the visible area in world units; 160 x 96 shows 20 x 12 tiles.
	/// </summary>
	public Vector2 halfView = new Vector2(160f, 96f);
	/// <summary>
	/// How quickly the camera closes the gap, per second; 0 snaps onto the target.
	/// </summary>
	public float smoothing = 12f;

	public bool hasWorldLimits;
	public float worldLimitsWidth;

	public bool hasCameraBounds;
	public CameraBounds refCameraBounds;

	void LateUpdate()
	{
		if (target == null) {
			PlayerController player = FindObjectOfType<PlayerController>();
			if (player == null) {
				return;
			}
			target = player.transform;
		}

		Vector3 wanted = target.position + offset;

		if (hasCameraBounds && refCameraBounds != null) {
			wanted.x = Clamp(wanted.x, refCameraBounds.MinX + halfView.x, refCameraBounds.MaxX - halfView.x);
			wanted.y = Clamp(wanted.y, refCameraBounds.MinY + halfView.y, refCameraBounds.MaxY - halfView.y);
		}
		else if (hasWorldLimits) {
			wanted.x = Clamp(wanted.x, halfView.x, worldLimitsWidth - halfView.x);
		}

		Vector3 pos = transform.position;
		if (smoothing > 0f) {
			wanted = Vector3.Lerp(pos, wanted, Mathf.Clamp01(smoothing * Time.deltaTime));
		}
		wanted.z = pos.z;
		transform.position = wanted;
	}

	/// <summary>
	/// Keeps value in min..max; an area narrower than the view is centred.
	/// </summary>
	static float Clamp(float value, float min, float max)
	{
		return (min > max) ? (min + max) * 0.5f : Mathf.Clamp(value, min, max);
	}
}
