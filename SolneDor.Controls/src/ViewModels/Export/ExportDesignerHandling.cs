/*
 * Drives the advanced export designer dialog. It turns playback ranges, a loaded configuration or
 * a blank configuration into the export held by one shared controller. Before replacing an export
 * that could be resumed, it asks the user. While the dialog is open, renderer settings are forced
 * to WPF, and mode changes into Export and back are announced to the installation. The
 * controller's export and the last installation shown survive between dialogs, and the resume
 * command relies on both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Controls.Export;
using SolneDor.ImageResources;
using SolneDor.TextResources;
using Lanratra.Export.Advanced.Contract.Export.Interfaces;
using Lanratra.Export.Advanced.UI.ViewModels;
using Lanratra.Export.Advanced.UI.Views;
using Lanratra.Shared.UI.Extensions;
using Lanratra.Export.Advanced.Export;
using Sequence = Lanratra.Export.Advanced.Export.Sequence;

namespace SolneDor.Controls.ViewModels.Export
{
    public class ExportDesignerHandling
    {
        private readonly IDialogService _dialogService;
        private readonly IInstallationRepository _installationRepository;
        private readonly IFactory<IBasicExport> _loadSettings;

        /// <summary>
        /// Created on first use in CreateExportViewModel and kept afterwards, so every later
        /// designer dialog gets the same manager view model.
        /// </summary>
        private ExportManagerViewModel _exportManagerViewModel;

        /// <summary>
        /// Last manager window shown; ShowExportManager reuses it only while it is still visible.
        /// </summary>
        private ExportManagerView _exportManagerView;

        public Window Owner { get; set; }

        /// <summary>
        /// Holds the current export across dialog sessions: ApplySettingsWithConfirmation replaces
        /// it and ExportDesignerResumeCanExecute reads it.
        /// </summary>
        private readonly IExportController _exportController;

        /// <summary>
        /// Set only after a designer dialog has closed, and read by ExportDesignerResume.
        /// </summary>
        private Guid _storedInstallationIdForResume;

        /// <summary>
        /// Invoked after each designer dialog closes so the owner can query
        /// ExportDesignerResumeCanExecute again.
        /// </summary>
        public Action OnCanExecuteChanged { get; set; }

        private readonly ExportCameraValidator _cameraValidator;
        private readonly IDispatcherWrapper _dispatcherWrapper;

        public ExportDesignerHandling(IDialogService dialogService, IInstallationRepository installationRepository,
            IFactory<IBasicExport> loadSettings, IDispatcherWrapper dispatcherWrapper)
        {
            _dialogService = dialogService;
            _installationRepository = installationRepository;
            _loadSettings = loadSettings;
            // The controller and GetValidSequences share this one validator, so both judge cameras
            // by the same rules.
            _cameraValidator = new ExportCameraValidator(installationRepository);
            _exportController = new ExportController(_cameraValidator);
            _dispatcherWrapper = dispatcherWrapper;
        }

        /// <summary>
        /// Builds a new export with one sequence per playback setting and opens the designer only
        /// if the user agrees to replace any resumable export.
        /// </summary>
        public void ShowAdvancedExportView(Guid installationId, List<PlaybackSetting> sequences)
        {
            BasicExport exportSettings = new BasicExport();
            exportSettings.Sequences.AddRange(
                sequences.ConvertAll(ConvertPlaybackSettingToSequence));

            if (ApplySettingsWithConfirmation(exportSettings))
            {
                ShowAdvancedExportView(installationId);
            }
        } 

        /// <summary>
        /// With nothing to resume, no question is asked and result stays Yes; otherwise any answer
        /// other than Yes returns false and leaves the controller untouched.
        /// </summary>
        private bool ApplySettingsWithConfirmation(IBasicExport exportSettings)
        {  
            VmsDialogResult result = VmsDialogResult.Yes;

            if (ExportDesignerResumeCanExecute(null))
            {
                result = _dialogService.ShowQuestion(Resource1.ExportDesignerConfirmationWarning,
                    Resource1.ExportDesignerNewConfigurationConfirmation, false);
            }

            if (result != VmsDialogResult.Yes)
            {
                return false;
            }
            // Replaces the controller's current export, so the previous configuration can no
            // longer be resumed.
            _exportController.LoadExport(exportSettings);
            return true;
        }

        private void ShowAdvancedExportView(Guid installationId)
        {
            // The four renderer flags are saved before being forced; the finally block puts them
            // back on every exit, including the early returns and exceptions.
            bool[] frameRendererState = SetWpfRenderer(Base.Configuration.ConfigurationManager.Conf);
            try
            {
                // Called from another thread, the method re-enters itself through the dispatcher
                // and then returns, so the dialog is built on the dispatcher's thread.
                if (!_dispatcherWrapper.CheckAccess())
                {
                    _dispatcherWrapper.Invoke(new Action<Guid>(ShowAdvancedExportView), installationId);
                    return;
                }
                var changeModeCommentProvider = new ChangeModeCommentProvider(
                    InstallationManager.GetInstance(), _dispatcherWrapper, new DefaultDialogService());
                string comment = changeModeCommentProvider.GetCommentFromDialog(DisplayMode.Export);
                // Stops before any mode change is announced when a comment is required and the
                // user gave none or only whitespace.
                if (changeModeCommentProvider.IsUserCommentRequired(DisplayMode.Export) &&
                    string.IsNullOrWhiteSpace(comment))
                {
                    return;
                }
                // Saved so the announcement after the dialog switches back to the mode that was
                // active before, not to a fixed mode.
                DisplayMode displayModeBefore = ApplicationViewModel.ViewModel.CurrentDisplayMode;

                AnnounceModeChangeExportDesigner(installationId, comment, displayModeBefore, DisplayMode.Export);
                AdvancedExportViewModel exportViewModel = CreateExportViewModel(installationId);
                // ShowDialog blocks until the designer closes; the steps below run only after
                // that.
                new AdvancedExportView(exportViewModel){Owner = Owner}.ShowDialog();
                OnCanExecuteChanged?.Invoke();
                // Recorded only once a dialog has actually been shown, so resume reopens the last
                // installation used.
                _storedInstallationIdForResume = installationId;
                // The return announcement carries an empty comment; only the switch into Export
                // mode carries the user's text.
                AnnounceModeChangeExportDesigner(installationId, string.Empty, DisplayMode.Export, displayModeBefore);
                exportViewModel.Dispose();
            }
            catch (Exception exception)
            {
                // GetBaseException gives the innermost exception, so the user sees its message
                // rather than that of a wrapping exception.
                _dialogService.ShowInfo(Resource1.ExportDesignerOpenFailed, exception.GetBaseException().Message);
            }
            finally
            {
                RestoreRenderer(Base.Configuration.ConfigurationManager.Conf, frameRendererState);
            }
        }

        private void AnnounceModeChangeExportDesigner(Guid installationId, string userComment,
            DisplayMode currentDisplayMode, DisplayMode modeTo)
        {
            InstallationFacade installation = _installationRepository.GetInstallation(installationId);

            // A new event id comes from the entity agent; the second constructor argument is the
            // core service id, while the installation Guid is set as a property below.
            long eventId = installation.EntityAgent.NextId;
            long installationId1 = installation.EntityAgent.CoreServiceID;
            long currentUserId = installation.AuthAgent.CurrentUserID;
            string activeDirectoryUser = installation.AuthAgent.CurrentUserActiveDirectoryName;

            ClientModeChanged changeModeEvent = new ClientModeChanged(eventId, installationId1, currentUserId,
                DateTime.Now);
            changeModeEvent.InstallationID = installationId;
            changeModeEvent.ActiveDirectoryUser = activeDirectoryUser;
            changeModeEvent.UserComment = userComment;
            changeModeEvent.ModeFrom = currentDisplayMode;
            changeModeEvent.ModeTo = modeTo;

            _installationRepository.GetInstallationFacade(installationId).EventAgent.Announce(changeModeEvent);
        }

        /// <summary>
        /// Orders the two timestamps so From is never after To: with Start 200 and End 100 the else
        /// branch sets From from 100 and To from 200. Equal timestamps also take the else branch
        /// and give a zero-length range.
        /// </summary>
        private Sequence ConvertPlaybackSettingToSequence(PlaybackSetting historyPlaybackSetting)
        {
            var sequence = new Sequence();
            if (historyPlaybackSetting.EndTimestamp > historyPlaybackSetting.StartTimestamp)
            {
                sequence.From = TimeConversion.LongToDateTime(historyPlaybackSetting.StartTimestamp);
                sequence.To = TimeConversion.LongToDateTime(historyPlaybackSetting.EndTimestamp);
            }
            else
            {
                sequence.From = TimeConversion.LongToDateTime(historyPlaybackSetting.EndTimestamp);
                sequence.To = TimeConversion.LongToDateTime(historyPlaybackSetting.StartTimestamp);
            }

            // The camera is rebuilt from the playback entity's name, id and installation, with an
            // icon looked up in the image cache.
            sequence.Camera = new SolneDorCayugaVideoSourceProperties(historyPlaybackSetting.Entity.Name,
                historyPlaybackSetting.CameraID, historyPlaybackSetting.Entity.InstallationID,
                ImageCacheManager.GetImageSource(historyPlaybackSetting.Entity.InstallationID,
                    historyPlaybackSetting.Entity.MediaID, 16));
            sequence.SequenceId = default(Guid);
            return sequence;
        }

        /// <summary>
        /// Opens a new manager window when none exists or the last one is no longer visible;
        /// otherwise brings the existing window to the front.
        /// </summary>
        private void ShowExportManager()
        {
            if (_exportManagerView == null || !_exportManagerView.IsVisible)
            {
                _exportManagerView = new ExportManagerView(_exportManagerViewModel);
                ((FrameworkElement) _exportManagerView).Resources.MergedDictionaries.Add(
                    new ResourceDictionary
                    {
                        Source = new Uri("pack://application:,,,/SolneDor.Controls;component/Export/ExportDesignerResource.xaml")
                    });
                ((Window) _exportManagerView).Show();
            }
            else
            {
                _exportManagerView.BringToFront();
            }
        }

        /// <summary>
        /// Builds the designer view model against the installation's entity agent and the shared
        /// controller, passing ShowExportManager as the callback that opens the manager window.
        /// </summary>
        private AdvancedExportViewModel CreateExportViewModel(Guid installationId)
        {
            InstallationFacade installation = _installationRepository.GetInstallation(installationId);
            if (_exportManagerViewModel == null)
            {
                // Built only once; later dialogs reuse this manager and its view model.
                var exportManager = new CayugaExportManager(new AviExportHandlerFactory(null), null);
                _exportManagerViewModel = new ExportManagerViewModel(exportManager);
            }
            var advancedExportFactory = new AdvancedExportViewModelFactory(
                new ExportDialogServiceAdapter(new DefaultDialogService()),
                installation.EntityAgent,
                _exportController,
                _exportManagerViewModel,
                ShowExportManager);

            var result = (AdvancedExportViewModel) advancedExportFactory.Create();

            // The dialog is filled from the controller only when the controller holds an export.
            if (_exportController.CurrentExport != null)
            {
                result.LoadExport();
            }
            return result;
        }

        /// <summary>
        /// Reopens the designer for the last installation shown, or reports a wrong installation
        /// when the repository no longer lists that id.
        /// </summary>
        public void ExportDesignerResume()
        {
            if (_installationRepository.GetInstallationIDs().Contains(_storedInstallationIdForResume))
            {
                ShowAdvancedExportView(_storedInstallationIdForResume);
                return;
            }

            _dialogService.ShowInfo(
                Resource1.ExportDesignerLoadConfigurationFailed,
                Resource1.ExportDesignerLoadConfigurationWrongInstallation);
        }

        /// <summary>
        /// Loads a configuration through the injected factory and checks that its installation is
        /// known. Only after the user confirms replacing any resumable export does it report how
        /// many sequences fail the camera check, then it opens the designer.
        /// </summary>
        public void ExportDesignerLoad()
        {
            // A null result ends the command without any further message.
            IBasicExport exportSettings = _loadSettings.Create();
            if (exportSettings == null)
                return;

            Guid installationId;
            try
            {
                // Any exception here, such as an empty sequence list or a camera of another type,
                // is reported as a wrong format.
                installationId = GetInstallationId(exportSettings);
            }
            catch (Exception)
            {
                _dialogService.ShowInfo(
                    Resource1.ExportDesignerLoadConfigurationFailed,
                    Resource1.ExportDesignerLoadConfigurationWrongFormat);
                return;
            }


            if (!_installationRepository.GetInstallationIDs().Exists((guid) => guid.Equals(installationId)))
            {
                _dialogService.ShowInfo(
                    Resource1.ExportDesignerLoadConfigurationFailed,
                    Resource1.ExportDesignerLoadConfigurationWrongInstallation);
                return;
            }

            // Counted before the confirmation step, since the removed count is measured against
            // this number.
            var originalSequencesCount = exportSettings.Sequences.Count;

            if (ApplySettingsWithConfirmation(exportSettings))
            {
                // Counts the sequences whose camera passes the validator; for a file with 5
                // sequences of which 3 pass, the message reports 2.
                var validSequencesCount = GetValidSequences(exportSettings.Sequences).Count();

                var removedSequenceCount = originalSequencesCount - validSequencesCount;

                if (removedSequenceCount > 0)
                {
                    _dialogService.ShowInfo(string.Format(Resource1.ExportDesignerLoadRemoveSequences, removedSequenceCount), "");
                }
                ShowAdvancedExportView(installationId);
            }
        }

        /// <summary>
        /// Takes the installation from the first sequence only; throws on an empty list or when the
        /// camera is not a SolneDorCayugaVideoSourceProperties.
        /// </summary>
        private Guid GetInstallationId(IBasicExport exportSettings)
        {
            var solneDorCayugaVideoSourceProperties =
                (SolneDorCayugaVideoSourceProperties) exportSettings.Sequences.First().Camera;
            var installationId = solneDorCayugaVideoSourceProperties.InstallationId;
            return installationId;
        }

        private IEnumerable<ISequence> GetValidSequences(IEnumerable<ISequence> sequences)
        {
            return sequences.Where(s => _cameraValidator.CheckCamera(s.Camera));
        }

        /// <summary>
        /// The installation chooser gets a predicate that accepts every installation; Guid.Empty
        /// back from it means none was chosen, and nothing happens.
        /// </summary>
        public void ExportDesignerNew()
        {
            Guid installationID = InstallationChoice.InstallationID(VmsDialogs.OwnerWindow,
                delegate(Guid id)
                {
                    return true;
                });
            if (installationID != Guid.Empty)
            {
                if (ApplySettingsWithConfirmation(new BasicExport()))
                {
                    ShowAdvancedExportView(installationID);
                }
            }
        }

        /// <summary>
        /// Returns the previous values in a fixed order (WPF force, VMR7, VMR9, EVR), which
        /// RestoreRenderer reads back by index.
        /// </summary>
        private bool[] SetWpfRenderer(Base.Configuration.Configuration conf)
        {
            var ret = new[]
            {
                conf.ForceUseWPFRenderer, conf.UseVMR7WindowlessRenderer, conf.UseVMR9WindowlessRenderer,
                conf.UseEVRWindowlessRenderer
            };
            conf.ForceUseWPFRenderer = true;
            conf.UseVMR7WindowlessRenderer = false;
            conf.UseVMR9WindowlessRenderer = false;
            conf.UseEVRWindowlessRenderer = false;
            return ret;
        }

        private void RestoreRenderer(Base.Configuration.Configuration conf, bool[] settings)
        {
            conf.ForceUseWPFRenderer = settings[0];
            conf.UseVMR7WindowlessRenderer = settings[1];
            conf.UseVMR9WindowlessRenderer = settings[2];
            conf.UseEVRWindowlessRenderer = settings[3];       
        }

        /// <summary>
        /// True only when an export is loaded and it holds at least one sequence; the argument is
        /// ignored.
        /// </summary>
        public bool ExportDesignerResumeCanExecute(object obj)
        {
            return _exportController.CurrentExport != null && _exportController.CurrentExport.Sequences.Any();
        }
    }
}
