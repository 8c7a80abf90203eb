/*
 * Defines the configuration layer for the LPR module. Its page-creation override sets a server
 * mode label and adds one LPRModuleConfigPageViewModel, and its rights override names the LPR
 * alarm definition view, edit and delete rights. Pages are removed through ConfigPageDeleted.
 */
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;

namespace SolneDor.ConfigurationUI
{
    public class LPRModuleConfigLayerViewModel : ConfigLayerViewModel
    {
        #region Fields

        /// <summary>
        /// Holds the page added in CreateConfigPages; ConfigPageDeleted removes a page from the
        /// layer but leaves this field set.
        /// </summary>
        private LPRModuleConfigPageViewModel _configPage;

        #endregion
        #region Constructor

        public LPRModuleConfigLayerViewModel()
        {

        }

        #endregion

        #region Methods

        public void ConfigPageDeleted(ConfigPageViewModel page)
        {
            RemoveConfigPage(page);
        }

        #endregion

        #region Override methods

        protected override void CreateConfigPages()
        {

            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;

            _configPage = new LPRModuleConfigPageViewModel();
            AddConfigPage(_configPage);

        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // The tuple items are, in order, the view, edit and delete rights.
            return new Tuple<RightType, RightType, RightType>(RightType.LPR_Alarm_Definition_View, RightType.LPR_Alarm_Definition_Edit, RightType.LPR_Alarm_Definition_Delete);
        }

        #endregion

    }
}
