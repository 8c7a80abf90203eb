/*
 * Builds the e-mail SMTP configuration layer. It has a single general page, is labelled with the
 * system config mode name, and is guarded by the SMTP read, write and delete right types.
 */
using System;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.System
{
    public class EMailSmtpConfigLayerViewModel : ConfigLayerViewModel
    {
        private EMailSmtpGeneralConfigPageViewModel _generalConfigPage;

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameSystem;

            _generalConfigPage = new EMailSmtpGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);
        }

        /// <summary>
        /// The rights are given in the order read, write, delete.
        /// </summary>
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.EMailSmtpRead,
                RightType.EMailSmtpWrite, RightType.EMailSmtpDelete);
        }

       

    }
}
