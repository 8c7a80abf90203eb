using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class NatList : HeavyweightEntity
    {
        public NatList() : base(1056, "natlist", EntityType.NatList, -1)
        {
            this.Entries = new List<NatListEntry>();
        }

        public List<NatListEntry> Entries { get; set; }

        public override string ToString()
        {
            return $"NatList with {this.Entries.Count} entries";
        }
    }
}
