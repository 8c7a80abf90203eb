/*
 * Fetches camera recording statistics for a chosen time window, turns them into zone and camera
 * display objects, and builds a table report from them. LoadDatabaseInfo asks a device management
 * agent for the statistics, adds a synthetic summary camera that totals all resolved cameras, and
 * stores the outcome in _databaseInfo. GetDatabaseInfo and GenerateReportData only read that
 * stored result, so LoadDatabaseInfo must run first. Before any load, GetDatabaseInfo returns null
 * and GenerateReportData returns null. GenerateReportData lays out a landscape table with a zone
 * section followed by a camera section, one row per zone and one per camera, with the summary row
 * last.
 */
using System;
using System.Collections.Generic;

using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.Controls.ViewModels.DataExport;
using SolneDor.TextResources;
using Track = SolneDor.DataAccess.Track;

namespace SolneDor.Controls.ViewModels
{
    public class DeviceManagementInformationViewModel : AbstractEntityViewModel
    {
        /// <summary>
        /// Result of the most recent LoadDatabaseInfo call: either the agent's error code, or a
        /// tuple of zones (Item1) and cameras (Item2, with the summary camera as the final entry).
        /// Each load replaces it, so a failed load discards earlier data.
        /// </summary>
        private MethodResult<Tuple<List<DeviceManagementInformationZone>, List<DeviceManagementInformationCamera>>> _databaseInfo;

        /// <summary>
        /// Optional agent. When it is left null, LoadDatabaseInfo creates a
        /// DeviceManagementAgentImpl for this entity's installation and ID on every call. Setting
        /// it lets another implementation supply the statistics.
        /// </summary>
        public IDeviceManagementAgent DeviceManagementAgent { get; set; }

        public DeviceManagementInformationViewModel(LightweightEntity entity) : base(entity)
        {
        }

