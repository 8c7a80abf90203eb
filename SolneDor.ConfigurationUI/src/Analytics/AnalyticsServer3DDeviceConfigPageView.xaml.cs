namespace SolneDor.ConfigurationUI.Analytics
{
    /// <summary>
    /// The page the configuration page factory shows for its view model, in its plainest form.
    /// </summary>
    public partial class AnalyticsServer3DDeviceConfigPageView
    {
        public AnalyticsServer3DDeviceConfigPageView()
        {
            InitializeComponent();
        }
    }
}
