/*
 * Holds one parsed alert. Equality and hashing use only ScenarioName and Id, so two alerts with
 * the same pair compare equal even when type, zones, actor or timestamps differ.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.SafeZone.MetaData
{
    public class SingleAlert
    {
        public int Id;
        public AlarmTypeEnum Type;
        public string ZoneNames;
        public int ActorId;
        public string ScenarioName;
        public long BeginTimestamp;
        public long EndTimestamp;

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return false;
            }
            // An exact type comparison means an instance of a derived type never equals a base
            // SingleAlert.
            if (this.GetType() != other.GetType())
            {
                return false;
            }
            var o = (SingleAlert) other;
            return string.Equals(this.ScenarioName, o.ScenarioName) && this.Id == o.Id;
        }

        public override int GetHashCode()
        {
            var hashCode = 31;
            // Hashes the string form of Id and then ScenarioName, with null counting as 0, so
            // equal alerts always give equal hash codes.
            hashCode = hashCode*71 + this.Id.ToString().GetHashCode();
            hashCode = hashCode*17 + (this.ScenarioName == null ? 0 : this.ScenarioName.GetHashCode());
            return hashCode;
        }

        public override string ToString()
        {
            return $"{this.GetType().Name} {this.Type} {this.ScenarioName} {this.ZoneNames}";
        }
    }
}
