/*
 * Code-behind that only loads the layer view's XAML. It sets no DataContext and handles no events,
 * so its bindings depend on the data context supplied from outside.
 */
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
        #region Constructor and Window Loaded

        public EditorGridLayerView()
        {
            InitializeComponent();
        }

        #endregion ///Constructor and Window Loaded
    }
}
