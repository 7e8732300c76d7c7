// Spawns the one-shot visual effects (explosions, splashes, dust) that the game asks for by name.
using System.Collections;
using UnityEngine;

/// <summary>
/// One per play scene; the game finds it with FindObjectOfType. An effect is the prefab
/// registered under Resources path effectsPath + name (its animator plays the clip of the same
/// name from the "Effects" clip table), or a blank object with that name when there is none.
/// Either way it removes itself: when its clip completes, or after effectLife seconds.
/// </summary>
public class EffectsManager : MonoBehaviour
{
	public string effectsPath = "Effects/";
	public float effectLife = 0.5f;
	public ParticleSystem jumpParticles;

	/// <summary>
	/// facing (1 or -1) mirrors the effect on x. An empty name spawns nothing.
	/// </summary>
	public void SpawnMainExplosion(Vector3 position, string name, int facing = 1)
	{
		if (string.IsNullOrEmpty(name)) {
			return;
		}

		GameObject prefab = Resources.Load<GameObject>(effectsPath + name);
		GameObject effect = (prefab != null) ? Instantiate(prefab, position, Quaternion.identity) : new GameObject(name);
		effect.name = name;
		effect.transform.position = position;
		effect.transform.localScale = new Vector3(facing, 1f, 1f);

		tk2dSpriteAnimator animator = effect.GetComponentInChildren<tk2dSpriteAnimator>();
		if (animator != null) {
			animator.AnimationCompleted += (a, clip) => Destroy(effect);
			animator.Play(name);
		}

		StartCoroutine(RemoveLater(effect));
	}

	/// <summary>
	/// Dust at the player's feet on a jump or a bounce.
	/// </summary>
	public void EmitJumpParticles(Vector3 position, int count)
	{
		if (jumpParticles == null) {
			SpawnMainExplosion(position, "JumpDust");
			return;
		}

		jumpParticles.transform.position = position;
		jumpParticles.Emit(count);
	}

	IEnumerator RemoveLater(GameObject effect)
	{
		yield return new WaitForSeconds(effectLife);

		if (effect != null) {
			Destroy(effect);
		}
	}
}
