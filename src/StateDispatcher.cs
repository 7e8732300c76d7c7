// The hub the game reads: the providers that live across scene loads, the current scene's game
// loop and UI, the step figures, and the run's flow (new game, lost life, game over, loot).
using UnityEngine;

/// <summary>
/// The providers and the audio manager are made once by Init and kept across scene loads; the
/// scene objects register themselves in their Awake.
/// </summary>
public static class StateDispatcher {
	// Loot prefabs, loaded from Resources the first time a scene drops loot.
	public const string CASH_PREFAB = "Collectables/Cash";
	public const string GEM_PREFAB = "Collectables/Gem";
	public const string ITEM_PREFAB = "Collectables/Item";
	const int LOOT_POOL_SIZE = 8;
	// Share of loot pieces that are gems; DropLoot's last argument shifts it.
	const float GEM_SHARE = 0.5f;

	public static PlayerUpgradeProvider playerUpgradeProvider;
	public static UsableItemProvider usableItemProvider;
	public static GameModeProvider gameModeProvider;
	public static ResultsProvider resultsProvider;
	public static AudioManager audioManager;
	public static WorldObjectManifesto worldObjectManifesto;

	public static GameLoop gameLoop;
	public static UIAdapter uiAdapter;
	public static SettingsAdapter settingsAdapter;
	public static Mobile_PauseUI mobilePauseUI;
	public static ResultsUI resultsRenderer;

	// Kept current by the game loop at every step.
	public static float timeStep;
	public static float scaledtimeStep;
	public static float fixedElapsedTime;

	static bool lifeLost;

	public static void Preload() {
		Init();
	}

	/// <summary>
	/// Makes whatever is missing, so any scene can start the game's systems; running it again
	/// keeps what exists.
	/// </summary>
	public static void Init() {
		if (playerUpgradeProvider == null) { playerUpgradeProvider = new PlayerUpgradeProvider(); }
		if (usableItemProvider == null) { usableItemProvider = new UsableItemProvider(); }
		if (gameModeProvider == null) { gameModeProvider = new GameModeProvider(); }
		if (resultsProvider == null) { resultsProvider = new ResultsProvider(); }
		if (worldObjectManifesto == null) { worldObjectManifesto = new WorldObjectManifesto(); }
		if (audioManager == null) { audioManager = new GameObject("AudioManager").AddComponent<AudioManager>(); }
	}

	public static void StartNewGame() {
		Init();
		RestartGame();
	}

	/// <summary>
	/// A fresh run from the first stage of the layout, through its area announcer.
	/// </summary>
	public static void RestartGame() {
		ResetSystems();
		gameModeProvider.ReturnToPlay();
	}

	/// <summary>
	/// Soft resets: levels, powers, items, scores and the high-score tallies of the run go; skill
	/// points stay.
	/// </summary>
	public static void ResetSystems() {
		HighScoreManager oldManager = Object.FindObjectOfType<HighScoreManager>();
		if (oldManager != null) { Object.Destroy(oldManager.gameObject); }
		playerUpgradeProvider.SoftReset();
		usableItemProvider.SoftReset();
		resultsProvider.SoftReset();
		gameModeProvider.currentStage = 0;
		gameModeProvider.nextScene = gameModeProvider.GetCurrentStage();
		lifeLost = false;
	}

	public static bool PlayerDead() {
		return playerUpgradeProvider.attributeProvider.hp <= 0;
	}

	/// <summary>
	/// Called when the death clip ends. With lives left the life-loss scene counts one down and
	/// the stage starts again; with none the final score is worked out and the game is over.
	/// </summary>
	public static void GameOver() {
		if (playerUpgradeProvider.attributeProvider.GetRuntimeValue(AttributeProvider.LIVES) > 0) {
			lifeLost = true;
			gameModeProvider.PlayerDeathRestart();
		} else {
			HighScoreManager manager = Object.FindObjectOfType<HighScoreManager>();
			if (manager != null) { manager.GetFinalScore(false); }
			gameModeProvider.ToGameOver();
		}
	}

	/// <summary>
	/// The life-loss scene shows the lives before the loss, so the life is taken (and hp refilled)
	/// when play starts again.
	/// </summary>
	public static void ResumeAfterLifeLoss() {
		if (lifeLost) {
			lifeLost = false;
			playerUpgradeProvider.attributeProvider.DoMinusMinus(AttributeProvider.LIVES);
			playerUpgradeProvider.attributeProvider.SetRMax(AttributeProvider.HP);
		}
	}

	public static void ClearArea() {
		gameModeProvider.ClearArea();
	}

	public static void UseItem() {
		usableItemProvider.UseItem();
	}

	/// <summary>
	/// Listeners add up: every one hears every attribute change.
	/// </summary>
	public static void AddOnPlayerStatListener(System.Action<string> callback) {
		AttributeProvider attributes = playerUpgradeProvider.attributeProvider;
		attributes.onSetPlayerStat += callback;
		attributes.LinkCallBack();
	}

	/// <summary>
	/// amount pieces of cash or gems (a piece is a gem with chance 0.5 + gemShift), then an item
	/// at the stage's drop rate; a stage without a rate (a boss) always drops one.
	/// </summary>
	public static void DropLoot(Vector3 position, int amount, float gemShift) {
		for (int i = 0; i < amount; i++) {
			if (Random.Range(0f, 1f) < GEM_SHARE + gemShift) {
				SpawnLoot<UniqueCollectable>("gems", GEM_PREFAB, position);
			} else {
				SpawnLoot<UniqueCollectable>("cash", CASH_PREFAB, position);
			}
		}

		float dropRate;
		if (!GameStatsProvider.baseItemDropRate.TryGetValue(gameModeProvider.GetCurrentStage(), out dropRate)) {
			dropRate = 1f;
		}
		if (Random.Range(0f, 1f) < dropRate) {
			ItemCollectable item = SpawnLoot<ItemCollectable>("item", ITEM_PREFAB, position);
			if (item != null) { item.LaunchVertical(); }
		}
	}

	public static void DropGemLoot(Vector3 position, int drops) {
		for (int i = 0; i < drops; i++) {
			SpawnLoot<UniqueCollectable>("gems", GEM_PREFAB, position);
		}
	}

	static T SpawnLoot<T>(string id, string prefabPath, Vector3 position) where T : Component {
		ProjectileFactory factory = gameLoop.projectileFactory;
		if (!factory.HasEmployee(id)) {
			T prefab = Resources.Load<T>(prefabPath);
			if (prefab == null) {
				Debug.Log("No loot prefab at Resources/" + prefabPath);
				return null;
			}
			factory.MakeNewEmployee(id, LOOT_POOL_SIZE, prefab);
		}
		T loot = factory.GetNewGameObject<T>(id);
		loot.transform.position = position;
		return loot;
	}
}
