/*
 * Loads camera recording statistics for one entity from a device management agent and turns them
 * into a zone list and a camera list that ends with one summary row. It then lays those lists out
 * as a two-section report table. LoadDatabaseInfo must run first: it stores either the agent's
 * error code or the two lists in one field, which GetDatabaseInfo returns unchanged and
 * GenerateReportData reads. The summary camera is built from totals, maxima and extreme timestamps
 * gathered over the cameras whose source ID resolves to an entity. GenerateReportData writes the
 * zone columns and rows before it adds the camera columns, so the camera section width comes from
 * the difference in column counts.
 */
using System;
using System.Collections.Generic;
using System.Windows;


using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    /// <summary>
    /// Uses the LightweightEntity and InstallationID from AbstractEntityViewModel to reach the
    /// agent and to resolve camera names.
    /// </summary>
    public class DeviceManagementInformationViewModel : AbstractEntityViewModel
    {
        /// <summary>
        /// When this is null, LoadDatabaseInfo builds a new DeviceManagementAgentImpl from the
        /// entity's installation ID and ID on every call; when it is set, that call uses the given
        /// agent instead.
        /// </summary>
        public DeviceManagementAgent DeviceManagementAgent { get; internal set; }

        /// <summary>
        /// Selects the look-back window sent to the agent: ONE_HOUR is 3,600,000 ms, ONE_DAY is
        /// 86,400,000 ms and ONE_WEEK is 604,800,000 ms.
        /// </summary>
        public enum TimeRange { ONE_HOUR, ONE_DAY, ONE_WEEK }

        /// <summary>
        /// Null until LoadDatabaseInfo first runs; after that it holds either only the agent's
        /// error code or a result built from the tuple of the zone list (Item1) and the camera list
        /// (Item2). Each load replaces it.
        /// </summary>
        private MethodResult<Tuple<List<DeviceManagementInformationZone>, List<DeviceManagementInformationCamera>>> DatabaseInfo;

        /// <summary>
        /// Only passes the entity to the base class; no agent is set here, so a default agent is
        /// created at load time unless DeviceManagementAgent has been assigned.
        /// </summary>
        public DeviceManagementInformationViewModel(LightweightEntity entity)
            : base(entity)
        {

        }

        /// <summary>
        /// Runs synchronously and waits for the agent's answer, passing twenty times the default
        /// timeout; the result is kept in DatabaseInfo, not returned.
        /// </summary>
        public void LoadDatabaseInfo(TimeRange timeRange)
        {
            TimeSpan timerange;
            // Any value other than ONE_HOUR and ONE_WEEK, including ONE_DAY and out-of-range
            // casts, falls to the one-day default.
            switch (timeRange)
            {
                case TimeRange.ONE_HOUR :
                    timerange = new TimeSpan(1, 0, 0);
                    break;
                case TimeRange.ONE_WEEK :
                    timerange = new TimeSpan(7, 0, 0, 0);
                    break;
                default :
                    timerange = new TimeSpan(1, 0, 0, 0);
                    break;
            }

            // The agent takes the window in milliseconds; TotalMilliseconds is a double and is
            // truncated here, so one week gives 604800000.
            long timerangeinms = (long)timerange.TotalMilliseconds;

            DeviceManagementAgent dm = DeviceManagementAgent;
            // A locally created agent is used for this call only and is not stored in the
            // property.
            if (dm == null)
                dm = new DeviceManagementAgentImpl(LightweightEntity.InstallationID, LightweightEntity.ID);

            MethodResult<CameraRecordingStatistic> getStatisticResult = dm.GetCameraRecordingStatistic(timerangeinms, VmsTimeout.Default * 20);

            // On failure the earlier lists are dropped and DatabaseInfo carries only the error
            // code, so GenerateReportData returns null until a later load succeeds.
            if (getStatisticResult.Result != Error.OK)
            {
                this.DatabaseInfo = new MethodResult<Tuple<List<DeviceManagementInformationZone>, List<DeviceManagementInformationCamera>>>(getStatisticResult.Result);
                return;
            }

            List<DeviceManagementInformationZone> zonelist = new List<DeviceManagementInformationZone>();
            List<DeviceManagementInformationCamera> contentlist = new List<DeviceManagementInformationCamera>();

            CameraRecordingStatistic recordingstatistic = getStatisticResult.ReturnValue;

            // IsStartup is passed negated as the zone's second argument; zones keep the order of
            // the agent's list.
            foreach (MdbZone zone in recordingstatistic.Zones.Zone)          
                zonelist.Add(new DeviceManagementInformationZone(zone.ZonePath, !zone.IsStartup, zone.IsWritable, zone.Quota, zone.UsedSpace));
  
            // Running totals for the summary camera, added up only over cameras whose source ID
            // resolves to an entity.
            long summarySequences = 0;

            long summaryStdTimerange = 0;
            long summaryStdFrames = 0;
            long summaryStdDroppedFrames = 0;
            long summaryStdSize = 0;

            long summaryAlmTimerange = 0;
            long summaryAlmFrames = 0;
            long summaryAlmDroppedFrames = 0;
            long summaryAlmSize = 0;

            long summaryPrAlmFrames = 0;
            long summaryPrAlmDroppedFrames = 0;

            // -1 marks that no timestamp has been seen yet for the oldest and newest merges below;
            // if no camera is counted, the summary keeps -1.
            long summaryStdOldestTS = -1;
            long summaryAlmOldestTS = -1;
            long summaryStdNewestTS = -1;
            long summaryAlmNewestTS = -1;

            long summaryPacketLossRatio = 0;

            foreach (MdbContent content in recordingstatistic.Contents.Content)
            {
                // A missing pre-alarm track is replaced in the statistic itself with an empty
                // Track, so the pre-alarm sums below and the camera built from this content can
                // read its counts; this also happens for cameras that are then skipped.
                if (content.PreAlarmTrack == null) content.PreAlarmTrack = new Track();

                // Resolves the camera's display name through the installation's entity agent; a
                // content whose source ID yields no entity is left out of the camera list and of
                // every summary value.
                LightweightEntity lwse = InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent.GetLightweightEntity(content.CameraSourceID);

                if (lwse != null)
                {
                    DeviceManagementInformationCamera cam = new DeviceManagementInformationCamera(lwse.LocalizedName, content, recordingstatistic.ServerTimestamp);
                    contentlist.Add(cam);

                    summarySequences += content.AmountOfSequences;

                    summaryStdFrames += content.StandardTrack.AmountOfFrames;
                    summaryAlmFrames += content.AlarmTrack.AmountOfFrames;

                    // Summed here and averaged when the summary is built, using long division by
                    // the count of all contents in the statistic: ratios 10 and 25 over two
                    // contents give 35 / 2 = 17. With no contents the average is 0 instead of a
                    // division by zero.
                    summaryPacketLossRatio += content.PacketLossRatio;

                    // The summary keeps the largest MaxTimerange of any counted camera rather than
                    // a sum, so values 3000 and 5000 give 5000.
                    summaryStdTimerange = content.StandardTrack.MaxTimerange > summaryStdTimerange ? content.StandardTrack.MaxTimerange : summaryStdTimerange;
                    summaryAlmTimerange = content.AlarmTrack.MaxTimerange > summaryAlmTimerange ? content.AlarmTrack.MaxTimerange : summaryAlmTimerange;

                    // The first counted camera always seeds the oldest timestamp; after that, only
                    // a positive timestamp that is older replaces it. With 500, 0 and 300 the
                    // value goes to 500, stays at 500, then becomes 300.
                    summaryStdOldestTS = (summaryStdOldestTS < 0 || (content.StandardTrack.OldestTimestamp > 0 && content.StandardTrack.OldestTimestamp < summaryStdOldestTS)) ? content.StandardTrack.OldestTimestamp : summaryStdOldestTS;
                    summaryAlmOldestTS = (summaryAlmOldestTS < 0 || (content.AlarmTrack.OldestTimestamp > 0 && content.AlarmTrack.OldestTimestamp < summaryAlmOldestTS)) ? content.AlarmTrack.OldestTimestamp : summaryAlmOldestTS;

                    // Works like the oldest merge: the first counted camera seeds it, then only a
                    // positive, newer timestamp replaces it, so 500, 0 and 800 end at 800.
                    summaryStdNewestTS = (summaryStdNewestTS < 0 || (content.StandardTrack.NewestTimestamp > 0 && content.StandardTrack.NewestTimestamp > summaryStdNewestTS)) ? content.StandardTrack.NewestTimestamp : summaryStdNewestTS;
                    summaryAlmNewestTS = (summaryAlmNewestTS < 0 || (content.AlarmTrack.NewestTimestamp > 0 && content.AlarmTrack.NewestTimestamp > summaryAlmNewestTS)) ? content.AlarmTrack.NewestTimestamp : summaryAlmNewestTS;

                    // Sizes and dropped-frame counts are plain sums across the counted cameras.
                    summaryStdSize += content.StandardTrack.Size;
                    summaryAlmSize += content.AlarmTrack.Size;

                    summaryStdDroppedFrames += content.StandardTrack.AmountOfDroppedFrames;
                    summaryAlmDroppedFrames += content.AlarmTrack.AmountOfDroppedFrames;
                    summaryPrAlmDroppedFrames += content.PreAlarmTrack.AmountOfDroppedFrames;

                    // Pre-alarm frames are summed, but the summary's pre-alarm track gets no
                    // timestamps and no size.
                    summaryPrAlmFrames += content.PreAlarmTrack.AmountOfFrames;
                }
            }

            // create summary cam
            MdbContent summaryContent = new MdbContent()
            {
                AmountOfSequences = summarySequences,
                CameraFirmware = String.Empty,
                CameraIP = string.Empty,
                CameraManufacturer = string.Empty,
                CameraModel = -1,
                CameraName = Resource1.DeviceManagementInformation_Summary,
                CameraSourceID = -1,
                StatusOfRecording = -1,

                PacketLossRatio = recordingstatistic.Contents.Content.Count > 0 ? summaryPacketLossRatio / recordingstatistic.Contents.Content.Count : 0,

                StandardTrack = new Track()
                {
                    OldestTimestamp = summaryStdOldestTS,
                    AmountOfFrames = summaryStdFrames,
                    MaxTimerange = summaryStdTimerange,
                    NewestTimestamp = summaryStdNewestTS,
                    Size = summaryStdSize,
                    AmountOfDroppedFrames = summaryStdDroppedFrames
                },
                AlarmTrack = new Track()
                {
                    OldestTimestamp = summaryAlmOldestTS,
                    AmountOfFrames = summaryAlmFrames,
                    MaxTimerange = summaryAlmTimerange,
                    NewestTimestamp = summaryAlmNewestTS,
                    Size = summaryAlmSize,
                    AmountOfDroppedFrames = summaryAlmDroppedFrames
                },

                PreAlarmTrack = new Track()
                {
                    AmountOfFrames = summaryPrAlmFrames,
                    AmountOfDroppedFrames = summaryPrAlmDroppedFrames
                }
            };

            // The summary row uses the same server timestamp as the real cameras and is added
            // after them, so it is always the last camera. It is present even when every camera
            // was skipped; its source ID, model and recording status are -1 and its IP,
            // manufacturer and firmware are empty.
            DeviceManagementInformationCamera summaryCam = new DeviceManagementInformationCamera(Resource1.DeviceManagementInformation_Summary, summaryContent, recordingstatistic.ServerTimestamp);
            contentlist.Add(summaryCam);

            // Reached only on success; GenerateReportData depends on this tuple order, zones
            // first, through Item1 and Item2.
            this.DatabaseInfo = new MethodResult<Tuple<List<DeviceManagementInformationZone>, List<DeviceManagementInformationCamera>>>(new Tuple<List<DeviceManagementInformationZone>, List<DeviceManagementInformationCamera>>(zonelist, contentlist));
        }

        /// <summary>
        /// Returns the stored result as it is, which is null if LoadDatabaseInfo has not run.
        /// </summary>
        public MethodResult<Tuple<List<DeviceManagementInformationZone>, List<DeviceManagementInformationCamera>>> GetDatabaseInfo()
        {
            return DatabaseInfo;
        }

        /// <summary>
        /// timeRange is only display text for the selected-range row; the data comes from the last
        /// load, whatever window it used. Returns null if nothing was loaded or the load failed.
        /// </summary>
        public UniversalReportDataModel GenerateReportData(string timeRange)
        {
            if (DatabaseInfo == null || DatabaseInfo.Result != Error.OK) return null;

            Tuple<List<DeviceManagementInformationZone>, List<DeviceManagementInformationCamera>> dbinfo = DatabaseInfo.ReturnValue;

            List<DeviceManagementInformationZone> zones = dbinfo.Item1;
            List<DeviceManagementInformationCamera> cameras = dbinfo.Item2;

            UniversalReportDataModel data = new UniversalReportDataModel();
            data.Orientation = TableOrientation.Landscape;

            //Spaltennamen Zonen
            data.AddTableColumn(Resource1.DeviceManagementInformation_Path, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_Status, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_Writable, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_AssignedDiskSpaceGB, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_UsedDiskSpaceGB, -1);

            // Read after the five zone columns and before any camera column is added; the camera
            // section width further down depends on this snapshot.
            int zonecolumncnt = data.ColumnsCount();

            // The zone section spans exactly the zone columns, and each zone row supplies five
            // values in the same column order.
            data.AddTableSection(Resource1.DeviceManagementInformation_Zones, zonecolumncnt);
                                    
            foreach (DeviceManagementInformationZone zone in zones)
                data.AddRow(zone.Path, zone.Status, zone.Writable, zone.AssignedDiskSpaceAsString, zone.UsedDiskSpaceAsString);
            
            // An empty row separates the zone rows from the selected-time-range row, which fills
            // only the first two cells.
            data.AddRow();

            data.AddRow(Resource1.DeviceManagementInformation_SelectedTimeRange, timeRange);

            //camera headers

            data.AddTableColumn(Resource1.DeviceManagementInformation_Camera, -1);
            data.AddTableColumn(Resource1.ConfigSettingExport_Header_IpAdresse, -1);
            data.AddTableColumn(Resource1.Manufacturer, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_CameraModel, -1);
            data.AddTableColumn(Resource1.Configuration_SPC_SourceID, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_Recording, -1);
            data.AddTableColumn(Resource1.VideoServerFirmwareWithColon, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_Sequences, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_PacketLossRatio, -1);

            // Each standard column label is the metric name joined to the standard-recording name
            // with a colon; the 21 standard columns match one-for-one the 21 standard values in
            // each camera row.
            data.AddTableColumn(Resource1.DeviceManagementInformation_Images + ":" + Resource1.Common_StandardRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_DroppedFrames + ":" + Resource1.Common_StandardRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_MaximumTimeRange + ":" + Resource1.Common_StandardRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_ActualTimeRange + ":" + Resource1.Common_StandardRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_FirstImage + ":" + Resource1.Common_StandardRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_LastImage + ":" + Resource1.Common_StandardRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_AgeOfOldestTimeStamp + ":" + Resource1.Common_StandardRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_PercentageOfTimeUsed + ":" + Resource1.Common_StandardRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_TimeRange + ":" + Resource1.Common_StandardRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_PercentTime + ":" + Resource1.Common_StandardRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_UsedDiskSpaceGB + ":" + Resource1.Common_StandardRecording, -1);
            data.AddTableColumn(Resource1.Common_Width + ":" + Resource1.Common_StandardRecording, -1);
            data.AddTableColumn(Resource1.Common_Height + ":" + Resource1.Common_StandardRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedWidth + ":" + Resource1.Common_StandardRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedHeight + ":" + Resource1.Common_StandardRecording, -1);

            data.AddTableColumn(Resource1.Configuration_StreamCodec + ":" + Resource1.Common_StandardRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedCodec + ":" + Resource1.Common_StandardRecording, -1);
            data.AddTableColumn(Resource1.StatisticalDataFramerate + ":" + Resource1.Common_StandardRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedFramerate + ":" + Resource1.Common_StandardRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_Bitrate + ":" + Resource1.Common_StandardRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedBitrate + ":" + Resource1.Common_StandardRecording, -1);

            //#####################################################################################

            data.AddTableColumn(Resource1.DeviceManagementInformation_Images + ":" + Resource1.Common_AlarmRecording, -1);
            // The alarm block has the same columns as the standard block, including the
            // age-of-oldest-timestamp and percentage-of-time-used columns.
            data.AddTableColumn(Resource1.DeviceManagementInformation_DroppedFrames + ":" + Resource1.Common_AlarmRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_MaximumTimeRange + ":" + Resource1.Common_AlarmRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_ActualTimeRange + ":" + Resource1.Common_AlarmRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_FirstImage + ":" + Resource1.Common_AlarmRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_LastImage + ":" + Resource1.Common_AlarmRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_AgeOfOldestTimeStamp + ":" + Resource1.Common_AlarmRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_PercentageOfTimeUsed + ":" + Resource1.Common_AlarmRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_TimeRange + ":" + Resource1.Common_AlarmRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_PercentTime + ":" + Resource1.Common_AlarmRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_UsedDiskSpaceGB + ":" + Resource1.Common_AlarmRecording, -1);
            data.AddTableColumn(Resource1.Common_Width + ":" + Resource1.Common_AlarmRecording, -1);
            data.AddTableColumn(Resource1.Common_Height + ":" + Resource1.Common_AlarmRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedWidth + ":" + Resource1.Common_AlarmRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedHeight + ":" + Resource1.Common_AlarmRecording, -1);

            data.AddTableColumn(Resource1.Configuration_StreamCodec + ":" + Resource1.Common_AlarmRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedCodec + ":" + Resource1.Common_AlarmRecording, -1);
            data.AddTableColumn(Resource1.StatisticalDataFramerate + ":" + Resource1.Common_AlarmRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedFramerate + ":" + Resource1.Common_AlarmRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_Bitrate + ":" + Resource1.Common_AlarmRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_ExpectedBitrate + ":" + Resource1.Common_AlarmRecording, -1);

            //#####################################################################################

            data.AddTableColumn(Resource1.DeviceManagementInformation_VideoFramerate + ":" + Resource1.Common_PreAlarmRecording, -1);
            // The pre-alarm block has three columns, frame rate, dropped frames and frames, in the
            // order the camera rows supply them.
            data.AddTableColumn(Resource1.DeviceManagementInformation_AmountOfDroppedFrames + ":" + Resource1.Common_PreAlarmRecording, -1);
            data.AddTableColumn(Resource1.DeviceManagementInformation_AmountOfFrames + ":" + Resource1.Common_PreAlarmRecording, -1);

            // The camera section spans only the columns added after the zone snapshot: 9 camera
            // columns, 21 standard, 21 alarm and 3 pre-alarm give 54.
            data.AddTableSection(Resource1.DeviceManagementInformation_Cameras, data.ColumnsCount() - zonecolumncnt);

            // Each row passes its 54 values by position, so adding, removing or reordering a
            // column above needs the same change here. Packet loss is divided by 1000.0f, so a
            // stored 17 prints as 0.017, and the summary camera comes out as the last row.
            foreach (DeviceManagementInformationCamera cam in cameras)
                data.AddRow(    cam.Camera,
                                cam.Content.CameraIP,
                                cam.Content.CameraManufacturer,
                                cam.Content.CameraModelName,
                                cam.Content.CameraSourceID,
                                cam.Content.StatusOfRecording,
                                cam.Content.CameraFirmware,
                                cam.Content.AmountOfSequences,
                                cam.Content.PacketLossRatio / 1000.0f,

                                cam.StandardTrack.Track.AmountOfFrames,
                                cam.StandardTrack.Track.AmountOfDroppedFrames,
                                cam.StandardTrack.MaximumTimeRangeAsString,
                                cam.StandardTrack.ActualTimeRangeAsString,
                                cam.StandardTrack.FirstImageAsDateTime,
                                cam.StandardTrack.LastImageAsDateTime,
                                cam.StandardTrack.AgeOfOldestTimestampInTimeRange,
                                cam.StandardTrack.PercentageOfTimeUsedInTimeRange,
                                cam.StandardTrack.TimeRangeAsString,
                                cam.StandardTrack.PercentTime,
                                cam.StandardTrack.SizeInGB,
                                cam.StandardTrack.Track.Width,
                                cam.StandardTrack.Track.Height,
                                cam.StandardTrack.Track.ExpectedWidth,
                                cam.StandardTrack.Track.ExpectedHeight,
                
                                cam.StandardTrack.VideoCodec,
                                cam.StandardTrack.ExpectedVideoCodec,
                                cam.StandardTrack.VideoFramerate,
                                cam.StandardTrack.ExpectedVideoFramerate,
                                cam.StandardTrack.Track.VideoBitrate,
                                cam.StandardTrack.Track.ExpectedVideoBitrate,

                                cam.AlarmTrack.Track.AmountOfFrames,
                                cam.AlarmTrack.Track.AmountOfDroppedFrames,
                                cam.AlarmTrack.MaximumTimeRangeAsString,
                                cam.AlarmTrack.ActualTimeRangeAsString,
                                cam.AlarmTrack.FirstImageAsDateTime,
                                cam.AlarmTrack.LastImageAsDateTime,
                                cam.AlarmTrack.AgeOfOldestTimestampInTimeRange,
                                cam.AlarmTrack.PercentageOfTimeUsedInTimeRange,
                                cam.AlarmTrack.TimeRangeAsString,
                                cam.AlarmTrack.PercentTime,
                                cam.AlarmTrack.SizeInGB,
                                cam.AlarmTrack.Track.Width,
                                cam.AlarmTrack.Track.Height,
                                cam.AlarmTrack.Track.ExpectedWidth,
                                cam.AlarmTrack.Track.ExpectedHeight,
                
                                cam.AlarmTrack.VideoCodec,
                                cam.AlarmTrack.ExpectedVideoCodec,
                                cam.AlarmTrack.VideoFramerate,
                                cam.AlarmTrack.ExpectedVideoFramerate,
                                cam.AlarmTrack.Track.VideoBitrate,
                                cam.AlarmTrack.Track.ExpectedVideoBitrate,

                                cam.PreAlarmTrack.VideoFramerate,
                                cam.PreAlarmTrack.Track.AmountOfDroppedFrames,
                                cam.PreAlarmTrack.Track.AmountOfFrames
                        );


            // Nothing is cached, so each call builds a new model from the current DatabaseInfo.
            return data;
        }
    }
}
