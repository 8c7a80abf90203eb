using System.Linq;
using System.Windows.Controls;
using SolneDor.ConfigurationUI.ViewModels.Analytics;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The page ConfigPageFactory shows for its view model (the DataContext).
    /// </summary>
    public partial class VcaUnavailableRulesConfigPageView : UserControl
    {
        public VcaUnavailableRulesConfigPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A list's selected items can't be bound: the rules chosen go to the view model, whose delete command takes them.
        /// </summary>
        private void RulesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((VcaUnavailableRulesConfigPageViewModel)DataContext).SelectedRules = RulesList.SelectedItems.Cast<UnavailableRuleViewModel>().ToList();
        }
    }
}
