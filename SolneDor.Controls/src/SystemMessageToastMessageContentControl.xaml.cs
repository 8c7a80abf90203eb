using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// The system events of the system message toast (its SystemMessagesBinding).
    /// </summary>
    public partial class SystemMessageToastMessageContentControl : UserControl
    {
        public SystemMessageToastMessageContentControl()
        {
            InitializeComponent();
        }
    }
}
