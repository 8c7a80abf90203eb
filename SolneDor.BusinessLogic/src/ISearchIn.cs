/*
 * Declares a searcher that first tests whether it handles a value. It then searches one entity for
 * references to the given IDs and puts matches into the caller's results list.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;

#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    internal interface ISearchIn
    {
        Boolean IsType(object value);
        void Search(
            IEntityRepository entityRepository,
            Int64[] searchIDs,
            HeavyweightEntity entity,
            List<EntityReferenceSearchResult> results);
    }
}
