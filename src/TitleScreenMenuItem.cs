/*
 * Pairs a menu label with the state string selecting it sends.
 */
using UnityEngine;

public class TitleScreenMenuItem : MonoBehaviour
{
    public string stateChanger;
    public tk2dTextMesh textMesh;
}
