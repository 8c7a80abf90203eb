/*
 * Immutable pan, tilt and zoom triple, set once by the constructor and read through getter-only
 * properties.
 */
namespace SolneDor.DataAccess.Cameras
{
    public class AbsolutePTZ
    {
        public AbsolutePTZ(float pan, float tilt, float zoom)
        {
            Pan = pan;
            Tilt = tilt;
            Zoom = zoom;
        }

        public float Pan { get; }
        public float Tilt { get; }
        public float Zoom { get; }
    }
}
