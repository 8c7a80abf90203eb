/*
 * Wraps a single States value as a read-only Result.
 */
namespace SolneDor.BusinessLogic.Camera
{
    public class State
    {
        public States Result { get; }

        public State(States newState)
        {
            Result = newState;
        }
    }
}
