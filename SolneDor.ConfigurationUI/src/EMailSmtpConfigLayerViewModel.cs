using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// ConfigurationViewModel for EMail SMTP settings.
    /// </summary>
    public class EMailSmtpConfigLayerViewModel : ConfigLayerViewModel
    {
        #region Member
        private EMailSmtpGeneralConfigPageViewModel _generalConfigPage;
        #endregion

        #region ConfigSectionViewModel implementation
        /// <summary>
        /// Implementation of the abstract method to create the configs pages required for the ConfigLayer
        /// </summary>        
        protected override void CreateConfigPages()
        {
            // always set the mode here!
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameSystem;

            // now create the config pages
            _generalConfigPage = new EMailSmtpGeneralConfigPageViewModel();
            // The SMTP layer has only the general page.
            AddConfigPage(_generalConfigPage);
        }

        /// <summary>
        /// Viewing, editing and deleting require the system configuration rights, in that order.
        /// </summary>
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(
                RightType.ViewSystemConfiguration,
                RightType.EditSystemConfiguration,
                RightType.DeleteSystemConfiguration);
        }
        #endregion
    }
}
