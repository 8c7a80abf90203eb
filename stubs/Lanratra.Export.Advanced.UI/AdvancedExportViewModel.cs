// Stand-in for the view models of Lanratra's export designer (Lanratra.Export.Advanced.UI) that 061 builds and
// subclasses. The designer edits the export its controller keeps: loading shows the export's sequences in the
// player and the first one's camera as preview; exporting checks the user may view each camera, takes the target
// file and protection from the designer's settings (ReadSettingsFromViewModel, which a subclass may extend), hands a
// copy of the export to the export manager and opens the manager's window. The designer's own views, and the
// automatic masking on the analytics server, are not part of this stand-in.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BVI.DataAccess.Interfaces.DataServices;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Lanratra.Export.Advanced.Contract;
using Lanratra.Export.Advanced.Contract.Export.Enums;
using Lanratra.Export.Advanced.Contract.Export.Interfaces;
using Lanratra.Export.Advanced.UI.Controller;
using Lanratra.Player.Player.ViewModels;
using Lanratra.Shared.UI.Contract.Dialogs.Enums;
using Lanratra.Shared.UI.Contract.Dialogs.Interfaces;
using VMS.Contract.Controller;

namespace Lanratra.Export.Advanced.UI.ViewModels
{
    public interface IExportVideoSourceViewModel : IDisposable
    {
        IVideoSourceProperties Camera { get; }

        ImageSource GetImage();
    }

    public interface IExportVideoSourceViewModelFactory
    {
        IExportVideoSourceViewModel Create(IVideoSourceProperties camera, IVideoController videoController = null);
    }

    public interface IFolderBrowserViewModel
    {
        string FilePath { get; }
    }

    public class FolderBrowserViewModel : IFolderBrowserViewModel
    {
        public FolderBrowserViewModel(string filePath)
        {
            FilePath = filePath;
        }

        public virtual string FilePath { get; set; }
    }

    /// <summary>
    /// The designer's save dialog; the callers only create it.
    /// </summary>
    public class SaveDialogViewModel
    {
    }

    /// <summary>
    /// The bar of the masking shapes; the callers only create it.
    /// </summary>
    public class ShapeControlViewModel
    {
        public ShapeControlViewModel(IVideoController videoController, Action addCurrentImageToClipboard)
        {
        }
    }

    public class ProtectedExportSettingsViewModel
    {
        public bool IsProtectedExportEnabled { get; set; }

        /// <summary>
        /// The user's own password protects the export; otherwise the domain's does.
        /// </summary>
        public bool IsUserSpecificPassword { get; set; }

        public bool IsDomainSpecificPasswordAvailable { get; set; }

        public string Password { get; set; }
    }

    public class AdvancedExportViewModel : ViewModelBase, IAdvancedExportViewModel
    {
        private readonly IExportAccessController _exportAccessController;
        private readonly IVideoController _videoController;
        private readonly IExportVideoSourceViewModelFactory _videoSourceViewModelFactory;
        private readonly IExportController _exportController;
        private readonly IExportManagerViewModel _exportManagerViewModel;
        private readonly Action _openExportManagerWindow;
        private readonly IDialogService _dialogService;
        private readonly IFolderBrowserViewModel _folderBrowserViewModel;
        private BaseCameraTreeViewModel _cameraTreeViewModel;
        private IExportVideoSourceViewModel _currentVideoSource;

        /// <summary>
        /// The data service reaches the analytics server for automatic masking; signature service and camera
        /// validator may be null.
        /// </summary>
        public AdvancedExportViewModel(IDataService dataService, IExportAccessController exportAccessController,
            IVideoController videoController, IExportVideoSourceViewModelFactory exportVideoSourceViewModelFactory,
            IExportController exportController, IExportManagerViewModel exportManagerViewModel, Action openExportManagerWindow,
            IDialogService dialogService, IFolderBrowserViewModel folderBrowserViewModel, ISignatureService signatureService,
            ICameraValidator cameraValidator)
        {
            _exportAccessController = exportAccessController ?? throw new ArgumentNullException(nameof(exportAccessController));
            _videoController = videoController ?? throw new ArgumentNullException(nameof(videoController));
            _videoSourceViewModelFactory = exportVideoSourceViewModelFactory ?? throw new ArgumentNullException(nameof(exportVideoSourceViewModelFactory));
            _exportController = exportController ?? throw new ArgumentNullException(nameof(exportController));
            _exportManagerViewModel = exportManagerViewModel ?? throw new ArgumentNullException(nameof(exportManagerViewModel));
            _openExportManagerWindow = openExportManagerWindow ?? throw new ArgumentNullException(nameof(openExportManagerWindow));
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            _folderBrowserViewModel = folderBrowserViewModel ?? throw new ArgumentNullException(nameof(folderBrowserViewModel));
            ExportCommand = new RelayCommand(Export, () => _exportController.IsExportConfigured());
        }

