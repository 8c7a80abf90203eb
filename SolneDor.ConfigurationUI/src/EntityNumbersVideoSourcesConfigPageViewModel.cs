/*
 * Numbers page for video sources. It edits the entity numbers' VideoSourceNumbers list, lists
 * entities of type VideoSource and uses its own caption, and it inherits loading, saving and
 * modification tracking from the base page.
 */
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class EntityNumbersVideoSourcesConfigPageViewModel : EntityNumbersConfigPageViewModel
    {
        /// <summary>
        /// The numbers the page shows and saves are the entity numbers' VideoSourceNumbers.
        /// </summary>
        protected override System.Collections.Generic.List<BusinessLogic.HeavyweightEntities.EntityNumberEntry> GetEntityNumbersList()
        {
            // The cast assumes the layer's heavyweight entity is an EntityNumbers; any other type
            // throws an InvalidCastException here.
            return ((BusinessLogic.HeavyweightEntities.EntityNumbers)LayerHeavyweightEntity).VideoSourceNumbers;
        }

        public EntityNumbersVideoSourcesConfigPageViewModel()
            : base()
        {
            // The base constructor has already set this same caption through the GetPageCaption
            // override, so this assignment leaves PageCaption unchanged.
            PageCaption = Resource1.EntityNumbersVideoSources;
        }

        protected override EntityType GetEntityType()
        {
            return EntityType.VideoSource;
        }

        protected override string GetPageCaption()
        {
            return Resource1.EntityNumbersVideoSources;
        }
    }
}
