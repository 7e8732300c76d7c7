using UnityEngine;

/// <summary>
/// Resolves a box against solid tiles in layer 0; any tile id above -1 counts as solid.
/// </summary>
public class CollisionSolver {
	public bool useScaled;

	public float timeStep {
		get { return (useScaled) ? StateDispatcher.scaledtimeStep : StateDispatcher.timeStep; }
	}

	public tk2dTileMap tilemap {
		get { return StateDispatcher.gameLoop.tilemap; }
	}

	public void HandleHorizontalTilemapCollision(Transform transform, BoxCollisionMask collisionBox, Vector3 velocity, out float horizontalDisplacement, ref TouchContacts contactPoints) {
		horizontalDisplacement = 0;
		Vector3 probe = Vector3.zero;
		Rect tileRect = new Rect();

		// Samples four heights along each side, clamped 30% in from top and bottom so floors and
		// ceilings are not read as walls.
		int samples = 4;
		float step = collisionBox.size.y/samples;
		float sidesDelta = collisionBox.size.y * 0.3f;
		float xDelta = velocity.x * timeStep;

		int xC, yC;
		tilemap.GetTileAtPosition(transform.position, out xC, out yC);

		for(int i = 0; i < samples; i++) {
			probe.y = Mathf.Clamp(collisionBox.rectangleCollider.y + step*i, collisionBox.rectangleCollider.y + sidesDelta,
										collisionBox.rectangleCollider.y + collisionBox.size.y - sidesDelta);
			
			probe.x = collisionBox.rectangleCollider.xMin + xDelta;
			
			int cellValue = tilemap.GetTileIdAtPosition(probe, 0);

			if (cellValue > -1) { //Check it isn't the same piece of floor.

				int _x, _y;
				tilemap.GetTileAtPosition(probe, out _x, out _y);

				// Only tiles in the same row as the transform count as walls; a hit in another row
				// falls through to the right side check.
				if (_y == yC) {

					//I found there was no reason to Floor so I removed it.
					Vector3 pos = tilemap.GetTilePosition(_x, _y);
					tileRect.Set(pos.x, pos.y, 16, 16);

					// Positive push equals the overlap with the left wall's right edge, which
					// moves the box right.
					horizontalDisplacement = tileRect.xMax - collisionBox.rectangleCollider.xMin;

					contactPoints.left = true;
					return;
				}
			}

			//Now do the same with the right part of the collider

			probe.x = collisionBox.rectangleCollider.xMax + xDelta;

			cellValue = tilemap.GetTileIdAtPosition(probe, 0);

			if (cellValue > -1) { //Check it isn't the same piece of floor.

				int _x, _y;
				tilemap.GetTileAtPosition(probe, out _x, out _y);
				// Unlike the left check, a hit in another row skips the rest of this sample.
				if (_y != yC) { continue; }

				//I found there was no reason to Floor so I removed it.
				Vector3 pos = tilemap.GetTilePosition(_x, _y);
				tileRect.Set(pos.x, pos.y, 16, 16);

				horizontalDisplacement = -(collisionBox.rectangleCollider.xMax - tileRect.xMin);

				contactPoints.right = true;
				return;
			}

		}
	}

	public void HandleVerticalTilemapCollision(Transform transform, BoxCollisionMask collisionBox, Vector3 velocity, out float verticalDisplacement, ref TouchContacts contactPoints) {
		verticalDisplacement = 0;
		Vector3 probe = Vector3.zero;
		Rect tileRect = new Rect();

		// Five columns clamped 30% in from each side so walls are not read as floor.
		int samples = 5;
		float step = collisionBox.size.x/samples;
		float sideDeltaInset = collisionBox.size.x * 0.3f;
		// Each column is probed from the box center down for floor, then from the center up for
		// ceiling, so floor contact wins when both hit.
		float yPos = collisionBox.rectangleCollider.yMin + collisionBox.rectangleCollider.size.y * 0.5f;
		float yDelta = velocity.y * timeStep;

		int xC, yC;
		tilemap.GetTileAtPosition(transform.position, out xC, out yC);

		for(int i = 0; i < samples; i++) {
			
			probe.x = Mathf.Clamp(collisionBox.rectangleCollider.xMin + step*i, collisionBox.rectangleCollider.xMin + sideDeltaInset,
				collisionBox.rectangleCollider.xMax - sideDeltaInset);
                   
			int length = 6;
			float stepV = (collisionBox.rectangleCollider.size.y * 0.5f)/length;
			int cellValue;
			
			for(int sub = 0; sub < length; sub++) {

				probe.y = yPos - stepV * sub;

				cellValue = tilemap.GetTileIdAtPosition(probe, 0);

				if (cellValue > -1) {

					int _x, _y;
					tilemap.GetTileAtPosition(probe, out _x, out _y);
					
					// Only tiles in the transform's own column count, so the box is not lifted by
					// a tile under its edge.
					if (_x != xC) { continue; }

					//I found there was no reason to Floor so I removed it.
					Vector3 pos = tilemap.GetTilePosition(_x, _y);
					tileRect.Set(pos.x, pos.y, 16, 16);

					verticalDisplacement = tileRect.yMax - collisionBox.rectangleCollider.yMin;

					contactPoints.down = true;
					return;
				}
			}

			stepV = (collisionBox.rectangleCollider.yMax - yPos ) / length;

			for(int sub = 0; sub < length; sub++) {

				probe.y = yPos + stepV * sub;

				cellValue = tilemap.GetTileIdAtPosition(probe, 0);

				if (cellValue > -1) {

					int _x, _y;
					tilemap.GetTileAtPosition(probe, out _x, out _y);

					if (_x != xC) { continue; }

					//I found there was no reason to Floor so I removed it.
					Vector3 pos = tilemap.GetTilePosition(_x, _y);
					tileRect.Set(pos.x, pos.y, 16, 16);

					// Negative push moves the box down out of the ceiling tile.
					verticalDisplacement = -(collisionBox.rectangleCollider.yMax - tileRect.yMin);

					contactPoints.up = true;
					return;
				}
			}
		}
	}

