// A state of a HeadStateMachine queue.
namespace RegularStateMachine
{
    /// <summary>
    /// Enter when the state reaches the head of the queue, Run every update, Exit once IsDone.
    /// </summary>
    public interface IState
    {
        void Enter();
        void Run();
        bool IsDone();
        void Exit();
    }
}
