using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// The alarms of the alarm toast message (its AlarmsBinding); the selected one is the one it edits.
    /// </summary>
    public partial class AlarmToastMessageContentControl : UserControl
    {
        public AlarmToastMessageContentControl()
        {
            InitializeComponent();
        }
    }
}
