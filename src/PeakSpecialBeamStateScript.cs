/*
 * Drives a beam attack as a chain of timed phases that move one end of a two-point LineRenderer
 * between entries of the positions given to SetUpPositions. Those positions need at least four
 * entries. Each Run first damages the player if the beam segment crosses the player's hitbox, then
 * advances the current phase, then places the cap objects at the beam ends. During sweeps,
 * RotateWithBeam turns the body to follow the beam. The final phase parks the beam and sets times
 * to 5, which makes Done true.
 */
using UnityEngine;

public class PeakSpecialBeamStateScript : StateScript, IStateScript
{

	float timer;
	string state;
	float waitTime;
	int pattern;
	int times;
	float lerpTimer;
	Vector3 center;
	Vector3[] defaultPositions;
	public LineRenderer beamBlast;
	public PeakMasterLogic peakMaster;

	public PeakSpecialBeamStateScript(ArcadeBody ab) : base(ab)
	{

	}

	public void SetUpPositions(Vector3[] positions, Vector3 _center)
	{
		defaultPositions = positions;
		center = _center;
	}

	#region IStateScript
	void IStateScript.Enter()
	{
		lerpTimer = 0;
		times = 0;
		timer = 0;
		state = "fakeCharge";
		lerpTimer = 0;

		// Centers the body and collapses the beam to a single point at the first position; the
		// caps stay hidden until the wind-up ends.
		arcadeBody.MovePosition(center);

		peakMaster.beamStartCap.gameObject.SetActive(false);
		peakMaster.beamEndCap.gameObject.SetActive(false);

		Debug.Log("start at ven");
		beamBlast.SetPosition(0, defaultPositions[0]);
		beamBlast.SetPosition(1, defaultPositions[0]);
		timer = StateDispatcher.fixedElapsedTime;
		arcadeBody.velocity.x = 0;
		arcadeBody.velocity.y = 0;

		// pattern is set here but never read.
		pattern = (UnityEngine.Random.Range(0f, 1f)) < .5f ? 1 : -1;

		arcadeBody.gravity = 0;
		arcadeBody.tk2dSpriteAnimator.Play("BeamStart");
	}

	void IStateScript.Exit()
	{
		arcadeBody.gravity = 450;
		arcadeBody.transform.rotation = Quaternion.Euler(0, 0, 0);
		arcadeBody.MovePosition(center);
	}

	bool IStateScript.Done()
	{
		if (times > 4)
		{
			return true;
		}
		return false;
	}

