using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// The toast window that shows a new alarm or system message; its data context is the toast
    /// message view model.
    /// </summary>
    public partial class AlarmPopup : Window
    {
        public AlarmPopup()
        {
            InitializeComponent();
        }
    }
}
