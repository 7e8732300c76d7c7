/*
 * Waits about 1.3 seconds after Start, then clears the area through the game mode provider once.
 */
using UnityEngine;

public class HallAnnouncerUI : MonoBehaviour
{
    float timer = 0;
    void Start()
    {
        timer = Time.time;
    }
    void Update()
    {
        if(timer > 0)
        {
            if(Time.time - timer > 1.3f)
            {
                StateDispatcher.gameModeProvider.ClearArea();
                timer = -1;
            }
        }
    }
}
