/*
 * Sets up the button configuration layer. CreateConfigPages chooses the layer's mode name, then
 * builds a general page and an action page and registers each with AddConfigPage. Dispose
 * explicitly disposes the action page before the base cleanup. GetRightTypes names the three
 * button rights for the layer.
 */
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;

namespace SolneDor.ConfigurationUI.ViewModels.Button
{
    /// <summary>
    /// Config layer viewmodel for button controls <see cref="ConfigLayerViewModel"/>.
    /// </summary>
    public class ButtonConfigLayerViewModel : ConfigLayerViewModel
    {
        private ButtonGeneralConfigPageViewModel _generalConfigPage;
        private ButtonActionConfigPageViewModel _actionConfigPage;

        public ButtonConfigLayerViewModel() : base(null)
        {
        }

        /// <inheritdoc />
        protected override void CreateConfigPages()
        {
            // The triggers label is used when OemResources.IsOnSSIVersion is true, and the buttons
            // label otherwise.
            ConfigModeType = OemResources.IsOnSSIVersion ? Resource1.ConfigLayersView_ConfigModeNameTriggers : Resource1.ConfigLayersView_ConfigModeNameButtons;

            // Both pages are registered in this order, so the general page is added before the
            // action page.
            CreateGeneralConfigTab(ref _generalConfigPage);
            CreateActionConfigTab(ref _actionConfigPage);
        }

        /// <summary>
        /// The page is passed by ref, so the new instance is stored directly in the caller's field
        /// as well as being registered.
        /// </summary>
        private void CreateGeneralConfigTab(ref ButtonGeneralConfigPageViewModel configPage)
        {
            configPage = new ButtonGeneralConfigPageViewModel();
            AddConfigPage(configPage);
        }

        private void CreateActionConfigTab(ref ButtonActionConfigPageViewModel configPage)
        {
            configPage = new ButtonActionConfigPageViewModel();
            AddConfigPage(configPage);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This only runs when disposing is true, meaning an explicit Dispose call rather
                // than finalization.
                _actionConfigPage.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <inheritdoc />
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // The rights are ordered basic, expert, admin.
            return new Tuple<RightType, RightType, RightType>(RightType.Buttons, RightType.ButtonsExpert,
                RightType.ButtonsAdmin);
        }
    }
}
