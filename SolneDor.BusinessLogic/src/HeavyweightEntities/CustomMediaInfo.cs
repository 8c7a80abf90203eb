/*
 * Heavyweight entity that groups custom image and sound entries; the constructor sets its entity
 * type and starts both lists empty, so callers can add entries without null checks.
 */
using SolneDor.Base;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [System.Serializable]
    public class CustomMediaInfo : HeavyweightEntity
    {
        public List<CustomMediaEntry> Images { get; set; }
        public List<CustomMediaEntry> Sounds { get; set; }
        public bool SolneDor5ImagesImported { get; set; }

        public CustomMediaInfo()
        {
            Type = EntityType.CustomMediaInfo;
            Images = new List<CustomMediaEntry>();
            Sounds = new List<CustomMediaEntry>();
            SolneDor5ImagesImported = false;
        }
    }
}
