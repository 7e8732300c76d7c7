/*
 * On its ArcadeBody's death, drops loot, may slide away from the player, then plays a sound and
 * hard-kills the body.
 */
using UnityEngine;
using DG.Tweening;

public class Breakable : MonoBehaviour
{
	public ArcadeBody arcadeBody;
	public int drops;

	public string typeDrop;

	// Start is called before the first frame update
	void Start()
	{
		arcadeBody = GetComponent<ArcadeBody>();
		arcadeBody.onDead += OnDead;
	}

	private void OnDead(){
		PlayerController player = FindObjectOfType<PlayerController>();

		if(typeDrop == "gems") {
			StateDispatcher.DropGemLoot(transform.position, drops);
		} else {
			StateDispatcher.DropLoot(transform.position, 4, 0);
		}

		// Slides only when the player is below: with the player at (0,0) and the crate at (0,3),
		// the away-direction is (0,1), so the crate moves 25 units up first.
		if(-(player.transform.position - transform.position).normalized.y > 0){
			transform.DOLocalMove(-(player.transform.position - transform.position).normalized*25, 0.1f).SetRelative().OnComplete(DestroyAfterTween);
		}else{
			DestroyAfterTween();
		}
	}

	private void DestroyAfterTween(){
		StateDispatcher.audioManager.PlayOneShot("CrateDestroy");
		arcadeBody.HardKill("---");
	}
}
