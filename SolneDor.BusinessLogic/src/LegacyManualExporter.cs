/*
 * Runs a manual video export in the background. It first filters the requested cameras by export
 * right, applies the password rule and moves the start time forward to the archive restriction. It
 * then has each camera's device manager export on the server, using the failover manager too when
 * one exists, and polls until each export finishes. When TransferDataToClient is set, a second
 * phase downloads every recorded sequence to the client path. All steps mutate one shared
 * ManualExportState and report it through PushFeedback, while PushError reports errors and its
 * dialog answer decides whether to go on. Agents are cached per device manager id and reused
 * across both phases, and StopExport only sets a flag that the loops check.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.TextResources;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// code responsible for managing manual export
    /// </summary>
    [Obsolete("Use the new ManualExporter instead")]
    public class LegacyManualExporter : IManualExporter
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(LegacyManualExporter));

        /// <summary>
        /// Values written to ManualExportState.State; they equal ManualExportState.Preparing and
        /// ManualExportState.Transferring.
        /// </summary>
        private const int STATE_EXPORT_VIDEO = 1;
        private const int STATE_TRANSFER_TO_CLIENT = 2;

        /// <summary>
        /// Agents keyed by device manager id, filled only by GetImportExportAgent after a proxy was
        /// created, reused by the transfer phase and CleanUp, and disposed at the end of Export or
        /// in CleanUp.
        /// </summary>
        private readonly Dictionary<long, IImportExportAgent> _importExportAgents = new Dictionary<long, IImportExportAgent>();
        /// <summary>
        /// Maps the sequence id returned by ManualExportStart to its camera and device manager id;
        /// an entry is added only when a client-side export finished OK and the data is to be
        /// transferred, and it drives TransferDataToClient and the download cancels in CleanUp.
        /// </summary>
        private readonly Dictionary<long, Tuple<LightweightEntity, long>> _sequences = new Dictionary<long, Tuple<LightweightEntity, long>>();

        private readonly ManualExportInfo _manualExportInfo;
        private readonly IInstallationFacade _installationFacade;
        private readonly ITaskService _taskService;
        private readonly ITimeService _timeService;
        /// <summary>
        /// Set to ClientExportPath for each downloaded sequence and read after the loop as the
        /// target of the portable viewer copy.
        /// </summary>
        private string _exportBasePath = string.Empty;
        private readonly IManualExportEventAgent _manualExportEventAgent;

        public event Action<ManualExportState> FeedbackNotifier;
        public event Action<double> ProgressFeedbackNotifier;
        public event Action<Error> ErrorNotifier;

        /// <summary>
        /// When set, this takes precedence over the ErrorNotifier event in PushError, and its
        /// answer decides whether the export continues.
        /// </summary>
        private Func<Error, LightweightEntity, VmsDialogResult> _errorNotifierEx;
        /// <summary>
        /// Used only by the failover handling in ExportSingleVideoSource, which passes a localized
        /// message with the error.
        /// </summary>
        private Func<Error, LightweightEntity, string, CancellationToken, VmsDialogResult> _errorFeedback;

        /// <summary>
        /// Reset at the start of Export and set by StopExport; checked before each camera, before
        /// each transferred sequence and before each one-second poll.
        /// </summary>
        private bool _exportStopped;

        public LegacyManualExporter(ManualExportInfo manualExportInfo, IInstallationFacade installationFacade,
            ITaskService taskService, ITimeService timeService)
        {
            _manualExportInfo = manualExportInfo;
            _installationFacade = installationFacade;
            _taskService = taskService;
            _timeService = timeService;
            // Announces every client-side export start; server-side exports
            // (ServerSideExportTimestamp > 0) return before the announcement.
            _manualExportEventAgent = new ManualExportEventAgentToClient(installationFacade);
        }

        /// <summary>
        /// Converts the state to one overall percentage from 0 to 100. With a client transfer, the
        /// export phase covers 0 to 25 and the transfer covers 25 to 100, for example 30 of 120
        /// bytes transferred gives 25 + 75 * 0.25 = 43.75.
        /// </summary>
        private void PushFeedback(ManualExportState manualExportState)
        {
            FeedbackNotifier?.Invoke(manualExportState);

            // The overall percentage is computed only when a progress listener is attached;
            // FeedbackNotifier gets the raw state either way.
            if (ProgressFeedbackNotifier != null)
            {
                var progress = 0.0;
                if (manualExportState.State == STATE_EXPORT_VIDEO)
                {

                    var currentCamerProgress = new ProgressCalculator().GetProgress(manualExportState);
                    if (manualExportState.TransferDataToClient)
                    {
                        // With a client transfer the export phase maps into the first quarter of
                        // the bar, e.g. 60 percent becomes 15. Without a transfer the export phase
                        // fills the whole bar.
                        progress = currentCamerProgress * 0.25;
                    }
                    else
                    {
                        progress = currentCamerProgress;
                    }
                }

                if (manualExportState.State == STATE_TRANSFER_TO_CLIENT)
                {
                    double transferredDataProgress;
                    // Nothing processed would be a division by zero, so the transfer phase then
                    // reports exactly 25.
                    if (manualExportState.TotalDataProcessed == 0)
                    {
                        transferredDataProgress = 0.0;
                    }
                    else
                    {
                        transferredDataProgress = (double)manualExportState.DataTransferred / manualExportState.TotalDataProcessed;
                    }

                    progress = 25.0 + (75.0 * transferredDataProgress);
                }

                // A state other than the two constants reports 0.
                ProgressFeedbackNotifier.Invoke(progress);
            }
        }

        /// <summary>
        /// push an error to the GUI
        /// </summary>
        /// <param name="camera">error can be specific to a camera, i.e. a "No export rights" error</param>
        /// <param name="error">error code to push</param>
        /// <returns>true if export should be continued, false otherwise</returns>
        private bool PushError(Error error, LightweightEntity camera)
        {
            // Starts as Ok, so without an extended notifier, or when it returns anything but
            // Ignore, the method returns false and callers stop.
            VmsDialogResult? vmsDialogResult = VmsDialogResult.Ok;

            if (_errorNotifierEx != null)
            {
                vmsDialogResult = _errorNotifierEx?.Invoke(error, camera);
            }
            else
            {
                ErrorNotifier?.Invoke(error);
            }

            if (vmsDialogResult == VmsDialogResult.Ignore)
            {
                return true;
            }
            return false;
        }

        public void StartExport()
        {
            // The continuation options ask for HandleTaskException only when Export faults.
            _taskService.Run(Export, HandleTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// method to handle errors with feedback. validate if the error was successfully resolved
        /// by the client or not
        /// </summary>
        public void SetErrorNotifierEx(Func<Error, LightweightEntity, VmsDialogResult> errorNotifierEx)
        {
            _errorNotifierEx = errorNotifierEx;
        }

        public void SetErrorFeedback(Func<Error, LightweightEntity, string, CancellationToken, VmsDialogResult> errorFeedback)
        {
            _errorFeedback = errorFeedback;
        }

        private void HandleTaskException(Task obj)
        {
            Log.Error("Export", string.Format("Unhandled Exception in ExportTask: {0}", obj.Exception));
            // Any exception from Export ends as a general error to the GUI; the return value is
            // not used.
            PushError(new Error(ErrorCode.General), null);
        }

        private void Export()
        {
            // Cleared here so the export can run again after an earlier StopExport.
            _exportStopped = false;

            // Cameras without the needed right are already reported and dropped inside this call;
            // a stop requested meanwhile is honored before any server call.
            var action = BuildVideoSourceListForExport();
            if (_exportStopped)
            {
                PushError(new Error(ErrorCode.GeneralUserCanceled), null);
                return;
            }

            var error = CheckExportPassword();
            if (error != Error.OK)
            {
                PushError(error, null);
                return;
            }

            // Changes _manualExportInfo.Start in place, so every later ManualExportStart, progress
            // calculation and sub path uses the clamped start.
            SetArchiveRestriction(_manualExportInfo);

            Log.Info("Export", "Export request for " + string.Join(",", action));

            // CameraCount is the requested count, which can exceed the filtered list. The index
            // starts at -1 so the first SetStateForNextCamera makes it 0.
            var manualExportState = new ManualExportState
            {
                CameraCount = _manualExportInfo.Cameras.Count,
                TransferDataToClient = _manualExportInfo.TransferDataToClient,
                State = STATE_EXPORT_VIDEO,
                CurrentCameraIndex = -1,
                CurrentCameraName = string.Empty,
                CurrentCameraProgress = 0.0,
                TotalDataProcessed = 0
            };
            PushFeedback(manualExportState);

            // Each camera maps to a tuple of primary and failover device manager ids.
            var videoSourceToDmIdResult = GetDmIdsWithFailoverForVideoSources(action);
            if (videoSourceToDmIdResult.Result != Error.OK)
            {
                Log.Warn("Export", string.Format("GetDeviceManagerIdsForVideoSources returned {0}", videoSourceToDmIdResult.Result));
                // If the user answers Ignore, the export goes on with the returned map, and
                // cameras missing from it fail one by one with Error.Unknown.
                if (!PushError(videoSourceToDmIdResult.Result, null))
                {
                    CleanUp();
                    return;
                }
            }
            var videoSourceToDmId = videoSourceToDmIdResult.ReturnValue;

            foreach (var videoSource in action)
            {
                if (_exportStopped)
                {
                    CleanUp();
                    // Server work is cancelled and agents disposed before the cancel is reported.
                    PushError(new Error(ErrorCode.GeneralUserCanceled), null);
                    return;
                }

                var ret = ExportSingleVideoSource(videoSourceToDmId, videoSource, manualExportState);
                if (ret != Error.OK)
                {
                    // A camera failure that the user ignores skips only that camera; any other
                    // answer cancels the remaining work.
                    if (!PushError(ret, videoSource))
                    {
                        CleanUp();
                        return;
                    }
                }
            }

            if (_manualExportInfo.TransferDataToClient)
            {
                error = TransferDataToClient(manualExportState);
                if (error != Error.OK)
                {
                    if (!PushError(error, null))
                    {
                        CleanUp();
                        return;
                    }
                }
            }

            // Only on the normal path; every early return above goes through CleanUp, which
            // disposes too.
            DisposeAgents(_importExportAgents.Values);

            // A client-side export that yielded zero bytes is reported as no data. Server-side
            // exports (timestamp > 0) never poll, so their byte count stays 0 and is not treated
            // as empty.
            if (manualExportState.TotalDataProcessed == 0 &&
                _manualExportInfo.ServerSideExportTimestamp == 0)
            {
                PushError(new Error(ErrorCode.Export_ExportReturnedNoData), null);
                return;
            }

            // Error.OK is pushed as the completion signal; its dialog answer is ignored.
            PushError(Error.OK, null);
        }

        /// <summary>
        /// When the profile enforces the default password, any supplied password is rejected and
        /// UseStandardPassword is forced on. Otherwise either the standard password or a non-empty
        /// password is required. The method changes _manualExportInfo.
        /// </summary>
        private Error CheckExportPassword()
        {
            var userShouldUseDefaultPassword = _installationFacade.EventAgent.GetCurrentUserProfile().EnforceDefaultPassword;
            if (userShouldUseDefaultPassword)
            {
                if (!string.IsNullOrEmpty(_manualExportInfo.Password))
                {
                    return new Error(ErrorCode.Export_PasswordOnlyUsernameRequired);
                }
                _manualExportInfo.UseStandardPassword = true;
            }
            else
            {
                if (!_manualExportInfo.UseStandardPassword && string.IsNullOrEmpty(_manualExportInfo.Password))
                {
                    return new Error(ErrorCode.Export_PasswordEmpty);
                }
            }

            return Error.OK;
        }

        /// <summary>
        /// The restriction is a span in milliseconds back from now, read through the token when one
        /// exists and for the current user otherwise; a value of 0 or less means no restriction.
        /// Start is only moved later, never earlier, and End is left alone. For example, a
        /// restriction of 3,600,000 moves any start older than one hour ago up to exactly one hour
        /// ago.
        /// </summary>
        internal void SetArchiveRestriction(ManualExportInfo exportInfo)
        {
            IAuthorizationAgent authAgent = _installationFacade.AuthAgent;
            SolneDor.BusinessLogic.JwtToken.IToken token = _installationFacade.TokenAgent?.Token;
            var archiveRestriction = token != null ? authAgent.GetArchiveRestriction(token) : authAgent.GetCurrentUserArchiveRestriction();
            if (archiveRestriction <= 0)
            {
                return;
            }

            var oldestAllowedTimestamp = TimeConversion.DateTimeToLong(_timeService.Now.AddMilliseconds(-1 * archiveRestriction));
            if (oldestAllowedTimestamp > exportInfo.Start)
            {
                exportInfo.Start = oldestAllowedTimestamp;
            }
        }

        /// <summary>
        /// Pushes errors to the GUI
        /// </summary>
        /// <returns>List of cameras in export sorted alphabetical</returns>
        private List<LightweightEntity> BuildVideoSourceListForExport()
        {
            var tmp = new List<LightweightEntity>();
            foreach (var videoSourceID in _manualExportInfo.Cameras)
            {
                // Item2 of each requested camera tuple is the entity id.
                var videoSources = _installationFacade.EntityAgent.GetLightweightEntity(videoSourceID.Item2);
                // Exports to the server, or from servers older than 7.3, need ExportImages; client
                // transfers from 7.3 or newer need ExportImagesEvenExpired.
                var rightType = (_installationFacade.EntityAgent.ServerVersion < new Version(7, 3) ||
                                 (_manualExportInfo.TransferDataToClient == false))
                    ? RightType.ExportImages
                    : RightType.ExportImagesEvenExpired;
                if (videoSources.CurrentUserHasRight(rightType))
                {
                    tmp.Add(videoSources);
                }
                else
                    PushError(new Error(ErrorCode.Export_MissingUserRights), videoSources);
            }

            // Cameras are exported and reported in name order as defined by NatCompare.
            tmp.Sort((vs1, vs2) => NatCompare.Compare(vs1.Name, vs2.Name));

            return tmp;
        }

        /// <summary>
        /// When a failover device manager exists (id &gt; 0), the camera is exported from both,
        /// even when the primary succeeded. If the primary fails and the failover succeeds, the
        /// user is asked, and Ignore turns the result into OK. If the primary succeeds and the
        /// failover fails with anything but no data, any answer other than Ignore returns the
        /// failover error. If both fail, the primary error is returned.
        /// </summary>
        private Error ExportSingleVideoSource(Dictionary<LightweightEntity, Tuple<long, long>> videoSourceToDmId,
            LightweightEntity videoSource, ManualExportState manualExportState)
        {
            Tuple<long, long> dmIdTuple;

            if (!videoSourceToDmId.TryGetValue(videoSource, out dmIdTuple))
            {
                Log.Warn("ExportSingleVideoSource",
                    "No DeviceManager info for " + videoSource.Name + " / " +
                                     videoSource.ID.FormatAsIDWithOriginalValue());
                // Export then offers this error to the user like any other camera failure.
                return Error.Unknown;
            }
            // The camera counter advances once per camera before both device managers run, so
            // primary and failover share one index. Cameras missing from the map do not advance
            // it.
            SetStateForNextCamera(manualExportState, STATE_EXPORT_VIDEO, videoSource);
            PushFeedback(manualExportState);

            var primaryDmId = dmIdTuple.Item1;
            var failoverDmId = dmIdTuple.Item2;
            var primaryFailed = false;

            var commandResult = ExportSingleVideoSourceFromSingleDm(videoSource, manualExportState, primaryDmId);
            if (commandResult != Error.OK)
            {
                primaryFailed = true;
            }

            if (failoverDmId > 0)
            {
                var failoverResult = ExportSingleVideoSourceFromSingleDm(videoSource, manualExportState, failoverDmId);
                if (primaryFailed && failoverResult == Error.OK)
                {
                    var message = string.Format(Resource1.ImageExportCameraPrimaryfailed, videoSource.LocalizedName);
                    // A fresh token is never cancelled. With no _errorFeedback set, the response
                    // is null and the primary error is kept.
                    var userResponse = _errorFeedback?.Invoke(commandResult, videoSource, message, new CancellationToken());
                    if (userResponse == VmsDialogResult.Ignore) // We got it failover working, error for dm_id not failover ok;
                    {
                        commandResult = failoverResult;
                    }
                }
                else if (!primaryFailed && failoverResult != Error.OK && failoverResult.Code != ErrorCode.Export_ExportReturnedNoData)
                {
                    var message = string.Format(
                        Resource1.ImageExportCameraFailoverFailed,
                        videoSource.LocalizedName);
                    var userResponse = _errorFeedback?.Invoke(failoverResult, videoSource, message, new CancellationToken());
                    if (userResponse != VmsDialogResult.Ignore)
                    {
                        commandResult = failoverResult; // We did not got it working, move failover error.
                    }
                }
            }
            return commandResult;
        }

        /// <summary>
        /// Gets or creates the agent, optionally fetches extra data for the camera and time range,
        /// and starts the export. A server-side export returns right after a successful start. A
        /// client-side export is announced, polled to completion, and its sequence is recorded for
        /// the transfer phase.
        /// </summary>
        private Error ExportSingleVideoSourceFromSingleDm(LightweightEntity videoSource, ManualExportState manualExportState, long dmId)
        {
            var result = GetImportExportAgent(dmId, videoSource);
            if (result.Result != Error.OK)
            {
                return result.Result;
            }

            var importExportAgent = result.ReturnValue;
            byte[] additionalData = Array.Empty<byte>();

            if (_manualExportInfo.GetAdditionalData != null)
            {
                var getAdditionalData = _manualExportInfo.GetAdditionalData.Invoke(videoSource.ID, _manualExportInfo.Start, _manualExportInfo.End);
                if (getAdditionalData.Result != Error.OK)
                {
                    return getAdditionalData.Result;
                }
                additionalData = getAdditionalData.ReturnValue;
            }

            // Both paths stay empty for a client transfer, so the server picks its own location.
            GetPathsWhenServerSideExport(videoSource, out string exportBasePath, out string exportSubPath);

            var manualExportStartResult = importExportAgent.ManualExportStart(
                videoSource.ID, _manualExportInfo, exportBasePath, exportSubPath, additionalData, VmsTimeout.Default);

            if (manualExportStartResult.Result != Error.OK)
            {
                return manualExportStartResult.Result;
            }
            if (_manualExportInfo.ServerSideExportTimestamp > 0)
            {
                return Error.OK;
            }

            _manualExportEventAgent.AnnounceExportStart(new ManualExportEvent()
            {
                InstallationId = videoSource.InstallationID,
                VideoSourceId = videoSource.ID,
                Start = _manualExportInfo.Start.LongToDateTime(),
                Stop = _manualExportInfo.End.LongToDateTime(),
                ExportTarget = "(" + (_manualExportInfo.TransferDataToClient ? Environment.MachineName : $"{importExportAgent.Host}:{importExportAgent.Port}") +
                             ")" +
                             _manualExportInfo.ClientExportPath,
                UserId = _installationFacade.AuthAgent.CurrentUserID,
                UserName = _installationFacade.AuthAgent.GetCurrentUserName()
            });

            var sequence = manualExportStartResult.ReturnValue.Item1;
            var result1 = WaitForExportsToFinish(importExportAgent, manualExportState);
            if (result1 == Error.OK && _manualExportInfo.TransferDataToClient)
            {
                // With a failover device manager both successful exports add their own sequence,
                // so both are later downloaded. Dictionary.Add throws ArgumentException on a
                // repeated sequence id, which ends in HandleTaskException.
                _sequences.Add(sequence, new Tuple<LightweightEntity, long>(videoSource, dmId));
            }

            return result1;
        }

        /// <summary>
        /// determine the paths in case of a server side export
        /// </summary>
        private void GetPathsWhenServerSideExport(LightweightEntity videoSource, out string basePath, out string subPath)
        {
            basePath = string.Empty;
            subPath = string.Empty;
            if (!_manualExportInfo.TransferDataToClient)
            {
                basePath = _manualExportInfo.ServerExportPath;
                if (_manualExportInfo.CreateSubDirectories)
                {
                    subPath = CreateSubPath(videoSource);
                }
            }
        }

        /// <summary>
        /// wait for all the server side export to finish. keep track of progress and inform the client accordingly
        /// </summary>
        private Error WaitForExportsToFinish(IImportExportAgent importExportAgent, ManualExportState manualExportState)
        {
            // Bytes from earlier cameras are kept as a baseline, so TotalDataProcessed keeps
            // adding up across cameras while the status reports bytes for the current export only.
            var totalDataProcessedBeforeCurrentCamera = manualExportState.TotalDataProcessed;
            bool inProgress;

            do
            {
                if (_exportStopped)
                {
                    return new Error(ErrorCode.GeneralUserCanceled);
                }

                // The loop sleeps before each status query, so one poll happens even when the
                // export is already done.
                Thread.Sleep(1000);
                var getStatusRet = importExportAgent.ManualExportStatus(VmsTimeout.Default);
                if (getStatusRet.Result != Error.OK)
                {
                    return getStatusRet.Result;
                }

                inProgress = getStatusRet.ReturnValue.Item1;
                var processedTimeStamp = getStatusRet.ReturnValue.Item2;
                var currentBytesProcessed = getStatusRet.ReturnValue.Item3;

                manualExportState.TotalDataProcessed =
                    totalDataProcessedBeforeCurrentCamera + currentBytesProcessed;

                // Progress is the share of the time range processed, for example Start 1000, End
                // 5000 and processed 2000 gives 25, clamped to 0 to 100.
                manualExportState.CurrentCameraProgress =
                    GetCurrentCameraProgressBounds(100.0 * (processedTimeStamp - _manualExportInfo.Start) / (_manualExportInfo.End - _manualExportInfo.Start));
                PushFeedback(manualExportState);
            }
            while (inProgress);
            return Error.OK;
        }

        /// <summary>
        /// Restarts the per-camera counters for the download phase. CameraCount becomes the number
        /// of recorded sequences, and any failing download ends the whole phase with its error.
        /// </summary>
        protected virtual Error TransferDataToClient(ManualExportState manualExportState)
        {
            manualExportState.State = STATE_TRANSFER_TO_CLIENT;
            manualExportState.CurrentCameraIndex = -1;
            manualExportState.CurrentCameraName = string.Empty;
            manualExportState.CurrentCameraProgress = 0.0;
            manualExportState.DataTransferStarted = DateTime.Now;
            manualExportState.DataTransferred = 0;
            manualExportState.CameraCount = _sequences.Count;

            PushFeedback(manualExportState);

            foreach (var kvp in _sequences)
            {
                if (_exportStopped)
                {
                    return new Error(ErrorCode.GeneralUserCanceled);
                }
                var videoSource = kvp.Value.Item1;
                var sequence = kvp.Key;
                var dmId = kvp.Value.Item2;

                var result = GetImportExportAgent(dmId, videoSource);
                if (result.Result != Error.OK)
                {
                    return result.Result;
                }

                var importExportAgent = result.ReturnValue;

                SetStateForNextCamera(manualExportState, STATE_TRANSFER_TO_CLIENT, videoSource);
                PushFeedback(manualExportState);

                // The client path is set again for each sequence; after the loop it serves as the
                // target for the portable viewer copy.
                var exportBasePath = _manualExportInfo.ClientExportPath;
                _exportBasePath = exportBasePath;
                var exportPath = exportBasePath;
                if (_manualExportInfo.CreateSubDirectories)
                {
                    exportPath = FileUtils.CombinePath(exportBasePath, CreateSubPath(videoSource));
                }

                // The first argument is the client base path and the second is the per-camera
                // target. The result carries the total bytes to be downloaded.
                var currentDataToDownload = importExportAgent.ManualExportDownload(
                    _manualExportInfo.ClientExportPath, exportPath, sequence,
                    _manualExportInfo.BandwidthLimit,
                    VmsTimeout.Default);

                if (currentDataToDownload.Result != Error.OK)
                {
                    return currentDataToDownload.Result;
                }

                PushFeedback(manualExportState);

                // DataTransferred adds up across sequences, so this camera's progress is added to
                // the bytes already transferred.
                var dataTransferredBeforeCurrentCamera = manualExportState.DataTransferred;
                var totalBytes = currentDataToDownload.ReturnValue.DownloadTotalBytes;
                var downloadResult = GetDownloadStatusTransferDataToClient(manualExportState,
                    importExportAgent, dataTransferredBeforeCurrentCamera, totalBytes);

                if (downloadResult != Error.OK)
                {
                    return downloadResult;
                }
            }

            // The portable viewer is copied only after every download succeeded.
            if (_manualExportInfo.CopyTools)
            {
                var exportToolHelper = new SolneDor.BusinessLogic.ExportToolHelper();
                exportToolHelper.CopyPortableViewer(_exportBasePath);
            }

            return Error.OK;
        }

        /// <summary>
        /// wait for the download of all images / video to finish, keep track of progress and inform the GUI accordingly
        /// </summary>
        private Error GetDownloadStatusTransferDataToClient(ManualExportState manualExportState, IImportExportAgent importExportAgent, long dataTransferred, long totalBytes)
        {
            MethodResult<long> getDownloadStatusResult;
            long downloadedBytes;
            do
            {
                if (_exportStopped)
                {
                    return new Error(ErrorCode.GeneralUserCanceled);
                }

                Thread.Sleep(1000);
                getDownloadStatusResult = importExportAgent.ManualExportDownloadStatus();
                if (getDownloadStatusResult.Result != Error.OK)
                {
                    return getDownloadStatusResult.Result;
                }

                downloadedBytes = getDownloadStatusResult.ReturnValue;
                manualExportState.DataTransferred = dataTransferred + downloadedBytes;
                manualExportState.CurrentCameraProgress = GetCurrentCameraProgressBounds(100.0 * downloadedBytes / totalBytes);
                PushFeedback(manualExportState);
            } while (downloadedBytes < totalBytes);
            return Error.OK;
        }

        private void SetStateForNextCamera(ManualExportState manualExportState, int state,
            ILightweightEntity videoSource)
        {
            manualExportState.State = state;
            // Callers reset the index to -1 at each phase start, so the first camera of a phase
            // gets index 0.
            manualExportState.CurrentCameraIndex++;
            manualExportState.CurrentCameraName = videoSource.Name;
            manualExportState.CurrentCameraProgress = 0.0;
        }

        private double GetCurrentCameraProgressBounds(double value)
        {
            // Clamps to the range 0 to 100, for example 130 becomes 100 and -5 becomes 0.
            return Math.Max(Math.Min(value, 100.0), 0.0);
        }

        /// <summary>
        /// An agent is cached only after it was constructed and its proxy created. A failure is
        /// returned but not cached, so the next call for that device manager tries again. The
        /// cached agent carries the installation id of the first camera that needed it.
        /// </summary>
        internal virtual MethodResult<IImportExportAgent> GetImportExportAgent(long deviceManagerId,
            LightweightEntity videoSource)
        {
            var error = Error.OK;

            IImportExportAgent importExportAgent;
            if (!_importExportAgents.TryGetValue(deviceManagerId, out importExportAgent))
            {
                try
                {
                    importExportAgent = new ImportExportAgent(videoSource.InstallationID, deviceManagerId);
                }
                catch (Exception ex)
                {
                    Log.Warn("GetImportExportAgent", "Exception creating ImportExportAgent for " + videoSource.Name + " / " + videoSource.ID.FormatAsIDWithOriginalValue());
                    Log.Warn("GetImportExportAgent", "DeviceManagerId is " + deviceManagerId.FormatAsIDWithOriginalValue());
                    Log.Error("GetImportExportAgent", $"{ex.GetType()}: {ex.Message}");
                    Log.Error("GetImportExportAgent", ex.Source + Environment.NewLine + ex.StackTrace);

                    return new MethodResult<IImportExportAgent>(new Error(ErrorCode.Export_CreateAgentForCameraFailed));
                }

                var result = importExportAgent.CreateProxyEx();
                if (result != Error.OK)
                {
                    Log.Error("GetImportExportAgent", string.Format("CreateProxy failed for {0} / {1}: {2}", videoSource.Name, videoSource.ID.FormatAsIDWithOriginalValue(), result));
                    return new MethodResult<IImportExportAgent>(result);
                }

                _importExportAgents.Add(deviceManagerId, importExportAgent);
            }

            return new MethodResult<IImportExportAgent>(error, importExportAgent);
        }

        private string CreateSubPath(LightweightEntity videoSource)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(videoSource.InstallationID);
            // Builds a sub path of user, camera name and start time (format "yyyy-MM-dd HHmm").
            // All cameras of one export share the time part, and user and camera name are passed
            // through SanitizePath.
            var exportSubPath =
             FileUtils.CombinePath(
                 FileUtils.SanitizePath(installation.LoginInfo.User),
                 FileUtils.SanitizePath(videoSource.Name),
                 _manualExportInfo.Start.LongToDateTime().ToString("yyyy-MM-dd HHmm"));
            return exportSubPath;
        }

        /// <summary>
        /// Cancels server preparation on every cached agent, then cancels the download of each
        /// recorded sequence through its agent. It then clears the sequences and disposes the
        /// agents. GetImportExportAgent may create an agent here if none is cached for that device
        /// manager.
        /// </summary>
        private void CleanUp()
        {
            foreach (var importExportAgent in _importExportAgents.Values)
            {
                importExportAgent.ManualExportPreparationCancel(VmsTimeout.Default);
            }

            foreach (var kvp in _sequences)
            {
                var videoSource = kvp.Value.Item1;
                var sequence = kvp.Key;
                var dmId = kvp.Value.Item2;

                var result = GetImportExportAgent(dmId, videoSource);
                if (result.Result == Error.OK)
                {
                    var importExportAgent = result.ReturnValue;
                    importExportAgent?.ManualExportDownloadCancel(sequence, VmsTimeout.Default);
                }
            }
            _sequences.Clear();
            DisposeAgents(_importExportAgents.Values);
        }

        private void DisposeAgents(IEnumerable<IImportExportAgent> agents)
        {
            foreach (var importExportAgent in agents)
                importExportAgent.Dispose();
        }

        public void StopExport()
        {
            // Only sets the flag; the running export notices it at its next check, which can be up
            // to a one-second poll later.
            _exportStopped = true;
        }

        /// <summary>
        /// Virtual so the lookup of primary and failover ids can be replaced, for example in tests.
        /// </summary>
        internal virtual MethodResult<Dictionary<LightweightEntity, Tuple<long, long>>>
            GetDmIdsWithFailoverForVideoSources(List<LightweightEntity> videoSources)
        {
            return EntityHelper.GetDmIdsWithFailoverForVideoSources(videoSources);
        }
    }
}
