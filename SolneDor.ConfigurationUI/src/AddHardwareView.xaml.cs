using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The dialog that adds a device of a category (an AddHardwareViewModel, which closes it through its DialogResult).
    /// </summary>
    public partial class AddHardwareView : Window
    {
        public AddHardwareView()
        {
            InitializeComponent();
        }
    }
}