	void IStateScript.Run()
	{
		// The hit test runs in every phase, including the wind-up, and uses the endpoints as they
		// stood at the end of the previous frame.
		if (StateDispatcher.gameLoop.collisionSolver.LineIntersectsRect(beamBlast.GetPosition(0), beamBlast.GetPosition(1), StateDispatcher.gameLoop.playerController.hitbox.rectangleCollider))
		{
			StateDispatcher.gameLoop.playerController.TakeDamage(arcadeBody);
		}

		float endX;
		Vector3 beamPoint = Vector3.zero;
		Vector3 lastPoint = Vector3.zero;

		switch (state)
		{
			case "fakeCharge":
				// The wind-up lasts 0.31 seconds, after which the sustained animation starts and
				// both caps appear.
				lerpTimer += StateDispatcher.timeStep;
				if (lerpTimer > .31f)
				{
					lerpTimer = 0;
					state = "loadBeam";
					arcadeBody.tk2dSpriteAnimator.Play("BeamDur");
					peakMaster.beamEndCap.SetActive(true);
					peakMaster.beamStartCap.SetActive(true);
				}
				break;
			case "loadBeam":
				lerpTimer += StateDispatcher.timeStep;
				// Each sweep phase lasts about one second of time steps, because lerpTimer rises
				// by the step until it reaches 1; a 0.02 step gives 50 frames. Here the end moves
				// from position 0 to position 1.
				beamPoint = Vector3.Lerp(defaultPositions[0], defaultPositions[1], lerpTimer);
				beamBlast.SetPosition(1, beamPoint);
				if (lerpTimer >= 1)
				{
					state = "moveRight";
					lerpTimer = 0;
				}
				RotateWithBeam();
				break;
			case "moveRight":
				lerpTimer += StateDispatcher.timeStep;
				// The end moves from position 1 to position 3 while the origin stays fixed.
				beamPoint = Vector3.Lerp(defaultPositions[1], defaultPositions[3], lerpTimer);
				beamBlast.SetPosition(1, beamPoint);

				if (lerpTimer >= 1)
				{
					state = "moveLeft";
					lerpTimer = 0;
				}
				RotateWithBeam();
				break;
			case "moveLeft":
				lerpTimer += StateDispatcher.timeStep;
				// Only x is interpolated, from position 3 to 360 units left of position 0, while y
				// stays at that of position 1.
				endX = Mathf.Lerp(defaultPositions[3].x, defaultPositions[0].x - 360, lerpTimer);
				lastPoint = defaultPositions[1];
				lastPoint.x = endX;
				beamBlast.SetPosition(1, lastPoint);
				if (lerpTimer >= 1)
				{
					state = "clear";
					lerpTimer = 0;
					// Rotation and position are reset here because the clear phase does not call
					// RotateWithBeam.
					arcadeBody.transform.rotation = Quaternion.Euler(0, 0, 0);
					arcadeBody.MovePosition(center);
				}
				RotateWithBeam();
				break;
			case "clear":
				arcadeBody.tk2dSpriteAnimator.Play("BeamStart");
				lerpTimer += StateDispatcher.timeStep;
				// The origin slides along the beam to its end, clearing it.
				beamPoint = Vector3.Lerp(defaultPositions[0], beamBlast.GetPosition(1), lerpTimer);
				beamBlast.SetPosition(0, beamPoint);

				if (lerpTimer >= 1)
				{
					state = "chargeLeft";
					lerpTimer = 0;
					// Collapses the beam to the first position before the second charge grows it
					// toward position 2.
					beamBlast.SetPosition(0, defaultPositions[0]);
					beamBlast.SetPosition(1, defaultPositions[0]);
				}
				break;
			case "chargeLeft":
				arcadeBody.tk2dSpriteAnimator.Play("BeamDur");
				lerpTimer += StateDispatcher.timeStep;
				beamPoint = Vector3.Lerp(defaultPositions[0], defaultPositions[2], lerpTimer);
				beamBlast.SetPosition(1, beamPoint);
				if (lerpTimer >= 1)
				{
					state = "supaRight";
					lerpTimer = 0;
				}
				RotateWithBeam();
				break;
			case "supaRight":
				lerpTimer += StateDispatcher.timeStep;
				// Mirrors moveLeft: x runs from position 2 to 360 units right of position 1,
				// keeping the y of position 2.
				endX = Mathf.Lerp(defaultPositions[2].x, defaultPositions[1].x + 360f, lerpTimer);
				lastPoint = defaultPositions[2];
				lastPoint.x = endX;
				beamBlast.SetPosition(1, lastPoint);
				if (lerpTimer >= 1)
				{
					// Parks both points at fixed coordinates and ends the chain with "-", which no
					// case handles. It also sets times to 5 so that Done's check of more than 4
					// passes.
					beamBlast.SetPositions(new[] { new Vector3(-300, -300), new Vector3(-400, -400) });
					state = "-";
					lerpTimer = 0;
					times = 5;
				}
				RotateWithBeam();
				break;
		}

		UpdateCaps();
	}
	#endregion

	/// <summary>
	/// With the extra 90 degrees, the body's local up points at the beam angle plus 180, opposite
	/// the beam. The body therefore sits 16 units behind the origin: a beam pointing along +x puts
	/// it 16 units to the origin's left.
	/// </summary>
	private void RotateWithBeam()
	{
		Vector3 pos1 = beamBlast.GetPosition(0);
		Vector3 pos2 = beamBlast.GetPosition(1);
		Vector3 direction = pos2 - pos1;

		// Calculate the angle in degrees
		float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 90;

		// Rotate the body towards the direction
		arcadeBody.transform.rotation = Quaternion.Euler(0, 0, angle);

		// Place the body just above the beam origin
		arcadeBody.transform.position = pos1 + arcadeBody.transform.up * 16;
	}

	/// <summary>
	/// Both caps take the beam's angle. The end cap sits on the end point, and the start cap sits 6
	/// units back from the origin, against the beam direction.
	/// </summary>
	private void UpdateCaps()
	{
		Vector3 pos1 = beamBlast.GetPosition(0);
		Vector3 pos2 = beamBlast.GetPosition(1);
		Vector3 direction = pos2 - pos1;

		// Calculate the angle in degrees
		float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

		peakMaster.beamEndCap.transform.rotation = Quaternion.Euler(0, 0, angle);
		peakMaster.beamStartCap.transform.rotation = Quaternion.Euler(0, 0, angle);

		peakMaster.beamEndCap.transform.position = pos2;
		peakMaster.beamStartCap.transform.position = pos1 - peakMaster.beamStartCap.transform.right * 6;
	}
}
