// The order of the stages of a game mode, loaded from Resources/AreasData/StageLayouts.
using UnityEngine;

/// <summary>
/// Stage keys in the order a run plays them; each is a key of GameStatsProvider.stagesScores.
/// </summary>
public class StageLayout : ScriptableObject {
	public string[] stageLayout;
}
