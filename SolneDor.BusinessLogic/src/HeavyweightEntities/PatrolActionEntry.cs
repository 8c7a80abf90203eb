using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class PatrolActionEntry : PatrolEntry
    {
        public long ActionID;

        public PatrolActionEntry() :
            this(-1)
        {
        }

        public PatrolActionEntry(long id)
        {
            ActionID = id;
        }
    }
}
