/*
 * Contract returning people statistics as a collection of PeopleStatsDataSet entries.
 */
using System.Collections.Generic;

namespace SolneDor.Controls
{
    public interface IPeopleStatsParser
    {
        ICollection<SolneDor.Controls.PeopleStatsDataSet> GetData();
    }
}
