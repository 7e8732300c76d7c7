// The player's gameplay input set: Jump, Fire, Item and the four directions.
using InControl;

/// <summary>
/// Keyboard: arrows move, Z jumps, X fires (punch), C uses the held item.
/// Controller: d-pad moves, Action1 jumps, Action3 fires, Action2 uses the item.
/// </summary>
public class PlayerActions : PlayerActionSet
{
	public PlayerAction Jump;
	public PlayerAction Fire;
	public PlayerAction Item;
	public PlayerAction Left;
	public PlayerAction Right;
	public PlayerAction Up;
	public PlayerAction Down;

	public PlayerTwoAxisAction Move;

	public PlayerActions()
	{
		Jump = CreatePlayerAction("Jump");
		Fire = CreatePlayerAction("Fire");
		Item = CreatePlayerAction("Item");
		Left = CreatePlayerAction("Move Left");
		Right = CreatePlayerAction("Move Right");
		Up = CreatePlayerAction("Move Up");
		Down = CreatePlayerAction("Move Down");

		// Negative X, positive X, negative Y, positive Y, as in TitleScreenKeyActions.
		Move = CreateTwoAxisPlayerAction(Left, Right, Down, Up);
	}

	public static PlayerActions CreateWithDefaultBindings()
	{
		PlayerActions actions = new PlayerActions();

		actions.Jump.AddDefaultBinding(Key.Z);
		actions.Fire.AddDefaultBinding(Key.X);
		actions.Item.AddDefaultBinding(Key.C);
		actions.Left.AddDefaultBinding(Key.LeftArrow);
		actions.Right.AddDefaultBinding(Key.RightArrow);
		actions.Up.AddDefaultBinding(Key.UpArrow);
		actions.Down.AddDefaultBinding(Key.DownArrow);

		actions.Jump.AddDefaultBinding(InputControlType.Action1);
		actions.Fire.AddDefaultBinding(InputControlType.Action3);
		actions.Item.AddDefaultBinding(InputControlType.Action2);
		actions.Left.AddDefaultBinding(InputControlType.DPadLeft);
		actions.Right.AddDefaultBinding(InputControlType.DPadRight);
		actions.Up.AddDefaultBinding(InputControlType.DPadUp);
		actions.Down.AddDefaultBinding(InputControlType.DPadDown);

		return actions;
	}
}
