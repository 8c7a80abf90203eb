/*
 * Builds the configuration layer for the calendar. It has one general page and is labelled with
 * the system config mode name.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.System
{
    public class CalendarConfigLayerViewModel : ConfigLayerViewModel
    {
        #region private members
        private CalendarConfigPageGeneralViewModel _generalConfigPage;
        #endregion

        #region creating of config pages
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameSystem;
            _generalConfigPage = new CalendarConfigPageGeneralViewModel();
            AddConfigPage(_generalConfigPage);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // The calendar layer is guarded by the e-mail SMTP read, write and delete rights.
            // Every system layer in this folder that declares rights uses this same triple.
            return new Tuple<RightType, RightType, RightType>(RightType.EMailSmtpRead, RightType.EMailSmtpWrite, RightType.EMailSmtpDelete);
        }

        #endregion
    }
}
