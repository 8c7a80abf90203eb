using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// The dialog in which report mode's current query is saved as a template: its name and whether its times are
    /// relative to the moment of saving. The DataContext is the template's TemplateViewModel; Save closes the dialog
    /// with true when a name is given, Cancel (or Escape) with false.
    /// </summary>
    public partial class ReportModeSaveQueryDialog : Window
    {
        public ReportModeSaveQueryDialog()
        {
            InitializeComponent();
            Loaded += (s, e) =>
            {
                TemplateName.Focus();
                TemplateName.SelectAll();
            };
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(TemplateName.Text))
            {
                TemplateName.Focus();
                return;
            }
            DialogResult = true;
        }
    }
}
