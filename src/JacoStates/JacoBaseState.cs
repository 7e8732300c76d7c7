/*
 * Shared base for the boss states; it holds the owning JacoLogic and exposes that object's body.
 */
namespace JacoStates
{
	public class JacoBaseState
	{

		public JacoLogic jacoLogic;

		public JacoBaseState (JacoLogic jacoLog)
		{
			jacoLogic = jacoLog;
		}

		public ArcadeBody arcadeBody
		{
			get{ return jacoLogic.arcadeBody;}
		}
	}
}
