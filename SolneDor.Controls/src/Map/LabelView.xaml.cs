using System.Windows;
using System.Windows.Controls;
using SolneDor.Controls.ViewModels.Map;

namespace SolneDor.Controls.Map
{
    public partial class LabelView : UserControl
    {
        public LabelView()
        {
            // Loads the XAML markup.
            InitializeComponent();
        }

        /// <summary>
        /// The label's size, by which the map object places it (it waits for a size above zero).
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DataContext is ILabelViewModel label)
            {
                label.WindowWidth = ActualWidth;
                label.WindowHeight = ActualHeight;
            }
        }
    }
}
