/*
 * Supplies the configuration layer for 3D analytics server devices. When pages are created it sets
 * the mode label to the other-hardware text and adds a single device page that holds a reference
 * back to this layer.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.SafeZone;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using SolneDor.Controls.ViewModels;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    public class AnalyticsServer3DDeviceConfigLayerViewModel : ConfigLayerViewModel
    {
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;
            var cfgPage = new AnalyticsServer3DDeviceConfigPageViewModel { ConfigLayerViewModel = this };
            AddConfigPage(cfgPage);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // The rights are handed over as a create, delete, update tuple, in that order, all
            // specific to 3D analytics server devices.
            return new Tuple<RightType, RightType, RightType>(RightType.CreateAnalyticsServer3DDevice, RightType.DeleteAnalyticsServer3DDevice, RightType.UpdateAnalyticsServer3DDevice);
        }
    }
}
