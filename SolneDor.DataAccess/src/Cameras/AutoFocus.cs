/*
 * Immutable wrapper around one boolean Active flag, fixed at construction.
 */
namespace SolneDor.DataAccess.Cameras
{
    public class AutoFocus
    {
        public AutoFocus(bool active)
        {
            Active = active;
        }

        public bool Active { get; }
    }
}
