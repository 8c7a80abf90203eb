/*
 * Code-behind for the new-query control, which blocks typed text containing non-digit characters.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolneDor.Controls
{
    /// <summary>
    ///     Interaction logic for NewQuery.xaml
    /// </summary>
    public partial class NewQuery : UserControl
    {
        public NewQuery()
        {
            InitializeComponent();
        }

        private void CheckNumber(object sender, TextCompositionEventArgs e)
        {
            var r = new Regex("[^0-9]+");
            // A true Handled value cancels the input, so "12" gets through while "1a" does not.
            e.Handled = r.IsMatch(e.Text);
        }
    }
}
