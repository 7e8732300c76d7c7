/*
 * Holds references to the player's controller and sprite plus two DOTween sequences;
 * ResetPlayerScale sets the sprite's local scale back to 1 on every axis.
 */
using UnityEngine;
using DG.Tweening;
public class PlayerTweener
{
	public PlayerController playerController;
	public tk2dSprite playerSprite;

	public Sequence tweenScaleSequence;
	public Sequence tweenPositionSequence;
	
	public  void ResetPlayerScale(){
		playerSprite.transform.localScale = new Vector3(1,1,1);
	}

	public void TweenSquishHorizontal(){
	}

	public void TweenSplatFloor(){
	}

	public void TweenShrinkExpand(){
	}

	public void TweenFaceChange(){
	}

	public void TweenTakeDamage(int direction){
	}

	public void TweenTakeDamageColorEd(){
	}
}
