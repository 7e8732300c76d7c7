using UnityEngine;



public class GeneratorComponent : MonoBehaviour {
	[HideInInspector]
	public BaseAreaGenerator baseAreaGenerator;

	/// <summary>
	/// Must run before any build call, since the generator is created here and looks up the scene
	/// tile map on construction.
	/// </summary>
	public void Init() {

		baseAreaGenerator = new BaseAreaGenerator();

		gameObject.tag = "AreaGenerator";

	}

	void Start() {
		Init();
		LoadStage();
	}

	//Builds the current stage, keyed <Area>Area<One|Two|Three>: the area names the templates and the
	//enemy prefabs, the number adds rooms and enemy rooms. Rooms are 20 x 12 tiles in one row.
	public virtual void LoadStage() {
		string stage = StateDispatcher.gameModeProvider.GetCurrentStage();
		string area = stage.Substring(0, stage.IndexOf("Area"));
		int level = System.Array.IndexOf(new string[] { "One", "Two", "Three" }, stage.Substring(area.Length + 4));

		baseAreaGenerator.tWidth = 20;
		baseAreaGenerator.tHeight = 12;
		baseAreaGenerator.wWidth = 4 + level;
		baseAreaGenerator.wHeight = 1;
		baseAreaGenerator.areaPretext = "Enemies/" + area + "/";
		baseAreaGenerator.BuildEx(Resources.Load<TextAsset>("AreasData/Templates/" + area + "Empty"),
			Resources.Load<TextAsset>("AreasData/Templates/" + area + "Enemy"), 0.5f - 0.15f * level);
		baseAreaGenerator.FinishBuild(1);

		CameraFollow cameraFollow = FindObjectOfType<PlayerController>().cameraFollow;
		cameraFollow.hasWorldLimits = true;
		cameraFollow.worldLimitsWidth = baseAreaGenerator.width;
	}
    
}
