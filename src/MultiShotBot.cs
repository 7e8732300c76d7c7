/*
 * A stationary turret that keeps firing bursts of four projectiles along the four diagonals,
 * driven by ArcadeBody's onUpdate event. One timer, advanced by the game loop's scaled step at the
 * end of every update, paces an idle, preshot, shoot, cooloff cycle, and the projectiles come from
 * the game loop's projectile factory under a key registered in Start.
 */
using UnityEngine;

public class MultiShotBot : MonoBehaviour
{
    /// <summary>
    /// Key shared by the registration in Start and each fetch in the shoot state.
    /// </summary>
    private const string uniqueId = "multibotId";

    public GameObject launchSpot;

    public LinearProjectile linearProjectile;

    public string idleAnime;

	public string shootAnime;

	public string dieAnime;

	private float timer;

    private Vector3 direction;

    private string state;

    private int bulletsShot;

    private Vector3[] directions;

    private int curDir;

    private ArcadeBody arcadeBody;

    public PlayerController playerController => StateDispatcher.gameLoop.playerController;

    private void Start()
    {
        arcadeBody = GetComponent<ArcadeBody>();
        curDir = 0;
        // Fixed diagonal directions that do not depend on where the player is.
        directions = new Vector3[] { new Vector3(0.75f, 0.75f), new Vector3(-0.75f, 0.75f), new Vector3(0.75f, -0.75f), new Vector3(-0.75f, -0.75f) };

        state = "idle";
		arcadeBody.deathAnime = dieAnime;
		arcadeBody.tk2dSpriteAnimator.Play(idleAnime);

		arcadeBody.onUpdate += LUpdate;

		StateDispatcher.gameLoop.projectileFactory.MakeNewEmployee(uniqueId, 4, linearProjectile);
    }

    /// <summary>
    /// Called when the arcadeBody is updated.
    /// Calls the specific state function depending on state
    /// </summary>
    private void LUpdate()
    {
        if(state == "idle")
        {
            if(timer > 0.4f)
            {
                state = "preshot";
                bulletsShot = 0;
                direction = playerController.transform.position - transform.position;
                timer = 0;
            }
        }
        else if(state == "preshot")
        {
			// preshot lasts exactly one update: it starts the shoot animation, and the volley then
			// waits until timer passes 0.281.
			arcadeBody.tk2dSpriteAnimator.Play(shootAnime);
			state = "shoot";
        }
        else if(state == "shoot")
        {
            if(timer > 0.281f)
            {
                for (int i = 0; i < 4; i++)
                {
                    LinearProjectile projectile = StateDispatcher.gameLoop.projectileFactory.GetNewGameObject<LinearProjectile>(uniqueId);
                    projectile.Launch(launchSpot.transform.position, directions[i]);
                }
                timer = 0;
                curDir = 0;
                state = "cooloff";
                timer = 0;
				arcadeBody.tk2dSpriteAnimator.Play(idleAnime);
			}
        }
        else if (state == "cooloff")
        {
            if (timer > 2.3f)
            {
                // timer is not reset here and already exceeds 2.3, so idle moves on to preshot on
                // the very next update; one cycle is thus about 2.3 plus 0.281 plus a few steps.
                state = "idle";
            }
        }
        timer += StateDispatcher.gameLoop.scaledTimeStep;
    }
}
