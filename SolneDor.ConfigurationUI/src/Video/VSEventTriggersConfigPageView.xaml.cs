namespace SolneDor.ConfigurationUI.Video
{
    /// <summary>
    /// The page the configuration page factory shows for its view model, in its plainest form.
    /// </summary>
    public partial class VSEventTriggersConfigPageView
    {
        public VSEventTriggersConfigPageView()
        {
            InitializeComponent();
        }
    }
}
