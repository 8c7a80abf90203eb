using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using UserControl = System.Windows.Controls.UserControl;

namespace SolneDor.Controls.LayerEditor
{
    /// <summary>
    /// Interaction logic for EditorGridLayerView.xaml
    /// </summary>
    public partial class EditorGridLayerView : UserControl
    {
        private Grid _cellPanel;

        #region Constructor and Window Loaded

        /// <summary>
        /// No view model is created here, so whoever hosts the view must set the DataContext.
        /// </summary>
        public EditorGridLayerView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        #endregion ///Constructor and Window Loaded

        #region Cell panel

        // The cells' panel gets the layout's rows and columns, and follows NumRows and NumColumns.
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotifyPropertyChanged oldLayout)
            {
                oldLayout.PropertyChanged -= OnLayoutPropertyChanged;
            }
            if (e.NewValue is INotifyPropertyChanged newLayout)
            {
                newLayout.PropertyChanged += OnLayoutPropertyChanged;
            }
            UpdateCellPanel();
        }

        private void OnLayoutPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(EditorGridLayerViewModel.NumRows) || e.PropertyName == nameof(EditorGridLayerViewModel.NumColumns))
            {
                UpdateCellPanel();
            }
        }

        private void OnCellPanelLoaded(object sender, RoutedEventArgs e)
        {
            _cellPanel = (Grid)sender;
            UpdateCellPanel();
        }

        private void UpdateCellPanel()
        {
            if (_cellPanel == null || !(DataContext is EditorGridLayerViewModel layout))
            {
                return;
            }

            _cellPanel.RowDefinitions.Clear();
            _cellPanel.ColumnDefinitions.Clear();
            for (int row = 0; row < layout.NumRows; row++)
            {
                _cellPanel.RowDefinitions.Add(new RowDefinition());
            }
            for (int column = 0; column < layout.NumColumns; column++)
            {
                _cellPanel.ColumnDefinitions.Add(new ColumnDefinition());
            }
        }

        #endregion Cell panel
    }
}
