/*
 * Immutable wrapper around a single Active flag, set once at construction.
 */
namespace SolneDor.DataAccess.Cameras
{
    public class AutoIris
    {
        public AutoIris(bool active)
        {
            Active = active;
        }

        public bool Active { get; }
    }
}
