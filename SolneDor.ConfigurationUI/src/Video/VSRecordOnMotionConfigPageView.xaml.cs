namespace SolneDor.ConfigurationUI.Video
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for VSRecordOnMotionConfigPageView.xaml
    /// </summary>
    public partial class VSRecordOnMotionConfigPageView 
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VSRecordOnMotionConfigPageView" /> class.
        /// </summary>
        public VSRecordOnMotionConfigPageView()
        {
            // Builds the controls declared in the XAML, so fields like preAlarm and postAlarm stay
            // null until this call returns.
            this.InitializeComponent();
        }
    }
}
