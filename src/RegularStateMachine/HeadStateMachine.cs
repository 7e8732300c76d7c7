/*
 * Runs a queue of IState objects in list order. Only the first is run on each call. When it
 * reports done, it is exited, removed, and the next one is entered.
 */
using System.Collections.Generic;

namespace RegularStateMachine
{
    [System.Serializable]
    public class HeadStateMachine
    {
        public List<IState> states;

        public HeadStateMachine()
        {
            states = new List<IState>();
        }

        public void AddInitialState( IState initialState )
        {
            states.Add( initialState );
            states[ 0 ].Enter();
        }

        public void RunMachine()
        {
            states[ 0 ].Run();

            if( states[ 0 ].IsDone() )
            {
                states[ 0 ].Exit();
                states.RemoveAt( 0 );
                // RemoveAt(0) shifts the list, so states[0] is now the next state. A following
                // state must already be queued.
                states[ 0 ].Enter();
            }
        }
    }
}
