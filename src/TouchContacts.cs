// The sides of a box that touch solid tiles this step, as filled in by CollisionSolver.
/// <summary>
/// Contacts found by the tile collision pass; owners clear them before each pass.
/// canGrabWall is set when a side contact is a wall the player may hold on to.
/// </summary>
[System.Serializable]
public struct TouchContacts
{
	public bool up;
	public bool down;
	public bool left;
	public bool right;
	public bool canGrabWall;
}
