/*
 * Gathers ids from a tour's entries, walking every group in order, and hands them to the SearchIn
 * base, which reports matches under the Sequence result type.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Only action entries add ids; all other tour entry kinds are skipped.
    /// </summary>
    internal sealed class SearchInTour : SearchIn<Tour>
    {
        public SearchInTour() : base(EntityReferenceSearchResultType.Sequence)
        {
        }

        protected override List<long> GetIdsToSearch(Tour tour)
        {
            var list = new List<long>();
            foreach (TourGroup tourGroup in tour.TourGroups)
            {
                foreach (var tourEntry in tourGroup.TourEntries)
                {
                    if (tourEntry is TourActionEntry tourActionEntry)
                    {
                        // Ids are added as found, so an action used by several entries appears
                        // once per entry, with no removal of duplicates and no check that the id
                        // is positive.
                        list.Add(tourActionEntry.ActionID);
                    }
                }
            }

            return list;
        }
    }
}
