/*
 * Code-behind for the video wall control that keeps selected tree items scrolled into view and
 * forwards left-button-down and mouse-up events to the view model's Videowalls object. The
 * forwarding happens only while DataContext is a VideowallDispatcherViewModel; with any other or
 * no DataContext, those handlers do nothing.
 */
using GalaSoft.MvvmLight.Messaging;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolneDor.Controls
{
    public partial class VideoWall : UserControl
    {
        public VideoWall()
        {
            InitializeComponent();
        }

        /// <summary>
        /// OriginalSource is the element that actually raised Selected, which may be nested inside
        /// the tree, so scrolling targets that element; if it is not a FrameworkElement, the
        /// handler does nothing.
        /// </summary>
        private void UserLiveTree_Selected(object sender, RoutedEventArgs e)
        {
            // scroll until the selected item becomes visible.
            (e.OriginalSource as FrameworkElement)?.BringIntoView();
        }

        /// <summary>
        /// The Preview event fires during tunneling, before child elements handle the press, so the
        /// view model sees every press inside the control.
        /// </summary>
        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (this.DataContext as VideowallDispatcherViewModel)?.Videowalls.OnMouseDown(sender, e);
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            (this.DataContext as VideowallDispatcherViewModel)?.Videowalls.OnMouseUp(sender, e);
        }
    }
}
