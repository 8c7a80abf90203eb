namespace SolneDor.ConfigurationUI.Video
{
    /// <summary>
    /// Editor of one MultiConfigViewModel setting (its DataContext), as the video pages' XAML names it.
    /// </summary>
    public partial class MultiConfigCheckBox
    {
        public MultiConfigCheckBox()
        {
            InitializeComponent();
        }
    }
}
