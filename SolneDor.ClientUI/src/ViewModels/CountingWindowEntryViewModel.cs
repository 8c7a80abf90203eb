/*
 * Entry point for the counting window of one installation. It creates the scenario and template
 * choosers and two new-scenario view models, links the scenario chooser with the new-scenario
 * model, and replaces both choosers' OK commands. On OK, each checked entry is handed to the
 * CreateViewFromTemplate callback. The owner must assign that callback beforehand, because the
 * handlers call it without a check.
 */
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Counting;
using System;
using SolneDor.Base;

namespace SolneDor.ClientUI.ViewModels
{
    public class CountingWindowEntryViewModel
    {
        private Guid _installationID;

        /// <summary>
        /// Called once per checked scenario or template when the matching OK command runs.
        /// </summary>
        public System.Action<NewScenarioViewModel> CreateViewFromTemplate;
        public System.Action CreateIndividualQuery;

        public ChooseScenarioViewModel ChooseScenarioViewModel { get; protected set; }
        public ChooseTemplateViewModel ChooseTemplateViewModel { get; protected set; }
        public NewScenarioViewModel NewScenarioViewModel { get; protected set; }
        public NewScenarioViewModel NewTemplateViewModel { get; protected set; }

        public CountingWindowEntryViewModel(Guid installationID)
        {
            _installationID = installationID;

            ChooseScenarioViewModel = new ChooseScenarioViewModel(_installationID);
            ChooseTemplateViewModel = new ChooseTemplateViewModel(_installationID);
            NewScenarioViewModel = new NewScenarioViewModel(_installationID);
            NewTemplateViewModel = new NewScenarioViewModel(_installationID);

            // Only NewScenarioViewModel is linked to the scenario chooser; NewTemplateViewModel is
            // created but not linked here.
            ChooseScenarioViewModel.SetNewTemplateViewModel(NewScenarioViewModel);
            NewScenarioViewModel.SetChooseScenarioViewModel(ChooseScenarioViewModel);

            // Assigned after the choosers are constructed, so any OK command they set themselves
            // is replaced.
            ChooseScenarioViewModel.OkCommand = new RelayCommand((param) =>
            {
                OkHandlerScenarios();
            });
            ChooseTemplateViewModel.OkCommand = new RelayCommand((param) =>
            {
                OkHandlerTemplates();
            });
        }

        private void OkHandlerScenarios()
        {
            foreach (var scenarioVM in ChooseScenarioViewModel.Scenarios)
            {
                if (scenarioVM.IsChecked)
                    CreateViewFromTemplate(scenarioVM.Value);
            }
        }

        private void OkHandlerTemplates()
        {
            foreach (var scenarioVM in ChooseTemplateViewModel.Templates)
            {
                if (scenarioVM.IsChecked)
                {
                    // The template's selected channel and rule are added to its multiple-selection
                    // collections just for the callback and removed again right after it returns,
                    // so the created view sees them as selected.
                    scenarioVM.Value.MultipleChannelID.Add(scenarioVM.Value.SelectedChannel.ID);
                    scenarioVM.Value.MultipleRuleID.Add(scenarioVM.Value.SelectedRule.UniqueID);

                    CreateViewFromTemplate(scenarioVM.Value);

                    scenarioVM.Value.MultipleChannelID.Remove(scenarioVM.Value.SelectedChannel.ID);
                    scenarioVM.Value.MultipleRuleID.Remove(scenarioVM.Value.SelectedRule.UniqueID);
                }
            }
        }
    }
}
