using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.TextResources;
namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Numbers page for workstation clients; only the entity type, caption and stored list differ from the base
    /// page.
    /// </summary>
    public class EntityNumbersClientsConfigPageViewModel : EntityNumbersConfigPageViewModel
    {
        /// <summary>
        /// The numbers the page shows and saves are the entity numbers' ClientNumbers.
        /// </summary>
        protected override System.Collections.Generic.List<BusinessLogic.HeavyweightEntities.EntityNumberEntry> GetEntityNumbersList()
        {
            return ((BusinessLogic.HeavyweightEntities.EntityNumbers)LayerHeavyweightEntity).ClientNumbers;
        }

        protected override EntityType GetEntityType()
        {
            return EntityType.WorkstationClient;
        }

        protected override string GetPageCaption()
        {
            return Resource1.EntityNumbersClients;
        }
    }
}
