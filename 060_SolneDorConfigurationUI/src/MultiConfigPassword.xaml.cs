using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interactionlogic for MultiConfigPassword.xaml
    /// </summary>
    public partial class MultiConfigPassword
    {
        public MultiConfigPassword()
        {
            InitializeComponent();
        }
    }
}
