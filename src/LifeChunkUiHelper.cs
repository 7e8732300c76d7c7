/*
 * Switches one life piece's child sprite between the full and the empty health-piece image.
 */
using UnityEngine;

public class LifeChunkUiHelper : MonoBehaviour 
{
    public tk2dSprite lifeRed; 

    public void Awake()
    {
        lifeRed = GetComponentInChildren <tk2dSprite> ();
    }

    public void LoseThisLife()
    {
        lifeRed.SetSprite ("HpPieceEmpty");   
    }

    public void GainThisLife()
    {
        lifeRed.SetSprite ("HpPiece");
    }
}
