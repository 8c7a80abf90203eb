using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using SolneDor.Controls.ViewModels.Layers;

namespace SolneDor.Controls.GridObjects
{
    /// <summary>
    ///     Interaction logic for GridLayerView.xaml
    /// </summary>
    public partial class GridLayerView
    {
        /// <summary>
        /// The grid the tiles are laid out in; null until the items control has made it.
        /// </summary>
        private Grid _tilePanel;

        #region Ctor

        public GridLayerView()
        {
            this.InitializeComponent();
            // Attached after InitializeComponent, because the handler uses TileSettingContainer,
            // which is null until then.
            DataContextChanged += GridLayerViewDataContextChanged;

            // No change event is raised for the starting null, so the hidden state is set once
            // here.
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

            // The rows and columns follow the layer shown, and its layout when it is edited.
            if (e.OldValue is INotifyPropertyChanged oldLayer)
            {
                oldLayer.PropertyChanged -= OnLayerPropertyChanged;
            }
            if (e.NewValue is INotifyPropertyChanged newLayer)
            {
                newLayer.PropertyChanged += OnLayerPropertyChanged;
            }
            UpdateTilePanel();
        }

        private void OnLayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LayerImpl.NumRows) || e.PropertyName == nameof(LayerImpl.NumColums))
            {
                Dispatcher.BeginInvoke(new System.Action(UpdateTilePanel));
            }
        }

        private void OnTilePanelLoaded(object sender, RoutedEventArgs e)
        {
            _tilePanel = (Grid)sender;
            UpdateTilePanel();
        }

        /// <summary>
        /// Gives the tile grid the layer's rows and columns; the audio-only tiles sit in the row below them.
        /// </summary>
        private void UpdateTilePanel()
        {
            if (_tilePanel == null || !(DataContext is LayerImpl layer))
            {
                return;
            }

            _tilePanel.RowDefinitions.Clear();
            _tilePanel.ColumnDefinitions.Clear();
            for (int row = 0; row < layer.NumRows; row++)
            {
                _tilePanel.RowDefinitions.Add(new RowDefinition());
            }
            _tilePanel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int column = 0; column < layer.NumColums; column++)
            {
                _tilePanel.ColumnDefinitions.Add(new ColumnDefinition());
            }
        }

        #endregion EventHandler
    }
}
