using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.ConfigurationUI
{
    public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, MultiVideoSourceConfiguration
    {
        #region EnablePerformAutoRefImageComparison

        public MultiConfigEx<bool> EnablePerformAutoRefImageComparison
        {
            get
            {
                bool performAutoRefImageCheckEnabledValue = false;

                MultiConfigEx<bool> performAutoRefImageCheck = new MultiConfigEx<bool>(IsMultiConfig, true, performAutoRefImageCheckEnabledValue);

                if (InternalServerBasedMotionDetectionChannels == null || InternalServerBasedMotionDetectionChannels.Count < 1 || InternalServerBasedMotionDetectionChannels[0] == null)
                {
                    return performAutoRefImageCheck;
                }

                VideoAnalysisMotionDetectionChannel motionDetectionChannel = InternalServerBasedMotionDetectionChannels[0];

                if (motionDetectionChannel != null)
                {
                    // The stored flag only counts when the channel has an analysis server assigned
                    // (REID > 0); without one the check is reported as off regardless of the flag.
                    performAutoRefImageCheck.Value = (motionDetectionChannel.REID > 0) ?
                        motionDetectionChannel.PerformAutomaticReferenceImageCheck
                        : false;
                }

                // The comparison below uses the raw flag, not the REID-gated value, so a channel
                // with the flag set but no server can make the selection undefined.
                if (InternalServerBasedMotionDetectionChannels.Count > 1)
                {
                    //and check if all selected motion detection channels have the same value
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        //is the value (of the currently active object in this "loop") different from the initial value?
                        if (channel.PerformAutomaticReferenceImageCheck != performAutoRefImageCheck.Value)
                        {
                            //then the no value is valid for multiconfig
                            performAutoRefImageCheck.Value = false;
                            //and it has to be marked as undefined
                            performAutoRefImageCheck.IsUndefined = true;
                            return performAutoRefImageCheck;
                        }
                    }
                }

                return performAutoRefImageCheck;
            }
            set
            {
                //check if the new value should be applied on the initialy loaded motion detection channels (must be available and valid)
                if (value.IsAvailable && !value.IsUndefined && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        channel.PerformAutomaticReferenceImageCheck = value.Value;

                        // A channel stays enabled while any of its three analysis features is on;
                        // turning the last one off disables the whole channel.
                        if (channel.PerformAutomaticReferenceImageCheck == true
                            || channel.PerformMotiondetection == true
                            || channel.PerformTampering == true)
                        {
                            // Enabling also forces I-frame-only decoding and a camera frame rate
                            // value of 1000 on every channel, overwriting whatever each channel
                            // had before.
                            channel.Enabled = true;
                            channel.UseIFramesOnly = true;
                            channel.CameraFPS = 1000;
                        }
                        else
                        {
                            channel.Enabled = false;
                        }
                    }
                }
                //or if nothing should changes the origingal values should be reapplied (must be available and valid)
                else if (value.IsAvailable && !value.IsUndefined && (!value.ChangeOnMultiConfig))
                {
                    // The index pairs each channel with its original by position, so both lists
                    // must hold the same channels in the same order and the original list must be
                    // at least as long.
                    int i = 0;
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        channel.PerformAutomaticReferenceImageCheck = InternalOriginalServerBasedMotionDetectionChannels[i].PerformAutomaticReferenceImageCheck;
                        i++;

                        // Restoring the flag re-derives Enabled from the three features, but
                        // UseIFramesOnly and CameraFPS set by an earlier change are not restored
                        // here.
                        if (channel.PerformAutomaticReferenceImageCheck == true
                            || channel.PerformMotiondetection == true
                            || channel.PerformTampering == true)
                        {
                            channel.Enabled = true;
                        }
                        else
                        {
                            channel.Enabled = false;
                        }
                    }
                }
            }
        }
        #endregion EnablePerformAutoRefImageComparison

        #region ThresholdServerBasedTampering

        /// <summary>
        /// Wraps the ThresholdTamperingValue property of internal video source server base motion detections.
        /// </summary>
        public MultiConfigEx<int> ThresholdServerBasedTampering
        {
            get
            {
                // Default 8 is only kept when the list is empty or its first entry is null;
                // otherwise the first channel's value replaces it.
                MultiConfigEx<int> thresValue = new MultiConfigEx<int>(IsMultiConfig, true, (int)8) { MinValue = 1, MaxValue = 100 };

                // Unlike the reference-image property, this does not test the list itself for
                // null, so a null list throws here.
                if (InternalServerBasedMotionDetectionChannels.Count > 0 && InternalServerBasedMotionDetectionChannels[0] != null)
                {
                    thresValue.Value = InternalServerBasedMotionDetectionChannels[0].ThresholdTamperingValueEx;
                }


                foreach (VideoAnalysisMotionDetectionChannel descchannel in InternalServerBasedMotionDetectionChannels)
                {
                    // Any channel differing from the first marks the whole selection undefined;
                    // the shown value then falls back to MinValue (1) so it stays inside the
                    // allowed range.
                    if (descchannel.ThresholdTamperingValueEx != thresValue.Value)
                    {
                        thresValue.Value = thresValue.MinValue;
                        thresValue.IsUndefined = true;
                        return thresValue;
                    }
                }

                return thresValue;
            }
            set
            {
                //check if the new value should be applied on the initialy loaded motion detection channels (must be available and valid)
                if (value.IsAvailable && !value.IsUndefined && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        channel.ThresholdTamperingValueEx = value.Value;
                    }
                }
                //or if nothing should changes the origingal values should be reapplied (must be available and valid)
                else if (value.IsAvailable && !value.IsUndefined && (!value.ChangeOnMultiConfig))
                {
                    int i = 0;
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        channel.ThresholdTamperingValueEx = InternalOriginalServerBasedMotionDetectionChannels[i].ThresholdTamperingValueEx;
                        i++;
                    }
                }
            }

        }
        #endregion ThresholdServerBasedTampering

        #region ThresholdAutoRefImageComparison

        /// <summary>
        /// Wraps the ThresholdAutoRefImageComparison(*1000) property of internal video source server base motion detections.
        /// </summary>
        public MultiConfigEx<int> ThresholdAutoRefImageComparison
        {
            get
            {
                // The UI works in thousandths: a stored threshold of 5 is shown as 5000, and the
                // range 1000..100000 corresponds to stored 1..100. The default of 10 lies below
                // MinValue and only survives when there are no channels.
                MultiConfigEx<int> thresValue = new MultiConfigEx<int>(IsMultiConfig, true, (int)10) { MinValue = 1000, MaxValue = 100000 };

                if (InternalServerBasedMotionDetectionChannels.Count > 0 && InternalServerBasedMotionDetectionChannels[0] != null)
                {
                    // The stored threshold is multiplied by 1000 for display, so both the first
                    // value and the comparison below use the scaled form.
                    thresValue.Value = InternalServerBasedMotionDetectionChannels[0].VARefImageCompareProperties.Threshold * 1000;
                }


                foreach (VideoAnalysisMotionDetectionChannel descchannel in InternalServerBasedMotionDetectionChannels)
                {
                    if (descchannel.VARefImageCompareProperties.Threshold * 1000 != thresValue.Value)
                    {
                        thresValue.Value = thresValue.MinValue;
                        thresValue.IsUndefined = true;
                        return thresValue;
                    }
                }

                return thresValue;
            }
            set
            {
                //check if the new value should be applied on the initialy loaded motion detection channels (must be available and valid)
                if (value.IsAvailable && !value.IsUndefined && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        // Integer division truncates: a UI value of 2500 stores 2, and anything
                        // below 1000 stores 0.
                        channel.VARefImageCompareProperties.Threshold = value.Value / 1000;
                    }
                }
                //or if nothing should changes the origingal values should be reapplied (must be available and valid)
                else if (value.IsAvailable && !value.IsUndefined && (!value.ChangeOnMultiConfig))
                {
                    int i = 0;
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        // Restores the stored (unscaled) threshold directly, so no division is
                        // needed here.
                        channel.VARefImageCompareProperties.Threshold = InternalOriginalServerBasedMotionDetectionChannels[i].VARefImageCompareProperties.Threshold;
                        i++;
                    }
                }
            }

        }
        #endregion ThresholdAutoRefImageComparison

        #region ExecutionTimePointDaily

        /// <summary>
        /// Wraps the ExecutionTimePointDaily property of internal video source server base motion detections.
        /// </summary>
        public MultiConfigEx<DateTime> ExecutionTimePointDaily
        {
            get
            {
                // Reads the first channel without a count or null check, so an empty channel list
                // throws here rather than returning a default.
                MultiConfigEx<DateTime> thresValue = new MultiConfigEx<DateTime>(IsMultiConfig, true, InternalServerBasedMotionDetectionChannels[0].VARefImageCompareProperties.ExecutionTimePointDaily)
                { MinValue = DateTime.MinValue, MaxValue = DateTime.MinValue };

                foreach (VideoAnalysisMotionDetectionChannel descchannel in InternalServerBasedMotionDetectionChannels)
                {
                    // On mismatch the shown time becomes DateTime.MinValue, the same value used
                    // for both MinValue and MaxValue.
                    if (descchannel.VARefImageCompareProperties.ExecutionTimePointDaily != thresValue.Value)
                    {
                        thresValue.Value = thresValue.MinValue;
                        thresValue.IsUndefined = true;
                        return thresValue;
                    }
                }

                return thresValue;
            }
            set
            {
                //check if the new value should be applied on the initialy loaded motion detection channels (must be available and valid)
                if (value.IsAvailable && !value.IsUndefined && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        channel.VARefImageCompareProperties.ExecutionTimePointDaily = value.Value;
                    }
                }
                //or if nothing should changes the origingal values should be reapplied (must be available and valid)
                else if (value.IsAvailable && !value.IsUndefined && (!value.ChangeOnMultiConfig))
                {
                    int i = 0;
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        channel.VARefImageCompareProperties.ExecutionTimePointDaily = InternalOriginalServerBasedMotionDetectionChannels[i].VARefImageCompareProperties.ExecutionTimePointDaily;
                        i++;
                    }
                }
            }

        }
        #endregion ExecutionTimePointDaily

        #region ExecutionTimePointWeekly

        /// <summary>
        /// Wraps the ExecutionTimePointWeekly property of internal video source server base motion detections.
        /// </summary>
        public MultiConfigEx<DateTime> ExecutionTimePointWeekly
        {
            get
            {
                // Same rule as the daily time point: the first channel seeds the value and an
                // empty list throws.
                MultiConfigEx<DateTime> thresValue = new MultiConfigEx<DateTime>(IsMultiConfig, true, InternalServerBasedMotionDetectionChannels[0].VARefImageCompareProperties.ExecutionTimePointWeekly)
                { MinValue = DateTime.MinValue, MaxValue = DateTime.MinValue };

                foreach (VideoAnalysisMotionDetectionChannel descchannel in InternalServerBasedMotionDetectionChannels)
                {
                    if (descchannel.VARefImageCompareProperties.ExecutionTimePointWeekly != thresValue.Value)
                    {
                        thresValue.Value = thresValue.MinValue;
                        thresValue.IsUndefined = true;
                        return thresValue;
                    }
                }

                return thresValue;
            }
            set
            {
                //check if the new value should be applied on the initialy loaded motion detection channels (must be available and valid)
                if (value.IsAvailable && !value.IsUndefined && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        channel.VARefImageCompareProperties.ExecutionTimePointWeekly = value.Value;
                    }
                }
                //or if nothing should changes the origingal values should be reapplied (must be available and valid)
                else if (value.IsAvailable && !value.IsUndefined && (!value.ChangeOnMultiConfig))
                {
                    int i = 0;
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        channel.VARefImageCompareProperties.ExecutionTimePointWeekly = InternalOriginalServerBasedMotionDetectionChannels[i].VARefImageCompareProperties.ExecutionTimePointWeekly;
                        i++;
                    }
                }
            }

        }
        #endregion ExecutionTimePointWeekly

        #region ExecutionMode

        /// <summary>
		/// Wraps the ExecutionMode property of internal video source server base motion detections.
		/// </summary>
        public MultiConfigEx<ExecuteModeEnum> ExecutionMode
        {
            get
            {
                // The first channel seeds the value; an empty channel list throws here.
                MultiConfigEx<ExecuteModeEnum> egValue = new MultiConfigEx<ExecuteModeEnum>(IsMultiConfig, true, InternalServerBasedMotionDetectionChannels[0].VARefImageCompareProperties.ExecutionMode);

                foreach (VideoAnalysisMotionDetectionChannel descchannel in InternalServerBasedMotionDetectionChannels)
                {
                    if (descchannel.VARefImageCompareProperties.ExecutionMode != egValue.Value)
                    {
                        // When channels disagree, Daily is shown as a placeholder alongside the
                        // undefined flag.
                        egValue.Value = ExecuteModeEnum.Daily;
                        egValue.IsUndefined = true;
                        return egValue;
                    }
                }

                return egValue;
            }
            set
            {
                //check if the new value should be applied on the initialy loaded motion detection channels (must be available and valid)
                if (value.IsAvailable && !value.IsUndefined && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        channel.VARefImageCompareProperties.ExecutionMode = value.Value;
                    }
                }
                //or if nothing should changes the origingal values should be reapplied (must be available and valid)
                else if (value.IsAvailable && !value.IsUndefined && (!value.ChangeOnMultiConfig))
                {
                    int i = 0;
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        channel.VARefImageCompareProperties.ExecutionMode = InternalOriginalServerBasedMotionDetectionChannels[i].VARefImageCompareProperties.ExecutionMode;
                        i++;
                    }
                }
            }


        }
        #endregion ExecutionMode

        #region ExecutionIntervalMinutes

        /// <summary>
        /// Interval read from the first channel, limited to 0..168 for editing; on mismatch 0 is
        /// shown with the undefined flag.
        /// </summary>
        public MultiConfigEx<long> ExecutionIntervalMinutes
        {
            get
            {
                MultiConfigEx<long> thresValue = new MultiConfigEx<long>(IsMultiConfig, true, (long)InternalServerBasedMotionDetectionChannels[0].VARefImageCompareProperties.ExecutionIntervalMinutes)
                { MinValue = 0, MaxValue = 168 };

                // With a single channel there is nothing to compare, so the loop is skipped.
                if (InternalServerBasedMotionDetectionChannels.Count > 1)
                {
                    foreach (VideoAnalysisMotionDetectionChannel descchannel in InternalServerBasedMotionDetectionChannels)
                    {
                        if (descchannel.VARefImageCompareProperties.ExecutionIntervalMinutes != thresValue.Value)
                        {
                            thresValue.Value = thresValue.MinValue;
                            thresValue.IsUndefined = true;
                            return thresValue;
                        }
                    }
                }

                return thresValue;
            }
            set
            {
                //check if the new value should be applied on the initialy loaded motion detection channels (must be available and valid)
                if (value.IsAvailable && !value.IsUndefined && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        channel.VARefImageCompareProperties.ExecutionIntervalMinutes = value.Value;
                    }
                }
                //or if nothing should changes the origingal values should be reapplied (must be available and valid)
                else if (value.IsAvailable && !value.IsUndefined && (!value.ChangeOnMultiConfig))
                {
                    int i = 0;
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        channel.VARefImageCompareProperties.ExecutionIntervalMinutes = InternalOriginalServerBasedMotionDetectionChannels[i].VARefImageCompareProperties.ExecutionIntervalMinutes;
                        i++;
                    }
                }
            }

        }

        #endregion ExecutionIntervalMinutes

        #region ExecutionDayList

        /// <summary>
        /// Wrapper for executionDayList
        /// </summary>
        public SolneDor.BusinessLogic.MultiConfigEx<VaWeekDays> ExecutionDayList
        {
            get
            {
                // The wrapper holds the first channel's own WeekDayList instance, not a copy.
                MultiConfigEx<VaWeekDays> edList = new MultiConfigEx<VaWeekDays>(IsMultiConfig, true, InternalServerBasedMotionDetectionChannels[0].VARefImageCompareProperties.WeekDayList);

                foreach (VideoAnalysisMotionDetectionChannel descchannel in InternalServerBasedMotionDetectionChannels)
                {
                    if (!descchannel.VARefImageCompareProperties.WeekDayList.IsEqual(edList.Value))
                    {
                        // A separate day set is cleared here, so the first channel's stored days
                        // stay as they are when channels differ.
                        edList.Value = new VaWeekDays();
                        edList.Value.SetAllValues(false);
                        edList.IsUndefined = true;
                        return edList;
                    }
                }

                return edList;
            }
            set
            {
                //check if the new value should be applied on the initialy loaded motion detection channels (must be available and valid)
                if (value.IsAvailable && !value.IsUndefined && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        // New days are copied value by value, so each channel keeps its own list
                        // object.
                        channel.VARefImageCompareProperties.WeekDayList.CopyValuesFrom(value.Value);
                    }
                }
                //or if nothing should changes the origingal values should be reapplied (must be available and valid)
                else if (value.IsAvailable && !value.IsUndefined && (!value.ChangeOnMultiConfig))
                {
                    int i = 0;
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        // Restoring copies the original's days into the channel's own list, so
                        // later edits to it do not change the stored original.
                        channel.VARefImageCompareProperties.WeekDayList.CopyValuesFrom(InternalOriginalServerBasedMotionDetectionChannels[i].VARefImageCompareProperties.WeekDayList);
                        i++;
                    }
                }
            }
        }
        #endregion

        #region (runtime)

        #region IsAnyServerBasedMotionDetectionEnabled
        /// <summary>
        /// Runtime state only: true as soon as one channel is enabled; false for an empty list.
        /// </summary>
        public bool IsAnyServerBasedMotionDetectionEnabled
        {
            get
            {
                foreach (VideoAnalysisMotionDetectionChannel descchannel in InternalServerBasedMotionDetectionChannels)
                {
                    if (descchannel.Enabled)
                        return true;
                }

                return false;
            }
        }
        #endregion IsAnyServerBasedMotionDetectionEnabled

        #region selectedModule
        /// <summary>
        /// Gives the "VideoAnalysisMotionDetectionChannel.REID" value of the loaded motion detection channel(s)
        /// </summary>
        public MultiConfigEx<LightweightEntity> ServerBasedMotionDetectionSelectedModule
        {
            get
            {
                VideoAnalysisMotionDetectionChannel motionDetectionChannel = null;
                if (InternalServerBasedMotionDetectionChannels.Count > 0)
                {
                    motionDetectionChannel = InternalServerBasedMotionDetectionChannels[0];
                }

                LightweightEntity runTimeValue = null;
                if (motionDetectionChannel != null)
                {
                    // The server entity is looked up by the first channel's REID; a failed lookup
                    // leaves the value null and skips the consistency check below.
                    runTimeValue = ConfigModeEntityAgent.GetLightweightEntity(motionDetectionChannel.REID);
                }
                MultiConfigEx<LightweightEntity> moduleSelection = new MultiConfigEx<LightweightEntity>(IsMultiConfig, true, runTimeValue);
                moduleSelection.SupportedValues = new List<LightweightEntity>();
                // Runtimes are listed per branch, so without a single branch (-1, e.g. cameras
                // from several branches) the selection is made unavailable.
                if (this.SingleBranchID == -1)
                {
                    moduleSelection.IsAvailable = false;
                    return moduleSelection;
                }

                // First search the selected branch and those below it; only when that returns an
                // empty list fall back to branch 0.
                List<LightweightEntity> runTimes = ConfigModeEntityAgent.GetLightweightEntitiesByTypeInBranchAndBelow((EntityType)EntityType.RUNTIME, this.SingleBranchID);
                // A null result is logged and leaves the supported values empty; an empty list
                // triggers the fallback instead.
                if (runTimes == null)
                {
                    Log.Error("ServerBasedMotionDetectionSelectedModule", "Failed to retrieve the runtimes from server");
                }
                else
                {
                    if (runTimes.Count <= 0)
                    {
                        runTimes = ConfigModeEntityAgent.GetLightweightEntitiesByTypeInBranch((EntityType)EntityType.RUNTIME, 0);
                        if (runTimes == null)
                        {
                            Log.Error("ServerBasedMotionDetectionSelectedModule", "Failed to retrieve any runtimes from server");
                        }
                    }
                }
                if (runTimes != null && runTimes.Count > 0 && moduleSelection.SupportedValues != null)
                {
                    moduleSelection.SupportedValues.AddRange(runTimes);
                }

                if (runTimeValue != null)
                {
                    //and check if all selected motion detection channels have the same value
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        //is the value (of the currently active object in this "loop") different from the initial value?
                        if (channel.REID != moduleSelection.Value.ID)
                        {
                            //then the no value is valid for multiconfig
                            moduleSelection.Value = null;
                            //and it has to be marked as undefined
                            moduleSelection.IsUndefined = true;
                            return moduleSelection;
                        }
                    }
                }
                return moduleSelection;
            }
            set
            {
                //check if the new value should be applied on the initialy loaded motion detection channels (must be available and valid)
                if (value.IsAvailable && !value.IsUndefined && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        // value.Value is dereferenced directly, so a defined change must carry a
                        // non-null entity.
                        channel.REID = value.Value.ID;
                    }
                }
                //or if nothing should changes the origingal values should be reapplied (must be available and valid)
                else if (value.IsAvailable && !value.IsUndefined && (!value.ChangeOnMultiConfig))
                {
                    int i = 0;
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        channel.REID = InternalOriginalServerBasedMotionDetectionChannels[i].REID;
                        i++;
                    }
                }

            }
        }
        #endregion  selectedModule

        #region selectedProfile
        /// <summary>
        /// Gives the video classification (profile) of the loaded motion detection channel(s).
        /// </summary>
        public MultiConfigEx<VideoClassification> ServerBasedMotionDetectionSelectedProfile
        {
            get
            {
                if (InternalServerBasedMotionDetectionChannels == null
                    || InternalServerBasedMotionDetectionChannels.Count == 0)
                {
                    // With no channels the result is created through the four-argument constructor
                    // with a null value and returned before any server request.
                    return new MultiConfigEx<VideoClassification>(IsMultiConfig, true, null, true);
                }

                VideoAnalysisMotionDetectionChannel motionDetectionChannel = InternalServerBasedMotionDetectionChannels[0];

                // Classifications are fetched from the server on every read of this property.
                List<VideoClassification> classifications = GetClassificationTypes();

                // The first channel's stored ID is matched against the fetched list, which also
                // contains NoClassification when the fetch succeeds.
                VideoClassification runTimeValue = classifications.Find(item => item.ID == motionDetectionChannel.VideoClassification);
                // When the ID is not found (unknown ID, or the fetch failed and the list is empty)
                // the first channel is reset to NoClassification. This getter therefore changes
                // channel data as a side effect.
                if (runTimeValue == null)
                {
                    //by default set the 0 value for NoClassification
                    runTimeValue = VideoClassification.NoClassification;
                    motionDetectionChannel.VideoClassification = runTimeValue.ID;
                }

                MultiConfigEx<VideoClassification> classificationSelection = new MultiConfigEx<VideoClassification>(IsMultiConfig, true, runTimeValue);
                classificationSelection.SupportedValues = classifications;

                //and check if all selected motion detection channels have the same value
                foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                {
                    //is the value (of the currently active object in this "loop") different from the initial value?
                    if (channel.VideoClassification != classificationSelection.Value.ID)
                    {
                        //then the no value is valid for multiconfig
                        classificationSelection.Value = null;
                        //and it has to be marked as undefined
                        classificationSelection.IsUndefined = true;
                        return classificationSelection;
                    }
                }
                return classificationSelection;
            }
            set
            {
                //check if the new value should be applied on the initialy loaded motion detection channels (must be available and valid)
                if (value.IsAvailable && !value.IsUndefined && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        channel.VideoClassification = value.Value.ID;
                    }
                }
                //or if nothing should changes the origingal values should be reapplied (must be available and valid)
                else if (value.IsAvailable && !value.IsUndefined && (!value.ChangeOnMultiConfig))
                {
                    int i = 0;
                    foreach (VideoAnalysisMotionDetectionChannel channel in InternalServerBasedMotionDetectionChannels)
                    {
                        channel.VideoClassification = InternalOriginalServerBasedMotionDetectionChannels[i].VideoClassification;
                        i++;
                    }
                }
            }

        }
        #endregion  selectedProfile

        #region ClassificationHelperMethods
        private List<VideoClassification> GetClassificationTypes()
        {
            // The classification set is loaded as a fixed entity, ID 112, with the default
            // timeout.
            var VideoClassificationsResult = ConfigModeEntityAgent.GetHeavyweightEntityByID<VideoClassifications>(112L, VmsTimeout.Default);
            List<VideoClassification> classifications = new List<VideoClassification>();

            // On failure an empty list is returned, without even NoClassification, and this is
            // logged as Info, not as an error.
            if (VideoClassificationsResult.Result != Error.OK)
            {
                Log.Info("GetClassificationTypes", "Failed to retrieve video classifications.");
            }
            else
            {
                foreach (VideoClassification classific in VideoClassificationsResult.ReturnValue.Classifications)
                {
                    classifications.Add(classific);
                }
                // NoClassification is appended after the server entries so it can always be
                // selected when the fetch succeeded.
                classifications.Add(VideoClassification.NoClassification);
            }

            return classifications;
        }
        #endregion ClassificationHelperMethods

        #endregion (runtime)

        #region Edge Storage
        #region EdgeStorageType
        /// <summary>
        /// Gives the <see cref="SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType"/> value of the video source(s).
        /// </summary>
        public MultiConfigEx<EdgeStorageTypeElement> EdgeStorageType
        {
            get
            {
                bool edsEnabled = false;

                // Edge storage can only be chosen when every selected device is in the edge
                // storage group or every one is a mobile device; otherwise the setting is shown as
                // unavailable.
                if (this.AreAllDevicesMemberOfDeviceGroup(DeviceGroups.EdgeStorageDevices) ||
                    this.AreAllDevicesMemberOfDeviceGroup(DeviceGroups.MobileDevices))
                {
                    edsEnabled = true;
                }

                //Note: This only works because it an entity property so not more than one storage type is enabled.
                //Entity property storage can always be used, it can be disabled or enabled
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // A source with edge storage on but type None is converted to EntityProperty
                    // before reading. This getter therefore modifies the video sources themselves.
                    if (videoSource.EdgeStorage.EdgeStorageEnabled && videoSource.EdgeStorage.EdgeStorageType == SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.None)
                        videoSource.EdgeStorage.EdgeStorageType = SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.EntityProperty;
                }

                // The first source's type seeds the value, so an empty VideoSources list throws
                // here.
                MultiConfigEx<EdgeStorageTypeElement> edgeStorageTypeResult = new MultiConfigEx<EdgeStorageTypeElement>(this.IsMultiConfig, edsEnabled, new EdgeStorageTypeElement(VideoSources[0].EdgeStorage.EdgeStorageType));
                edgeStorageTypeResult.SupportedValues = new List<EdgeStorageTypeElement>();
                // None is always offered first, and it is the fallback if the current type is not
                // among the allowed ones.
                edgeStorageTypeResult.SupportedValues.Add(new EdgeStorageTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.None));

                if (edsEnabled)
                {
                    // EntityProperty is only offered when all devices support edge storage and
                    // standard recording is on.
                    if (this.AreAllDevicesMemberOfDeviceGroup(DeviceGroups.EdgeStorageDevices) && StandardRecordingEnabled.Value == true)
                    {
                        edgeStorageTypeResult.SupportedValues.Add(new EdgeStorageTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.EntityProperty));
                    }

                    if (this.AreAllDevicesMemberOfDeviceGroup(DeviceGroups.MobileDevices))
                    {
                        edgeStorageTypeResult.SupportedValues.Add(new EdgeStorageTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.MobileDevice));
                    }

                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        //is the value (of the currently active object in this "loop") different from the initial value?
                        if (videoSource.EdgeStorage.EdgeStorageType != VideoSources[0].EdgeStorage.EdgeStorageType)
                        {
                            //then the no value is valid for multiconfig
                            edgeStorageTypeResult.Value = new EdgeStorageTypeElement(SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.Undefined);
                            // Undefined is added to the supported values so the list can show the
                            // current mixed state.
                            edgeStorageTypeResult.SupportedValues.Add(edgeStorageTypeResult.Value);
                            //and it has to be marked as undefined
                            edgeStorageTypeResult.IsUndefined = true;
                            return edgeStorageTypeResult;
                        }
                    }
                    // If the current type is not allowed, for example EntityProperty while
                    // standard recording is off, the display falls back to None. The Contains test
                    // relies on EdgeStorageTypeElement equality.
                    if (edgeStorageTypeResult.SupportedValues.Contains(edgeStorageTypeResult.Value) == false)
                    {
                        edgeStorageTypeResult.Value = edgeStorageTypeResult.SupportedValues[0];
                    }
                }
                return edgeStorageTypeResult;
            }
            set
            {
                //check if the new value should be applied on the initialy loaded video sources (must be available and valid)
                if (value.IsAvailable && !value.IsUndefined && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EdgeStorage.EdgeStorageType = value.Value.EdgeStorageType;
                        // Type None disables edge storage; Undefined leaves the enabled flag as it
                        // was; any other type enables it.
                        if (value.Value.EdgeStorageType == SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.None)
                        {
                            videoSource.EdgeStorage.EdgeStorageEnabled = false;
                        }
                        else if (value.Value.EdgeStorageType != SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.Undefined)
                        {
                            videoSource.EdgeStorage.EdgeStorageEnabled = true;
                        }
                    }
                }
                //or if nothing should changes the origingal values should be reapplied (must be available and valid)
                else if (value.IsAvailable && !value.IsUndefined && (!value.ChangeOnMultiConfig))
                {
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // Both the enabled flag and the type are restored, so the mixed state from
                        // the getter's None-to-EntityProperty change is undone.
                        videoSource.EdgeStorage.EdgeStorageEnabled = OriginalVideoSources[i].EdgeStorage.EdgeStorageEnabled;
                        videoSource.EdgeStorage.EdgeStorageType = OriginalVideoSources[i].EdgeStorage.EdgeStorageType;
                        i++;
                    }
                }
            }
        }
        #endregion  EdgeStorageType

        #region EdgeStorageSyncTimes
        public MultiConfigEx<List<TourTime>> EdgeStorageSyncTimes
        {
            get
            {
                bool useSyncTimesMultiConfigChange = false;
                // Sync times are only editable for EntityProperty and MobileDevice storage. This
                // reads EdgeStorageType, which runs its getter and its side effects as well.
                if (EdgeStorageType.Value.EdgeStorageType == SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.EntityProperty || 
                    EdgeStorageType.Value.EdgeStorageType == SolneDor.BusinessLogic.HeavyweightEntities.EdgeStorageType.MobileDevice)
                {
                    useSyncTimesMultiConfigChange = true;
                }
                MultiConfigEx<List<TourTime>> syncTimesResult = new MultiConfigEx<List<TourTime>>(IsMultiConfig, useSyncTimesMultiConfigChange, new List<TourTime>());
                // Only times present on the first source are considered; a time found only on
                // other sources is not detected as a difference.
                foreach (TourTime singleTime in VideoSources[0].EdgeStorage.SyncTimes)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        //set as undefined if video sources have different sync times
                        if (videoSource.EdgeStorage.SyncTimes.Contains(singleTime) == false)
                        {
                            syncTimesResult.IsUndefined = true;
                            break;
                        }
                    }
                    // The time is added even after a mismatch, but the list is cleared below
                    // whenever any mismatch was found.
                    syncTimesResult.Value.Add(singleTime);
                }
                if (syncTimesResult.IsUndefined)
                {
                    syncTimesResult.Value.Clear();
                }
                //disable if no valid InstallationId is selected
                syncTimesResult.IsAvailable = syncTimesResult.IsAvailable && this.SingleInstallationID != Guid.Empty && this.SingleBranchID != -1;
                return syncTimesResult;
            }
            set
            {
                //check if the new value should be applied on the initialy loaded video sources (must be available and valid)
                if (value.IsAvailable && !value.IsUndefined && (value.ChangeOnMultiConfig))
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // Each source gets its own copy of the list, so later edits to one source
                        // do not affect the others.
                        videoSource.EdgeStorage.SyncTimes = new List<TourTime>(value.Value);
                    }
                }
                //or if nothing should changes the origingal values should be reapplied (must be available and valid)
                else if (value.IsAvailable && !value.IsUndefined && (!value.ChangeOnMultiConfig))
                {
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // The original's list object is assigned as it is, so the source and its
                        // original then share one list.
                        videoSource.EdgeStorage.SyncTimes = OriginalVideoSources[i].EdgeStorage.SyncTimes;
                        i++;
                    }
                }
            }
        }
        #endregion  EdgeStorageSyncTimes
        #endregion Edge Storage
    }
}
