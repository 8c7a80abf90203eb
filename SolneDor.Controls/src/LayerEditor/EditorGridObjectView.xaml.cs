/*
 * Forwards a grid cell's mouse down, move and up events to the view model given to its
 * constructor. That view model passes them to the owning EditorGridLayerViewModel, which runs the
 * drag selection over all cells.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolneDor.Controls.LayerEditor
{
    /// <summary>
    /// Interaction logic for EditorGridObjectView.xaml
    /// </summary>
    public partial class EditorGridObjectView : UserControl
    {
        #region Attributes

        private EditorGridObjectViewModel _viewModel;

        #endregion //Attributes

        #region Constructor

        /// <summary>
        /// The handlers use this field rather than DataContext, which the creating code sets to the
        /// same view model.
        /// </summary>
        public EditorGridObjectView(EditorGridObjectViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
        }

        #endregion //Constructor

        #region MouseEvents

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _viewModel.OnMouseDown();
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            _viewModel.OnMouseMove();
        }

        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _viewModel.OnMouseUp();
        }

        #endregion //MouseEvents
    }
}
