/*
 * Provides the configuration layer for analytics server modules. When pages are created it sets
 * the mode label to the 3D analytics server text and adds a single module page. It also supplies
 * the module-specific create, delete and update rights as a tuple, in that order.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    /// <summary>
    /// The ConfigLayer ViewModel for Analytics Server Modules
    /// </summary>
    public class AnalyticsServerModuleConfigLayerViewModel : ConfigLayerViewModel
    {
        #region ConfigLayerViewModel methods

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameAnalyticsServer3D;
            var cfgPage = new AnalyticsServerModuleConfigPageViewModel();
            AddConfigPage(cfgPage);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.CreateAnalyticsServerModule, RightType.DeleteAnalyticsServerModule, RightType.UpdateAnalyticsServerModule);
        }

        #endregion
    }
}
