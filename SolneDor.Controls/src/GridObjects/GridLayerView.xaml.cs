/*
 * Shows the tile settings container only while the view has a DataContext, checking once at
 * construction and again on every DataContext change.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls.GridObjects
{
    /// <summary>
    ///     Interaction logic for GridLayerView.xaml
    /// </summary>
    public partial class GridLayerView
    {
        #region Ctor

        public GridLayerView()
        {
            this.InitializeComponent();
            DataContextChanged += GridLayerViewDataContextChanged;

            // DataContextChanged only fires on later changes, so the starting state must be
            // applied here.
            if (DataContext == null)
            {
                TileSettingContainer.Visibility = Visibility.Hidden;
            }
        }

        #endregion Ctor

        #region EventHandler

        protected void GridLayerViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TileSettingContainer.Visibility = DataContext == null ? Visibility.Hidden : Visibility.Visible;
        }

        #endregion EventHandler
    }
}
