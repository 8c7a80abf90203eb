/*
 * Serializable event type paired with a maximum number. Two definitions are equal only when both
 * fields match, and Copy or Clone build a new instance with the same field values.
 */
using System;

namespace SolneDor.Base
{
    [Serializable]
    public class OnvifEventDefinition : System.IEquatable<OnvifEventDefinition>, ICloneable
    {
        public string EventType;
        public int MaxNumber;

        public OnvifEventDefinition()
        {

        }

        public OnvifEventDefinition(string eventType, int maxNumber)
        {
            EventType = eventType;
            MaxNumber = maxNumber;
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a definition becomes null through the as cast and compares
            // unequal.
            return Equals(obj as OnvifEventDefinition);
        }

        public bool Equals(OnvifEventDefinition other)
        {
            if (other == null)
            {
                return false;
            }

            if (MaxNumber != other.MaxNumber) return false;
            if (!EventType.Equals(other.EventType)) return false;

            return true;
        }

        /// <summary>
        /// Hashes only EventType, so definitions that differ just in MaxNumber share a hash. This
        /// stays consistent with Equals, which also requires equal event types.
        /// </summary>
        public int GetHashCode(OnvifEventDefinition definition)
        {
            return definition.EventType.GetHashCode();
        }

        public override int GetHashCode()
        {
            return GetHashCode(this);
        }

        public object Clone()
        {
            return Copy();
        }

        public OnvifEventDefinition Copy()
        {
            return new OnvifEventDefinition
            {
                EventType = EventType,
                MaxNumber = MaxNumber
            };
        }
    }
}
