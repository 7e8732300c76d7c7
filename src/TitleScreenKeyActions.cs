/*
 * Defines the menu input set: the constructor creates seven named actions and a two-axis Move
 * built from the four directions, and CreateWithDefaultBindings adds keyboard and controller
 * defaults plus rules for listening to new bindings.
 */
using UnityEngine;
using InControl;


public class TitleScreenKeyActions : PlayerActionSet
{
    public PlayerAction Accept;
    public PlayerAction Pause;
    
    public PlayerAction Back;
    public PlayerAction Left;
    public PlayerAction Right;
    public PlayerAction Up;
    public PlayerAction Down;

    public PlayerTwoAxisAction Move;

	public TitleScreenKeyActions()
	{
        Pause = CreatePlayerAction("Pause");
        Accept = CreatePlayerAction("Accept");
        Back = CreatePlayerAction("Back");
        Left = CreatePlayerAction("Move Left");
        Right = CreatePlayerAction("Move Right");
        Up = CreatePlayerAction("Move Up");
        Down = CreatePlayerAction("Move Down");

        // Arguments go negative X, positive X, negative Y, positive Y, so passing Left, Right,
        // Down, Up gives Move.Up the Up action's state.
        Move = CreateTwoAxisPlayerAction(Left, Right, Down, Up);
	}


	public static TitleScreenKeyActions CreateWithDefaultBindings()
	{
        TitleScreenKeyActions uiSchemeKeys = new TitleScreenKeyActions();

        //Cancel bindings/accept bindings
        uiSchemeKeys.Accept.AddDefaultBinding(Key.Z);
        uiSchemeKeys.Accept.AddDefaultBinding(Key.Return);
        
        uiSchemeKeys.Accept.AddDefaultBinding(InputControlType.Action1);

        // Pause has only the controller Start button by default; no key is bound to it.
        uiSchemeKeys.Pause.AddDefaultBinding(InputControlType.Start);

        uiSchemeKeys.Back.AddDefaultBinding(Key.X);
        uiSchemeKeys.Back.AddDefaultBinding(Key.Backspace);
        uiSchemeKeys.Back.AddDefaultBinding(InputControlType.Action2);

        uiSchemeKeys.Up.AddDefaultBinding(Key.UpArrow);
        uiSchemeKeys.Down.AddDefaultBinding(Key.DownArrow);
        uiSchemeKeys.Left.AddDefaultBinding(Key.LeftArrow);
        uiSchemeKeys.Right.AddDefaultBinding(Key.RightArrow);

        uiSchemeKeys.Up.AddDefaultBinding(Key.W);
        uiSchemeKeys.Down.AddDefaultBinding(Key.S);
        uiSchemeKeys.Left.AddDefaultBinding(Key.A);
        uiSchemeKeys.Right.AddDefaultBinding(Key.D);
        
        uiSchemeKeys.Left.AddDefaultBinding(InputControlType.DPadLeft);
        uiSchemeKeys.Right.AddDefaultBinding(InputControlType.DPadRight);
        uiSchemeKeys.Up.AddDefaultBinding(InputControlType.DPadUp);
        uiSchemeKeys.Down.AddDefaultBinding(InputControlType.DPadDown);

        uiSchemeKeys.Move.Raw = true;
        // Move's direction sub-controls count as pressed only above a value of 0.8, which
        // TitleScreenMenu reads through Move.Up and Move.Down.
        uiSchemeKeys.Move.StateThreshold = 0.8f;

        uiSchemeKeys.ListenOptions.IncludeUnknownControllers = true;
        // While listening for a new binding, each action may hold at most four bindings, and
        // controllers InControl does not recognise may supply them.
        uiSchemeKeys.ListenOptions.MaxAllowedBindings = 4;

        uiSchemeKeys.ListenOptions.OnBindingFound = (action, binding) =>
        {
            // Escape cancels listening and is itself refused as a binding; any other input found
            // is accepted.
            if (binding == new KeyBindingSource(Key.Escape))
            {
                action.StopListeningForBinding();
                return false;
            }
            return true;
        };

        uiSchemeKeys.ListenOptions.OnBindingAdded += (action, binding) =>
        {
            Debug.Log("Binding added... " + binding.DeviceName + ": " + binding.Name);
        };

        uiSchemeKeys.ListenOptions.OnBindingRejected += (action, binding, reason) =>
        {
            Debug.Log("Binding rejected... " + reason);
        };

        return uiSchemeKeys;
	}
}
