/*
 * Stack of state scripts that runs the top one first. On each Run it calls the top script's Run;
 * if that script then reports Done, it exits and removes it and enters the script below. Even a
 * state that is finished straight after Enter still gets one Run before removal. Done here means
 * the stack is empty.
 */
using System.Collections.Generic;
public class SubStateScriptFMS
{

	//State stack
	public List<IStateScript> states;

	public SubStateScriptFMS()
	{
		states = new List<IStateScript>();
	}

	bool empty
	{
		get
		{
			return states.Count == 0;
		}
	}

	public IStateScript Peek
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

				if (states.Count > 0)
				{
					Peek.Enter();
				}
			}
		}
	}

	public bool Done()
	{
		if (empty) { return true; }
		return false;
	}

	public void EnterPeekState()
	{
		Peek.Enter();
	}

	public void Push(IStateScript newState)
	{
		states.Add(newState);

	}
	public void Pop()
	{
		// Exit runs before removal, so each popped state gets its cleanup.
		Peek.Exit();
		states.RemoveAt(states.Count - 1);
	}
}
