/// <summary>
/// Namespace where all Client Codes are located.
/// </summary>
namespace SolneDor.Controls
{
    #region Using Directives

    using SolneDor.Base;
    using SolneDor.Controls.ViewModels.Counting;
    using System.Collections.ObjectModel;

    #endregion

    /// <summary>
    /// Class for Control Binding to View ExistingScenarioView.
    /// </summary>
    public class ExistingScenarioViewModel
    {
        #region Properties

        /// <summary>
        /// Gets or sets the Collection with all existing Scenarios.
        /// </summary>
        public ObservableCollection<NewScenarioViewModel> Scenarios { get; protected set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ExistingScenarioViewModel()
        {
            Scenarios = new ObservableCollection<NewScenarioViewModel>();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Method updates the Scenarios.
        /// </summary>
        /// <param name="newData">New Scenario.</param>
        public void UpdateScenarios(Collection<NewScenarioViewModel> newData)
        {
            // The list is replaced, not merged. Entries with IsMultipleQueryTemplate are left out,
            // so Scenarios can hold fewer items than newData.
            Scenarios.Clear();
            foreach (NewScenarioViewModel vm in newData)
            {
                if (!vm.IsMultipleQueryTemplate)
                {
                    Scenarios.Add(vm);
                }
            }
        }
        #endregion
    }
}
