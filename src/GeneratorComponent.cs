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

	public virtual void LoadStage() {

	}
    
}
