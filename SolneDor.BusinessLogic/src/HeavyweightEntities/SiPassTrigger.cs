/*
 * Describes a SiPass trigger by event group, object type, alarm object ID and state, each -1 until
 * set, and gives triggers value equality over those fields plus Enabled and Name.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class SiPassTrigger : TriggerEntity
    {
        public long EventGroupID = -1;
        public int ObjectType = -1;
        public int AlarmObjectID = -1;
        public int State = -1;

        /// <summary>
        /// Creates a new instance of the <see cref="SiPassTrigger" /> class.
        /// </summary>
        public SiPassTrigger()
          : base(-1, "SiPass Trigger", EntityType.Trigger, 10026)
        {
        }

        /// <summary>
        /// Hashes only on AlarmObjectID; Equals also requires that field to match, so equal
        /// triggers share a hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return AlarmObjectID;
        }

        public override bool Equals(object obj)
        {
            // A null argument or one that is not a SiPassTrigger gives false.
            SiPassTrigger compareTo = obj as SiPassTrigger;
            if (compareTo == null)
            { return false; }

            // Other inherited fields are not compared, so triggers differing only there count as
            // equal.
            if (Enabled != compareTo.Enabled)
            { return false; }

            // The static string.Equals treats two null names as equal.
            if (!string.Equals(Name, compareTo.Name))
            { return false; }

            if (EventGroupID != compareTo.EventGroupID)
            { return false; }

            if (ObjectType != compareTo.ObjectType)
            { return false; }

            if (AlarmObjectID != compareTo.AlarmObjectID)
            { return false; }

            if (State != compareTo.State)
            { return false; }

            return true;
        }
    }
}
