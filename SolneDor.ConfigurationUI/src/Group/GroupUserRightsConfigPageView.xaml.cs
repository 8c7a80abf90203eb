using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.ConfigurationUI.ViewModels.Group;
using SolneDor.ConfigurationUI.ViewModels.User;
using SolneDor.TextResources;

// ReSharper disable once CheckNamespace
namespace SolneDor.ConfigurationUI.Group
{
    /// <summary>
    ///     Interaction logic for GroupUserRightsConfigPageView.xaml.
    /// </summary>
    public partial class GroupUserRightsConfigPageView : UserControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public GroupUserRightsConfigPageView()
        {
            InitializeComponent();

            // Only this build variant relabels the use-rights button, after InitializeComponent
            // has created it.
            if (OemResources.IsOnSSIVersion)
            {
                ConfigurationUserRightsButtonUse.Text = Resource1.Configuration_UserRights_TriggerUse;
            }
        }

        /// <summary>
        /// Mouse up event handler
        /// </summary>
        private void OnLeftButtonMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Forwards to the tree only when the bound view model has the expected type.
            if (DataContext is GroupUserRightsConfigPageViewModel)
            {
                ((GroupUserRightsConfigPageViewModel) DataContext).Tree.OnMouseUp(sender, e);
            }
        }

        /// <summary>
        /// Mouse down event handler
        /// </summary>
        private void OnLeftButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is GroupUserRightsConfigPageViewModel)
            {
                ((GroupUserRightsConfigPageViewModel) DataContext).Tree.OnMouseDown(sender, e);
            }
        }

        /// <summary>
        ///     prevents that double-clicking a tree that has children collapses it
        /// </summary>
        private void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Swallowing the double click keeps tree nodes from toggling open or closed.
            e.Handled = true;
        }
    }
}