        public ICommand AnalyticsCommand { get; set; }

        public ICommand ExportCommand { get; }

        public ProtectedExportSettingsViewModel ProtectedExportSettingsViewModel { get; } = new ProtectedExportSettingsViewModel();

        public PlayerViewModel PlayerViewModel { get; set; }

        public SaveDialogViewModel SaveDialogViewModel { get; set; }

        public ShapeControlViewModel ShapeControlViewModel { get; private set; }

        /// <summary>
        /// Setting a tree loads its cameras.
        /// </summary>
        public BaseCameraTreeViewModel CameraTreeViewModel
        {
            get => _cameraTreeViewModel;
            set
            {
                Set(ref _cameraTreeViewModel, value);
                value?.LoadCameraTree();
            }
        }

        public IExportVideoSourceViewModel CurrentVideoSource
        {
            get => _currentVideoSource;
            private set => Set(ref _currentVideoSource, value);
        }

        public void SetShapeControlViewModel(ShapeControlViewModel shapeControlViewModel)
        {
            ShapeControlViewModel = shapeControlViewModel;
        }

        public void AddCurrentImageToClipboard()
        {
            if (CurrentVideoSource?.GetImage() is BitmapSource image)
                Clipboard.SetImage(image);
        }

        /// <summary>
        /// Automatic masking detects objects on the analytics server, which isn't here; the analytics command
        /// stays as it was set.
        /// </summary>
        public void ActivateAnalyticsController()
        {
        }

        public void LoadExport()
        {
            var export = _exportController.CurrentExport;
            ProtectedExportSettingsViewModel.IsProtectedExportEnabled = export.ProtectionMode != ProtectionMode.NONE;
            ProtectedExportSettingsViewModel.IsUserSpecificPassword = export.ProtectionMode == ProtectionMode.USER_SPECIFIC_PASSWORD;
            PlayerViewModel?.ShowSequences(export.Sequences);
            var first = export.Sequences.FirstOrDefault();
            if (first != null)
            {
                CurrentVideoSource?.Dispose();
                CurrentVideoSource = _videoSourceViewModelFactory.Create(first.Camera, _videoController);
            }
        }

        /// <summary>
        /// Writes the target file and the protection chosen in the designer into the current export.
        /// </summary>
        protected virtual void ReadSettingsFromViewModel()
        {
            var export = _exportController.CurrentExport;
            var protection = ProtectedExportSettingsViewModel;
            export.FilePath = _folderBrowserViewModel.FilePath;
            export.ProtectionMode = !protection.IsProtectedExportEnabled ? ProtectionMode.NONE
                : protection.IsUserSpecificPassword ? ProtectionMode.USER_SPECIFIC_PASSWORD : ProtectionMode.DOMAIN_SPECIFIC_PASSWORD;
            export.Password = protection.IsProtectedExportEnabled ? protection.Password : null;
        }

        private void Export()
        {
            var denied = _exportController.CurrentExport.Sequences.Select(s => s.Camera)
                .FirstOrDefault(camera => !_exportAccessController.HasAccess(camera, AccessRights.View));
            if (denied != null)
            {
                _dialogService.ShowMessage(DialogState.Error, "Export", $"You may not view the camera {denied.Name}.");
                return;
            }
            ReadSettingsFromViewModel();
            _exportManagerViewModel.AddExport((IBasicExport)_exportController.CurrentExport.Clone());
            _openExportManagerWindow();
        }

        /// <summary>
        /// The export stays with its controller and running exports with the export manager, so the designer
        /// may always close.
        /// </summary>
        public bool CanDispose() => true;

        public void Dispose()
        {
            CurrentVideoSource?.Dispose();
            PlayerViewModel?.Dispose();
            _videoController.Dispose();
        }
    }
}
