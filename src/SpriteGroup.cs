// The player's sprite holder: the sprite, its animator and attach points, found in its children.
using UnityEngine;

/// <summary>
/// PlayerController mirrors this transform for facing and reads the parts below from it.
/// </summary>
public class SpriteGroup : MonoBehaviour
{
	[HideInInspector] public tk2dSprite tkSprite;
	[HideInInspector] public tk2dSpriteAnimator tk2dAnimator;
	[HideInInspector] public tk2dSpriteAttachPoint tk2dAttachPoints;

	void Awake()
	{
		tkSprite = GetComponentInChildren<tk2dSprite>();
		tk2dAnimator = GetComponentInChildren<tk2dSpriteAnimator>();
		tk2dAttachPoints = GetComponentInChildren<tk2dSpriteAttachPoint>();
	}
}
