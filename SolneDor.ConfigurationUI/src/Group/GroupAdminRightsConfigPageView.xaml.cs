using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.ConfigurationUI.ViewModels.Group;
using SolneDor.TextResources;

// ReSharper disable once CheckNamespace

namespace SolneDor.ConfigurationUI.Group
{
    /// <summary>
    ///     Interaction logic for GroupAdminRightsConfigPageView.xaml.
    /// </summary>
    public partial class GroupAdminRightsConfigPageView : UserControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public GroupAdminRightsConfigPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Mouse up event handler
        /// </summary>
        private void OnLeftButtonMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse events go to the tree only when the page view model is bound; otherwise they
            // are ignored.
            if (DataContext is GroupAdminRightsConfigPageViewModel)
            {
                ((GroupAdminRightsConfigPageViewModel) DataContext).Tree.OnMouseUp(sender, e);
            }
        }

        /// <summary>
        /// Mouse down event handler
        /// </summary>
        private void OnLeftButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is GroupAdminRightsConfigPageViewModel)
            {
                ((GroupAdminRightsConfigPageViewModel) DataContext).Tree.OnMouseDown(sender, e);
            }
        }

        /// <summary>
        ///     prevents that double-clicking a tree that has children collapses it
        /// </summary>
        private void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the double click handled stops the tree from expanding or collapsing nodes
            // on it.
            e.Handled = true;
        }
    }
}
