/*
 * Edits the video settings of one video source, or a group of them edited together, on a
 * configuration page. UpdateViewModel copies the standard and alarm base profiles, capture mode
 * and classifications from VideoSource into child view models, and UpdateEntity writes them back.
 * DataValid returns the first hard error from the profiles, the capture mode or the per-device
 * stream rules. DataReasonable gathers warnings, and BeforeSave shows restart hints.
 * IgnoreModified is raised around every programmatic load so that the change handlers attached in
 * UpdateViewModel only react to user edits. VideoSource and VideoServer must be assigned before
 * any load, validation or save, because nearly every member reads them.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Base;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The per-device checks walk VideoSource.VideoSources, VideoSource.DeviceDefinitions,
    /// VideoServer.VideoServers, VideoSource.OriginalVideoServers and
    /// VideoSource.SelectedCaptureModes with one shared index i. Entry i of each list must
    /// therefore describe the same device.
    /// </summary>
    public class VSVideoSettingsConfigPageViewModel : VSConfigPageViewModel
    {
        #region DependencyProperties
        /// <summary>
        /// All nine properties in this region register OnPagePropertyChanged as their change
        /// callback. Any assignment to them, including those made during UpdateViewModel, reaches
        /// that base handler.
        /// </summary>
        private static readonly DependencyProperty CaptureModeProperty = DependencyProperty.Register("CaptureMode", typeof(MultiConfigViewModel<CaptureModeDefinition>), typeof(VSrvGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        private static readonly DependencyProperty StandardRecordingProperty = DependencyProperty.Register("StandardRecording", typeof(VideoProfileConfigViewModel), typeof(VSVideoSettingsConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        private static readonly DependencyProperty AlarmRecordingProperty = DependencyProperty.Register("AlarmRecording", typeof(VideoProfileConfigViewModel), typeof(VSVideoSettingsConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        private static readonly DependencyProperty ClassificationsListViewProperty = DependencyProperty.Register("ClassificationsListView", typeof(VideoClassificationListViewModel), typeof(VSVideoSettingsConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        private static readonly DependencyProperty IsMultiStreamingProperty = DependencyProperty.Register("IsMultiStreaming", typeof(bool), typeof(VSVideoSettingsConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        private static readonly DependencyProperty ShowCaptureModeProperty = DependencyProperty.Register("ShowCaptureMode", typeof(bool), typeof(VSVideoSettingsConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        private static readonly DependencyProperty UseDifferentSettingsForAlarmRecordingProperty = DependencyProperty.Register("UseDifferentSettingsForAlarmRecording", typeof(bool), typeof(VSVideoSettingsConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        private static readonly DependencyProperty UseAlarmBaseStreamProperty = DependencyProperty.Register("UseAlarmBaseStream", typeof(bool), typeof(VSVideoSettingsConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        private static readonly DependencyProperty ShowCaptureModeLabelProperty = DependencyProperty.Register("ShowCaptureModeLabel", typeof(bool), typeof(VSVideoSettingsConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        #endregion


        /// <summary>
        /// UpdateEntity invokes this callback only when
        /// VideoSource.CheckAndDeleteSuperfluousVideoProfiles reports that profiles were removed.
        /// It receives VideostreamsConfigPageForThisInstance as its argument.
        /// </summary>
        public Action<VSVideostreamsConfigPageViewModel> OnNumberOfVideoProfilesChanged;
        /// <summary>
        /// This is the argument handed to OnNumberOfVideoProfilesChanged. Nothing here checks it
        /// for null before passing it on.
        /// </summary>
        public VSVideostreamsConfigPageViewModel VideostreamsConfigPageForThisInstance;

        /// <summary>
        /// Supplies the per-index VideoServers used in DataValid and MultiVideoSources.Count for
        /// the warning prefix in DataReasonable. It also supplies VideoServerType for the audio
        /// hint.
        /// </summary>
        public MultiVideoServerConfiguration VideoServer;

        /// <summary>
        /// Writing this field directly skips the caption update done by the VideoSource setter.
        /// </summary>
        public IMultiVideoSourceConfiguration VideoSourceProperty;

        public IMultiVideoSourceConfiguration VideoSource
        {
            get
            {
                return VideoSourceProperty;
            }
            set
            {
                VideoSourceProperty = value;
                // The caption is the standard base profile's name. ClassificationSelectionChanged
                // relies on this to recognise the profile group that belongs to this page.
                PageCaption = VideoSourceProperty.BaseProfileStandard.Name.Value;
            }
        }
        public MultiConfigViewModel<CaptureModeDefinition> CaptureMode
        {
            get { return (MultiConfigViewModel<CaptureModeDefinition>)GetValue(CaptureModeProperty); }
            set { SetValue(CaptureModeProperty, value); }
        }
        public VideoProfileConfigViewModel StandardRecording
        {
            get { return (VideoProfileConfigViewModel)GetValue(StandardRecordingProperty); }
            set { SetValue(StandardRecordingProperty, value); }
        }
        public VideoProfileConfigViewModel AlarmRecording
        {
            get { return (VideoProfileConfigViewModel)GetValue(AlarmRecordingProperty); }
            set { SetValue(AlarmRecordingProperty, value); }
        }
        public VideoClassificationListViewModel ClassificationsListView
        {
            get { return (VideoClassificationListViewModel)GetValue(ClassificationsListViewProperty); }
            set { SetValue(ClassificationsListViewProperty, value); }
        }
        public bool IsMultiStreaming
        {
            get { return (bool)GetValue(IsMultiStreamingProperty); }    
            set { SetValue(IsMultiStreamingProperty, value); }
        }
        public bool ShowCaptureMode
        {
            get { return (bool)GetValue(ShowCaptureModeProperty); }
            set { SetValue(ShowCaptureModeProperty, value); }
        }
        public bool ShowCaptureModeLabel
        {
            get { return (bool)GetValue(ShowCaptureModeLabelProperty); }
            set { SetValue(ShowCaptureModeLabelProperty, value); }
        }
        public bool UseDifferentSettingsForAlarmRecording
        {
            get { return (bool)GetValue(UseDifferentSettingsForAlarmRecordingProperty); }
            set { SetValue(UseDifferentSettingsForAlarmRecordingProperty, value); }
        }
        public bool UseAlarmBaseStream
        {
            get { return (bool)GetValue(UseAlarmBaseStreamProperty); }
            set { SetValue(UseAlarmBaseStreamProperty, value); }
        }

        /// <summary>
        /// IgnoreModified stays true while the two profile view models are created, so building
        /// them does not count as a user edit. CaptureMode and ClassificationsListView remain null
        /// until UpdateViewModel runs.
        /// </summary>
        public VSVideoSettingsConfigPageViewModel()
        {
            IgnoreModified = true;
            // This caption is overwritten once VideoSource is assigned or UpdateViewModel runs.
            PageCaption = "temp";
            StandardRecording = new VideoProfileConfigViewModel();
            AlarmRecording = new VideoProfileConfigViewModel();
            IgnoreModified = false;
        }

        /// <summary>
        /// Runs as the selection callback of the classification list built in UpdateViewModel. A
        /// classification may belong to only one profile group. For each selected classification,
        /// every other group whose profiles already carry its ID triggers a question. Answering yes
        /// strips the ID from all profiles of that group. Answering no reports a change and stops
        /// without storing the selection.
        /// </summary>
        private void ClassificationSelectionChanged()
        {
            var allVideoProfiles = VideoSource.AllVideoProfiles;
            foreach (var classificationViewModel in ClassificationsListView.Elements)
            {
                if (!classificationViewModel.IsSelected)
                {
                    continue;
                }
                foreach (var videoProfile in allVideoProfiles)
                {
                    // Groups named like PageCaption are this page's own standard profile, so they
                    // are never treated as a conflict.
                    if (videoProfile.Name.Value == PageCaption)
                    {
                        continue;
                    }
                    bool deleteClassification = false;
                    foreach (var profile in videoProfile.VideoProfiles)
                    {
                        if (profile.Classifications.Contains(classificationViewModel.VideoClassification.ID))
                        {
                            if (ShowQuestion(Resource1.VideoSource_ProfileDoubleClassificationMsg, string.Format(Resource1.VideoSource_ProfileDoubleClassificationDesc, classificationViewModel.VideoClassification, profile.Name, PageCaption), false) == VmsDialogResult.No)
                            {
                                // Returning here skips the final assignment, so StandardRecording
                                // keeps its old classifications. Removals already accepted for
                                // earlier groups or classifications stay in place.
                                OnMultiConfigValueChanged();
                                return;
                            }
                            deleteClassification = true;
                            // One matching profile is enough to decide. The group is asked about
                            // once even if several of its profiles hold the ID, and the loop below
                            // then clears it from every profile of the group.
                            break;
                        }
                    }
                    if (deleteClassification)
                    {
                        foreach (var profile in videoProfile.VideoProfiles)
                        {
                            profile.Classifications.Remove(classificationViewModel.VideoClassification.ID);
                        }
                    }
                }
            }
            // Reached only when every conflict was accepted. The list's current selection then
            // becomes the standard profile's classifications.
            StandardRecording.Classifications.Value = ClassificationsListView.SelectedVideoClassifications;
        }

        /// <summary>
        /// Collects warnings, all created with IsValid false, instead of stopping at the first one.
        /// Each warning type is added at most once, however many sources trigger it. Base results
        /// are consulted only when this method found nothing, so the two sets are never merged.
        /// </summary>
        public override List<DataValidResult> DataReasonable()
        {
            List<DataValidResult> datavalidResult = new List<DataValidResult>();
            bool showH264Message = false;
            bool showMultiStreamingMessage = false;
            for (int i = 0; i < VideoSource.VideoSources.Count; i++)
            {
                VideoSourceEntity videoSource = VideoSource.VideoSources[i];
                DeviceDefinition definition = VideoSource.DeviceDefinitions[i];

                if (definition.IsMemberOfDeviceGroup(DeviceGroups.OnvifDeviceGroupWithHints))
                {
                    // The source-level codec is checked first. The per-profile scan below runs
                    // only while the warning has not yet been added, which keeps the warning to a
                    // single entry.
                    if (videoSource.StreamingMode == MediaCodec.H264 && !showH264Message)
                    {
                        datavalidResult.Add(new DataValidResult(false, Resource1.VideoSource_FIRMWAREREQUIRED));
                        showH264Message = true;
                    }
                    if (!showH264Message)
                    {
                        foreach (VideoProfile videoProfile in videoSource.VideoProfiles)
                        {
                            if (videoProfile.StreamingMode == MediaCodec.H264)
                            {
                                datavalidResult.Add(new DataValidResult(false, Resource1.VideoSource_FIRMWAREREQUIRED));
                                showH264Message = true;
                                break;
                            }
                        }
                    }
                }
                // Warns only for sources in this group that already have at least one additional
                // video profile, and only for the first such source.
                if (definition.IsMemberOfDeviceGroup(DeviceGroups.MultiStreamingResolutionCombinationDeviceGroup) &&
                    videoSource.VideoProfiles.Count > 0 && !showMultiStreamingMessage)
                {
                    datavalidResult.Add(new DataValidResult(false, Resource1.VideoSource_MultiStreamingResolutionCombinationWarning));
                    showMultiStreamingMessage = true;
                }
            }
            // Example: with two sources on the server and a source named "Cam1", the text is
            // "Cam1:" followed by the warning and a line break. With a single source, the name
            // prefix is left out.
            if (AlarmRecordingIsDifferent && VideoSource.Enabled.Value)
            {
                string msg = string.Empty;
                if (VideoServer.MultiVideoSources.Count > 1)
                {
                    msg = VideoSource.Name.Value + ":";
                }
                msg += Resource1.VideoSource_RecordingDifferentSettingsWarning;
                msg += "\r\n";

                datavalidResult.Add(new DataValidResult(false, msg));
            }

            if (datavalidResult.Count > 0)
            {
                return datavalidResult;
            }
            return base.DataReasonable();
        }
        /// <summary>
        /// Checks run in a fixed order and the first failure is returned: capture mode input,
        /// standard profile, alarm profile, then per source the stream-limit, stream-dependency and
        /// motion-detection checks. The capture-mode reboot notice appears only after every source
        /// has passed, and base.DataValid runs last.
        /// </summary>
        public override DataValidResult DataValid()
        {
            if (!CaptureMode.IsDataValid)
            {
                return new DataValidResult(false,
                    CommonStrings.GetInputNotValidMessage(Resource1.Configuration_CaptureMode));
            }

            DataValidResult dataValidResult = StandardRecording.DataValid();
            if (!dataValidResult.IsValid)
            {
                return dataValidResult;
            }
            // The alarm profile is validated only when it is edited separately. Otherwise
            // UpdateEntity stores the standard profile as the alarm profile as well.
            if (UseDifferentSettingsForAlarmRecording)
            {
                DataValidResult valid = AlarmRecording.DataValid();
                if (!valid.IsValid)
                {
                    return valid;
                }
            }

            
            bool rebootRequired = false;
            // Indexed with the same i as VideoSources below, so it must have at least as many
            // entries.
            List<CaptureModeDefinition> alCaptureModes = VideoSource.SelectedCaptureModes;

            for (int i = 0; i < VideoSource.VideoSources.Count; i++)
            {
                VideoSourceEntity videoSource = VideoSource.VideoSources[i];
                VideoServerEntity videoServer = VideoServer.VideoServers[i];
                DeviceDefinition definition = VideoSource.DeviceDefinitions[i];

                // Each helper returns a valid result for devices outside its device group, so for
                // most devices these branches fall through.
                DataValidResult checkStreamLimitResult = CheckStreamLimitOnVCamsForArecont(definition, videoServer);
                if (checkStreamLimitResult != null && !checkStreamLimitResult.IsValid)
                {
                    return checkStreamLimitResult;
                }
                DataValidResult checkStreamDependencyForAperResult = CheckStreamDependencyForAper(videoSource, definition);
                if (checkStreamDependencyForAperResult != null && !checkStreamDependencyForAperResult.IsValid)
                {
                    return checkStreamDependencyForAperResult;
                }
                DataValidResult checkStreamDependencyForGrundigDynacolorResult =
                    CheckStreamDependencyForGrundigDynacolor(videoSource, definition);
                if (checkStreamDependencyForGrundigDynacolorResult != null &&
                    !checkStreamDependencyForGrundigDynacolorResult.IsValid)
                {
                    return checkStreamDependencyForGrundigDynacolorResult;
                }
                DataValidResult checkStreamDependencyForIDSResult = CheckStreamDependencyForIDS(videoSource, definition);
                if (checkStreamDependencyForIDSResult != null && !checkStreamDependencyForIDSResult.IsValid)
                {
                    return checkStreamDependencyForIDSResult;
                }
                DataValidResult checkMotionDetectionResult = CheckMotionDetection(videoSource, definition);
                if (checkMotionDetectionResult != null && !checkMotionDetectionResult.IsValid)
                {
                    return checkMotionDetectionResult;
                }
                // A reboot is flagged only when both the stored and the edited resolution are
                // known, they differ, and the selected capture mode for that index sets
                // RebootRequired. A missing resolution on either side never flags a reboot.
                var existingResolution = VideoSource.OriginalVideoServers[i].CaptureModeResolution;
                var newResolution = videoServer.CaptureModeResolution;
                if (existingResolution != null && newResolution != null &&
                    !existingResolution.Equals(newResolution) && alCaptureModes[i].RebootRequired)
                {
                    rebootRequired = true;
                }
            }
            if (rebootRequired)
            {
                // Shown once even when several sources require it, and shown during validation
                // rather than at save time.
                ShowInfo(string.Empty, Resource1.VideoSource_CAPTUREMODE_REBOOT_REQUIRED);
            }

            return base.DataValid();
        }

        /// <summary>
        /// Applies only to the three device groups tested below, and only when the source has an
        /// enabled hardware motion detection input among its children. The first two groups require
        /// both recordings to be enabled with framerates of at least 1000; the second group checks
        /// this only for H264 sources and uses its own messages. The third group restricts the
        /// alarm profile's transmission type. A device in several groups is checked in this order.
        /// </summary>
        private static DataValidResult CheckMotionDetection(VideoSourceEntity videoSource, DeviceDefinition definition)
        {
            if (definition.IsMemberOfDeviceGroup(DeviceGroups.IntellivisionDeviceGroup) ||
                definition.IsMemberOfDeviceGroup(DeviceGroups.IntellivisionWithIqServer) ||
                definition.IsMemberOfDeviceGroup(DeviceGroups.SamsungWithHwMotionDetectionGroup))
            {
                // Read up front for all three groups, but used only after an enabled input is
                // found.
                var standRecordingEnabled = videoSource.StandardRecording.RecordingEnabled;
                var alarmRecordingEnabled = videoSource.AlarmRecording.RecordingEnabled;
                var alarmFramerate = videoSource.BaseProfileAlarm.Framerate;
                var stdFramerate = videoSource.BaseProfileStandard.Framerate;

                bool mdEntityFound = false;
                // The search stops at the first enabled input. Children of any other type fail the
                // cast and are skipped.
                foreach (HeavyweightEntity childEntity in videoSource.Children)
                {
                    var mdInput = childEntity as HWMotionDetectionInput;
                    if (mdInput != null && mdInput.Enabled)
                    {
                        mdEntityFound = true;
                        break;
                    }
                }
                if (mdEntityFound && definition.IsMemberOfDeviceGroup(DeviceGroups.IntellivisionDeviceGroup))
                {
                    // The standard side is checked before the alarm side. Example: with
                    // stdFramerate 500 and alarmFramerate 25000, the standard-profile message is
                    // returned and the alarm side is never examined.
                    if (!standRecordingEnabled || stdFramerate < 1000)
                    {
                        string msg = Resource1.VideoSource_HWMOTIONDETECTIONINVALIDSTD;
                        return new DataValidResult(false, msg);
                    }
                    if (!alarmRecordingEnabled || alarmFramerate < 1000)
                    {
                        string msg = Resource1.VideoSource_HWMOTIONDETECTIONINVALIDALARM;
                        return new DataValidResult(false, msg);
                    }
                }
                // Same thresholds as the previous block, but applied only when the source streams
                // H264, with separate message texts.
                if (mdEntityFound && definition.IsMemberOfDeviceGroup(DeviceGroups.IntellivisionWithIqServer) &&
                    videoSource.StreamingMode == MediaCodec.H264)
                {
                    if (!standRecordingEnabled || stdFramerate < 1000)
                    {
                        string msg = Resource1.VideoSource_HWMOTIONDETECTIONINVALIDSTD_IQ;
                        return new DataValidResult(false, msg);
                    }
                    if (!alarmRecordingEnabled || alarmFramerate < 1000)
                    {
                        string msg = Resource1.VideoSource_HWMOTIONDETECTIONINVALIDALARM_IQ;
                        return new DataValidResult(false, msg);
                    }
                }
                if (mdEntityFound && definition.IsMemberOfDeviceGroup(DeviceGroups.SamsungWithHwMotionDetectionGroup))
                {
                    var transmissionMode = videoSource.BaseProfileAlarm.Transmission.TransmissionType;
                    // Only HTTP and RTP_RTSP_UDP pass. Any other type, for example HTTP_MULTICAST,
                    // fails, and the message receives the manufacturer and the type's enum name.
                    if (transmissionMode != TransmissionType.HTTP && transmissionMode != TransmissionType.RTP_RTSP_UDP)
                    {
                        string msg = Resource1.VideoSource_MOTIONDETECTIONNotSupportedTransmission;
                        return new DataValidResult(false, string.Format(msg, definition.Manufacturer, transmissionMode.ToString()));
                    }
                }
            }
            return new DataValidResult(true);
        }

        /// <summary>
        /// Applies when multistreaming is on for this device group. Standard and alarm base
        /// profiles must share one resolution. The H264 setting decides which of the standard base
        /// profile and the first additional profile is the main stream. Certain main resolutions
        /// then fix what the additional stream may use; any main resolution not listed below is not
        /// constrained.
        /// </summary>
        private DataValidResult CheckStreamDependencyForIDS(VideoSourceEntity videoSource, DeviceDefinition definition)
        {
            if (videoSource.MultiStreamingEnabled &&
                definition.IsMemberOfDeviceGroup(DeviceGroups.IDSCameraDeviceGroup))
            {
                // Compares resolutions only, through EqualsOnlyResolution, on the standard and
                // alarm base profiles.
                if (!videoSource.BaseProfileStandard.ImageSize.EqualsOnlyResolution(videoSource.BaseProfileAlarm.ImageSize))
                {
                    return new DataValidResult(false, Resource1.VideoSource_MultistreamingStandardAndAlarmSameResolution);
                }
                VideoProfile mainStream;
                VideoProfile additionalStream;
                string mainStreamName;
                string additionalStreamName;
                string warningMsgAdditionalStreamToLag = Resource1.VideoSource_MultistreamingSecondResolution;
                var minExpectedResolution = new CameraResolution(640, 352);
                if (videoSource.StreamingMode == MediaCodec.H264)
                {
                    // For H264, the standard base profile is the main stream and the first
                    // additional profile is the second stream. The else branch swaps them.
                    mainStream = videoSource.BaseProfileStandard;
                    mainStreamName = Resource1.Configuration_Stream + " 1/2";
                    // Expects at least one additional profile whenever multistreaming is enabled,
                    // because index 0 is read without a count check.
                    additionalStream = videoSource.VideoProfiles[0];
                    additionalStreamName = Resource1.Configuration_Stream + " 2/2";
                }
                else
                {
                    additionalStream = videoSource.BaseProfileStandard;
                    additionalStreamName = Resource1.Configuration_Stream + " 1/2";
                    mainStream = videoSource.VideoProfiles[0];
                    mainStreamName = Resource1.Configuration_Stream + " 2/2";
                }
                // Rules: a main stream at CIF_PAL, 640x352 or D1_PAL needs the same resolution on
                // the additional stream. A main stream at HD_720p allows 640x352 or HD_720p. A
                // main stream at HD_1080p allows only 640x352.
                if(mainStream.ImageSize.EqualsOnlyResolution(CameraResolution.CIF_PAL) &&
                   !additionalStream.ImageSize.EqualsOnlyResolution(CameraResolution.CIF_PAL))
                {
                    return new DataValidResult(false, string.Format(warningMsgAdditionalStreamToLag, mainStreamName, additionalStreamName, CameraResolution.CIF_PAL));
                }
                if (mainStream.ImageSize.EqualsOnlyResolution(minExpectedResolution) &&
                    !additionalStream.ImageSize.EqualsOnlyResolution(minExpectedResolution))
                {
                    return new DataValidResult(false, string.Format(warningMsgAdditionalStreamToLag, mainStreamName, additionalStreamName, minExpectedResolution));
                }
                if (mainStream.ImageSize.EqualsOnlyResolution(CameraResolution.D1_PAL) &&
                    !additionalStream.ImageSize.EqualsOnlyResolution(CameraResolution.D1_PAL))
                {
                    return new DataValidResult(false, string.Format(warningMsgAdditionalStreamToLag, mainStreamName, additionalStreamName, CameraResolution.D1_PAL));
                }
                CameraResolution[] allowedResolutions720 = new[]
                {
                    minExpectedResolution, CameraResolution.HD_720p
                };
                if (mainStream.ImageSize.EqualsOnlyResolution(CameraResolution.HD_720p) &&
                    !additionalStream.ImageSize.IsResolutionInList(allowedResolutions720))
                {
                    // The message lists the allowed resolutions joined with commas, using each
                    // CameraResolution's string form.
                    return new DataValidResult(false, string.Format(warningMsgAdditionalStreamToLag, mainStreamName, additionalStreamName, String.Join<CameraResolution>(",", allowedResolutions720)));
                }
                if (mainStream.ImageSize.EqualsOnlyResolution(CameraResolution.HD_1080p) &&
                    !additionalStream.ImageSize.EqualsOnlyResolution(minExpectedResolution))
                {
                    return new DataValidResult(false, string.Format(warningMsgAdditionalStreamToLag, mainStreamName, additionalStreamName, minExpectedResolution));
                }
            }
            return new DataValidResult(true);
        }

        /// <summary>
        /// With multistreaming on, this check finds the largest H264 stream and treats it as the
        /// main stream. The largest remaining stream becomes the additional stream. Tiers of main
        /// resolution then cap the additional stream's resolution or require framerates of at most
        /// 15000. Every comparison uses CameraResolution's ordering operators.
        /// </summary>
        private DataValidResult CheckStreamDependencyForGrundigDynacolor(VideoSourceEntity videoSource, DeviceDefinition definition)
        {
            if (videoSource.MultiStreamingEnabled && definition.IsMemberOfDeviceGroup(DeviceGroups.GrundigDynacolor))
            {
                // Both values stay at these starting values when no profile streams H264. In that
                // case the additional stream is still taken from the first additional profile.
                CameraResolution maxMainStreamResolution = CameraResolution.Undefined;
                int maxMainStreamFrameRate = 1;

                CameraResolution additionalStreamResolution;
                int additionalStreamFramerate;

                // True while the main stream comes from the standard or alarm base profile. It
                // decides where the additional stream is taken from below.
                bool mainStreamIsstandardOrAlarmPofile = true;

                if (videoSource.BaseProfileStandard.StreamingMode == MediaCodec.H264)
                {
                    maxMainStreamResolution = videoSource.BaseProfileStandard.ImageSize;
                    maxMainStreamFrameRate = videoSource.BaseProfileStandard.Framerate;
                    // The alarm base profile replaces the standard one only when it compares
                    // strictly greater, so on a tie the standard profile's framerate is kept.
                    if (videoSource.BaseProfileAlarm.ImageSize > maxMainStreamResolution)
                    {
                        maxMainStreamResolution = videoSource.BaseProfileAlarm.ImageSize;
                        maxMainStreamFrameRate = videoSource.BaseProfileAlarm.Framerate;
                    }
                }
                // The first additional profile becomes the main stream only if it is H264 and
                // strictly larger than the best base profile found so far.
                if (videoSource.VideoProfiles[0].StreamingMode == MediaCodec.H264 &&
                    videoSource.VideoProfiles[0].ImageSize > maxMainStreamResolution)
                {
                    maxMainStreamResolution = videoSource.VideoProfiles[0].ImageSize;
                    maxMainStreamFrameRate = videoSource.VideoProfiles[0].Framerate;
                    mainStreamIsstandardOrAlarmPofile = false;
                }
                if (mainStreamIsstandardOrAlarmPofile)
                {
                    additionalStreamResolution = videoSource.VideoProfiles[0].ImageSize;
                    additionalStreamFramerate = videoSource.VideoProfiles[0].Framerate;
                }
                else
                {
                    // When the additional profile is the main stream, the larger of the standard
                    // and alarm base profiles becomes the additional stream, with its framerate.
                    additionalStreamResolution = videoSource.BaseProfileStandard.ImageSize;
                    additionalStreamFramerate = videoSource.BaseProfileStandard.Framerate;

                    if (videoSource.BaseProfileAlarm.ImageSize > additionalStreamResolution)
                    {
                        additionalStreamResolution = videoSource.BaseProfileAlarm.ImageSize;
                        additionalStreamFramerate = videoSource.BaseProfileAlarm.Framerate;
                    }
                }
                // Here "1/2" always labels the main stream and "2/2" the additional one, whichever
                // profiles they came from.
                string mainStreamName = Resource1.Configuration_Stream + " 1/2";
                string additionalStreamName = Resource1.Configuration_Stream + " 2/2";
                if (additionalStreamResolution > maxMainStreamResolution)
                {
                    return new DataValidResult(false, string.Format(Resource1.VideoSource_GrundigDynacolordMaxResolution, mainStreamName, additionalStreamName));
                }

                // The tiers are tested from the largest main resolution down, so only the first
                // matching tier applies. Main at 2592x1536 or more caps the additional stream at
                // 720x480. Main at 2048x1536 or more caps it at 1280x720.
                if (maxMainStreamResolution >= new CameraResolution(2592, 1536))
                {
                    var expectedResolution = new CameraResolution(720, 480);
                    if (additionalStreamResolution > expectedResolution)
                    {
                        return new DataValidResult(false, string.Format(Resource1.VideoSource_GrundigDynacolordMaxResolution, mainStreamName, additionalStreamName));
                    }
                }
                else if (maxMainStreamResolution >= new CameraResolution(2048, 1536))
                {
                    var expectedResolution = new CameraResolution(1280, 720);
                    if (additionalStreamResolution > expectedResolution)
                    {
                        return new DataValidResult(false, string.Format(Resource1.VideoSource_GrundigDynacolordMaxResolution, mainStreamName, additionalStreamName));
                    }
                }
                else if (maxMainStreamResolution >= CameraResolution.HD_1080p)
                {
                    // At the HD_1080p tier, two streams at HD_1080p or above both need framerates
                    // of at most 15000. Otherwise the additional stream is capped at 720x480 when
                    // the main framerate exceeds 15000, and at 1280x1024 when it does not.
                    if (additionalStreamResolution >= CameraResolution.HD_1080p)
                    {
                        if (additionalStreamFramerate > 15000 ||
                            maxMainStreamFrameRate > 15000)
                        {

                            return new DataValidResult(false, string.Format(Resource1.VideoSource_GrundigDynacolordMaxFPS, mainStreamName, additionalStreamName));
                        }
                    }
                    else
                    {
                        CameraResolution expectedResolution;
                        if (maxMainStreamFrameRate > 15000)
                        {
                            expectedResolution = new CameraResolution(720, 480);
                        }
                        else
                        {
                            expectedResolution = new CameraResolution(1280, 1024);
                        }
                        if (additionalStreamResolution > expectedResolution)
                        {
                            return new DataValidResult(false, string.Format(Resource1.VideoSource_GrundigDynacolordMaxResolution, mainStreamName, additionalStreamName));
                        }
                    }
                }
                else if (maxMainStreamResolution >= new CameraResolution(1280, 1024))
                {
                    // At the 1280x1024 tier, resolution is not capped. Only an additional stream
                    // at 1280x1024 or above is limited to a framerate of 15000.
                    if (additionalStreamResolution >= new CameraResolution(1280, 1024))
                    {
                        if (additionalStreamFramerate > 15000)
                        {
                            return new DataValidResult(false, string.Format(Resource1.VideoSource_GrundigDynacolordMaxFPS, mainStreamName, additionalStreamName));
                        }
                    }
                }
            }
            return new DataValidResult(true);
        }

        /// <summary>
        /// Applies with multistreaming on for this device group. Three sets of resolutions are
        /// defined. The main stream's set must also contain the other stream's resolution, and the
        /// second stream's framerate may not exceed the first's. Whether the standard base profile
        /// streams H264 decides which side is the main stream and which set of labels is used.
        /// </summary>
        private DataValidResult CheckStreamDependencyForAper(VideoSourceEntity videoSource, DeviceDefinition definition)
        {
            if (videoSource.MultiStreamingEnabled && definition.IsMemberOfDeviceGroup(DeviceGroups.AperDeviceGroup))
            {
                var validResolutions720 = new[]
                {
                    CameraResolution.HD_720p, CameraResolution.VGA, CameraResolution.QVGA
                };
                var validResolutionsCif = new[]
                {
                    CameraResolution.CIF4_PAL, CameraResolution.CIF_PAL
                };
                var validResolutionsCifNTSC = new[]
                {
                    CameraResolution.CIF4_NTSC, CameraResolution.CIF_NTSC
                };

                // When both the standard base profile and the first additional profile are H264,
                // or the device has this entity type, HD_720p is removed from the first set.
                if ((videoSource.BaseProfileStandard.StreamingMode == MediaCodec.H264 &&
                     videoSource.VideoProfiles[0].StreamingMode == MediaCodec.H264) || definition.EntityType == 203301)
                {
                    validResolutions720 = new[]
                    {
                        CameraResolution.VGA, CameraResolution.QVGA
                    };
                }
                // H264 on the standard base profile makes standard plus alarm the main stream.
                // Both must fall into the same set, tried in the order 720, CIF PAL, CIF NTSC, and
                // the first additional profile must then be in that set too.
                if (videoSource.BaseProfileStandard.StreamingMode == MediaCodec.H264)
                {
                    string mainStreamName = Resource1.Configuration_Stream + " 1/2";
                    string additionalStreamName = Resource1.Configuration_Stream + " 2/2";
                    if (videoSource.BaseProfileStandard.ImageSize.IsResolutionInList(validResolutions720) &&
                        videoSource.BaseProfileAlarm.ImageSize.IsResolutionInList(validResolutions720))
                    {
                        if (!videoSource.VideoProfiles[0].ImageSize.IsResolutionInList(validResolutions720))
                        {
                            return new DataValidResult(false,
                                string.Format(Resource1.VideoSource_MultistreamingSecondResolution, mainStreamName, additionalStreamName, string.Join<CameraResolution>(",", validResolutions720)));
                        }
                    }
                    else if (videoSource.BaseProfileStandard.ImageSize.IsResolutionInList(validResolutionsCif) &&
                        videoSource.BaseProfileAlarm.ImageSize.IsResolutionInList(validResolutionsCif))
                    {
                        if (!videoSource.VideoProfiles[0].ImageSize.IsResolutionInList(validResolutionsCif))
                        {
                            return new DataValidResult(false,
                                string.Format(Resource1.VideoSource_MultistreamingSecondResolution, mainStreamName, additionalStreamName, string.Join<CameraResolution>(",", validResolutionsCif)));
                        }
                    }
                    else if (videoSource.BaseProfileStandard.ImageSize.IsResolutionInList(validResolutionsCifNTSC) &&
                        videoSource.BaseProfileAlarm.ImageSize.IsResolutionInList(validResolutionsCifNTSC))
                    {
                        if (!videoSource.VideoProfiles[0].ImageSize.IsResolutionInList(validResolutionsCifNTSC))
                        {
                            return new DataValidResult(false,
                                string.Format(Resource1.VideoSource_MultistreamingSecondResolution, mainStreamName, additionalStreamName, string.Join<CameraResolution>(",", validResolutionsCifNTSC)));
                        }
                    }
                    else
                    {
                        // Example: standard H264 at HD_720p, alarm at VGA and an H264 additional
                        // profile. The first set shrinks to VGA and QVGA, and the standard
                        // resolution is in no set, so this first-resolution error names "1/2".
                        return new DataValidResult(false,
                            string.Format(Resource1.VideoSource_MultistreamingFirstResolution, mainStreamName));
                    }
                    // Example: standard at 10000 and alarm at 25000 give a maximum of 25000. An
                    // additional profile at 30000 then fails.
                    if (videoSource.VideoProfiles[0].Framerate > Math.Max(videoSource.BaseProfileStandard.Framerate, videoSource.BaseProfileAlarm.Framerate))
                    {
                        return new DataValidResult(false,
                            string.Format(Resource1.VideoSource_AperMultistreamingSecondMaxFPS, mainStreamName, additionalStreamName));
                    }
                }
                else
                {
                    // Without H264 on the standard base profile, the first additional profile is
                    // the main stream and its resolution picks the set. Both base profiles must
                    // fit that set, and their higher framerate may not exceed the additional
                    // profile's.
                    string mainStreamName = Resource1.Configuration_Stream + " 2/2";
                    string additionalStreamName = Resource1.Configuration_Stream + " 1/2";

                    if (videoSource.VideoProfiles[0].ImageSize.IsResolutionInList(validResolutions720))
                    {
                        if (!videoSource.BaseProfileStandard.ImageSize.IsResolutionInList(validResolutions720) ||
                            !videoSource.BaseProfileAlarm.ImageSize.IsResolutionInList(validResolutions720))
                        {
                            return new DataValidResult(false,
                                string.Format(Resource1.VideoSource_MultistreamingSecondResolution, mainStreamName, additionalStreamName, string.Join<CameraResolution>(",", validResolutions720)));
                        }
                    }
                    else if (videoSource.VideoProfiles[0].ImageSize.IsResolutionInList(validResolutionsCif))
                    {
                        if (!videoSource.BaseProfileStandard.ImageSize.IsResolutionInList(validResolutionsCif) ||
                            !videoSource.BaseProfileAlarm.ImageSize.IsResolutionInList(validResolutionsCif))
                        {
                            return new DataValidResult(false,
                                string.Format(Resource1.VideoSource_MultistreamingSecondResolution, mainStreamName, additionalStreamName, string.Join<CameraResolution>(",", validResolutionsCif)));
                        }
                    }
                    else if (videoSource.VideoProfiles[0].ImageSize.IsResolutionInList(validResolutionsCifNTSC))
                    {
                        if (!videoSource.BaseProfileStandard.ImageSize.IsResolutionInList(validResolutionsCifNTSC) ||
                            !videoSource.BaseProfileAlarm.ImageSize.IsResolutionInList(validResolutionsCifNTSC))
                        {
                            return new DataValidResult(false,
                                string.Format(Resource1.VideoSource_MultistreamingSecondResolution, mainStreamName, additionalStreamName, string.Join<CameraResolution>(",", validResolutionsCifNTSC)));
                        }
                    }
                    else
                    {
                        return new DataValidResult(false,
                            string.Format(Resource1.VideoSource_MultistreamingFirstResolution, mainStreamName));
                    }
                    if (Math.Max(videoSource.BaseProfileStandard.Framerate, videoSource.BaseProfileAlarm.Framerate) > videoSource.VideoProfiles[0].Framerate)
                    {
                        return new DataValidResult(false,
                            string.Format(Resource1.VideoSource_AperMultistreamingSecondMaxFPS, mainStreamName, additionalStreamName));
                    }

                }
            }
            return new DataValidResult(true);
        }

        /// <summary>
        /// Applies to devices in this group that support virtual cameras. Every enabled video
        /// source under the server needs one stream plus one per additional profile, and the total
        /// may not exceed MaxTotalNumberOfStreams of the matching capture mode.
        /// </summary>
        private DataValidResult CheckStreamLimitOnVCamsForArecont(DeviceDefinition definition, VideoServerEntity videoServer)
        {
            if (definition.IsMemberOfDeviceGroup(DeviceGroups.ArecontDeviceGroup) &&
                definition.VirtualCameraDefinition.CanVirtualCamera)
            {
                int numberOfNeededStreams = 0;
                foreach (HeavyweightEntity heavyweightEntity in videoServer.Children)
                {
                    var vs = heavyweightEntity as VideoSourceEntity;

                    if (vs != null && vs.Enabled)
                    {
                        // Example: two enabled sources with one and two additional profiles need 2
                        // + 3 = 5 streams. A source whose VideoProfiles is null counts as 1.
                        numberOfNeededStreams += (vs.VideoProfiles == null ? 1 : vs.VideoProfiles.Count + 1);
                    }
                }
                int maxNumberOfStreamsForResolution = 0;
                foreach (CaptureModeDefinition captureMode in definition.SupportedCaptureModes)
                {
                    // A device with exactly one supported capture mode always uses that mode's
                    // limit. Otherwise the mode whose resolution matches the server's capture mode
                    // resolution is used. If none matches, the limit stays 0 and any enabled
                    // source fails.
                    if (definition.SupportedCaptureModes.Count == 1 || captureMode.Resolution.EqualsOnlyResolution(videoServer.CaptureModeResolution))
                    {
                        maxNumberOfStreamsForResolution = captureMode.MaxTotalNumberOfStreams;
                        break;
                    }
                }
                if (numberOfNeededStreams > maxNumberOfStreamsForResolution)
                {
                    return new DataValidResult(false, string.Format(Resource1.VideoSource_MultiStreamingMaximumNumberOfStreamsDesc, maxNumberOfStreamsForResolution));
                }
            }
            return new DataValidResult(true);
        }

        /// <summary>
        /// Shows at most two informational hints before saving: one if any device can change
        /// capture mode online, and one if any device takes long to apply settings. Each hint
        /// appears once no matter how many devices match, and base.BeforeSave always runs
        /// afterwards.
        /// </summary>
        public override void BeforeSave()
        {
            bool showRebootNecessaryHint = false;
            for (int i = 0; i < VideoSource.VideoSources.Count; i++)
            {
                if (VideoSource.DeviceDefinitions[i].IsMemberOfDeviceGroup(
                        DeviceGroups.CaptureModePossibleOnline))
                {
                    showRebootNecessaryHint = true;
                }
            }
            if (showRebootNecessaryHint)
            {
                ShowInfo(Resource1.VideoSource_REBOOT_REQUIRED, string.Empty);
            }

            bool showDeviceRebootNecessaryHint = false;
            for (int i = 0; i < VideoSource.VideoSources.Count; i++)
            {
                if (VideoSource.DeviceDefinitions[i].IsMemberOfDeviceGroup(DeviceGroups.LongApplySettingsTimeDeviceGroup))
                {
                    showDeviceRebootNecessaryHint = true;
                }
            }
            if (showDeviceRebootNecessaryHint)
            {
                ShowInfo(Resource1.VideoSource_ApplySettingsTimeWarning, string.Empty);
            }

            base.BeforeSave();
        }

        /// <summary>
        /// Attached to CaptureMode in UpdateViewModel. Answering anything other than Yes restores
        /// the stored capture mode and reloads the whole page. A change is reported in both cases.
        /// The IgnoreModified guard keeps the reload from re-entering this handler.
        /// </summary>
        protected virtual void OnMultiConfigValueCaptureModeChanged()
        {
            if (!IgnoreModified)
            {
                IgnoreModified = true;
                string message = Resource1.VideoSource_ChangeCaptureModeWarning2;
                if (ShowQuestion(message, string.Empty, false) != VmsDialogResult.Yes)
                {
                    // The handler is detached before the reset so that restoring the value does
                    // not call it again. UpdateViewModel reattaches it afterwards.
                    CaptureMode.ValueChanged = null;
                    CaptureMode.UpdateViewModel(VideoSource.CaptureMode);
                    UpdateViewModel(EntityAgent, false);
                }
                IgnoreModified = false;
                OnMultiConfigValueChanged();
            }
        }
        /// <summary>
        /// The audio handler is attached only while the page is visible, and PageHide detaches it.
        /// Audio changes made while the page is hidden are therefore not reported here.
        /// </summary>
        public override void PageShow()
        {
            base.PageShow();
            if (StandardRecording != null && StandardRecording.AudioEnabled != null)
            {
                StandardRecording.AudioEnabled.ValueChanged = OnAudioEnabledValueChanged;
            }
        }

        public override void PageHide()
        {
            base.PageHide();
            if (StandardRecording != null && StandardRecording.AudioEnabled != null)
            {
                StandardRecording.AudioEnabled.ValueChanged = null;
            }
        }

        /// <summary>
        /// The hint appears only when audio is switched on for a server of type MVIServer. The
        /// change is reported whatever the value.
        /// </summary>
        protected virtual void OnAudioEnabledValueChanged()
        {
            EntityType mviServerType = VideoServer.VideoServerType.Value;
            if (StandardRecording.AudioEnabled.Value && mviServerType == EntityType.MVIServer)
            {
                string message = Resource1.VideoSource_ChangeAudioEnabledWarning;
                ShowInfo(message, string.Empty);
            }
            OnMultiConfigValueChanged();
        }
        /// <summary>
        /// Recomputes the caption the same way the VideoSource setter does, without replacing
        /// VideoSource.
        /// </summary>
        public void UpdatePageCaption()
        {
            PageCaption = VideoSource.BaseProfileStandard.Name.Value;
        }

        /// <summary>
        /// IgnoreModified is forced to true for the whole load, whatever the ignoreModified
        /// argument passed to the base class. Profiles are loaded before their change callbacks are
        /// attached, so loading fires nothing. Changes that the profile view models flagged while
        /// loading are reported only after IgnoreModified drops back to false.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            IgnoreModified = true;
            base.UpdateViewModel(entityAgent, ignoreModified);

            StandardRecording.UpdateViewmodel(VideoSource.BaseProfileStandard);
            AlarmRecording.UpdateViewmodel(VideoSource.BaseProfileAlarm);
            StandardRecording.OnVideoProfileChanged = OnMultiConfigValueChanged;
            AlarmRecording.OnVideoProfileChanged = OnMultiConfigValueChanged;

            // Multistreaming means at least one additional profile besides the two base profiles.
            IsMultiStreaming = VideoSource.AdditionalVideoProfiles.Count > 0;
            // A new list is built on every load from the current classifications, with
            // ClassificationSelectionChanged as its callback.
            ClassificationsListView = new VideoClassificationListViewModel(ApplicationViewModel.ViewModel.ConfigModeInstallationID, ClassificationSelectionChanged, StandardRecording.Classifications.Value);

            PageCaption = VideoSource.BaseProfileStandard.Name.Value;

            // Created only on the first load. Later loads reuse the same object and only refresh
            // it below.
            if (CaptureMode == null)
            {
                CaptureMode = new MultiConfigViewModel<CaptureModeDefinition>(VideoSource.CaptureMode);
            }
            StandardRecording.TransmissionMode.ValueChanged = OnMultiConfigValueTransmissionModeChanged;

            CaptureMode.UpdateViewModel(VideoSource.CaptureMode);
            CaptureMode.ValueChanged = OnMultiConfigValueCaptureModeChanged;
            ShowCaptureMode = CaptureMode.IsAvailable;
            ShowCaptureModeLabel = false;
            // The label is shown only when capture mode is available and exactly one value is
            // supported.
            if (CaptureMode.IsAvailable && CaptureMode.SupportedValues.Count == 1)
            {
                ShowCaptureModeLabel = true;
            }
            // This compares the freshly loaded standard and alarm profiles. When they match,
            // UseDifferentSettingsForAlarmRecording keeps whatever value it had before this load.
            if (AlarmRecordingIsDifferent)
            {
                UseDifferentSettingsForAlarmRecording = true;
            }

            MultiConfigEx<MultiVideoProfileConfiguration> alarmRecordingVideoProfile = VideoSource.AlarmRecordingVideoProfile;
            // An undefined alarm recording profile, or one other than the first supported value,
            // turns off both the alarm base stream and separate alarm settings, overriding the
            // assignment above.
            if (alarmRecordingVideoProfile.IsUndefined || alarmRecordingVideoProfile.Value != alarmRecordingVideoProfile.SupportedValues[0])
            {
                UseAlarmBaseStream = false;
                UseDifferentSettingsForAlarmRecording = false;
            }
            else
            {
                UseAlarmBaseStream = true;
            }

            // Lowered before the checks below so that OnMultiConfigValueChanged runs outside the
            // load.
            IgnoreModified = false;

            if (StandardRecording.Videoprofile.ModifiedOnLoad)
            {
                // The flag is cleared before reporting, so each load reports it at most once per
                // profile.
                StandardRecording.Videoprofile.ModifiedOnLoad = false;
                OnMultiConfigValueChanged();
            }
            if (AlarmRecording.Videoprofile.ModifiedOnLoad)
            {
                AlarmRecording.Videoprofile.ModifiedOnLoad = false;
                OnMultiConfigValueChanged();
            }
        }

        /// <summary>
        /// Device multicast is switched on only for HTTP_MULTICAST when the setting is available.
        /// Every other transmission type switches it off.
        /// </summary>
        private void OnMultiConfigValueTransmissionModeChanged()
        {
            if (StandardRecording.TransmissionMode.Value.TransmissionType == TransmissionType.HTTP_MULTICAST &&
                StandardRecording.DeviceMulticastEnabled.IsAvailable)
            {
                StandardRecording.DeviceMulticastEnabled.Value = true;

            }
            else
            {
                StandardRecording.DeviceMulticastEnabled.Value = false;
            }
            OnMultiConfigValueChanged();
        }

        /// <summary>
        /// Runs base.UpdateEntity first, then writes the two profiles and the capture mode back to
        /// VideoSource. Without the alarm base stream, the alarm view model is first reloaded from
        /// the standard base profile, so it holds standard values.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            if (!UseAlarmBaseStream)
            {
                IgnoreModified = true;
                AlarmRecording.UpdateViewmodel(VideoSource.BaseProfileStandard);
                IgnoreModified = false;
            }
            // Both view models write their fields into their Videoprofile objects before those
            // objects are assigned to VideoSource below.
            AlarmRecording.UpdateVideoprofile();
            StandardRecording.UpdateVideoprofile();
            VideoSource.CaptureMode = CaptureMode.GetMultiConfig();
            if (UseDifferentSettingsForAlarmRecording)
            {
                // Without separate alarm settings, the standard view model's Videoprofile is
                // assigned as both the alarm and the standard base profile.
                VideoSource.BaseProfileAlarm = AlarmRecording.Videoprofile;
            }
            else
            {
                VideoSource.BaseProfileAlarm = StandardRecording.Videoprofile;
            }
            VideoSource.BaseProfileStandard = StandardRecording.Videoprofile;

            // Listeners are notified only when profiles were actually deleted and a callback is
            // set.
            if (VideoSource.CheckAndDeleteSuperfluousVideoProfiles() && OnNumberOfVideoProfilesChanged != null)
            {
                OnNumberOfVideoProfilesChanged.Invoke(VideostreamsConfigPageForThisInstance);
            }
        }

        /// <summary>
        /// True when any of nine settings differs between standard and alarm and the alarm side
        /// offers that setting. Because &amp;&amp; binds tighter than ||, each comparison is paired
        /// with its own IsAvailable. Example: different framerates with the alarm Framerate
        /// unavailable do not count.
        /// </summary>
        private bool AlarmRecordingIsDifferent
        {
            get
            {
                if (StandardRecording.EncodingInterval.Value != AlarmRecording.EncodingInterval.Value &&
                    AlarmRecording.EncodingInterval.IsAvailable ||
                    StandardRecording.Framerate.Value != AlarmRecording.Framerate.Value &&
                        AlarmRecording.Framerate.IsAvailable ||
                    StandardRecording.IFrameDistance.Value != AlarmRecording.IFrameDistance.Value &&
                        AlarmRecording.IFrameDistance.IsAvailable ||
                    StandardRecording.MPEGProfiles.Value != AlarmRecording.MPEGProfiles.Value &&
                        AlarmRecording.MPEGProfiles.IsAvailable ||
                    StandardRecording.Quality.Value != AlarmRecording.Quality.Value &&
                        AlarmRecording.Quality.IsAvailable ||
                    StandardRecording.Resolutions.Value != AlarmRecording.Resolutions.Value &&
                        AlarmRecording.Resolutions.IsAvailable ||
                    StandardRecording.RTSPPort.Value != AlarmRecording.RTSPPort.Value &&
                        AlarmRecording.RTSPPort.IsAvailable ||
                    StandardRecording.BandwidthControls.Value != AlarmRecording.BandwidthControls.Value &&
                        AlarmRecording.BandwidthControls.IsAvailable ||
                    StandardRecording.Bandwidth.Value != AlarmRecording.Bandwidth.Value &&
                        AlarmRecording.Bandwidth.IsAvailable)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
