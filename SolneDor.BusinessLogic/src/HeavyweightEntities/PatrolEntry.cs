using System;
using System.Windows;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class PatrolEntry
    {
        public PatrolEntry()
        {
        }
    }
}
