/*
 * Runs the prepared copy list on a BackgroundWorker while a wait view shows how many cameras have
 * been processed. Once started, the worker loads the source device tree once. For each camera in
 * turn it copies the device through AddHardwareHelper, optionally checks its parameters, and
 * stores it. Parameter check failures are put to the user in a dialog marshalled to the UI thread,
 * and the user's choice can skip later checks. Any other error ends the run, and the completion
 * handler shows _lastError and closes the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.Hardware;
using DeviceEntity = SolneDor.BusinessLogic.HeavyweightEntities.DeviceEntity;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The ViewModel for the <see cref="HardwareCopyWizardWaitView" />
    /// </summary>
    public class HardwareCopyWizardWaitViewModel : DependencyObject
    {
        #region Constant Fields

        private static readonly ILogger Log =
            LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static readonly DependencyProperty IsCheckDeviceSettingsEnabledProperty =
            DependencyProperty.Register(nameof(IsCheckDeviceSettingsEnabled), typeof(bool),
                typeof(HardwareCopyWizardWaitViewModel));

        /// <summary>
        /// Total number of cameras to copy, fixed in the constructor.
        /// </summary>
        public static readonly DependencyProperty NumberOfCopiedCamerasProperty = DependencyProperty.Register(nameof(NumberOfCopiedCameras),
            typeof(int), typeof(HardwareCopyWizardWaitViewModel));

        /// <summary>
        /// Counts progress reports and is bound for display next to the total.
        /// </summary>
        public static readonly DependencyProperty ActualNumberOfCopiedCamerasProperty = DependencyProperty.Register(
                nameof(ActualNumberOfCopiedCameras), typeof(int),
                typeof(HardwareCopyWizardWaitViewModel));

        #endregion Constant Fields

        #region Fields

        /// <summary>
        /// Owner for the error dialog and closed on completion; when it is null, the main window
        /// owns the dialog instead.
        /// </summary>
        public HardwareCopyWizardWaitView View;
        /// <summary>
        /// Written on the worker thread and read by the completion handler on the UI thread. It
        /// holds the result of the last step that ran.
        /// </summary>
        private Error _lastError = Error.OK;

        private AddHardwareHelper _hardwareHelper;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Attaches the worker handlers and enables progress and cancellation; the worker is not
        /// started here.
        /// </summary>
        public HardwareCopyWizardWaitViewModel(List<CopyDeviceInfo> info)
        {
            _hardwareHelper = new AddHardwareHelper();
            Worker.ProgressChanged += WorkerProgressChanged;
            Worker.RunWorkerCompleted += WorkerRunWorkerCompleted;
            Worker.DoWork += WorkerDoWork;
            Worker.WorkerReportsProgress = true;
            Worker.WorkerSupportsCancellation = true;
            Cameras.AddRange(info);
            NumberOfCopiedCameras = info.Count;
            ActualNumberOfCopiedCameras = 0;

            CancelCommand = new RelayCommand(param => { OnCancel(); });
        }

        #endregion Constructors

        #region Properties

        public bool IsCheckDeviceSettingsEnabled
        {
            get
            {
                // WorkerDoWork reads this from the background thread, so both accessors marshal to
                // the dispatcher instead of touching the dependency property off-thread.
                if (!CheckAccess())
                {
                    return Dispatcher.Invoke(() => IsCheckDeviceSettingsEnabled);
                }

                return (bool) GetValue(IsCheckDeviceSettingsEnabledProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.Invoke(() => IsCheckDeviceSettingsEnabled = value);
                    return;
                }

                SetValue(IsCheckDeviceSettingsEnabledProperty, value);
            }
        }

        public int NumberOfCopiedCameras
        {
            get { return (int) GetValue(NumberOfCopiedCamerasProperty); }
            set { SetValue(NumberOfCopiedCamerasProperty, value); }
        }

        public int ActualNumberOfCopiedCameras
        {
            get { return (int) GetValue(ActualNumberOfCopiedCamerasProperty); }
            set { SetValue(ActualNumberOfCopiedCamerasProperty, value); }
        }

        #endregion Properties

        #region Worker

        private void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            _lastError = Error.OK;
            // Starts from the dialog setting. The "don't check following" box in
            // ShowCheckDeviceError can switch it on for the rest of the run.
            bool skipFutureDeviceChecks = !IsCheckDeviceSettingsEnabled;
            int progress = 0;

            var installation =
                InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID);
            if (installation == null)
            {
                _lastError = Error.Unknown;
                return;
            }

            // Every entry in Cameras is copied from the same source, so the tree of the first
            // entry's OriginalDeviceID, two levels deep, is fetched once and used for all of them.
            // This needs a non-empty list.
            var deviceIDs = installation.EntityAgent.GetHeavyweightEntitiesAsTree(Cameras[0].OriginalDeviceID, null, 2);

            if (deviceIDs == null)
            {
                _lastError = Error.Unknown;
                return;
            }

            if (deviceIDs.Result != Error.OK)
            {
                _lastError = deviceIDs.Result;
                return;
            }

            foreach (var camera in Cameras)
            {
                // Cancellation is checked only between cameras, so a camera already being copied
                // is finished first. _lastError keeps its last value, which is OK after a
                // successful store.
                if (Worker.CancellationPending)
                {
                    return;
                }

                // One report per camera before its copy starts. The handler only counts the calls,
                // so the value passed is not shown.
                Worker.ReportProgress(progress);
                progress++;

                DeviceEntity createdCopiedDevice = null;
                IEnumerable<TreeLocation> oldTreeLocationPath;
                _lastError = _hardwareHelper.CopyDevice(camera, deviceIDs.ReturnValue, out createdCopiedDevice, out oldTreeLocationPath);
                if (_lastError != Error.OK)
                {
                    return;
                }

                // If the helper returns no device or no tree path, nothing is checked or stored,
                // and the loop goes on to the next camera.
                if (createdCopiedDevice != null && oldTreeLocationPath != null)
                {
                    bool createDevice = true;
                    if (!skipFutureDeviceChecks)
                    {
                        Log.Debug("CreateDeviceCallback", "Executing CheckDeviceInfos for " + createdCopiedDevice);

                        var checkDeviceMethodResult = _hardwareHelper.CheckDeviceInfos(createdCopiedDevice);

                        // Result not OK means the check could not run and the user is told the
                        // device management is unreachable. A non-OK ReturnValue means the check
                        // ran and found a device error. In both cases the user can continue or
                        // cancel.
                        if (checkDeviceMethodResult.Result != Error.OK)
                        {
                            // The error stays in _lastError unless a later copy or store
                            // overwrites it.
                            _lastError = checkDeviceMethodResult.Result;
                             var answerDecision = ShowCheckDeviceError(createdCopiedDevice, skipFutureDeviceChecks, Resource1.AddHardwareErrorDmNotReachable);
                             skipFutureDeviceChecks = answerDecision.Item2;

                             if (answerDecision.Item1.Equals(VmsDialogResult.Cancel))
                             {
                                 Log.Warn("CreateDeviceCallback",
                                     @"DM for consistency check not reachable. Ceation canceled by user! Error: " +
                                     checkDeviceMethodResult.Result);
                                 // Cancel drops only this device; the loop continues with the next
                                 // camera.
                                 createDevice = false;
                             }
                             else
                             {
                                 Log.Warn("CreateDeviceCallback", @"DM for consistency check not reachable. Device " +
                                                                  createdCopiedDevice +
                                                                  " created although parameter check has been skipped! Error: " +
                                                                  checkDeviceMethodResult.Result);
                             }
                        }
                        else if (checkDeviceMethodResult.ReturnValue != Error.OK)
                        {
                            var answerDecision = ShowCheckDeviceError(createdCopiedDevice, skipFutureDeviceChecks, checkDeviceMethodResult.ReturnValue + "");
                            skipFutureDeviceChecks = answerDecision.Item2;
                            if (answerDecision.Item1.Equals(VmsDialogResult.Cancel))
                            {
                                Log.Warn("WorkerDoWork", @"Device parameter check failed. Ceation canceled by user! Error: " +
                                                         checkDeviceMethodResult.ReturnValue);
                                createDevice = false;
                            }
                            else
                            {
                                Log.Warn("WorkerDoWork", @"New device " + createdCopiedDevice +
                                                         @" created although parameter check has been failed! Error: " +
                                                         checkDeviceMethodResult.ReturnValue);
                            }
                        }
                        else
                        {
                            Log.Info("WorkerDoWork", "Parameters for new device " + createdCopiedDevice + " sucessfully checked!");
                        }
                    }
                    else
                    {
                        Log.Warn("WorkerDoWork", "Parameters for new device " + createdCopiedDevice + " not checked!");
                    }

                    if (createDevice)
                    {
                        // Store failures end the run and are reported by WorkerRunWorkerCompleted.
                        _lastError = _hardwareHelper.StoreDevice(createdCopiedDevice, oldTreeLocationPath);
                        if (_lastError != Error.OK)
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks whether to create the device after a failed check. Item1 is the dialog answer and
        /// Item2 is the "don't check following" state. Calls from the worker thread re-enter this
        /// method through the dispatcher. Without a dispatcher, no dialog appears, and the result
        /// is Ok with the flag unchanged.
        /// </summary>
        public Tuple<VmsDialogResult, bool> ShowCheckDeviceError(DeviceEntity deviceEntity, bool skipFutureDeviceChecks, string errorMessage)
        {
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                return
                    (Tuple<VmsDialogResult, bool>)
                        Dispatcher.Invoke(new Func<DeviceEntity, bool, string, Tuple<VmsDialogResult, bool>>(ShowCheckDeviceError),
                            deviceEntity, skipFutureDeviceChecks, errorMessage);
            }

            var inUiThreadAlready = (Dispatcher != null && Dispatcher.CheckAccess());
            VmsDialogResult answerDecision = VmsDialogResult.Ok;
            if (inUiThreadAlready)
            {
                answerDecision =
                    VmsDialogs.ShowQuestion(null, string.Format(Resource1.AddHardwareCheckDeviceParamsFailed, deviceEntity.Name),
                        string.Format(Resource1.AddHardwareCheckDeviceParamsErrorQuestion, errorMessage),
                        false, VmsDialogImage.Question, Resource1.HardwareCopyWizardDontCheckFollowingParameters,
                        ref skipFutureDeviceChecks);
            }

            return new Tuple<VmsDialogResult, bool>(answerDecision, skipFutureDeviceChecks);
        }

        /// <summary>
        /// Runs on the UI thread. It shows the last error if there is one, then closes the view
        /// whether or not the run failed or was cancelled.
        /// </summary>
        private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(() => WorkerRunWorkerCompleted(sender, e));
                return;
            }

            if (_lastError != Error.OK)
            {
                VmsDialogs.ShowError(View ?? DelegateUtils.MainWindow, string.Empty, string.Empty, _lastError);
            }

            if (View != null)
            {
                View.Close();
            }
        }

        /// <summary>
        /// Increments by one per report on the UI thread, ignoring the percentage passed.
        /// </summary>
        private void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (!CheckAccess())
            {
                Dispatcher.Invoke(() => WorkerProgressChanged(sender, e));
                return;
            }
            ActualNumberOfCopiedCameras++;
        }

        #endregion Worker

        #region Nested Types

        public ICommand CancelCommand { get; private set; }

        public BackgroundWorker Worker = new BackgroundWorker();

        public List<CopyDeviceInfo> Cameras = new List<CopyDeviceInfo>();
        public List<string> ReportMessages = new List<string>();

        /// <summary>
        /// Only requests cancellation; WorkerDoWork notices it before the next camera, and
        /// completion then closes the view.
        /// </summary>
        public virtual void OnCancel()
        {
            Worker.CancelAsync();
        }

        #endregion Nested Types
    }
}
