using UnityEngine;

/// <summary>
/// Ceiling enemy that drops once when the player comes within 16 units horizontally and is above
/// the floor found below it.
/// </summary>
public class QuickDropper : MonoBehaviour
{
    public float dropSpeed;

    public ArcadeBody arcadeBody;

    public bool triggered;

    public float maxYDistanceToPlayer;

    public float delayTimer;

    public bool onFall;
    public PlayerController playerController => StateDispatcher.gameLoop.playerController;

    private void Start()
    {
        onFall = false;
        delayTimer = 0;
        triggered = false;
        arcadeBody = GetComponent<ArcadeBody>();
        // Gravity is turned off so it hangs in place until the drop sets its velocity.
        arcadeBody.gravity = 0;
        arcadeBody.onUpdate += LUpdate;

        int x = 0;
        int y = 0;

        StateDispatcher.gameLoop.tilemap.GetTileAtPosition(transform.position, out x, out y);
        // Scans down at most 16 tiles for the first solid tile. If none is found,
        // maxYDistanceToPlayer keeps its inspector value.
        for (int i = 0; i < 16; i++)
        {
            if(y == -1)
            {
                break;
            }

            if(StateDispatcher.gameLoop.tilemap.GetTile(x, y, 0) == -1)
            {
                y--;
            }else
            {
                Vector3 tilePosition = StateDispatcher.gameLoop.tilemap.GetTilePosition(x, y);

                // Despite the name, this holds the world y of the first solid tile below, used as
                // a height threshold.
                maxYDistanceToPlayer = tilePosition.y;
                break;
            }

        }

    }

    /// <summary>
    /// Checking for the player using the maxYDistanceToPlayer and
    /// switching trigger to true on the drop.
    /// Trigger basically watches for the player and goes through dropping action when close enough
    /// OnFall control is also another trigger to make that latch drop act only once.
    /// </summary>
    private void LUpdate()
    {
        if (onFall)
        {
            return;
        }

        if (!triggered)
        {
            if(Mathf.Abs(playerController.transform.position.x - transform.position.x) < 16f)
            {
                if (playerController.transform.position.y > maxYDistanceToPlayer)
                {
                    triggered = true;

                }

            }
        }


        // The delay timer grows from spawn, so the 0.2 second delay has usually already passed
        // when it triggers.
        if (triggered && delayTimer > 0.2f)
        {
            onFall = true;
            // It is moved two units down before falling, most likely to clear the ceiling it hangs
            // from.
            arcadeBody.MovePosition(transform.position - Vector3.up * 2);
            arcadeBody.velocity.y = dropSpeed;
        }
        else
        {
            delayTimer += StateDispatcher.scaledtimeStep;
        }
    }
}
