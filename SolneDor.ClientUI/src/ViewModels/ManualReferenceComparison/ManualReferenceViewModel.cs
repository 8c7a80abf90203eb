using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ClientUI.Extensions;
using SolneDor.ClientUI.TreeHelper;
using SolneDor.Controls.ViewModels;
using SolneDor.Media;

namespace SolneDor.ClientUI.ViewModels.ManualReferenceComparison {
    /// <summary>
    ///     ViewModel for the ManualReferenceEditor.
    /// </summary>
    public class ManualReferenceViewModel : INotifyPropertyChanged {
        #region Members

        /// <summary>
        ///     This action is invoked to show the print dialog for the report.
        /// </summary>
        private readonly Action<PrintReportViewModel> _showPrintDialog;

        /// <summary>
        /// Contains all accepted camera which should become part of the report.
        /// </summary>
        private readonly Dictionary<long, CameraPositionReportObject> _acceptedCameras;

        /// <summary>
        ///     Contains the guid of the installation to be compared.
        /// </summary>
        private readonly Guid _installationGuid;

        /// <summary>
        /// Contains all rejected cameras which should become part of the report.
        /// </summary>
        private readonly Dictionary<long, CameraPositionReportObject> _rejectedCameras;

        /// <summary>
        /// Contains all cameras to be compared as a viewmodel.
        /// </summary>
        private readonly ManualReferenceTreeViewModel _treeProperty;

        /// <summary>
        ///     Stores the comparer instance in use or null of none is currently active.
        /// </summary>
        private ManualReferenceComparisonViewModel _comparer;

        /// <summary>
        ///     ViewModel property for the difference threshold in milli percent.
        /// </summary>
        private int _differenceThresholdProperty;

        /// <summary>
        ///     Contains the active enumerator for the automatic and semi automatic process.
        /// </summary>
        private IEnumerator<CameraNodeViewModel> _enumerator;

        /// <summary>
        ///     Flag to disable comparison related commands if an comparison is currently active.
        /// </summary>
        private bool _noComparisonRunningProperty;

        /// <summary>
        ///     Property for the treenode wich is selected by the user
        /// </summary>
        private BaseNodeViewModel _selectedCameraProperty;

        /// <summary>
        ///     Stops automatic comparison if treshold is reached or becomes checked while running.
        /// </summary>
        private bool _stopOnThresholdReachedProperty;

        #endregion

        #region Properties

        /// <summary>
        ///     Flag if the comparison is currently active or if the user can turn the
        ///     active camera by hand.
        /// </summary>
        public bool NoComparisonRunning {
            get => _noComparisonRunningProperty;
            set => SetProperty(ref _noComparisonRunningProperty, value);
        }

        /// <summary>
        ///     Property for the comparison which is visible at real time.
        /// </summary>
        public CameraNodeViewModel ComparedCamera { get; set; }

        /// <summary>
        ///     If the process stops if the given threshold is reached.
        /// </summary>
        public bool StopOnThresholdReached {
            get => _stopOnThresholdReachedProperty;
            set => SetProperty(ref _stopOnThresholdReachedProperty, value);
        }

        /// <summary>
        ///     ViewModel property for the list of cameras.
        /// </summary>
        public ManualReferenceTreeViewModel Tree => _treeProperty;

        /// <summary>
        /// Command called when the localcamera is selected.
        /// This is mainly used to indicate that no camera is selected to the
        /// end-user.
        /// </summary>
        public System.Windows.Input.ICommand DeselectCamera { get; private set; }

        /// <summary>
        /// ViewModel property for the StartAutomaticComparison command.
        /// </summary>
        public System.Windows.Input.ICommand StartAutomaticComparison { get; private set; }

        /// <summary>
        /// ViewModel property for the accept command.
        /// </summary>
        public System.Windows.Input.ICommand AcceptCamera { get; private set; }

