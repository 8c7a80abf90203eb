using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Xceed.Wpf.Toolkit;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The wizard that sets up a newly added device page by page.
    /// </summary>
    public partial class NewHardwareWizardView : Window
    {
        public NewHardwareWizardView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The wizard's pages, in order; the view model finds them by name.
        /// </summary>
        public List<WizardPage> WizardPages
        {
            get { return TheWizard.Items.OfType<WizardPage>().ToList(); }
        }
    }
}
