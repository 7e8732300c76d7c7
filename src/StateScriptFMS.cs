/*
 * Keeps a stack of sub-machines and runs only the top one. When that sub-machine reports it is
 * empty, it is removed and the top state of the next one down is entered. Push does not call
 * Enter, so the caller must enter the first state through EnterPeekState.
 */
using System.Collections.Generic;

public class StateScriptFMS
{

	public List<SubStateScriptFMS> states;

	public StateScriptFMS()
	{
		states = new List<SubStateScriptFMS>();
	}

	public bool empty
	{
		get
		{
			return states.Count == 0;
		}
	}

	public SubStateScriptFMS Peek
	{
		get
		{
			if (empty) { return null; }
			return states[states.Count - 1];
		}
	}

	public void Run()
	{
		if (!empty)
		{
			Peek.Run();

			if (Peek.Done())
			{
				Pop();

				if (!empty)
				{
					EnterPeekState();
				}
			}
		}
	}

	public void EnterPeekState()
	{
		Peek.EnterPeekState();
	}

	public void Push(SubStateScriptFMS newState)
	{
		states.Add(newState);

	}

	public void Pop()
	{
		states.RemoveAt(states.Count - 1);
	}

	public void ForcePop()
	{
		// Exits and removes the top sub-machine's current state before dropping the sub-machine
		// itself.
		states[states.Count - 1].Pop();
		states.RemoveAt(states.Count - 1);
	}
}
