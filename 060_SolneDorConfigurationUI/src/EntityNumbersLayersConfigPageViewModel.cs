using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.TextResources;
namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Numbers page for layers; only the entity type and caption differ from the base page.
    /// </summary>
    public class EntityNumbersLayersConfigPageViewModel : EntityNumbersConfigPageViewModel
    {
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