        /// <summary>
        ///     Command which finishes the report and opens the print dialog.
        /// </summary>
        public System.Windows.Input.ICommand OpenPrintDialogCommand { get; private set; }

        /// <summary>
        /// ViewModel property for the reject command.
        /// </summary>
        public System.Windows.Input.ICommand RejectCamera { get; private set; }

        /// <summary>
        ///     Command which returns to the previously marked camera.
        /// </summary>
        public System.Windows.Input.ICommand GetPreviousMarkedCamera { get; private set; }

        /// <summary>
        ///     Property to see the cameraId which is selected by the user
        /// </summary>
        public BaseNodeViewModel SelectedCamera {
            get => _selectedCameraProperty;
            set {
                // Only camera nodes are accepted; any other node (for example a group) is ignored
                // and leaves the current selection unchanged.
                if (!(value is CameraNodeViewModel camera))
                    return;

                // The camera is loaded and shown only when the selection really changes, so
                // reselecting the same node does not reload the comparison.
                if (SetProperty(ref _selectedCameraProperty, value)) {
                    var checkout = EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(camera.Entity.ID);
                    // If the entity cannot be checked out, the selection still changes but the
                    // comparison view keeps showing the previous camera.
                    if (checkout.Result != Error.OK)
                        return;

                    var selectedCamera = checkout.ReturnValue;
                    ReferenceComparison.InitializeCamera(selectedCamera);
                }
            }
        }

        /// <summary>
        /// ViewModel property for EntityAgent.
        /// </summary>
        public IEntityAgent EntityAgent { get; set; }

        /// <summary>
        ///     ViewModel for the image comparison.
        /// </summary>
        public ManualReferenceComparisonViewModel ReferenceComparison { get; set; }

        /// <summary>
        ///     ViewModel property for the difference threshold in milli percent.
        /// </summary>
        public int DifferenceThreshold {
            get => _differenceThresholdProperty;
            set {
                // The threshold is pushed to the visible comparison only on a real change; the
                // automatic comparer copies it separately when it is created.
                if (SetProperty(ref _differenceThresholdProperty, value))
                    ReferenceComparison.ThresholdSliderMilliPercent = value;
            }
        }

