/*
 * One step of a camera tour, made of a position ID, a time and a speed, with a parameterless
 * constructor for serialization.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class CameraTourPosition
    {
        public long PositionID;
        public long Time;
        public int Speed;

        public CameraTourPosition()
        {
        }

        public CameraTourPosition(long positionID, long time, int speed)
        {
            PositionID = positionID;
            Time = time;
            Speed = speed;
        }
    }
}
