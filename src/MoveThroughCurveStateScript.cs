/*
 * Moves the body along a quadratic Bezier curve from a start point to an end point, bent by a
 * handle point, at about the given speed. SetCurve and SetSpeed must be called before it runs.
 * Done reports true once the curve parameter reaches 1.
 */
using UnityEngine;

public class MoveThroughCurveStateScript : StateScript, IStateScript
{
	public AudioClip clipToPlay;
	public string anime;
	private float timer;

	private Vector3 startPoint;
	private Vector3 curveHandle;
	private Vector3 endPoint;

	private float speed;
	private int facing;

	public MoveThroughCurveStateScript(ArcadeBody ab) : base(ab)
	{
		facing = 1;
	}

	public void SetCurve(Vector3 start, Vector3 handle, Vector3 end)
	{
		startPoint = start;
		curveHandle = handle;
		endPoint = end;
	}

	public void SetSpeed(float _speed)
	{
		speed = _speed;
	}

	public void SetFacing(int _facing)
	{
		facing = _facing;
	}

	#region IStateScript
	bool IStateScript.Done()
	{
		if (timer >= 1)
		{
			return true;
		}
		return false;
	}

	void IStateScript.Enter()
	{
		timer = 0;
		if (anime != string.Empty)
		{
			arcadeBody.tk2dSpriteAnimator.Play(anime);
		}
		arcadeBody.ChangeFacing(facing);

		if (clipToPlay != null)
		{
			StateDispatcher.audioManager.PlayOneShot(clipToPlay);
		}
	}

	void IStateScript.Exit()
	{
	}

	void IStateScript.Run()
	{
		// The parameter grows by speed over the straight start-to-end distance, so the pace is
		// approximate. With speed 100, distance 200 and step 0.02, it grows 0.01 per frame and
		// finishes in 100 frames.
		timer += StateDispatcher.gameLoop.timeStep * speed / Vector3.Distance(startPoint, endPoint);
		arcadeBody.MovePosition(GetBezierPoint(startPoint, curveHandle, endPoint, timer));
	}
	#endregion

	public Vector3 GetBezierPoint(Vector3 p0, Vector3 p1, Vector3 p2, float t)
	{
		// Clamping holds any overshoot past 1 on the end point.
		t = Mathf.Clamp01(t);
		float oneMinusT = 1f - t;
		// Quadratic form (1-t)^2 p0 + 2(1-t)t p1 + t^2 p2; at t 0.5 it gives a quarter of each end
		// plus half the handle.
		return
			oneMinusT * oneMinusT * p0 +
			2f * oneMinusT * t * p1 +
			t * t * p2;
	}
}