        /// <summary>
        ///     Runs the clean-up of all resources bound to this instance of the
        ///     editor.
        /// </summary>
        public Action CleanUp { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor for the ManualReferenceEditor.
        /// </summary>
        public ManualReferenceViewModel(Guid installationID, Action<PrintReportViewModel> showPrintDialog) {
            _installationGuid = installationID;
            _showPrintDialog = showPrintDialog;
            _treeProperty = new ManualReferenceTreeViewModel(installationID);
            DeselectCamera = new RelayCommand(OnCameraDeselected);
            StartAutomaticComparison = new RelayCommand(OnAutomaticComparison);
            OpenPrintDialogCommand = new RelayCommand(OnPrintOpen);
            AcceptCamera = new RelayCommand(OnManualCameraAccepted);
            RejectCamera = new RelayCommand(OnManualCameraRejected);
            GetPreviousMarkedCamera = new RelayCommand(OnGetBack);
            _rejectedCameras = new Dictionary<long, CameraPositionReportObject>();
            _acceptedCameras = new Dictionary<long, CameraPositionReportObject>();
            NoComparisonRunning = true;
            // EntityAgent is owned by this instance and is disposed in OnCleanUp.
            EntityAgent = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent;
            ReferenceComparison = new ManualReferenceComparisonViewModel(installationID);
            CleanUp = OnCleanUp;
            // Runs last because it needs ReferenceComparison and Tree to exist; selecting the
            // saved camera here goes through SelectedCamera and loads it.
            LoadClientConfig();
        }

        #endregion

        #region Private Methods

        /// <summary>
        ///     Load config which was saved last time.
        /// </summary>
        private void LoadClientConfig() {
            var conf = ConfigurationManager.Conf;
            // Live mode is the default of the comparison view, so only archive mode has to be
            // restored.
            if (conf.ManualReferanceImageComparisonArchiveIsDefault) {
                ReferenceComparison.IsLiveMode = !conf.ManualReferanceImageComparisonArchiveIsDefault;
                ReferenceComparison.DesiredArchiveDateTime = conf.ManualReferanceImageCpomparisonDateTimeForArchive;
                ReferenceComparison.JumpToDesiredArchiveDateTime();
            }

            // SingleOrDefault throws if two cameras share the saved id; no selection happens when
            // none matches.
            var cam = Tree.CameraList.SingleOrDefault(camera => camera.Id == ConfigurationManager.Conf.ManualReferenceImageComparisonLastSelectedCam);
            if (cam != null)
                cam.IsSelected = true;
        }

        /// <summary>
        ///     Save all changes done with archive/live mode to the client configuration.
        /// </summary>
        private void SaveArchiveOptionsToClientConfig() {
            var conf = ConfigurationManager.Conf;
            conf.ManualReferanceImageComparisonArchiveIsDefault = !ReferenceComparison.IsLiveMode;
            conf.ManualReferanceImageCpomparisonDateTimeForArchive = ReferenceComparison.DesiredArchiveDateTime;
            if (SelectedCamera != null) {
                conf.ManualReferenceImageComparisonLastSelectedCam = SelectedCamera.Id;
            }
        }

        /// <summary>
        /// Clean-up all resources bound to the dialog instance.
        /// </summary>
        private void OnCleanUp() {
            // Settings are saved before the comparison is disposed because they are read from it.
            SaveArchiveOptionsToClientConfig();
            if (_comparer != null) {
                _comparer.CameraInitialized -= CompareAfterCameraInitialized;
                _comparer.Dispose();
                _comparer = null;
            }
            Tree.Save();
            Tree.Dispose();
            EntityAgent.Dispose();
            ReferenceComparison.Dispose();
        }

        #region Report

        private void OnPrintOpen(object obj) {
            FinishReport();
        }

        /// <summary>
        /// Ends and saves the report if the autocomparison is finished without any end-user interaction and without respecting a
        /// threshold.
        /// </summary>
        private void FinishReport() {
            // FinishReport is reached from comparer events that may not run on the UI thread, so
            // it marshals itself there before touching the tree or opening the dialog.
            if (!DelegateUtils.CheckAccess()) {
                DelegateUtils.Invoke(FinishReport);
                return;
            }

            // Only cameras that are still marked are reported, rejected ones first and then
            // accepted ones, in tree order.
            var rejectedCameras = Tree.MarkedCameras.Where(camera => _rejectedCameras.ContainsKey(camera.Id))
                .Select(camera => _rejectedCameras[camera.Id]);
            var acceptedCameras = Tree.MarkedCameras.Where(camera => _acceptedCameras.ContainsKey(camera.Id))
                .Select(camera => _acceptedCameras[camera.Id]);

            var camerasForReport = new List<CameraPositionReportObject>(rejectedCameras);
            camerasForReport.AddRange(acceptedCameras);

            _showPrintDialog(new PrintReportViewModel(camerasForReport));
        }

        #endregion

        #region Automatic Comparison

        /// <summary>
        /// Starts the automatic compare.
        /// </summary>
        /// <param name="obj">Not needed.</param>
        private void OnAutomaticComparison(object obj) {
            NoComparisonRunning = false;
            // The enumerator is held across asynchronous steps; each camera is advanced only after
            // the previous one has been initialized.
            _enumerator = Tree.MarkedCameras.GetEnumerator();
            InitializeComparer();
            CompareNextCamera();
        }

        /// <summary>
        /// Initializes the comparer.
        /// </summary>
        private void InitializeComparer() {
            // A separate comparer is used so the automatic run does not change the camera shown in
            // the main comparison view; it copies threshold and mode at start.
            _comparer = new ManualReferenceComparisonViewModel(_installationGuid) {
                ThresholdSliderMilliPercent = DifferenceThreshold,
                IsLiveMode = ReferenceComparison.IsLiveMode
            };
            // Each initialized camera triggers CompareAfterCameraInitialized, which compares and
            // then moves on, forming a chain until the list is exhausted.
            _comparer.CameraInitialized += CompareAfterCameraInitialized;
        }

        /// <summary>
        /// Compares the next camera.
        /// </summary>
        private void CompareNextCamera() {
            if (_enumerator.MoveNext()) {
                var camera = _enumerator.Current;
                ComparedCamera = camera;
                // A null entry produces no CameraInitialized event, so the chain stops there and
                // NoComparisonRunning stays false.
                if (camera != null)
                    _comparer.InitializeCamera(camera.Entity);
            } else {
                // The event is detached before disposing so a late callback cannot reach a
                // disposed comparer.
                NoComparisonRunning = true;
                _comparer.CameraInitialized -= CompareAfterCameraInitialized;
                _enumerator.Dispose();
                _comparer.Dispose();
                _comparer = null;

                // With StopOnThresholdReached the run switches to semiautomatic mode, in which the
                // user decides on each camera rejected during the automatic pass.
                if (_stopOnThresholdReachedProperty) {
                    if (SelectedCamera != null) {
                        // The selection is cleared so the first waiting camera counts as a new
                        // selection and is loaded.
                        SelectedCamera.IsSelected = false;
                        SelectedCamera = null;
                    }

                    _enumerator = Tree.MarkedCameras.Where(camera => !camera.IsRejected && !camera.IsAccepted).GetEnumerator();
                    // Accept and Reject are swapped to the semiautomatic handlers until no camera
                    // is waiting; change notifications let the bound buttons follow.
                    AcceptCamera = new RelayCommand(OnSemiAutomaticAccept);
                    RejectCamera = new RelayCommand(OnSemiAutomaticReject);
                    OnPropertyChanged(nameof(AcceptCamera));
                    OnPropertyChanged(nameof(RejectCamera));
                    StartSemiAutomaticProcess();
                } else
                    FinishReport();
            }
        }

        #region Semiautomatic-Timeout

        /// <summary>
        /// Models an automatic comparison but waits for the end user to accept or reject the comparison below the rejection
        /// threshold.
        /// They can only choose from the list of cameras that were rejected during the automatic comparison.
        /// </summary>
        private void StartSemiAutomaticProcess() {
            var camera = ShowNextWaitingCameraForEvaluation();

            if (camera != null) {
                camera.IsSelected = true;
            } else {
                // When no camera is left the report is opened and the manual handlers are
                // restored.
                FinishReport();
                AcceptCamera = new RelayCommand(OnManualCameraAccepted);
                RejectCamera = new RelayCommand(OnManualCameraRejected);
                OnPropertyChanged(nameof(AcceptCamera));
                OnPropertyChanged(nameof(RejectCamera));
            }
        }

        /// <summary>
        /// Handles what happens to a camera when the user rejects it during the semiautomatic comparison.
        /// </summary>
        /// <param name="obj">Not needed.</param>
        private void OnSemiAutomaticReject(object obj) {
            var camera = (CameraNodeViewModel) SelectedCamera;
            camera.IsRejected = true;
            camera.IsMarkedToCompare = true;

            CameraPositionReportObject cameraPositionReportObject;
            // A camera rejected in the automatic pass reuses its stored report object, which
            // RejectCameraNode left with Rejected = false; otherwise a new one is built from the
            // visible comparison.
            if (_rejectedCameras.ContainsKey(camera.Id))
                cameraPositionReportObject = _rejectedCameras[camera.Id];
            else {
                cameraPositionReportObject = CreateCameraPositionReportObject(ReferenceComparison);
                RejectCameraNodeWithoutThreshold(camera, ReferenceComparison, cameraPositionReportObject);
            }

            cameraPositionReportObject.Rejected = true;

            // The enumerator is rebuilt from the start because decided cameras drop out of the
            // filter, so the next waiting camera is always the first remaining one.
            ResetSemiAutomaticEnumerator();
            StartSemiAutomaticProcess();
        }

        /// <summary>
        /// Resets the enumerator.
        /// </summary>
        private void ResetSemiAutomaticEnumerator() {
            _enumerator.Dispose();
            _enumerator = Tree.MarkedCameras.Where(camera => !camera.IsRejected && !camera.IsAccepted).GetEnumerator();
        }

        /// <summary>
        /// Handles what happens when the user accepts it's below threshold rejected camera during the semiautomatic comparison.
        /// </summary>
        /// <param name="obj">Not needed.</param>
        private void OnSemiAutomaticAccept(object obj) {
            var camera = (CameraNodeViewModel) SelectedCamera;
            camera.IsAccepted = true;
            camera.IsMarkedToCompare = true;
            // Moving the existing report object keeps the images and times captured during the
            // automatic pass instead of the current view.
            if (_rejectedCameras.ContainsKey(camera.Id)) {
                var reportObject = _rejectedCameras[camera.Id];
                var id = camera.Id;
                AddCameraToCollection(id, reportObject, _acceptedCameras, _rejectedCameras);
            } else {
                AcceptCameraNode(camera, ReferenceComparison);
            }

            ResetSemiAutomaticEnumerator();
            StartSemiAutomaticProcess();
        }

        /// <summary>
        /// Search for the next selected but rejected camera
        /// </summary>
        /// <returns>The first rejected camera node which has not been decided on.</returns>
        private CameraNodeViewModel ShowNextWaitingCameraForEvaluation() {
            while (_enumerator.MoveNext()) {
                var camera = _enumerator.Current;
                if (camera != null) {
                    // Only cameras that failed the threshold and are still undecided are offered;
                    // cameras with no entry in the rejected dictionary are skipped.
                    if (_rejectedCameras.ContainsKey(camera.Id) && !camera.IsRejected) {
                        return _enumerator.Current;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Checks if the reference image is accepted and acts accordingly.
        /// </summary>
        /// <param name="obj">Not needed.</param>
        private void CompareAfterCameraInitialized(ReferenceImageComparisonViewModel obj) {
            // The comparer judges against the threshold it copied at start.
            if (_comparer.IsAccepted()) {
                AcceptCameraNode(ComparedCamera, obj);
            } else {
                RejectCameraNode(ComparedCamera, obj);
            }
            CompareNextCamera();
        }

        /// <summary>
        /// Returns to the previously marked camera.
        /// </summary>
        /// <param name="obj">Not needed.</param>
        private void OnGetBack(object obj) {
            GoToNextCameraManually(_treeProperty.ReverseMarkedCameras);
        }

        /// <summary>
        /// Returns the next node in the camera list based on the actual selected one.
        /// </summary>
        /// <param name="markedCameras">List of all marked cameras.</param>
        /// <returns>The next marked camera node on the tree.</returns>
        private CameraNodeViewModel GetNextCameraManually(IEnumerable<CameraNodeViewModel> markedCameras) {
            if (SelectedCamera != null) {
                // The current camera is forced to stay selected so it acts as the starting point
                // of the search.
                SelectedCamera.IsSelected = true;
            }

            var next = false;
            CameraNodeViewModel first = null;

            foreach (var camera in markedCameras)
            {
                if (camera.IsSelected) {
                    next = true;
                } else {
                    // The first unselected camera is kept as a wrap-around result; without a
                    // current selection it is returned directly.
                    if (!next && first == null) {
                        first = camera;
                        if (SelectedCamera == null) {
                            return first;
                        }
                    }

                    if (next) {
                        return camera;
                    }
                }
            }

            // Returns the first camera when the selected one is last in the list, so stepping
            // wraps around; returns null for an empty list.
            return first;
        }

        #endregion

        #endregion

        #region Manual Comparison

        /// <summary>
        /// Sets the selected camera as rejected.
        /// </summary>
        /// <param name="obj">Not needed.</param>
        private void OnManualCameraRejected(object obj) {
            PrepareSlectedCameraForManuallComparison((cameraNode, comparison) => {
                RejectCameraNodeWithoutThreshold(cameraNode, comparison, CreateCameraPositionReportObject(comparison));
                cameraNode.IsRejected = true;
            }, ReferenceComparison);

            GoToNextCameraManually(_treeProperty.MarkedCameras);
        }

        /// <summary>
        ///     Creates a camera position report object for later generation of the PDF and adds it to the list of rejected cameras.
        /// </summary>
        ///
        /// <param name="cameraNode">The node of which the camera should be rejected.</param>
        /// <param name="referenceImage">The viewmodel which contains the reference image.</param>
        private void RejectCameraNode(CameraNodeViewModel cameraNode, ReferenceImageComparisonViewModel referenceImage) {
            var cameraPositionReportObject = CreateCameraPositionReportObject(referenceImage);
            RejectCameraNodeWithoutThreshold(cameraNode, referenceImage, cameraPositionReportObject);

            // In threshold mode the node stays undecided so the semiautomatic step can still offer
            // it, and the report entry is not yet counted as rejected.
            if (!StopOnThresholdReached)
                cameraNode.IsRejected = true;
            else
                cameraPositionReportObject.Rejected = false;
        }

        /// <summary>
        /// Adds the created camera position report object for an non-accepted camera to a report object collection.
        /// </summary>
        /// <param name="cameraNode">Camera node to be rejected for the report.</param>
        /// <param name="referenceImage">The viewmodel which contains the reference image.</param>
        /// <param name="cameraPositionReportObject">The camera position report to be rejected for the report.</param>
        private void RejectCameraNodeWithoutThreshold(CameraNodeViewModel cameraNode, ReferenceImageComparisonViewModel referenceImage, CameraPositionReportObject cameraPositionReportObject) {
            // DateTime.MinValue stands for live mode, meaning no archive time.
            var archiveTime = referenceImage.IsLiveMode ? DateTime.MinValue : referenceImage.ActualArchiveDateTime;
            // A missing reference image is passed along so the report can tell a missing reference
            // from a real difference.
            cameraPositionReportObject.Reject(referenceImage.ReferenceImage == null, referenceImage.MediaDateTime, archiveTime);
            var id = cameraNode.Id;
            AddCameraToCollection(id, cameraPositionReportObject, _rejectedCameras, _acceptedCameras);
        }

        /// <summary>
        /// Adds or updates the given camera to the given collections.
        /// </summary>
        /// <param name="id">Id of the camera node to be added/updated.</param>
        /// <param name="reportObject">The CameraPositionReport object to be added.</param>
        /// <param name="collectionToAdd">Collection were the camera position object is added/updated.</param>
        /// <param name="referenceCollection">Collection where the camera position report object belongs to.</param>
        private void AddCameraToCollection(long id, CameraPositionReportObject reportObject, Dictionary<long, CameraPositionReportObject> collectionToAdd, Dictionary<long, CameraPositionReportObject> referenceCollection) {
            // A camera lives in only one of the two dictionaries; moving it keeps the latest
            // decision and drops the older one.
            if (referenceCollection.ContainsKey(id)) {
                referenceCollection.Remove(id);
            }

            if (collectionToAdd.ContainsKey(id)) {
                collectionToAdd[id] = reportObject;
            } else {
                collectionToAdd.Add(id, reportObject);
            }
        }

        /// <summary>
        /// Selects the camera which should be compared.
        /// </summary>
        /// <param name="action"><see cref="Action{T1,T2}"/> for rejecting or accepting.</param>
        /// <param name="comparison">Comparison to be validated.</param>
        private void PrepareSlectedCameraForManuallComparison(Action<CameraNodeViewModel, ManualReferenceComparisonViewModel> action, ManualReferenceComparisonViewModel comparison) {
            if (SelectedCamera != null) {
                // Selection is set again so a camera deselected through DeselectCamera is still
                // the starting point for GoToNextCameraManually.
                SelectedCamera.IsSelected = true;
                var camera = ((CameraNodeViewModel) SelectedCamera);
                camera.IsMarkedToCompare = true;
                action(camera, comparison);
            }
        }

        /// <summary>
        /// Accepts the camera with the current time or the desired archive time depending on the
        /// current view.
        /// This method is called when the accept button on the ui is clicked and semiautomatic is not stopping
        /// after threshold.
        /// </summary>
        /// <param name="obj">Not needed.</param>
        private void OnManualCameraAccepted(object obj) {
            PrepareSlectedCameraForManuallComparison(AcceptCameraNode, ReferenceComparison);

            GoToNextCameraManually(_treeProperty.MarkedCameras);
        }

        /// <summary>
        ///     Creates a camera position report object for later generation of the PDF and adds it to the list of accepted cameras.
        /// </summary>
        /// <param name="cameraNode">The node of which the camera should be accepted.</param>
        /// <param name="referenceImage">The viewmodel which contains the reference image.</param>
        private void AcceptCameraNode(CameraNodeViewModel cameraNode, ReferenceImageComparisonViewModel referenceImage) {
            cameraNode.IsAccepted = true;
            var cameraPositionReportObject = CreateCameraPositionReportObject(referenceImage);
            var archiveTime = referenceImage.IsLiveMode ? DateTime.MinValue : referenceImage.ActualArchiveDateTime;
            cameraPositionReportObject.Accept(referenceImage.MediaDateTime, archiveTime);
            var id = cameraNode.Id;
            AddCameraToCollection(id, cameraPositionReportObject, _acceptedCameras, _rejectedCameras);
        }

        /// <summary>
        /// Creates a camera position object with the data validated by a manual comparison.
        /// </summary>
        /// <param name="referenceImage">Viewmodel containing the reference image and the difference view.</param>
        /// <returns>An camera position report object containing all needed data from an manual comparison.</returns>
        private CameraPositionReportObject CreateCameraPositionReportObject(ReferenceImageComparisonViewModel referenceImage) {
            // Integer division drops the fraction, for example 12 750 milli percent becomes 12
            // percent.
            const int thouzandMilliPercents = 1000;
            // The cast assumes the comparison was initialized with a video source entity.
            var cameraPositionReportObject =
                new CameraPositionReportObject((VideoSourceEntity) referenceImage.GetCameraHeavyweightEntity());
            cameraPositionReportObject.AddViews(referenceImage);
            cameraPositionReportObject.Threshold = referenceImage.ThresholdSliderMilliPercent / thouzandMilliPercents;
            cameraPositionReportObject.Difference = referenceImage.DiffCountMilliPercent / thouzandMilliPercents;
            return cameraPositionReportObject;
        }

        /// <summary>
        /// Turns to the next wanted camera in the desired enumrator.
        /// </summary>
        /// <param name="cameras">Enumrable with all cameras for turning through.</param>
        private void GoToNextCameraManually(IEnumerable<CameraNodeViewModel> cameras) {
            var camera = GetNextCameraManually(cameras);
            if (camera != null) {
                camera.IsSelected = true;
            }
        }

        #endregion

        /// <summary>
        ///     Sets the viewmodel camera to deselected.
        /// </summary>
        /// <param name="obj">Not needed.</param>
        private void OnCameraDeselected(object obj) {
            // Only the selection flag on the node is cleared; SelectedCamera keeps its value
            // because its setter ignores null.
            if (_selectedCameraProperty != null)
                _selectedCameraProperty.IsSelected = false;
        }

        #endregion

        #region INotifyPropertyChanged-Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null) {
            // Equals handles null on both sides; an equal value raises no change notification.
            if (Equals(storage, value)) {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);

            return true;
        }

        #endregion
    }
}
