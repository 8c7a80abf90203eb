/*
 * Code-behind for a map configuration page that sends left mouse button up and down events to the
 * tree view model of a MapGeneralConfigPageViewModel DataContext, and turns the Delete key into
 * deleting the selected item. Double clicks and bring-into-view requests are marked handled here.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.ConfigurationUI.ViewModels.Map;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolneDor.ConfigurationUI
{
    public partial class MapGeneralConfigPageView : UserControl
    {
        public MapGeneralConfigPageView()
        {
            InitializeComponent();
        }

        #region Event
        private void OnLeftButtonMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The type check alone already rejects null, and any other DataContext leaves the
            // event unhandled.
            if (DataContext != null && DataContext is MapGeneralConfigPageViewModel)
            {
                ((MapGeneralConfigPageViewModel)DataContext).MapTreeViewModel.OnMouseUp(sender, e);
            }
        }

        private void OnLeftButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (DataContext != null && DataContext is MapGeneralConfigPageViewModel)
            {
                ((MapGeneralConfigPageViewModel)DataContext).MapTreeViewModel.OnMouseDown(sender, e);
            }
        }

        private void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // ignore double click
            e.Handled = true;
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            // Only Delete is consumed, so other keys keep routing because e.Handled stays false.
            if (e.Key == Key.Delete && DataContext is MapGeneralConfigPageViewModel)
            {
                ((MapGeneralConfigPageViewModel)DataContext).DeleteSelectedItem();
                e.Handled = true;
            }
        }

        #endregion

        /// <summary>
        /// Handling the request here stops enclosing ScrollViewers from scrolling to the element.
        /// </summary>
        private void Border_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Disable the auto-scroll 
            e.Handled = true;
        }
    }
}
