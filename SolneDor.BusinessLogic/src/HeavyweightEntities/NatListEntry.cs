using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable()]
    public class NatListEntry
    {
        public NatListEntry()
        {
        }

        public NatListEntry(ServerAddress originalAddress, ServerAddress translatedAddress)
        {
            this.OriginalAddress = originalAddress;
            this.TranslatedAddress = translatedAddress;
        }

        public ServerAddress OriginalAddress { get; set; }
        public ServerAddress TranslatedAddress { get; set; }

        public override bool Equals(object obj)
        {
            NatListEntry entry = obj as NatListEntry;
            if (entry == null)
            {
                return false;
            }
            return this.OriginalAddress.Equals(entry.OriginalAddress);
        }

        public override int GetHashCode()
        {
            return this.OriginalAddress.GetHashCode();
        }

        public override string ToString()
        {
            return $"NatListEntry {this.OriginalAddress} -> {this.TranslatedAddress}";
        }
    }
}
