// Keeps the tallies of a run and works out its final score, saving the best one.
using UnityEngine;

/// <summary>
/// Counts a run's kills, stages cleared, power-ups, deaths and play time; GetFinalScore adds the
/// coins and bonuses up. Kept across scene loads; HighScoreManagerLoader makes one when none exists.
/// </summary>
public class HighScoreManager : MonoBehaviour {
	/// <summary>
	/// The title screen shows the best of "highscore" and this key; runs of the HyperMode layout
	/// save here.
	/// </summary>
	public const string HYPER_HIGHSCORE = "hyperhighscore";

	public const int ENEMY_POINTS = 100;
	public const int POWERUP_POINTS = 500;
	public const int STAGE_POINTS = 1000;
	public const int DEATH_PENALTY = 1000;
	public const int BEAT_GAME_POINTS = 50000;

	public int coinBonus;
	public int enemyToll;
	public int powerUpCollected;
	public int beatGameBonus;
	public int stagesCleared;
	public int deathCount;
	public int finalScore;
	/// <summary>
	/// Seconds of unpaused play in the game loop's scenes.
	/// </summary>
	public float totalTime;

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	void Update() {
		if (StateDispatcher.gameLoop != null && !StateDispatcher.gameLoop.gamePaused) {
			totalTime += Time.deltaTime;
		}
	}

	public void CollectPowerUp() {
		powerUpCollected++;
	}

	public void StagedCleared() {
		stagesCleared++;
	}

	public void IncreaseDeathCount() {
		deathCount++;
	}

	//Coins are the cash collected in the run; each death takes points off, never below 0.
	public void GetFinalScore(bool beatGame) {
		coinBonus = Mathf.FloorToInt(StateDispatcher.playerUpgradeProvider.attributeProvider.GetRuntimeValue(AttributeProvider.TOTAL_CASH));
		beatGameBonus = beatGame ? BEAT_GAME_POINTS : 0;
		finalScore = Mathf.Max(0, coinBonus + enemyToll * ENEMY_POINTS + powerUpCollected * POWERUP_POINTS
			+ stagesCleared * STAGE_POINTS + beatGameBonus - deathCount * DEATH_PENALTY);

		if (!PlayerPrefs.HasKey(HYPER_HIGHSCORE) || finalScore > PlayerPrefs.GetFloat(HYPER_HIGHSCORE)) {
			PlayerPrefs.SetFloat(HYPER_HIGHSCORE, finalScore);
		}
	}
}
