using System;

namespace SolneDor.Base
{
    /// <summary>
    /// A generic event (trigger) that a device can report: its type name and the video source it
    /// belongs to (0 for the device itself).
    /// </summary>
    [Serializable]
    public class GenericEventDefinition
    {
        public string EventType;
        public int SourceNumber;

        public GenericEventDefinition Copy()
        {
            return (GenericEventDefinition)MemberwiseClone();
        }
    }
}
