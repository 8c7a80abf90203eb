/*
 * Maps a value linearly from one range to another, in int and float forms; if either range is
 * empty or inverted, the result is 0.
 */
using System;

namespace SolneDor.BusinessLogic.Joystick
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

            // Values outside the old range are not clamped, so they extrapolate. Example:
            // Transform(512, 0, 1023, 0, 200) gives 512/1023 ≈ 0.5005, so the result is 100.1,
            // which rounds to 100; Math.Round sends exact midpoints to the even number.
            var facMoveForward = (x - xminold) / (float)(xmaxold - xminold);
            var x_neu = (int)Math.Round(xminnew + facMoveForward * (xmaxnew - xminnew));
            return x_neu;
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

            var facMoveForward = (x - xminold) / (float)(xmaxold - xminold);
            var x_neu = xminnew + facMoveForward * (xmaxnew - xminnew);
            return x_neu;
        }
    }
}
