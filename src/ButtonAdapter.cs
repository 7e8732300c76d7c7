// A tappable UI button: tints its sprite when highlighted or held and raises onUp when released.
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Unity sends the mouse and touch messages to the button's BoxCollider2D; the shop screens turn
/// the collider off on a sold slot. HighLight and UnHighlight are called by the screens as the
/// selection moves (the selected slot is the one left unhighlighted).
/// </summary>
public class ButtonAdapter : MonoBehaviour
{
	public UnityEvent onUp = new UnityEvent();
	public tk2dSprite buttonSprite;
	public Color highlightColor = Color.gray;
	public Color downColor = new Color(0.3f, 0.3f, 0.3f);

	void Awake()
	{
		if (buttonSprite == null) {
			buttonSprite = GetComponentInChildren<tk2dSprite>();
		}
	}

	public void HighLight()
	{
		Tint(highlightColor);
	}

	public void UnHighlight()
	{
		Tint(Color.white);
	}

	/// <summary>
	/// Shows the button held down; it stays so until it is released over the button.
	/// </summary>
	public void OnButtonDown()
	{
		Tint(downColor);
	}

	void OnMouseDown()
	{
		OnButtonDown();
	}

	void OnMouseUpAsButton()
	{
		Tint(Color.white);
		onUp.Invoke();
	}

	void Tint(Color color)
	{
		if (buttonSprite != null) {
			buttonSprite.color = color;
		}
	}
}
