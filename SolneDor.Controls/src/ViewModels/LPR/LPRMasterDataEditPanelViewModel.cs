using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using Microsoft.Win32;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.LPR;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.LPR
{
    /// <summary>
    /// The LPR master data editor of the menu: the plates of an installation that the user may see, to add, edit and
    /// delete one at a time, and to import from and export to a CSV file.
    /// </summary>
    public class LPRMasterDataEditPanelViewModel : ObservableObject
    {
        private readonly Guid _installationID;
        private LPRMasterDataResultItemViewModel _selectedItem;

        public LPRMasterDataEditPanelViewModel(Guid installationID)
        {
            _installationID = installationID;
            Items = new ObservableCollection<LPRMasterDataResultItemViewModel>();
            AddCommand = new RelayCommand(param => ShowEditor(null, LPRMasterDataEditMode.ADD));
            EditCommand = new RelayCommand(param => ShowEditor(SelectedItem.Data, LPRMasterDataEditMode.EDIT), param => SelectedItem != null);
            DeleteCommand = new RelayCommand(param => Delete(), param => SelectedItem != null);
            ImportCommand = new RelayCommand(param => ImportCsv());
            ExportCommand = new RelayCommand(param => ExportCsv());
            RefreshCommand = new RelayCommand(param => Refresh());
            IsInitialized = Refresh();
        }

        /// <summary>False when the plates could not be loaded from the server.</summary>
        public bool IsInitialized { get; }

        public ObservableCollection<LPRMasterDataResultItemViewModel> Items { get; }

        public LPRMasterDataResultItemViewModel SelectedItem
        {
            get { return _selectedItem; }
            set { Set(ref _selectedItem, value); }
        }

        public ICommand AddCommand { get; }

        public ICommand EditCommand { get; }

        public ICommand DeleteCommand { get; }

        public ICommand ImportCommand { get; }

        public ICommand ExportCommand { get; }

        public ICommand RefreshCommand { get; }

        private IRecognitionAgent RecognitionAgent => InstallationManager.GetInstance().GetInstallation(_installationID).RecognitionAgent;

        /// <summary>Loads the plates again; false when the server does not answer.</summary>
        private bool Refresh()
        {
            var result = RecognitionAgent.GetAllLPRMasterData(false);
            if (result.Result != Error.OK)
                return false;
            Items.Clear();
            foreach (var data in result.ReturnValue.OrderBy(data => data.LicensePlateText))
                Items.Add(new LPRMasterDataResultItemViewModel(data));
            return true;
        }

        private void ShowEditor(LPRMasterData data, LPRMasterDataEditMode mode)
        {
            var viewModel = new LPRMasterDataEditItemWindowViewModel(InstallationManager.GetInstance(), _installationID, data, mode);
            viewModel.Init();
            var view = new LPRMasterDataEditItemWindow { DataContext = viewModel };
            viewModel.CloseView = view.Close;
            viewModel.HideView = view.Close;
            VmsDialogs.ShowDialog(view);
            Refresh();
        }

        private void Delete()
        {
            var error = RecognitionAgent.TrashMasterData(SelectedItem.LicensePlate, true);
            if (error != Error.OK)
                VmsDialogs.ShowError(Resource1.Common_Caption_Error, string.Empty, error);
            Refresh();
        }

        private void ImportCsv()
        {
            var dialog = new OpenFileDialog { Filter = "CSV (*.csv)|*.csv" };
            if (dialog.ShowDialog() == true)
                StartFileHandling(dialog.FileName, handler => handler.Import());
        }

        private void ExportCsv()
        {
            var dialog = new SaveFileDialog { Filter = "CSV (*.csv)|*.csv", DefaultExt = ".csv" };
            if (dialog.ShowDialog() == true)
                StartFileHandling(dialog.FileName, handler => handler.Export());
        }

        private void StartFileHandling(string path, Func<LPRMasterDataFileHandling, Error> start)
        {
            var handler = new LPRMasterDataCsvHandler(_installationID);
            handler.Init(path);
            handler.SetShowProgressBar(true);
            var error = start(handler);
            if (error != Error.OK)
                VmsDialogs.ShowError(Resource1.Common_Caption_Error, string.Empty, error);
        }
    }
}
