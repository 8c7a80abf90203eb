/*
 * Immutable wrapper for one Active flag, fixed at construction.
 */
namespace SolneDor.DataAccess.Cameras
{
    public class ZeroLux
    {
        public bool Active { get; }

        public ZeroLux(bool active)
        {
            Active = active;
        }
    }
}
