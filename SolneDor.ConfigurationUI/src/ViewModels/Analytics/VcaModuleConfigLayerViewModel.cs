/*
 * Defines the analytics module's configuration layer. When the base class asks for its pages, it
 * sets the server config-mode name and adds a single VcaModuleConfigPageViewModel. It also reports
 * the three video-analysis scheme and configuration rights the layer works with.
 */
using System;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    /// <summary>
    /// The configuration layer of the video analytics module.
    /// </summary>
    /// <seealso cref="SolneDor.Controls.ViewModels.Configuration.ConfigLayerViewModel" />
    public class VcaModuleConfigLayerViewModel : ConfigLayerViewModel
    {
        /// <summary>
        /// Passes null to the base constructor.
        /// </summary>
        public VcaModuleConfigLayerViewModel()
            : base(null)
        {
        }

       /// <summary>
       /// The mode name is set before the page is added. This layer creates exactly one page.
       /// </summary>
       protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;

            var pageOvBasicConfig = new VcaModuleConfigPageViewModel();
            AddConfigPage(pageOvBasicConfig);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // The rights are given in this order: scheme creation, scheme deletion, configuration
            // write.
            return new Tuple<RightType, RightType, RightType>(RightType.SRVMis_VideoAnalysisSchemeCreation, RightType.SRVMis_VideoAnalysisSchemeDeletion, RightType.SRVMis_VideoAnalysisConfigurationWrite);
        }
    }
}
