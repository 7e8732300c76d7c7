// The game loop of a play scene: steps the player and every body at the fixed step, with the
// pause, the hit-stop, delayed events and the overlap tests the game asks for.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registers itself as StateDispatcher.gameLoop in Awake. A step is skipped while the game is
/// paused, while blockUpdate is set (a shop is open) and during a short pause (hit-stop).
/// </summary>
public class GameLoop : MonoBehaviour {
	public PlayerController playerController;
	public tk2dTileMap tilemap;
	public CollisionSolver collisionSolver;
	public ProjectileFactory projectileFactory;
	public GameEventCollection gameEventCollection;

	public bool gamePaused;
	public bool blockUpdate;
	public bool freezePlayer;
	public float effectsTimeScale = 1f;

	public float timeStep;
	public float scaledTimeStep;
	public float fixedElapsedTime;

	List<ArcadeBody> obstacles = new List<ArcadeBody>();
	List<ArcadeBody> consumables = new List<ArcadeBody>();
	float shortPauseLeft;
	FinalAreaInfo finalArea;

	void Awake() {
		// Registered first: the bodies register with the loop in their own Awake.
		StateDispatcher.gameLoop = this;
		StateDispatcher.Init();
		StateDispatcher.ResumeAfterLifeLoss();
		collisionSolver = new CollisionSolver();
		projectileFactory = new ProjectileFactory();
		gameEventCollection = new GameEventCollection();
		// Game time goes on from the last scene, so it only ever grows.
		fixedElapsedTime = StateDispatcher.fixedElapsedTime;
		FindSceneObjects();
	}

	void Start() {
		FindSceneObjects();
		finalArea = FindObjectOfType<FinalAreaInfo>();
		if (finalArea != null) {
			finalArea.SetUpFinalArea();
			RecenterFinalArea();
		}
	}

	void FindSceneObjects() {
		if (playerController == null) { playerController = FindObjectOfType<PlayerController>(); }
		if (tilemap == null) { tilemap = FindObjectOfType<tk2dTileMap>(); }
	}

	void FixedUpdate() {
		if (gamePaused || blockUpdate) {
			return;
		}
		if (shortPauseLeft > 0) {
			shortPauseLeft -= Time.fixedDeltaTime;
			return;
		}

		timeStep = Time.fixedDeltaTime;
		scaledTimeStep = timeStep * effectsTimeScale;
		fixedElapsedTime += timeStep;
		StateDispatcher.timeStep = timeStep;
		StateDispatcher.scaledtimeStep = scaledTimeStep;
		StateDispatcher.fixedElapsedTime = fixedElapsedTime;

		gameEventCollection.RunEvents(timeStep);

		// The player may be placed after the loop starts (the area generator places it).
		FindSceneObjects();
		if (!freezePlayer && playerController != null) {
			if (tilemap != null) { playerController.ResolveCollisionWithTilemap(); }
			playerController.LUpdate();
			playerController.HandleObjectCollision();
		}

		// LogicalUpdate adds gravity and runs the body's script; the loop then moves the body by its
		// velocity and resolves the tiles, so the contacts the next step reads are those after the move
		// (a hop or a leap off the floor is not grounded again at once).
		foreach (ArcadeBody body in AllBodies()) {
			if (body == null || !body.gameObject.activeInHierarchy) {
				continue;
			}
			body.LogicalUpdate();
			body.MoveStep(body.useNormalTimeStep ? timeStep : scaledTimeStep);
			HandleTilemapCollisionWith(body);
		}
	}

	/// <summary>
	/// A copy of both lists without destroyed bodies, since bodies leave play during the step.
	/// </summary>
	List<ArcadeBody> AllBodies() {
		obstacles.RemoveAll(b => b == null);
		consumables.RemoveAll(b => b == null);
		List<ArcadeBody> bodies = new List<ArcadeBody>(obstacles);
		bodies.AddRange(consumables);
		return bodies;
	}

