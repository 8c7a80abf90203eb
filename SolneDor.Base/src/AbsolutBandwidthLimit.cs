/*
 * Holds a bandwidth limit in kbit/s for one entity ID and compares instances by value on both
 * fields. The parameterless constructor sets both fields to -1.
 */
namespace SolneDor.Base
{
    public class AbsolutBandwidthLimit
    {
        public AbsolutBandwidthLimit()
        {
            EntityID = -1;
            Limit = -1;
        }

        public AbsolutBandwidthLimit(long id, int limit)
        {
            EntityID = id;
            Limit = limit;
        }

        public long EntityID;
        public int Limit;

        public override bool Equals(object obj)
        {
            var abobj = obj as AbsolutBandwidthLimit;

            if (abobj == null)
            {
                return false;
            }

            return this.EntityID == abobj.EntityID && this.Limit == abobj.Limit;
        }

        public override int GetHashCode()
        {
            // The hash uses only EntityID, cast to int. Objects that are equal by Equals always
            // share a hash, and objects that differ only in Limit collide. IDs that differ only in
            // their upper 32 bits also collide.
            return (int)EntityID;
        }

        public override string ToString()
        {
            return $"AbsolutBandwidthLimit for Entity {this.EntityID} = {Limit} kbit/s";
        }
    }
}
