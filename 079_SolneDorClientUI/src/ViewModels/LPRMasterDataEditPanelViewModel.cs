using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.LPR;

namespace SolneDor.ClientUI.ViewModels
{
    /// <summary>
    /// The plate list of an installation's LPR master data (the LPR master data menu command): read at once, filtered by
    /// plate, entries deleted, and the list imported from or exported to a CSV file.
    /// </summary>
    public class LPRMasterDataEditPanelViewModel : ObservableObject
    {
        private readonly Guid _installationID;
        private readonly IRecognitionAgent _recognitionAgent;
        private string _searchText = string.Empty;

        public LPRMasterDataEditPanelViewModel(Guid installationID)
        {
            _installationID = installationID;
            _recognitionAgent = InstallationManager.GetInstance().GetInstallation(installationID).RecognitionAgent;
            SearchCommand = new RelayCommand(_ => Load());
            DeleteCommand = new RelayCommand(_ => Delete());
            ImportCommand = new RelayCommand(_ => Transfer(new LPRMasterDataCsvHandler(_installationID).Import()));
            ExportCommand = new RelayCommand(_ => Transfer(new LPRMasterDataCsvHandler(_installationID).Export()));
            IsInitialized = Load() == Error.OK;
        }

        /// <summary>False when the master data could not be read from the core.</summary>
        public bool IsInitialized { get; }

        public ObservableCollection<LPRMasterDataResultItemViewModel> Items { get; } = new ObservableCollection<LPRMasterDataResultItemViewModel>();

        public LPRMasterDataResultItemViewModel SelectedItem { get; set; }

        /// <summary>The start of the plates shown; empty shows all.</summary>
        public string SearchText
        {
            get => _searchText;
            set => Set(ref _searchText, value ?? string.Empty);
        }

        public ICommand SearchCommand { get; }

        public ICommand DeleteCommand { get; }

        public ICommand ImportCommand { get; }

        public ICommand ExportCommand { get; }

        /// <summary>The last error of a command, shown by the view.</summary>
        public Error LastError { get; private set; } = Error.OK;

        private Error Load()
        {
            var result = _recognitionAgent.GetAllLPRMasterData(false);
            if (result.Result == Error.OK)
            {
                Items.Clear();
                foreach (var data in result.ReturnValue.Where(data => data.LicensePlateText.StartsWith(SearchText, StringComparison.OrdinalIgnoreCase)))
                {
                    Items.Add(new LPRMasterDataResultItemViewModel(data));
                }
            }
            LastError = result.Result;
            return result.Result;
        }

        private void Delete()
        {
            if (SelectedItem != null)
            {
                Transfer(_recognitionAgent.TrashMasterData(SelectedItem.LicensePlate, true));
            }
        }

        private void Transfer(Error error)
        {
            Load();
            LastError = error;
            RaisePropertyChanged(nameof(LastError));
        }
    }
}