	/// <summary>
	/// Contacts are rebuilt on every call; a body with noCollideTilemap touches nothing.
	/// </summary>
	public void HandleTilemapCollisionWith(ArcadeBody body) {
		body.ResetTouchContacts();
		if (body.noCollideTilemap || tilemap == null || body.collisionBox == null) {
			return;
		}
		float horizontalDisplacement;
		float verticalDisplacement;
		collisionSolver.useScaled = !body.useNormalTimeStep;
		collisionSolver.HandleHorizontalTilemapCollision(body.transform, body.collisionBox, body.velocity, out horizontalDisplacement, ref body.touchContacts);
		collisionSolver.HandleVerticalTilemapCollision(body.transform, body.collisionBox, body.velocity, out verticalDisplacement, ref body.touchContacts);
		body.MovePosition(body.transform.position + new Vector3(horizontalDisplacement, verticalDisplacement, 0f));
		// A body walking into a wall on the side it faces turns round (Murtle leaves its turn to this).
		if (body.velocity.x * body.facing > 0 && (body.facing < 0 ? body.touchContacts.left : body.touchContacts.right)) {
			body.ChangeFacing(-body.facing);
		}
	}

	public void PromptPause() {
		gamePaused = !gamePaused;
		if (StateDispatcher.mobilePauseUI != null) {
			if (gamePaused) {
				StateDispatcher.mobilePauseUI.Open();
			} else {
				StateDispatcher.mobilePauseUI.Close();
			}
		}
	}

	/// <summary>
	/// Hit-stop: steps are skipped for duration seconds; a longer pause replaces a shorter one.
	/// </summary>
	public void DoShortPause(float duration) {
		if (duration > shortPauseLeft) { shortPauseLeft = duration; }
	}

	public void AddNewGameEvent(float delay, System.Action callback) {
		gameEventCollection.CreateNewEvent(delay, callback);
	}

	public void AddToObstacles(ArcadeBody body) {
		if (!obstacles.Contains(body)) { obstacles.Add(body); }
	}

	public void AddToConsumables(ArcadeBody body) {
		if (!consumables.Contains(body)) { consumables.Add(body); }
	}

	public void AddToPlay(ArcadeBody body) {
		if (body.isConsumable) {
			AddToConsumables(body);
		} else {
			AddToObstacles(body);
		}
	}

	public void RemoveFromObstacles(ArcadeBody body) {
		obstacles.Remove(body);
	}

	public void RemoveFromConsumables(ArcadeBody body) {
		consumables.Remove(body);
	}

	/// <summary>
	/// A dead body leaves its list and is switched off; a pool can hand it out again.
	/// </summary>
	public void RemoveFromPlay(ArcadeBody body) {
		body.CleanUp();
	}

	/// <summary>
	/// The area is left: the loot and projectiles still out go back to their pools.
	/// </summary>
	public void ResetConsumables() {
		foreach (ArcadeBody body in AllBodies()) {
			if (body.isConsumable) { body.gameObject.SetActive(false); }
		}
	}

	public bool CollideWithObjects(BoxCollisionMask box, out ArcadeBody[] bodies) {
		List<ArcadeBody> hits = new List<ArcadeBody>();
		if (box.gameObject.activeInHierarchy) {
			foreach (ArcadeBody body in AllBodies()) {
				if (body.isDead || !body.gameObject.activeInHierarchy) {
					continue;
				}
				BoxCollisionMask other = body.hitBox != null ? body.hitBox : body.collisionBox;
				if (other != null && Overlaps(box.rectangleCollider, other.rectangleCollider)) {
					hits.Add(body);
				}
			}
		}
		bodies = hits.ToArray();
		return bodies.Length > 0;
	}

	public bool CollideWithPlayer(BoxCollisionMask box) {
		return playerController != null && box.gameObject.activeInHierarchy
			&& Overlaps(box.rectangleCollider, playerController.hitbox.rectangleCollider);
	}

	static bool Overlaps(Rect a, Rect b) {
		return a.xMin < b.xMax && a.xMax > b.xMin && a.yMin < b.yMax && a.yMax > b.yMin;
	}

	public void AddToEnemyToll() {
		HighScoreManager manager = FindObjectOfType<HighScoreManager>();
		if (manager != null) { manager.enemyToll++; }
	}

	/// <summary>
	/// After a teleport: the zone holding the player becomes current (its enemies wake, the
	/// others sleep) and its bounds hold the player and the camera.
	/// </summary>
	public void RecenterFinalArea() {
		if (finalArea == null || playerController == null) {
			return;
		}
		finalArea.GetCurrentCameraBound();
		playerController.cameraFollow.hasCameraBounds = true;
		playerController.cameraFollow.refCameraBounds = finalArea.mainBound;
	}
}
