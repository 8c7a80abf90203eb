/*
 * Immutable wrapper for one integer State, fixed at construction.
 */
namespace SolneDor.DataAccess.Cameras
{
    public class Service
    {
        public int State { get; }

        public Service(int state)
        {
            State = state;
        }
    }
}
