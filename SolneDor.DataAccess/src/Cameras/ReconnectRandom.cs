/*
 * One shared Random serves all three properties. RangeNumber draws from RangeMin inclusive to
 * RangeMax exclusive, so from 3000 to 4999 by default.
 */
using System;

namespace SolneDor.DataAccess.Cameras
{
    public class ReconnectRandom
    {
        private static Random Random = new Random(DateTime.Now.Millisecond);
        public static int RangeMin = 3000;
        public static int RangeMax = 5000;

        /// <summary>
        /// Both bounds are public and writable, and Random.Next throws ArgumentOutOfRangeException
        /// when RangeMin exceeds RangeMax.
        /// </summary>
        public static int RangeNumber => Random.Next(RangeMin, RangeMax);
        public static double DoubleNumber => Random.NextDouble();
        public static int IntNumber => Random.Next();
    }
}
