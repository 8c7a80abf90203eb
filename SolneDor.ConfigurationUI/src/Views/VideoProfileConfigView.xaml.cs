using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The settings of one video profile (VideoProfileConfigViewModel, the DataContext), as the video settings pages
    /// show their standard, alarm and additional profiles.
    /// </summary>
    public partial class VideoProfileConfigView : UserControl
    {
        public VideoProfileConfigView()
        {
            InitializeComponent();
        }
    }
}
