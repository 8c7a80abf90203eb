using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// The window in which the operator handles the active alarm (confirm, reject, defer with a
    /// comment); its data context is the alarm user interaction view model.
    /// </summary>
    public partial class AlarmUserInteractionView : Window
    {
        public AlarmUserInteractionView()
        {
            InitializeComponent();
        }
    }
}
