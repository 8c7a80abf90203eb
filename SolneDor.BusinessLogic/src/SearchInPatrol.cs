/*
 * Walks every entry of every patrol group and gathers the one ID that each entry refers to. The
 * IDs go to the SearchIn base under the Patrol result type. AddEntryId chooses which property to
 * read from the entry's runtime type.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    internal sealed class SearchInPatrol : SearchIn<Patrol>
    {
        public SearchInPatrol() : base(EntityReferenceSearchResultType.Patrol)
        {
        }

        protected override List<long> GetIdsToSearch(Patrol patrol)
        {
            var list = new List<long>();
            // Groups and their entries are visited in stored order. IDs are neither range-checked
            // nor deduplicated, so two entries naming the same camera add its ID twice.
            foreach (PatrolGroup patrolGroup in patrol.PatrolGroups)
            {
                foreach (PatrolEntry entry in patrolGroup.PatrolEntries)
                {
                    AddEntryId(entry, list);
                }
            }
            return list;
        }

        private static void AddEntryId(PatrolEntry entry, List<long> list)
        {
            // The switch takes the first case whose type matches. An entry of any other type adds
            // nothing, and so does a null entry, because null matches no type pattern.
            switch (entry)
            {
                case PatrolCameraEntry cameraEntry:
                    // For example, a camera entry with CameraID 12 adds 12, while a layout entry
                    // adds its LayoutID instead.
                    list.Add(cameraEntry.CameraID);
                    break;
                case PatrolActionEntry actionEntry:
                    list.Add(actionEntry.ActionID);
                    break;
                case PatrolLayerEntry layerEntry:
                    list.Add(layerEntry.LayerID);
                    break;
                case PatrolLayoutEntry layoutEntry:
                    list.Add(layoutEntry.LayoutID);
                    break;
                case PatrolDigitalPresetEntry presetEntry:
                    list.Add(presetEntry.DigitalPresetID);
                    break;
            }
        }
    }
}
