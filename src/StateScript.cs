/// <summary>
/// Base for every state script, holding the body that each script reads and moves.
/// </summary>
public class StateScript{

	public ArcadeBody arcadeBody;

	public StateScript(ArcadeBody _arcadeBody)
	{
		arcadeBody = _arcadeBody;
	}
}
