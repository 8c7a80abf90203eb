using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.TextResources;
namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Numbers page for layers; only the entity type, caption and stored list differ from the base page.
    /// </summary>
    public class EntityNumbersLayersConfigPageViewModel : EntityNumbersConfigPageViewModel
    {
        /// <summary>
        /// The numbers the page shows and saves are the entity numbers' LayerNumbers.
        /// </summary>
        protected override System.Collections.Generic.List<BusinessLogic.HeavyweightEntities.EntityNumberEntry> GetEntityNumbersList()
        {
            return ((BusinessLogic.HeavyweightEntities.EntityNumbers)LayerHeavyweightEntity).LayerNumbers;
        }

        protected override EntityType GetEntityType()
        {
            return EntityType.Layer;
        }

        protected override string GetPageCaption()
        {
            return Resource1.EntityNumbersLayers;
        }
    }
}
