/*
 * Sets up a configuration layer with a single LPR group page under the LPR group mode label and
 * supplies the view, update and delete rights for LPR groups; saving is left to the base layer.
 */
using System;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.LPR
{
    public class LPRGroupConfigLayerViewModel : ConfigLayerViewModel
    {
        LPRGroupConfigPageViewModel _groupPage;

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameLPRGroup;
            _groupPage = new LPRGroupConfigPageViewModel();
            AddConfigPage(_groupPage);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(
                RightType.LPRGroupConfigView,
                RightType.LPRGroupUpdate,
                RightType.LPRLGroupDelete);
        }
    }
}
