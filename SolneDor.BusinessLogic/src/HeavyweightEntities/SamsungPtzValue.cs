/*
 * Pan, tilt and zoom as doubles, with integer X and Y distortion values.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public struct SamsungPtzValue
    {
        public double Pan;
        public double Tilt;
        public double Zoom;
        public int DistortionX;
        public int DistortionY;
    }
}
