// Stand-in for the Game Center achievements service: reports cleared levels with Debug.Log only.
using UnityEngine;

public class GameCenterHook : MonoBehaviour
{
    public void ClearedLevel(string level)
    {
        Debug.Log("GameCenterHook: cleared level " + level);
    }
}
