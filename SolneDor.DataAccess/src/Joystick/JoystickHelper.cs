/*
 * Linearly rescales a value from one range onto another, in int and float forms; both return zero
 * when either range has its max not above its min.
 */
using System;

namespace SolneDor.DataAccess.Joystick
{
    public static class JoystickHelper
    {
        public static int Transform(int x, int xminold, int xmaxold, int xminnew, int xmaxnew)
        {
            if (xmaxold <= xminold)
            {
                return 0;
            }

            if (xmaxnew <= xminnew)
            {
                return 0;
            }

            // The float cast keeps the fraction: x=5 on 0..10 gives 0.5, so 0..100 yields 50;
            // inputs outside the old range extrapolate unclamped.
            var index = (float)(x - xminold) / (xmaxold - xminold);
            return (int)Math.Round(xminnew + index * (xmaxnew - xminnew));
        }

        public static float Transform(float x, float xminold, float xmaxold, float xminnew, float xmaxnew)
        {
            if (xmaxold <= xminold)
            {
                return 0;
            }

            if (xmaxnew <= xminnew)
            {
                return 0;
            }

            var index = (x - xminold) / (xmaxold - xminold);
            return xminnew + index * (xmaxnew - xminnew);
        }
    }
}
