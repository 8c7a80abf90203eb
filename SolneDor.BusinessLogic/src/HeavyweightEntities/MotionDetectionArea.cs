using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class MotionDetectionArea
    {
        public int Line;

        public int Column;

        public MotionDetectionArea() : this(0, 0)
        {
        }

        public MotionDetectionArea(int line, int column)
        {
            Line = line;
            Column = column;
        }
    }
}
