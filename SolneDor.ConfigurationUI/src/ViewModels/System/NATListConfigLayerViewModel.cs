/*
 * Builds the NAT list layer with a single general page under the system config mode name and the
 * e-mail SMTP right types. It turns off vertical scrolling for the layer and sets IsResizeable to
 * ScrollBarVisibility.Visible.
 */
using System;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.System
{
    public class NATListConfigLayerViewModel : ConfigLayerViewModel
    {
        #region private members
        private NATListGeneralConfigPageViewModel _generalConfigPage;
        #endregion

        public NATListConfigLayerViewModel()
        {
            // Both display flags are set here and again after the page is added in
            // CreateConfigPages, so they end with the same values whichever runs last.
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Visible;
        }

        #region creating of config pages
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameSystem;
            _generalConfigPage = new NATListGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Visible;
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.EMailSmtpRead, RightType.EMailSmtpWrite, RightType.EMailSmtpDelete);
        }

        #endregion
    }
}
