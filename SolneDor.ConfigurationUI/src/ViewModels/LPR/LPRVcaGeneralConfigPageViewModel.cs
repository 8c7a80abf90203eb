/*
 * Provides the general page of an LPR VCA channel. It runs the base channel page's Init and, only
 * when that succeeds, fills the view from the entity while IgnoreModified is raised.
 */
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.Analytics;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.LPR
{
    public class LPRVcaGeneralConfigPageViewModel : VcaApiChannelConfigPageViewModel
    {
        /// <summary>
        /// When the layer's entity is missing or is not an LprVcaChannel, each read returns a new
        /// LprVcaChannel that nothing else holds.
        /// </summary>
        public LprVcaChannel Channel => ConfigLayerViewModel.HeavyweightEntity as LprVcaChannel ?? new LprVcaChannel();

        public override EntityType RuntimeEntityType => EntityType.TYPE_LPRVCAANALYTYSISMODULE;

        public LPRVcaGeneralConfigPageViewModel()
        {
            PageCaption = Resource1.Common;
        }

        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            Task initTask = base.Init(entityAgent, out error);

            if (error != Error.OK)
            {
                return initTask;
            }

            IgnoreModified = true;
            UpdateViewModel(entityAgent, false);
            IgnoreModified = false;

            error = Error.OK;
            return initTask;
        }
    }
}