        /// <summary>
        /// Fills _databaseInfo by querying the agent for the window that ends now and reaches back
        /// by the span matching timeRange. Nothing is returned; callers read the outcome through
        /// GetDatabaseInfo or GenerateReportData.
        /// </summary>
        public void LoadDatabaseInfo(TimeRange timeRange)
        {
            TimeSpan timeSpan;
            // Maps the range to a span. Any value not listed falls back to one day, the same as
            // OneDay.
            switch (timeRange)
            {
                case TimeRange.OneHour:
                    timeSpan = new TimeSpan(0, 1, 0, 0);
                    break;

                case TimeRange.OneDay:
                    timeSpan = new TimeSpan(1, 0, 0, 0);
                    break;

                case TimeRange.OneWeek:
                    timeSpan = new TimeSpan(7, 0, 0, 0);
                    break;

                default:
                    timeSpan = new TimeSpan(1, 0, 0, 0);
                    break;
            }

            // The agent takes the window length in milliseconds. For example, OneHour gives
            // 3,600,000, OneDay gives 86,400,000 and OneWeek gives 604,800,000.
            long msUntilNow = (long)timeSpan.TotalMilliseconds;

            var deviceManagement = DeviceManagementAgent ?? new DeviceManagementAgentImpl(LightweightEntity.InstallationID, LightweightEntity.ID);
            // The request is given twenty times the default VMS timeout.
            var dbZoneCamera = deviceManagement.GetCameraRecordingStatistic(msUntilNow, VmsTimeout.Default * 20);
            // On failure only the error code is stored and no lists are built. GenerateReportData
            // then returns null.
            if (dbZoneCamera.Result != Error.OK)
            {
                _databaseInfo = new MethodResult<Tuple<List<DeviceManagementInformationZone>, List<DeviceManagementInformationCamera>>>(dbZoneCamera.Result);
                return;
            }

            var zones = new List<DeviceManagementInformationZone>();
            var cameras = new List<DeviceManagementInformationCamera>();

            var info = dbZoneCamera.ReturnValue;

            foreach (MdbZone zone in info.Zones.Zone)
            {
                // The zone status flag is the negation of IsStartup, so a startup zone is reported
                // with status false.
                zones.Add(new DeviceManagementInformationZone(zone.ZonePath, !zone.IsStartup, zone.IsWritable, zone.Quota, zone.UsedSpace));
            }

            // Accumulators for the summary row. The four timestamps start at -1, meaning no value
            // has been taken yet; the first resolved camera always overwrites them.
            long numberOfSequences = 0;
            long contentAmountOfFrames = 0;
            long contentAlarmAmountOfFrames = 0;
            long contentMaxTimerange = 0;
            long alarmMaxTimerange = 0;
            long standardOldestTimestamp = -1;
            long alarmOldestTimestamp = -1;
            long standardNewestTimestamp = -1;
            long alarmNewestTimestamp = -1;
            long contentSize = 0;
            long alarmSize = 0;
            long droppedFrames = 0;
            long alarmDroppedFrames = 0;
            long preAlarmDroppedFrames = 0;
            long preAlarmAmountOfFrames = 0;
            long totalPacketLossRatio = 0;

            foreach (MdbContent content in info.Contents.Content)
            {
                //Older version
                if (content.PreAlarmTrack == null)
                {
                    // Content without a pre-alarm track gets an empty Track in place. The
                    // pre-alarm sums below and the camera object built from this same content can
                    // then read its counts.
                    content.PreAlarmTrack = new Track();
                }

                // Resolves the camera's source ID to an entity in this installation to get a
                // display name. Content whose ID does not resolve is left out of the camera list
                // and out of every total below.
                var lightweightEntity = InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent.GetLightweightEntity(content.CameraSourceID);

                if (lightweightEntity != null)
                {
                    DeviceManagementInformationCamera c = new DeviceManagementInformationCamera(lightweightEntity.LocalizedName, content, info.ServerTimestamp);
                    cameras.Add(c);

                    // Counts, sizes, dropped frames and packet-loss values are plain sums across
                    // resolved cameras.
                    numberOfSequences += content.AmountOfSequences;
                    contentAmountOfFrames += content.StandardTrack.AmountOfFrames;
                    contentAlarmAmountOfFrames += content.AlarmTrack.AmountOfFrames;
                    totalPacketLossRatio += content.PacketLossRatio;

                    // Maximum time ranges keep the largest value seen. Because they start at 0, a
                    // negative value never wins.
                    contentMaxTimerange = (content.StandardTrack.MaxTimerange > contentMaxTimerange) ? content.StandardTrack.MaxTimerange : contentMaxTimerange;
                    alarmMaxTimerange = (content.AlarmTrack.MaxTimerange > alarmMaxTimerange) ? content.AlarmTrack.MaxTimerange : alarmMaxTimerange;

                    // The first resolved camera's oldest timestamp is taken as-is. After that, a
                    // camera replaces it only if its value is positive and smaller. For example,
                    // 800 then 0 then 300 gives 800, stays 800 (0 is ignored), then 300.
                    standardOldestTimestamp = (standardOldestTimestamp < 0 || (content.StandardTrack.OldestTimestamp > 0 && content.StandardTrack.OldestTimestamp < standardOldestTimestamp)) ? content.StandardTrack.OldestTimestamp : standardOldestTimestamp;
                    alarmOldestTimestamp = (alarmOldestTimestamp < 0 || (content.AlarmTrack.OldestTimestamp > 0 && content.AlarmTrack.OldestTimestamp < alarmOldestTimestamp)) ? content.AlarmTrack.OldestTimestamp : alarmOldestTimestamp;

                    // Works like the oldest rule, but keeps the larger value. For example, 500
                    // then 0 then 900 gives 500, stays 500, then 900.
                    standardNewestTimestamp = (standardNewestTimestamp < 0 || (content.StandardTrack.NewestTimestamp > 0 && content.StandardTrack.NewestTimestamp > standardNewestTimestamp)) ? content.StandardTrack.NewestTimestamp : standardNewestTimestamp;
                    alarmNewestTimestamp = (alarmNewestTimestamp < 0 || (content.AlarmTrack.NewestTimestamp > 0 && content.AlarmTrack.NewestTimestamp > alarmNewestTimestamp)) ? content.AlarmTrack.NewestTimestamp : alarmNewestTimestamp;

                    contentSize += content.StandardTrack.Size;
                    alarmSize += content.AlarmTrack.Size;

                    droppedFrames += content.StandardTrack.AmountOfDroppedFrames;
                    alarmDroppedFrames += content.AlarmTrack.AmountOfDroppedFrames;

                    // Pre-alarm totals only track frames and dropped frames. The summary pre-alarm
                    // track has no timestamps or sizes.
                    preAlarmDroppedFrames += content.PreAlarmTrack.AmountOfDroppedFrames;

                    preAlarmAmountOfFrames += content.PreAlarmTrack.AmountOfFrames;
                }
            }

            // Builds a synthetic content record that holds the totals. Empty strings and -1 fill
            // the identity fields, since no single camera applies. PacketLossRatio is a long
            // average using integer division: 10, 20 and 31 over three contents give 61 / 3 = 20.
            // With no contents it is 0.
            MdbContent summary = new MdbContent()
            {
                AmountOfSequences = numberOfSequences,
                CameraFirmware = string.Empty,
                CameraIP = string.Empty,
                CameraManufacturer = string.Empty,
                CameraModel = -1,
                CameraName = Resource1.DeviceManagementInformation_Summary,
                CameraSourceID = -1,
                StatusOfRecording = -1,
                PacketLossRatio = info.Contents.Content.Count > 0 ? totalPacketLossRatio / info.Contents.Content.Count : 0,
                StandardTrack = new Track()
                {
                    OldestTimestamp = standardOldestTimestamp,
                    AmountOfFrames = contentAmountOfFrames,
                    MaxTimerange = contentMaxTimerange,
                    NewestTimestamp = standardNewestTimestamp,
                    Size = contentSize,
                    AmountOfDroppedFrames = droppedFrames
                },
                AlarmTrack = new Track()
                {
                    OldestTimestamp = alarmOldestTimestamp,
                    AmountOfFrames = contentAlarmAmountOfFrames,
                    MaxTimerange = alarmMaxTimerange,
                    NewestTimestamp = alarmNewestTimestamp,
                    Size = alarmSize,
                    AmountOfDroppedFrames = alarmDroppedFrames
                },

                PreAlarmTrack = new Track()
                {
                    AmountOfFrames = preAlarmAmountOfFrames,
                    AmountOfDroppedFrames = preAlarmDroppedFrames
                }
            };

            // Wraps the summary with the localized summary label as its camera name and the same
            // server timestamp as the real cameras. Time-based values are therefore computed
            // against one reference point.
            DeviceManagementInformationCamera summaryDeviceManagementInformationCamera = new DeviceManagementInformationCamera(Resource1.DeviceManagementInformation_Summary, summary, info.ServerTimestamp);

            // Added after the loop, so the summary is always the last camera and the last row of
            // the report.
            cameras.Add(summaryDeviceManagementInformationCamera);

            // Success result. The zone list and camera list are stored together as one tuple.
            _databaseInfo = new MethodResult<Tuple<List<DeviceManagementInformationZone>, List<DeviceManagementInformationCamera>>>(new Tuple<List<DeviceManagementInformationZone>, List<DeviceManagementInformationCamera>>(zones, cameras));
        }

