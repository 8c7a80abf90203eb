namespace SolneDor.ConfigurationUI.Analytics
{
    /// <summary>
    /// The page the configuration page factory shows for its view model, in its plainest form.
    /// </summary>
    public partial class AnalyticsServerModuleConfigPageView
    {
        public AnalyticsServerModuleConfigPageView()
        {
            InitializeComponent();
        }
    }
}
