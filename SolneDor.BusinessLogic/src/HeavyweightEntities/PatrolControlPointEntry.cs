using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class PatrolControlPointEntry : PatrolEntry
    {
        public string Name;

        public PatrolControlPointEntry()
        {
        }

        public PatrolControlPointEntry(string name)
        {
            Name = name;
        }
    }
}