	/// <summary>
	/// Same probes as the horizontal pass but only flags contact and wall grab, without moving the
	/// box.
	/// </summary>
	public void HandleTouchWalls(Transform transform, BoxCollisionMask collisionBox, Vector3 velocity, ref TouchContacts contactPoints) {

		Vector3 probe = Vector3.zero;
		Rect tileRect = new Rect();

		int samples = 4;
		float step = collisionBox.size.y/samples;
		float sidesDelta = collisionBox.size.y * 0.3f;
		float xDelta = velocity.x * timeStep;

		int xC, yC;
		tilemap.GetTileAtPosition(transform.position, out xC, out yC);

		for(int i = 0; i < samples; i++) {
			probe.y = Mathf.Clamp(collisionBox.rectangleCollider.y + step*i, collisionBox.rectangleCollider.y + sidesDelta,
				collisionBox.rectangleCollider.y + collisionBox.size.y - sidesDelta);

			probe.x = collisionBox.rectangleCollider.xMin + xDelta;

			int cellValue = tilemap.GetTileIdAtPosition(probe, 0);

			if (cellValue > -1) { //Check it isn't the same piece of floor.

				int _x, _y;
				tilemap.GetTileAtPosition(probe, out _x, out _y);

				if (_y == yC) {

					//I found there was no reason to Floor so I removed it.
					Vector3 pos = tilemap.GetTilePosition(_x, _y);
					tileRect.Set(pos.x, pos.y, 16, 16);

					contactPoints.left = true;
					contactPoints.canGrabWall = true;
					return;
				}
			}

			//Now do the same with the right part of the collider

			probe.x = collisionBox.rectangleCollider.xMax + xDelta;

			cellValue = tilemap.GetTileIdAtPosition(probe, 0);

			if (cellValue > -1) { //Check it isn't the same piece of floor.

				int _x, _y;
				tilemap.GetTileAtPosition(probe, out _x, out _y);
				if (_y != yC) { continue; }

				//I found there was no reason to Floor so I removed it.
				Vector3 pos = tilemap.GetTilePosition(_x, _y);
				tileRect.Set(pos.x, pos.y, 16, 16);

				contactPoints.right = true;
				contactPoints.canGrabWall = true;
				return;
			}

		}
	}

	//Line intersection algorithm
	public bool LineIntersectsLine(Vector3 l1p1, Vector3 l1p2, Vector3 l2p1, Vector3 l2p2)
	{
		float q = (l1p1.y - l2p1.y) * (l2p2.x - l2p1.x) - (l1p1.x - l2p1.x) * (l2p2.y - l2p1.y);
		// d is zero for parallel or collinear segments, which are reported as not crossing.
		float d = (l1p2.x - l1p1.x) * (l2p2.y - l2p1.y) - (l1p2.y - l1p1.y) * (l2p2.x - l2p1.x);

		if( d == 0 )
		{
			return false;
		}

		float r = q / d;

		q = (l1p1.y - l2p1.y) * (l1p2.x - l1p1.x) - (l1p1.x - l2p1.x) * (l1p2.y - l1p1.y);
		float s = q / d;

		// r and s are the positions along each segment; both must lie within 0 to 1, endpoints
		// included.
		if( r < 0 || r > 1 || s < 0 || s > 1 )
		{
			return false;
		}

		return true;
	}

	//True if the segment crosses an edge of the rectangle or lies completely inside it.
	public bool LineIntersectsRect(Vector3 p1, Vector3 p2, Rect r)
	{
		return LineIntersectsLine(p1, p2, new Vector3(r.xMin, r.yMin), new Vector3(r.xMax, r.yMin)) ||
			LineIntersectsLine(p1, p2, new Vector3(r.xMax, r.yMin), new Vector3(r.xMax, r.yMax)) ||
				LineIntersectsLine(p1, p2, new Vector3(r.xMax, r.yMax), new Vector3(r.xMin, r.yMax)) ||
					LineIntersectsLine(p1, p2, new Vector3(r.xMin, r.yMax), new Vector3(r.xMin, r.yMin)) ||
						(r.Contains(p1) && r.Contains(p2));
	}
}