        /// <summary>
        /// Returns the stored result unchanged. It is null until LoadDatabaseInfo has run, and it
        /// holds only an error code after a failed load.
        /// </summary>
        public MethodResult<Tuple<List<DeviceManagementInformationZone>, List<DeviceManagementInformationCamera>>> GetDatabaseInfo()
        {
            return _databaseInfo;
        }

        /// <summary>
        /// Builds the export table from the stored result. It returns null when nothing has been
        /// loaded or the last load failed. timeRange is only printed as a label row; it does not
        /// change the data, which was fixed by the earlier LoadDatabaseInfo call.
        /// </summary>
        public UniversalReportDataModel GenerateReportData(string timeRange)
        {
            if (_databaseInfo == null || _databaseInfo.Result != Error.OK)
            {
                return null;
            }

            var info = _databaseInfo.ReturnValue;
            var allZones = info.Item1;
            var allCameras = info.Item2;
            var urdm = new UniversalReportDataModel();

            // Landscape orientation, since the camera section is wide.
            urdm.Orientation = TableOrientation.Landscape;

            // The five zone columns. Their order must match the values passed to AddRow for each
            // zone below.
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_Path);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_Status);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_Writable);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_AssignedDiskSpaceGB);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_UsedDiskSpaceGB);

            // Column count is captured now, before the camera columns are added. It gives the zone
            // section's width, and the camera section's width is derived from it later.
            var zoneColumnsCount = urdm.ColumnsCount();

            // Section header spanning the zone columns added so far.
            urdm.AddTableSection(Resource1.DeviceManagementInformation_Zones, zoneColumnsCount);

            foreach (var z in allZones)
            {
                // One row per zone, with values in the same order as the five zone columns.
                urdm.AddRow(z.Path, z.Status, z.Writable, z.AssignedDiskSpaceAsString, z.UsedDiskSpaceAsString);
            }

            // An empty row, then a row with the selected time range label, separate the zone rows
            // from the camera rows that follow.
            urdm.AddRow();
            urdm.AddRow(Resource1.DeviceManagementInformation_SelectedTimeRange, timeRange);

            // Camera columns are appended after the zone columns. There are nine identity columns,
            // then twenty-one standard-recording columns, twenty-one alarm-recording columns and
            // three pre-alarm columns. The AddRow call for each camera must supply values in
            // exactly this order.
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_Camera);
            urdm.AddTableColumn(Resource1.ConfigSettingExport_Header_IpAdresse);
            urdm.AddTableColumn(Resource1.Manufacturer);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_CameraModel);
            urdm.AddTableColumn(Resource1.Configuration_SPC_SourceID);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_Recording);
            urdm.AddTableColumn(Resource1.VideoServerFirmwareWithColon);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_Sequences);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_PacketLossRatio);

            // Per-track headers join the metric label and the recording type with a colon, so the
            // standard and alarm blocks share labels but stay distinct.
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_Images + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_DroppedFrames + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_MaximumTimeRange + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_ActualTimeRange + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_FirstImage + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_LastImage + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_AgeOfOldestTimeStamp + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_PercentageOfTimeUsed + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_TimeRange + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_PercentTime + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_UsedDiskSpaceGB + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.Common_Width + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.Common_Height + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedWidth + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedHeight + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.Configuration_StreamCodec + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedCodec + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.StatisticalDataFramerate + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedFramerate + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_Bitrate + ":" + Resource1.Common_StandardRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedBitrate + ":" + Resource1.Common_StandardRecording);

            // The alarm block repeats the standard block's twenty-one headers in the same order.
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_Images + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_DroppedFrames + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_MaximumTimeRange + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_ActualTimeRange + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_FirstImage + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_LastImage + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_AgeOfOldestTimeStamp + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_PercentageOfTimeUsed + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_TimeRange + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_PercentTime + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_UsedDiskSpaceGB + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.Common_Width + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.Common_Height + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedWidth + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedHeight + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.Configuration_StreamCodec + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedCodec + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.StatisticalDataFramerate + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedFramerate + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_Bitrate + ":" + Resource1.Common_AlarmRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedBitrate + ":" + Resource1.Common_AlarmRecording);

            // The pre-alarm block has only framerate, dropped frames and frame count, matching the
            // limited data the summary pre-alarm track carries.
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_VideoFramerate + ":" + Resource1.Common_PreAlarmRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_AmountOfDroppedFrames + ":" + Resource1.Common_PreAlarmRecording);
            urdm.AddTableColumn(Resource1.DeviceManagementInformation_AmountOfFrames + ":" + Resource1.Common_PreAlarmRecording);

            // The camera section spans every column added after zoneColumnsCount was taken, which
            // is the nine identity, forty-two track and three pre-alarm columns.
            urdm.AddTableSection(Resource1.DeviceManagementInformation_Cameras, urdm.ColumnsCount() - zoneColumnsCount);

            foreach (var c in allCameras)
            {
                // One row per camera, including the trailing summary. Values follow the camera
                // column order exactly. PacketLossRatio is divided by 1000 as a float, so a stored
                // 2500 prints as 2.5. For the summary row the identity fields show the empty
                // strings and -1 values set in LoadDatabaseInfo.
                urdm.AddRow(
                c.Camera,
                c.Content.CameraIP,
                c.Content.CameraManufacturer,
                c.Content.CameraModelName,
                c.Content.CameraSourceID,
                c.Content.StatusOfRecording,
                c.Content.CameraFirmware,
                c.Content.AmountOfSequences,
                c.Content.PacketLossRatio / 1000f,

                //Standard Recording
                c.StandardTrack.Track.AmountOfFrames,
                c.StandardTrack.Track.AmountOfDroppedFrames,
                c.StandardTrack.MaximumTimeRangeAsString,
                c.StandardTrack.ActualTimeRangeAsString,

                c.StandardTrack.FirstImageAsDateTime,
                c.StandardTrack.LastImageAsDateTime,
                c.StandardTrack.AgeOfOldestTimestampInTimeRange,
                c.StandardTrack.PercentageOfTimeUsedInTimeRange,
                c.StandardTrack.TimeRangeAsString,
                c.StandardTrack.PercentTime,
                c.StandardTrack.SizeInGB,

                c.StandardTrack.Track.Width,
                c.StandardTrack.Track.Height,
                c.StandardTrack.Track.ExpectedWidth,
                c.StandardTrack.Track.ExpectedHeight,
                c.StandardTrack.VideoCodec,
                c.StandardTrack.ExpectedVideoCodec,
                c.StandardTrack.VideoFramerate,
                c.StandardTrack.ExpectedVideoFramerate,
                c.StandardTrack.Track.VideoBitrate,
                c.StandardTrack.Track.ExpectedVideoBitrate,

                //Alarm Recording
                c.AlarmTrack.Track.AmountOfFrames,
                c.AlarmTrack.Track.AmountOfDroppedFrames,
                c.AlarmTrack.MaximumTimeRangeAsString,
                c.AlarmTrack.ActualTimeRangeAsString,

                c.AlarmTrack.FirstImageAsDateTime,
                c.AlarmTrack.LastImageAsDateTime,
                c.AlarmTrack.AgeOfOldestTimestampInTimeRange,
                c.AlarmTrack.PercentageOfTimeUsedInTimeRange,
                c.AlarmTrack.TimeRangeAsString,
                c.AlarmTrack.PercentTime,
                c.AlarmTrack.SizeInGB,

                c.AlarmTrack.Track.Width,
                c.AlarmTrack.Track.Height,
                c.AlarmTrack.Track.ExpectedWidth,
                c.AlarmTrack.Track.ExpectedHeight,
                c.AlarmTrack.VideoCodec,
                c.AlarmTrack.ExpectedVideoCodec,
                c.AlarmTrack.VideoFramerate,
                c.AlarmTrack.ExpectedVideoFramerate,
                c.AlarmTrack.Track.VideoBitrate,
                c.AlarmTrack.Track.ExpectedVideoBitrate,

                //Pre Alarm Recording
                c.PreAlarmTrack.VideoFramerate,
                c.PreAlarmTrack.Track.AmountOfDroppedFrames,
                c.PreAlarmTrack.Track.AmountOfFrames
                );
            }

            // The model holds both sections. Rendering it is left to the caller.
            return urdm;
        }
    }
}
