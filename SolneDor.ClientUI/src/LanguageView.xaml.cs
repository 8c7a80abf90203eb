using System.ComponentModel;
using System.Windows;
using SolneDor.Controls;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// The language of the client (the Language menu command): OK saves the checked language and closes.
    /// </summary>
    public partial class LanguageView : DefaultWindowBase
    {
        public LanguageView()
        {
            InitializeComponent();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
