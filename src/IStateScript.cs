// One step of a boss or enemy script, run by SubStateScriptFMS.
/// <summary>
/// Enter when the script reaches the top of the stack, Run every update, Exit once Done.
/// </summary>
public interface IStateScript
{
	bool Done();
	void Enter();
	void Exit();
	void Run();
}
