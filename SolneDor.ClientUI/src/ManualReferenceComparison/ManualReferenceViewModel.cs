/*
 * Drives comparison of cameras against their reference images, manually and automatically, and
 * records each result as a CameraPositionReportObject in either an accepted or a rejected
 * dictionary keyed by camera Id. In manual mode the user picks a camera, which loads it into
 * ReferenceComparison, then accepts or rejects it and moves on through the marked cameras. An
 * automatic run walks the marked cameras with a separate comparer whose CameraInitialized event
 * decides each camera and then triggers the next. When the run ends, the print report opens,
 * unless StopOnThresholdReached is set. In that case the Accept and Reject commands are swapped
 * for semi-automatic handlers, so the user can decide each camera that failed the threshold.
 * Archive mode, archive time and the last selected camera are read from the client configuration
 * at construction and written back by CleanUp.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ClientUI.Extensions;
using SolneDor.ClientUI.TreeHelper;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;

namespace SolneDor.ClientUI.ManualReferenceComparison
{
    public class ManualReferenceViewModel : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// AddCameraToCollection keeps any camera Id in at most one of acceptedCameras and
        /// rejectedCameras.
        /// </summary>
        private readonly Dictionary<long, CameraPositionReportObject> acceptedCameras;
        private readonly Guid installationGuid;
        /// <summary>
        /// During an automatic run with StopOnThresholdReached, holds cameras that failed the
        /// threshold but whose node was not flagged rejected; these are the cameras later offered
        /// for a semi-automatic decision.
        /// </summary>
        private readonly Dictionary<long, CameraPositionReportObject> rejectedCameras;
        private readonly ManualReferenceTreeViewModel treeProperty;
        /// <summary>
        /// Exists only during an automatic run; it is kept apart from ReferenceComparison so the
        /// interactive view is not driven by the run, and it is null at all other times.
        /// </summary>
        private ManualReferenceComparisonViewModel comparer;
        private int differenceThresholdProperty;
        /// <summary>
        /// Shared cursor: over MarkedCameras during an automatic run, and over marked cameras that
        /// are neither accepted nor rejected during the semi-automatic phase, where it is rebuilt
        /// after every decision.
        /// </summary>
        private IEnumerator<CameraNodeViewModel> enumerator;
        private bool noComparisonRunningProperty;
        private BaseNodeViewModel selectedCameraProperty;
        private bool stopOnThresholdReachedProperty;

        #endregion

        #region Properties

        /// <summary>
        /// False from the start of an automatic run until its enumerator is exhausted.
        /// </summary>
        public bool NoComparisonRunning
        {
            get { return noComparisonRunningProperty; }
            set { SetProperty(ref noComparisonRunningProperty, value); }
        }

        /// <summary>
        /// The camera the comparer is currently initializing; CompareAfterCameraInitialized reads
        /// it when the event arrives.
        /// </summary>
        public CameraNodeViewModel ComparedCamera { get; set; }

        /// <summary>
        /// When true, cameras that fail the threshold in an automatic run are not flagged rejected
        /// but are held for the user to decide.
        /// </summary>
        public bool StopOnThresholdReached
        {
            get { return stopOnThresholdReachedProperty; }
            set { SetProperty(ref stopOnThresholdReachedProperty, value); }
        }

        public ManualReferenceTreeViewModel Tree
        {
            get { return treeProperty; }
        }

        public ICommand DeselectCamera { get; private set; }
        public ICommand StartAutomaticComparison { get; private set; }
        /// <summary>
        /// AcceptCamera and RejectCamera are reassigned during the semi-automatic phase; their
        /// setters do not notify, so PropertyChanged is raised by hand after each swap.
        /// </summary>
        public ICommand AcceptCamera { get; private set; }
        public ICommand OpenPrintDialogCommand { get; private set; }
        public ICommand RejectCamera { get; private set; }
        public ICommand GetPreviousMarkedCamera { get; private set; }

        /// <summary>
        /// Gets or sets the selected camera.
        /// </summary>
        public BaseNodeViewModel SelectedCamera
        {
            get { return selectedCameraProperty; }
            set
            {
                // Values that are not camera nodes, null included, return before anything is
                // stored, so the previous selection is kept.
                var camera = value as CameraNodeViewModel;
                if (camera == null)
                {
                    return;
                }

                if (SetProperty(ref selectedCameraProperty, value))
                {
                    // The heavyweight entity is loaded only when the selection really changed; on
                    // an error the new selection stays stored but ReferenceComparison is not
                    // re-initialized.
                    var result = EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(camera.Entity.ID);
                    if (result.Result != SolneDor.Base.Error.OK)
                    {
                        return;
                    }

                    var videoSourceEntity = result.ReturnValue;
                    ReferenceComparison.InitializeCamera(videoSourceEntity, null);
                }
            }
        }

        public IEntityAgent EntityAgent { get; set; }

        /// <summary>
        /// Gets or sets the reference comparison.
        /// </summary>
        public ManualReferenceComparisonViewModel ReferenceComparison { get; set; }

        public int DifferenceThreshold
        {
            get { return differenceThresholdProperty; }
            set
            {
                // Forwarded to the interactive comparison only on a real change;
                // InitializeComparer copies the same value into the automatic comparer.
                if (SetProperty(ref differenceThresholdProperty, value))
                {
                    ReferenceComparison.ThresholdSliderMilliPercent = value;
                }
            }
        }

        /// <summary>
        /// Exposes OnCleanUp as a delegate for the owner to run when the view closes.
        /// </summary>
        public Action CleanUp { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// ReferenceComparison and Tree must exist before LoadClientConfig runs, because it writes
        /// archive settings into the comparison and selects a camera from the tree.
        /// </summary>
        public ManualReferenceViewModel(Guid installationID)
        {
            this.installationGuid = installationID;

            this.treeProperty = new ManualReferenceTreeViewModel(installationID);
            this.DeselectCamera = new RelayCommand(this.OnCameraDeselected);
            this.StartAutomaticComparison = new RelayCommand(this.OnAutomaticComparison);
            this.OpenPrintDialogCommand = new RelayCommand(this.OnPrintOpen);
            this.AcceptCamera = new RelayCommand(this.OnManualCameraAccepted);
            this.RejectCamera = new RelayCommand(this.OnManualCameraRejected);
            this.GetPreviousMarkedCamera = new RelayCommand(this.OnGetBack);

            this.rejectedCameras = new Dictionary<long, CameraPositionReportObject>();
            this.acceptedCameras = new Dictionary<long, CameraPositionReportObject>();

            this.NoComparisonRunning = true;
            this.EntityAgent = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent;
            this.ReferenceComparison = new ManualReferenceComparisonViewModel(installationID);
            this.CleanUp = this.OnCleanUp;

            LoadClientConfig();
        }

        #endregion

        #region public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Methods

        private void LoadClientConfig()
        {
            var config = ConfigurationManager.Conf;

            // Only when archive mode is the stored default is the comparison switched out of live
            // mode and moved to the stored archive time; otherwise its mode is left as
            // constructed.
            if (config.ManualReferanceImageComparisonArchiveIsDefault)
            {
                this.ReferenceComparison.IsLiveMode = !config.ManualReferanceImageComparisonArchiveIsDefault; // default is archive mode
                this.ReferenceComparison.DesiredArchiveDateTime = config.ManualReferanceImageCpomparisonDateTimeForArchive;
                this.ReferenceComparison.JumpToDesiredArchiveDateTime();
            }

            // SingleOrDefault yields null when no camera has the saved Id and throws if more than
            // one does.
            var camera = this.Tree.CameraList.SingleOrDefault(camera1 => camera1.Id == ConfigurationManager.Conf.ManualReferenceImageComparisonLastSelectedCam);
            if (camera != null)
            {
                camera.IsSelected = true;
            }
        }

        private void SaveArchiveOptionsToClientConfig()
        {
            var config = ConfigurationManager.Conf;
            // Mirrors LoadClientConfig; the last camera is written only when a selection exists,
            // so an earlier stored value otherwise survives.
            config.ManualReferanceImageComparisonArchiveIsDefault = !this.ReferenceComparison.IsLiveMode; // default is archive mode
            config.ManualReferanceImageCpomparisonDateTimeForArchive = this.ReferenceComparison.DesiredArchiveDateTime;
            if (this.SelectedCamera != null)
            {
                config.ManualReferenceImageComparisonLastSelectedCam = this.SelectedCamera.Id;
            }
        }

        /// <summary>
        /// The handler is detached before the comparer is disposed so a pending CameraInitialized
        /// cannot reach this view model; the tree is saved before it is disposed.
        /// </summary>
        private void OnCleanUp()
        {
            this.SaveArchiveOptionsToClientConfig();
            if (this.comparer != null)
            {
                this.comparer.CameraInitialized -= this.CompareAfterCameraInitialized;
                this.comparer.Dispose();
                this.comparer = null;
            }
            this.Tree.Save();
            this.Tree.Dispose();
            this.EntityAgent.Dispose();
            this.ReferenceComparison.Dispose();
        }

        private void OnPrintOpen(object obj)
        {
            this.FinishReport();
        }

        private void FinishReport()
        {
            // Runs on the UI dispatcher, and Invoke blocks until the modal print dialog returns.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // new Datasource, because the cameras could be unmarked when accepted or rejected
                var REjectedCameras = this.Tree.MarkedCameras.Where(camera => this.rejectedCameras.ContainsKey(camera.Id)).Select(camera => this.rejectedCameras[camera.Id]);
                // Only cameras still marked appear in the report, rejected ones first and accepted
                // ones after; a camera rejected and then unmarked is left out even though its
                // entry remains in the dictionary.
                var AcceptedCameras = this.Tree.MarkedCameras.Where(camera => this.acceptedCameras.ContainsKey(camera.Id)).Select(camera => this.acceptedCameras[camera.Id]);
                var reports = new List<CameraPositionReportObject>(REjectedCameras);
                reports.AddRange(AcceptedCameras);
                var vm = new ManualReferencePrintReportViewModel(reports);
                var printView = new ICPAPrintReport { DataContext = vm, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                VmsDialogs.ShowDialog(printView);
            });
        }

        /// <summary>
        /// The enumerator and the subscribed comparer must both be ready before the first
        /// CompareNextCamera, or the first CameraInitialized would be missed.
        /// </summary>
        private void OnAutomaticComparison(object obj)
        {
            this.NoComparisonRunning = false;
            this.enumerator = this.Tree.MarkedCameras.GetEnumerator();

            this.InitializeComparer();
            this.CompareNextCamera();
        }

        private void InitializeComparer()
        {
            this.comparer = new ManualReferenceComparisonViewModel(this.installationGuid);
            // The run uses the same threshold and live or archive mode as the interactive
            // comparison.
            this.comparer.ThresholdSliderMilliPercent = this.DifferenceThreshold;
            this.comparer.IsLiveMode = this.ReferenceComparison.IsLiveMode;
            this.comparer.CameraInitialized += this.CompareAfterCameraInitialized;
        }

        private void CompareNextCamera()
        {
            // Forms a loop through the event: CompareNextCamera starts initialization,
            // CameraInitialized calls CompareAfterCameraInitialized, which records a result and
            // calls CompareNextCamera again.
            if (this.enumerator.MoveNext())
            {
                this.ComparedCamera = this.enumerator.Current;
                if (this.ComparedCamera != null)
                {
                    this.comparer.InitializeCamera(this.ComparedCamera.Entity);
                }
            }
            else
            {
                // End of the run: the comparer and enumerator are released before choosing between
                // the report and the semi-automatic phase.
                this.NoComparisonRunning = true;
                this.comparer.CameraInitialized -= this.CompareAfterCameraInitialized;
                this.enumerator.Dispose();
                this.comparer.Dispose();
                this.comparer = null;
                if (this.stopOnThresholdReachedProperty)
                {
                    if (this.SelectedCamera != null)
                    {
                        this.SelectedCamera.IsSelected = false;
                        this.SelectedCamera = null;
                    }

                    // Cameras already flagged accepted or rejected are skipped; of those left,
                    // ShowNextWaitingCameraForEvaluation offers only the ones held back in
                    // rejectedCameras.
                    this.enumerator = this.Tree.MarkedCameras.Where(camera => !camera.IsRejected && !camera.IsAccepted).GetEnumerator();
                    this.AcceptCamera = new RelayCommand(this.OnSemiAutomaticAccept);
                    this.RejectCamera = new RelayCommand(this.OnSemiAutomaticReject);
                    this.OnPropertyChanged("AcceptCamera");
                    this.OnPropertyChanged("RejectCamera");
                    this.StartSemiAutomaticProcess();
                }
                else
                {
                    this.FinishReport();
                }
            }
        }

        /// <summary>
        /// Selects the next camera awaiting a decision; when none remain, the report opens and the
        /// manual Accept and Reject commands are restored.
        /// </summary>
        private void StartSemiAutomaticProcess()
        {
            var next = this.ShowNextWaitingCameraForEvaluation();
            if (next != null)
            {
                next.IsSelected = true;
            }
            else
            {
                this.FinishReport();
                this.AcceptCamera = new RelayCommand(this.OnManualCameraAccepted);
                this.RejectCamera = new RelayCommand(this.OnManualCameraRejected);
                this.OnPropertyChanged("AcceptCamera");
                this.OnPropertyChanged("RejectCamera");
            }
        }

        private void OnSemiAutomaticReject(object obj)
        {
            // Reuses the report object from the automatic run if there is one, so its measured
            // difference is kept; otherwise a new one is built from the interactive comparison.
            var statedCamera = (CameraNodeViewModel) this.SelectedCamera;
            statedCamera.IsRejected = true;
            statedCamera.IsMarkedToCompare = true;
            CameraPositionReportObject rejectedCameraPosition;
            if (this.rejectedCameras.ContainsKey(statedCamera.Id))
            {
                rejectedCameraPosition = this.rejectedCameras[statedCamera.Id];
            }
            else
            {
                rejectedCameraPosition = this.CreateCameraPositionReportObject(this.ReferenceComparison);
                this.RejectCameraNodeWithoutThreshold(statedCamera, this.ReferenceComparison, rejectedCameraPosition);
            }

            // Overrides the Rejected = false that RejectCameraNode set while
            // StopOnThresholdReached was active.
            rejectedCameraPosition.Rejected = true;
            this.ResetSemiAutomaticEnumerator();
            this.StartSemiAutomaticProcess();
        }

        /// <summary>
        /// The filtered enumerator is created anew from the start, so the camera just flagged drops
        /// out and the search begins again at the first remaining camera.
        /// </summary>
        private void ResetSemiAutomaticEnumerator()
        {
            this.enumerator.Dispose();
            this.enumerator = this.Tree.MarkedCameras.Where(camera => !camera.IsRejected && !camera.IsAccepted).GetEnumerator();
        }

        private void OnSemiAutomaticAccept(object obj)
        {
            var statedCamera = (CameraNodeViewModel) this.SelectedCamera;
            statedCamera.IsAccepted = true;
            statedCamera.IsMarkedToCompare = true;

            // A camera held back by the automatic run has its existing report object moved from
            // rejected to accepted as it stands; only cameras with no such entry get a fresh
            // accepted report.
            if (this.rejectedCameras.ContainsKey(statedCamera.Id))
            {
                var position = this.rejectedCameras[statedCamera.Id];
                long id = statedCamera.Id;
                this.AddCameraToCollection(id, position, this.acceptedCameras, this.rejectedCameras);
            }
            else
            {
                this.AcceptCameraNode(statedCamera, this.ReferenceComparison);
            }
            this.ResetSemiAutomaticEnumerator();
            this.StartSemiAutomaticProcess();
        }

        private CameraNodeViewModel ShowNextWaitingCameraForEvaluation()
        {
            // Returns only cameras in rejectedCameras whose node is not flagged rejected, that is,
            // threshold failures held back by StopOnThresholdReached.
            while (this.enumerator.MoveNext())
            {
                var currentCamera = this.enumerator.Current;
                if (currentCamera != null && this.rejectedCameras.ContainsKey(currentCamera.Id) && !currentCamera.IsRejected)
                {
                    return this.enumerator.Current;
                }
            }

            return null;
        }

        private void CompareAfterCameraInitialized(ReferenceImageComparisonViewModel obj)
        {
            // obj is the comparison that has just been initialized; the report object is built
            // from it, while the decision comes from comparer.IsAccepted.
            if (this.comparer.IsAccepted())
            {
                this.AcceptCameraNode(this.ComparedCamera, obj);
            }
            else
            {
                this.RejectCameraNode(this.ComparedCamera, obj);
            }

            this.CompareNextCamera();
        }

        private void OnGetBack(object obj)
        {
            // Uses the same search as moving forward, but over the reversed marked list, so the
            // camera it finds is the previous one.
            this.GoToNextCameraManually(treeProperty.ReverseMarkedCameras);
        }

        /// <summary>
        /// Returns the first unselected camera after the selected one, or wraps to the first
        /// unselected camera before it. Example: marked A, B, C with B selected; A is remembered, B
        /// sets passedSelectedCamera, C is returned; with order A, C, B the loop ends and A is
        /// returned.
        /// </summary>
        private CameraNodeViewModel GetNextCameraManually(IEnumerable<CameraNodeViewModel> markedCameras)
        {
            if (this.SelectedCamera != null)
            {
                // Re-asserting IsSelected lets the loop recognise the current camera by its flag.
                this.SelectedCamera.IsSelected = true;
            }

            bool passedSelectedCamera = false;
            CameraNodeViewModel lastMarkedCamera = null;
            foreach (var camera in markedCameras)
            {
                if (camera.IsSelected)
                {
                    passedSelectedCamera = true;
                }
                else
                {
                    if (!passedSelectedCamera && lastMarkedCamera == null)
                    {
                        lastMarkedCamera = camera;
                        if (this.SelectedCamera == null) // if no camera selected, results in selected first camera
                        {
                            return lastMarkedCamera;
                        }
                    }

                    if (passedSelectedCamera)
                    {
                        return camera;
                    }
                }
            }

            return lastMarkedCamera;
        }

        private void OnManualCameraRejected(object obj)
        {
            // Manual rejection skips the threshold: the report comes straight from the interactive
            // comparison and the node is flagged rejected.
            this.PrepareSlectedCameraForManuallComparison((cameraNode, comparison) =>
            {
                this.RejectCameraNodeWithoutThreshold(cameraNode, comparison, this.CreateCameraPositionReportObject(comparison));
                cameraNode.IsRejected = true;
            }, this.ReferenceComparison);

            this.GoToNextCameraManually(treeProperty.MarkedCameras);
        }

        private void RejectCameraNode(
            CameraNodeViewModel cameraNode, ReferenceImageComparisonViewModel referenceImage)
        {
            // Used by the automatic run. With StopOnThresholdReached the report is recorded but
            // marked not rejected and the node is left unflagged, so the semi-automatic phase
            // picks it up; otherwise the node is flagged rejected.
            CameraPositionReportObject cameraPositionReportObject = this.CreateCameraPositionReportObject(referenceImage);
            this.RejectCameraNodeWithoutThreshold(cameraNode, referenceImage, cameraPositionReportObject);
            if (this.StopOnThresholdReached)
            {
                cameraPositionReportObject.Rejected = false;
            }
            else
            {
                cameraNode.IsRejected = true;
            }
        }

        private void RejectCameraNodeWithoutThreshold(CameraNodeViewModel cameraNode, ReferenceImageComparisonViewModel referenceImage, CameraPositionReportObject cameraPositionReportObject)
        {
            // In live mode there is no archive time, so DateTime.MinValue is recorded; the first
            // Reject argument tells whether the reference image is missing.
            DateTime actualArchiveTime = referenceImage.IsLiveMode ? DateTime.MinValue : referenceImage.ActualArchiveDateTime;
            cameraPositionReportObject.Reject(referenceImage.ReferenceImage == null, referenceImage.MediaDateTime, actualArchiveTime);
            long id = cameraNode.Id;
            this.AddCameraToCollection(id, cameraPositionReportObject, this.rejectedCameras, this.acceptedCameras);
        }

        private void AddCameraToCollection(
            long id, CameraPositionReportObject reportObject, Dictionary<long, CameraPositionReportObject> collectionToAdd, Dictionary<long, CameraPositionReportObject> referenceCollection)
        {
            // Moves an Id between the two dictionaries. Example: id 7 in rejected, accepted now:
            // it is removed from rejected, then added to accepted or overwrites an existing entry
            // there.
            if (referenceCollection.ContainsKey(id))
            {
                referenceCollection.Remove(id);
            }

            if (collectionToAdd.ContainsKey(id))
            {
                collectionToAdd[id] = reportObject;
            }
            else
            {
                collectionToAdd.Add(id, reportObject);
            }
        }

        private void PrepareSlectedCameraForManuallComparison(
                                                    Action<CameraNodeViewModel, ManualReferenceComparisonViewModel> action, ManualReferenceComparisonViewModel comparison)
        {
            // Without a selection the action never runs and nothing is recorded, although
            // GoToNextCameraManually still selects the first marked camera.
            if (this.SelectedCamera != null)
            {
                this.SelectedCamera.IsSelected = true;
                var statedCamera = (CameraNodeViewModel) this.SelectedCamera;
                statedCamera.IsMarkedToCompare = true;
                action.Invoke(statedCamera, comparison);
            }
        }

        private void OnManualCameraAccepted(object obj)
        {
            // AcceptCameraNode is passed directly; ManualReferenceComparisonViewModel is used as
            // the ReferenceImageComparisonViewModel that it takes.
            this.PrepareSlectedCameraForManuallComparison(this.AcceptCameraNode, this.ReferenceComparison);

            this.GoToNextCameraManually(treeProperty.MarkedCameras);
        }

        private void AcceptCameraNode(
                                        CameraNodeViewModel cameraNode, ReferenceImageComparisonViewModel referenceImage)
        {
            // Flags the node, records an accepted report with the media time and archive time, and
            // moves the Id into acceptedCameras.
            cameraNode.IsAccepted = true;

            CameraPositionReportObject cameraPositionReportObject = this.CreateCameraPositionReportObject(referenceImage);

            DateTime actualArchiveTime = referenceImage.IsLiveMode ? DateTime.MinValue : referenceImage.ActualArchiveDateTime;
            cameraPositionReportObject.Accept(referenceImage.MediaDateTime, actualArchiveTime);

            long id = cameraNode.Id;
            this.AddCameraToCollection(id, cameraPositionReportObject, this.acceptedCameras, this.rejectedCameras);
        }

        private CameraPositionReportObject CreateCameraPositionReportObject(ReferenceImageComparisonViewModel referenceImage)
        {
            // The slider and difference values are in milli-percent and are divided by 1000 to get
            // percent, e.g. 25000 gives 25.
            int millipercentage = 1000;
            var reportObject = new CameraPositionReportObject((VideoSourceEntity) referenceImage.GetCameraHeavyweightEntity());
            reportObject.AddViews(referenceImage);
            reportObject.Threshold = referenceImage.ThresholdSliderMilliPercent / millipercentage;
            reportObject.Difference = referenceImage.DiffCountMilliPercent / millipercentage;
            return reportObject;
        }

        private void GoToNextCameraManually(IEnumerable<CameraNodeViewModel> cameras)
        {
            var next = this.GetNextCameraManually(cameras);
            // When no other camera qualifies, the current selection is left unchanged.
            if (next != null)
            {
                next.IsSelected = true;
            }
        }

        private void OnCameraDeselected(object obj)
        {
            // Only the node's flag is cleared; selectedCameraProperty still refers to the camera.
            if (this.selectedCameraProperty != null)
            {
                this.selectedCameraProperty.IsSelected = false;
            }
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local means an unsubscribe between the null check and the
            // call cannot cause a null invocation.
            var handler = this.PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Sets the property.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Returning false on equal values lets SelectedCamera and DifferenceThreshold run
            // their side effects only on real changes; CallerMemberName supplies the calling
            // property's name.
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        #endregion
    }
}
