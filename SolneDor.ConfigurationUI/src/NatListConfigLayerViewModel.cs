using System;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// ConfigurationViewModel for NatList settings.
    /// </summary>
    public class NATListConfigLayerViewModel : ConfigLayerViewModel
    {
        #region Member
        /// <summary> The ConfigPage for General Configuration .</summary>
        private NATListGeneralConfigPageViewModel _generalConfigPage;
        #endregion

        /// <summary>
        /// Set in the constructor and again after page creation, so the layout holds in both
        /// states.
        /// </summary>
        public NATListConfigLayerViewModel()
        {
            // The layer gets no vertical scrolling of its own and shows a visible resize bar
            // instead.
            this.IsVerticalScrollableDisabledForLayer = true;
            this.IsResizeable = ScrollBarVisibility.Visible;
        }

        #region ConfigSectionViewModel implementation

        /// <summary>
        /// Implementation of the abstract method to create the configs pages required for the ConfigLayer
        /// </summary>        
        protected override void CreateConfigPages()
        {
            // always set the mode here!
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameSystem;

            // now create the config pages            
            _generalConfigPage = new NATListGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

            // Reapplied after the page is added, in case adding a page resets these settings.
            this.IsVerticalScrollableDisabledForLayer = true;
            this.IsResizeable = ScrollBarVisibility.Visible;
        }

        /// <summary>
        /// NAT lists use the same system configuration rights: view, edit, delete.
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
