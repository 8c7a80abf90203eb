/*
 * Backs the options page of the device manager, which edits only the SIP message port.
 * UpdateViewModel copies the port from CMHeavyweightEntity after the base load, with
 * IgnoreModified set. UpdateEntity writes it back after the base save.
 */
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class DeviceManagementOptionsConfigPageViewModel : DeviceManagementConfigPageViewModel
    {
        /// <summary>
        /// Defaults to 0 until UpdateViewModel loads the entity value; changes go to
        /// ConfigPageViewModel.OnPagePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty SIPMessagePortProperty = DependencyProperty.Register("SIPMessagePort", typeof(int), typeof(DeviceManagementOptionsConfigPageViewModel), new UIPropertyMetadata(0, ConfigPageViewModel.OnPagePropertyChanged));

        public int SIPMessagePort
        {
            get { return (int)GetValue(SIPMessagePortProperty); }
            set { SetValue(SIPMessagePortProperty, value); }
        }

        // Constructor
        public DeviceManagementOptionsConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Configuration_DeviceManagement_Options;
            IgnoreModified = false;
        }


        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            // Set only after the base load, so copying the port does not reach the page change
            // handler.
            IgnoreModified = true;

            this.SIPMessagePort = CMHeavyweightEntity.SIPMessagePort;

            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            CMHeavyweightEntity.SIPMessagePort = this.SIPMessagePort;
        }
    }
}
