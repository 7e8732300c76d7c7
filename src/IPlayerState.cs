// A state of the player's PlayerStateMachine.
/// <summary>
/// A locked state refuses switches; CanUseItem tells whether the item button works in it.
/// </summary>
public interface IPlayerState
{
	void EnterState();
	void ExitState();
	void RunState();
	void GizmosDraw();
	bool IsStateLocked();
	bool CanUseItem();
}
