/*
 * Sets up the four sub-view-models of a counting entry window for one installation, and turns the
 * OK actions of the scenario and template choosers into calls of the CreateViewFromTemplate
 * callback. The scenario chooser and the new-scenario model are linked to each other. Each checked
 * item's value is passed to the callback in list order.
 */
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Counting;
using System;
using System.Collections.Generic;

namespace SolneDor.ClientUI
{
    public class CountingWindowEntryViewModel
    {
        private Guid installationID;

        public CountingWindowEntryViewModel(Guid installationID)
        {
            this.installationID = installationID;
            ChooseScenarioViewModel = new ChooseScenarioViewModel(this.installationID);
            ChooseTemplateViewModel = new ChooseTemplateViewModel(this.installationID);
            NewScenarioViewModel = new NewScenarioViewModel(this.installationID);
            NewTemplateViewModel = new NewScenarioViewModel(this.installationID);

            ChooseScenarioViewModel.SetNewTemplateViewModel(NewScenarioViewModel);
            NewScenarioViewModel.SetChooseScenarioViewModel(ChooseScenarioViewModel);

            // Both OK commands are wired here, so CreateViewFromTemplate must be assigned before
            // the user confirms, because the handlers invoke it directly.
            ChooseScenarioViewModel.OkCommand = new RelayCommand(param => this.OkHandlerScenarios());
            ChooseTemplateViewModel.OkCommand = new RelayCommand(param => this.OkHandlerTemplates());
        }

        public ChooseScenarioViewModel ChooseScenarioViewModel { get; protected set; }
        public ChooseTemplateViewModel ChooseTemplateViewModel { get; protected set; }
        public NewScenarioViewModel NewScenarioViewModel { get; protected set; }
        public NewScenarioViewModel NewTemplateViewModel { get; protected set; }
        
        /// <summary>
        /// Receives the value of each checked entry, once per entry, in the order of the chooser's
        /// list.
        /// </summary>
        public Action<NewScenarioViewModel> CreateViewFromTemplate;
        public Action CreateIndividualQuery;

        private void OkHandlerScenarios()
        {
            foreach (var item in ChooseScenarioViewModel.Scenarios)
            {
                if (item.IsChecked)
                {
                    CreateViewFromTemplate(item.Value);
                }
            }
        }

        private void OkHandlerTemplates()
        {
            foreach (var item in ChooseTemplateViewModel.Templates)
            {
                if (item.IsChecked)
                {
                    // The selected channel and rule IDs are in the value's lists only while the
                    // callback runs, then removed again. Remove drops the first equal entry, so if
                    // the ID was already there before, its count is unchanged after the call.
                    item.Value.MultipleChannelID.Add(item.Value.SelectedChannel.ID);
                    item.Value.MultipleRuleID.Add(item.Value.SelectedRule.UniqueID);
                    CreateViewFromTemplate(item.Value);
                    item.Value.MultipleChannelID.Remove(item.Value.SelectedChannel.ID);
                    item.Value.MultipleRuleID.Remove(item.Value.SelectedRule.UniqueID);
                }
            }
        }
    }
}
