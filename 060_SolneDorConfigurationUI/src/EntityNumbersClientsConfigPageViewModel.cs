using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.TextResources;
namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Numbers page for workstation clients; only the entity type and caption differ from the base
    /// page.
    /// </summary>
    public class EntityNumbersClientsConfigPageViewModel : EntityNumbersConfigPageViewModel
    {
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
