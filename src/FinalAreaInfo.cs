/*
 * Splits the final area into camera bounds and keeps only the obstacles of the bound that holds
 * the player active. Each bound's child objects are its obstacles, stored in obstaclesMap at the
 * same index as the bound in cameraBounds. SetUpFinalArea must run first, because obstacles and
 * GetCurrentCameraBound read obstaclesMap. GetCurrentCameraBound then swaps the active obstacle
 * set as the player moves between bounds.
 */
using System.Collections.Generic;
using UnityEngine;

public class FinalAreaInfo : MonoBehaviour
{
	public List<CameraBounds> cameraBounds;
	public int currentCameraBound;

	public List<List<ILogical>> obstaclesMap;
	public List<ILogical> obstacles {
		get {
			return obstaclesMap [currentCameraBound];
		}
	}

	public CameraBounds mainBound {
		get {
			return cameraBounds [currentCameraBound];
		}
	}

	public PlayerController playerController {
		get {
			return StateDispatcher.gameLoop.playerController;
		}
	}

	/// <summary>
	/// Resets to the first bound before building the map, so FillObstaclesMap activates the
	/// obstacles of bound 0.
	/// </summary>
	public void SetUpFinalArea ()
	{
		currentCameraBound = 0;
		for (int i = 0; i < cameraBounds.Count; i++) {
			cameraBounds [i].SetUpPosition ();
		}
		FillObstaclesMap ();
	}

	public void FillObstaclesMap ()
	{
		obstaclesMap = new List<List<ILogical>> ();
		for (int i = 0; i < cameraBounds.Count; i++) {
			List<ILogical> mapObstacles = new List<ILogical> ();
			// Every child is deactivated here, then only the current bound's controlling bodies
			// are reactivated below.
			for (int j = 0; j < cameraBounds [i].transform.childCount; j++) {
				cameraBounds [i].transform.GetChild (j).gameObject.SetActive (false);
				mapObstacles.Add (cameraBounds [i].transform.GetChild (j).GetComponent<ILogical> ());
			}
			obstaclesMap.Add (mapObstacles);
		}

		for (int i = 0; i < obstacles.Count; i++) {
			obstacles [i].GetControllingBody ().gameObject.SetActive (true);
		}
	}

	public void GetCurrentCameraBound ()
	{
		// The first bound that contains the player wins. If none contains them, currentCameraBound
		// stays as it was.
		for (int i = 0; i < cameraBounds.Count; i++) {
			if (cameraBounds [i].ContainsPoint (playerController.transform.position)) {
				if (i != currentCameraBound) {
					for (int j = 0; j < obstacles.Count; j++) {
						obstacles [j].GetControllingBody ().gameObject.SetActive (false);
						// Projectiles of the bound being left are also hard-killed, not just
						// hidden.
						if (obstacles [j].GetControllingBody ().GetComponent<LinearProjectile> () != null) {
							obstacles [j].GetControllingBody ().GetComponent<LinearProjectile> ().HardKill ();
						}
					}

					for (int j = 0; j < obstaclesMap [i].Count; j++) {
						obstaclesMap [i] [j].GetControllingBody ().gameObject.SetActive (true);
					}
				}
				currentCameraBound = i;
				break;
			}
		}
	}

	public bool PointOutsideHorizontal (Vector3 position)
	{
		return !cameraBounds [currentCameraBound].PointInsideHorizontal (position);
	}

	public bool PointOutsideVertical (Vector3 position)
	{
		return !cameraBounds [currentCameraBound].PointInsideVertical (position);
	}
}
