using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The page ConfigPageFactory shows for its view model (the DataContext).
    /// </summary>
    public partial class VcaServerBasedMotionDetectionConfigPageView : UserControl
    {
        public VcaServerBasedMotionDetectionConfigPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The measured motion's bars are laid out in the area they are shown in, whose size only the view knows.
        /// </summary>
        private void TestResults_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DataContext is VcaServerBasedMotionDetectionConfigPageViewModel viewModel)
            {
                viewModel.TestResultVM.CurrentWidth = e.NewSize.Width;
                viewModel.TestResultVM.CurrentHeight = e.NewSize.Height;
            }
        }
    }
}
