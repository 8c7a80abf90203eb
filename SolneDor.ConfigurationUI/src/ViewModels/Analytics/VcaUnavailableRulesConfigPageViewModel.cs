using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    /// <summary>
    /// Page listing the rules the analytics channel no longer offers, with commands to delete the selected ones or all
    /// of them through DeleteRules.
    /// </summary>
    public class VcaUnavailableRulesConfigPageViewModel : ConfigPageViewModel
    {
        private readonly IUnavailableRulesViewModelRepository _repository;
        private IEnumerable<UnavailableRuleViewModel> _rules;
        private List<UnavailableRuleViewModel> _selectedRules = new List<UnavailableRuleViewModel>();

        public ICommand DeleteCommand { get; }

        public ICommand DeleteAllCommand { get; }

        public IEnumerable<UnavailableRuleViewModel> Rules
        {
            get => _rules;
            private set
            {
                _rules = value;
                OnPropertyChanged(true, nameof(Rules));
            }
        }

        public List<UnavailableRuleViewModel> SelectedRules
        {
            get => _selectedRules;
            set
            {
                _selectedRules = value;
                OnPropertyChanged(true, nameof(SelectedRules));
            }
        }

        public Action<IEnumerable<string>> DeleteRules { get; set; }

        public VcaUnavailableRulesConfigPageViewModel(IUnavailableRulesViewModelRepository repository)
        {
            IgnoreModified = true;
            _repository = repository;
            _repository.Updated += OnRepositoryUpdated;
            OnRepositoryUpdated();
            DeleteCommand = new RelayCommand(obj => DeleteRules(SelectedRules.Select(rule => rule.ThirdPartyId)));
            DeleteAllCommand = new RelayCommand(obj => DeleteRules(Rules.Select(rule => rule.ThirdPartyId)));
            IgnoreModified = false;
        }

        public override void Dispose()
        {
            base.Dispose();
            _repository.Updated -= OnRepositoryUpdated;
        }

        private void OnRepositoryUpdated()
        {
            Rules = _repository.GetAll().ToList();
            ExecuteAndIgnoreModified(() => PageCaption = Resource1.VcaUnavailableRules);
        }

        /// <summary>
        /// Nothing on this page is written back to an entity.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
        }
    }
}
