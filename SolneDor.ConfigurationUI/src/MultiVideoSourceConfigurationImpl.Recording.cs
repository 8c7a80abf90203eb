/*
 * Exposes the recording, alarm, timeshift, database-priority and data-aging settings of the
 * selected video sources as MultiConfigEx values, for a configuration UI that may edit several
 * sources at once. Each getter takes the first entry of VideoSources as the reference and compares
 * every source against it. It returns either the common value or a placeholder flagged IsUndefined
 * when the sources differ. Each setter acts only when the value is available and defined: with
 * ChangeOnMultiConfig it writes the value to every source, otherwise it copies back the entry at
 * the same position in OriginalVideoSources. Both lists must therefore line up by index, and the
 * getters need at least one video source.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using SolneDor.Base;
using SolneDor.Base.Security;
using SolneDor.Base.Security.Audit;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.LightweightEntities;
using SolneDor.BusinessLogic.Plugins.Application.ObjectState.AddOn;

using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.Media.VideoService;

#endregion

namespace SolneDor.ConfigurationUI
{
  /// <summary>
  /// Represents the implementation of the <see cref="SolneDor.ConfigurationUI.MultiVideoSourceConfiguration"/>
  /// interface.
  /// </summary>
  public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, MultiVideoSourceConfiguration
  {
    #region Properties

    /// <summary>
    /// Wraps the EntityType-based Type setting as VideoCameraDefinition objects so the UI can list
    /// camera definitions; the getter builds a new wrapper on each read, and the setter turns the
    /// chosen definition back into its Type.
    /// </summary>
    public MultiConfigEx<VideoCameraDefinition> TypeAsDefinition
    {
      get
      {
        MultiConfigEx<EntityType> etmc = Type;
        // Availability and the undefined state are carried over from Type; the value is filled in
        // below.
        MultiConfigEx<VideoCameraDefinition> result = new MultiConfigEx<VideoCameraDefinition>(IsMultiConfig, etmc.IsAvailable, null, etmc.IsUndefined);
        result.SupportedValues = new List<VideoCameraDefinition>();
        foreach (EntityType et in etmc.SupportedValues)
        {
          // Each supported type is mapped to its definition, keeping the order of Type's supported
          // values.
          result.SupportedValues.Add(Definitions.GetVideoCameraDefinition(et));
        }

        if (!etmc.IsUndefined)
        {
          // Picks the definition whose Type equals the current type; Find yields null when no
          // supported definition matches.
          result.Value = result.SupportedValues.Find(t => t.Type == etmc.Value);
        }
        else
        {
          // When the sources differ, a blank definition named with the localized undefined text is
          // added to the list and selected, so the selector has an entry to show.
          result.Value = new VideoCameraDefinition();
          result.Value.Name = SolneDor.TextResources.Resource1.Configuration_Undefined;
          result.SupportedValues.Add(result.Value);
          result.IsUndefined = true;
        }

        return result;
      }
      set
      {
        // Only the Type of the selected definition is kept, so value.Value must not be null.
        MultiConfigEx<EntityType> etmc = new MultiConfigEx<EntityType>(IsMultiConfig, value.IsAvailable, value.Value.Type, value.IsUndefined);
        // The constructor used here takes no ChangeOnMultiConfig argument, so the flag is copied
        // separately.
        etmc.ChangeOnMultiConfig = value.ChangeOnMultiConfig;
        Type = etmc;
      }
    }

    #endregion

    #region MultiVideoSourceConfiguration Members

    /// <summary>
    /// These explicit interface members return the lists held by the class's own properties, so
    /// callers of the interface work on the same entity objects.
    /// </summary>
    List<VideoSourceEntity> MultiVideoSourceConfiguration.VideoSources
    {
      get
      {
        return VideoSources;
      }
    }

    List<VideoServerEntity> MultiVideoSourceConfiguration.VideoServers
    {
      get
      {
        return VideoServers;
      }
    }

    /// <summary>
    /// The original lists hold the state that the setters copy back when ChangeOnMultiConfig is
    /// false.
    /// </summary>
    List<VideoSourceEntity> MultiVideoSourceConfiguration.OriginalVideoSources
    {
      get
      {
        return OriginalVideoSources;
      }
    }

    List<VideoServerEntity> MultiVideoSourceConfiguration.OriginalVideoServers
    {
      get
      {
        return OriginalVideoServers;
      }
    }

    List<DeviceDefinition> MultiVideoSourceConfiguration.DeviceDefinitions
    {
      get
      {
        return DeviceDefinitions;
      }
    }

    List<VideoCameraDefinition> MultiVideoSourceConfiguration.VideoCameraDefinitions
    {
      get
      {
        return VideoCameraDefinitions;
      }
    }

    MultiConfigEx<List<long>> MultiVideoSourceConfiguration.StandardRecordingPreconditionIDs
    {
      get
      {
        // Starts as available with an empty list; availability is decided at the end.
        MultiConfigEx<List<long>> result = new MultiConfigEx<List<long>>(IsMultiConfig, true, new List<long>());
        // Only the ids of the first source are walked, and for each one every source is checked
        // for it.
        foreach (long id in VideoSources[0].StandardRecording.PreconditionIDs)
        {
          foreach (VideoSourceEntity vso in VideoSources)
          {
            if (!vso.StandardRecording.PreconditionIDs.Contains(id))
            {
              // A missing id marks the whole result undefined, but the id is still added below, so
              // Value lists all ids of the first source. Example: first source {3, 7} and second
              // {3} give Value {3, 7} with IsUndefined true.
              result.IsUndefined = true;
              break;
            }
          }
          result.Value.Add(id);
        }

        // Editable only when SingleInstallationID is not Guid.Empty and SingleBranchID is not -1.
        result.IsAvailable = SingleInstallationID != Guid.Empty && SingleBranchID != -1L;

        return result;
      }
      set
      {
        // check whether this is a change during multi-config
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          // change the precondition ids of all selected video sources
          foreach (VideoSourceEntity vso in VideoSources)
          {
            // Each source gets its own ArrayList copy of the chosen ids, so a later change to one
            // source's list does not reach the others.
            vso.StandardRecording.PreconditionIDs = new ArrayList(value.Value);
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          // Restoring by index needs VideoSources and OriginalVideoSources to have the same length
          // and order; a shorter original list makes the indexer throw.
          int i = 0;
          // set original values
          foreach (VideoSourceEntity vso in VideoSources)
          {
            // The source at index i takes the ids of OriginalVideoSources[i].
            vso.StandardRecording.PreconditionIDs = OriginalVideoSources[i].StandardRecording.PreconditionIDs;
            i++;
          }
        }
      }
    }

    /// <summary>
    /// The motion detection channel lists, current and original, are handed out from the class's
    /// internal lists.
    /// </summary>
    public List<VideoAnalysisMotionDetectionChannel> ServerBasedMotionDetectionChannels
    {
      get
      {
        return InternalServerBasedMotionDetectionChannels;
      }
    }

    public List<VideoAnalysisMotionDetectionChannel> OriginalServerBasedMotionDetectionChannels
    {
      get
      {
        return InternalOriginalServerBasedMotionDetectionChannels;
      }
    }

    /// <summary>
    /// Standard recording reads as on or off only if every source agrees; a mix reads as false with
    /// IsUndefined set.
    /// </summary>
    public MultiConfigEx<bool> StandardRecordingEnabled
    {
      get
      {
        // The first source supplies the reference value; the cast to VsRecording is needed to
        // reach RecordingEnabled.
        MultiConfigEx<bool> result = new MultiConfigEx<bool>(IsMultiConfig, true, ((VsRecording)VideoSources[0].StandardRecording).RecordingEnabled);

        foreach (VideoSourceEntity vso in VideoSources)
        {
          if (((VsRecording)vso.StandardRecording).RecordingEnabled != result.Value)
          {
            result.Value = false;
            result.IsUndefined = true;
            // Returns at the first mismatch, since one difference is enough to make the group
            // undefined.
            return result;
          }
        }

        return result;
      }
      set
      {
        // check whether this is a change during multi-config
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoSourceEntity vso in VideoSources)
          {
            ((VsRecording)vso.StandardRecording).RecordingEnabled = value.Value;
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          int i = 0;
          // set original values
          foreach (VideoSourceEntity vso in VideoSources)
          {
            ((VsRecording)vso.StandardRecording).RecordingEnabled = ((VsRecording)OriginalVideoSources[i].StandardRecording).RecordingEnabled;
            i++;
          }
        }
      }
    }

    public MultiConfigEx<LightweightEntity> StandardRecordingTimeRange
    {
      get
      {
        // Get the time range from the first video source entity
        LightweightEntity minEntity = GetTimeRange(VideoServers[0].InstallationID, VideoSources[0].StandardRecording.TimeRangeID);
        // The first source's range is the reference; it may be null, as the checks below allow.
        MultiConfigEx<LightweightEntity> returnvalue = new MultiConfigEx<LightweightEntity>(IsMultiConfig, true, minEntity);
        foreach (VideoSourceEntity vso in VideoSources)
        {
          // Every lookup uses the installation of the first video server, not a server tied to
          // this source.
          LightweightEntity entity = GetTimeRange(VideoServers[0].InstallationID, vso.StandardRecording.TimeRangeID);

          // Check, if the current time range is different from the first one
          if (entity == null && minEntity != null)
          {
            returnvalue.Value = null; // Set undefined, if time ranges are different
            returnvalue.IsUndefined = true; // Special value to determine, if there are different time ranges
            return returnvalue;
          }

          // Undefined when this source has a range but the reference has none, or when the IDs
          // differ; when both are null the loop goes on, so sources that all lack a range read as
          // a defined null.
          if (entity != null && (returnvalue.Value == null || entity.ID != returnvalue.Value.ID))
          {
            returnvalue.Value = null; // Set undefined, if time ranges are different
            returnvalue.IsUndefined = true; // Special value to determine, if there are different time ranges
            return returnvalue;
          }          
        }

        // Overwrite the supported values, because these are the time ranges of the installation to which the
        // first video source belongs and not the global time ages. This false information will be converted later.
        returnvalue.SupportedValues = new List<LightweightEntity>();

        // Without an installation the supported list stays empty.
        if (VideoServers[0].InstallationID != Guid.Empty)
        {
          // Loads the time ranges of the first server's installation for the single branch and
          // turns each view-model element back into its entity.
          TimeRangeListViewModel vm = new TimeRangeListViewModel(VideoServers[0].InstallationID, SingleBranchID, null);
          returnvalue.SupportedValues.AddRange(vm.Elements.ToList<EntitySelectionViewModel>().ConvertAll<LightweightEntity>(e => e.Entity));
        }
        
        if (returnvalue.Value != null)
        {
          // Find the entity in the supported values and make shure they refer to the same object
          var supportedValue = returnvalue.SupportedValues.Find(a => a.ID == returnvalue.Value.ID);
          // Value is replaced by the instance from SupportedValues so a list control can match it
          // by reference; if the range is not in that list, Value becomes null.
          returnvalue.Value = supportedValue;
        }

        return returnvalue;
      }
      set
      {
        // check whether this is a change during multi-config
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          // change the recording time range ids of all selected video sources
          foreach (VideoSourceEntity vso in VideoSources)
          {
            // Only the ID of the chosen range is stored, so value.Value must not be null.
            vso.StandardRecording.TimeRangeID = value.Value.ID;
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          int i = 0;
          // set original values
          foreach (VideoSourceEntity vso in VideoSources)
          {
            vso.StandardRecording.TimeRangeID = OriginalVideoSources[i].StandardRecording.TimeRangeID;
            i++;
          }
        }
      }
    }

    public MultiConfigEx<long> StandardRecordingMaxRecordingTime
    {
      get
      {
        // Reads through GetValueForMaxRecordingTime rather than MaxRecordingTime, while the setter
        // writes MaxRecordingTime directly.
        MultiConfigEx<long> returnvalue = new MultiConfigEx<long>(IsMultiConfig, true, ((VsRecording)VideoSources[0].StandardRecording).GetValueForMaxRecordingTime());
        // The lower bound is 10 * 60 * 1000 = 600000 ms, that is 10 minutes.
        returnvalue.MinValue = (long)10 * 60 * 1000;
        returnvalue.MaxValue = long.MaxValue;

        foreach (VideoSourceEntity vso in VideoSources)
        {
          if (((VsRecording)vso.StandardRecording).GetValueForMaxRecordingTime() != returnvalue.Value)
          {
            // For the mixed placeholder the bound check below is skipped.
            returnvalue.Value = returnvalue.MinValue; // set minimum value if different values between the channels
            returnvalue.IsUndefined = true; // indicator that different values were there
            return returnvalue;
          }
        }

        // Only a common value reaches CheckBounds, which gets the property name together with the
        // wrapper.
        CheckBounds("StandardRecordingMaxRecordingTime", returnvalue);

        return returnvalue;
      }
      // After either branch, and also when the value is unavailable or undefined, every source
      // goes through FixSolneDor5RecordingSettings, so no standard recording leaves this setter
      // with TimeBasedRecording false; a restored original that had it false ends up at the
      // maximum limit instead.
      set
      {
        // check whether this is a change during multi-config
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoSourceEntity vso in VideoSources)
          {
            // Clamps to 0..863913600000 ms, where the upper limit is 9999 days of 86400000 ms.
            // Example: -5 stores 0, and 900000000000 stores 863913600000.
            if (value.Value < 0L)
            {
              ((VsRecording)vso.StandardRecording).MaxRecordingTime = 0L;
            }
            else if (value.Value > 863913600000L) // maximum number of 10 years
            {
              ((VsRecording)vso.StandardRecording).MaxRecordingTime = 863913600000L;
            }
            else
            {
              ((VsRecording)vso.StandardRecording).MaxRecordingTime = value.Value;
            }

            // maximum recording time depends on configuration - time range vs record limit
            // enable configuration of maximum recording time by record-limit
            ((VsRecording)vso.StandardRecording).TimeBasedRecording = true;
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          // Restores both the limit and the TimeBasedRecording flag from the original at the same
          // index.
          int i = 0;

          // set original values
          foreach (VideoSourceEntity vso in VideoSources)
          {
            ((VsRecording)vso.StandardRecording).MaxRecordingTime = ((VsRecording)OriginalVideoSources[i].StandardRecording).MaxRecordingTime;

            // maximum recording time depends on configuration - time range vs record limit
            // enable configuration of maximum recording time by record-limit
            ((VsRecording)vso.StandardRecording).TimeBasedRecording = ((VsRecording)OriginalVideoSources[i].StandardRecording).TimeBasedRecording;

            i++;
          } // foreach
        }

        // ensure backward migration to 5.x
        // maximum recording time depends on configuration - time range VS record limit
        // enable configuration of maximum recording time by record-limit
        VideoSources.ForEach(vs => FixSolneDor5RecordingSettings(vs.StandardRecording));

      }
    }

    /// <summary>
    /// Sets the recording time range profile to time-based.
    /// Enables the configuration of the limit by maximum recording time.
    /// This is a (temporary) fix for backward compatibility to 2016R3.
    /// </summary>
    /// <param name="recording">Recording settings of a video source.</param>
    private void FixSolneDor5RecordingSettings(VsRecording recording)
    {
      // Only recordings that are not time-based are changed: they get the largest limit the
      // setters allow and become time-based, so a second call changes nothing more.
      if (!recording.TimeBasedRecording)
      {
        recording.MaxRecordingTime = 863913600000L; // maximum number of 10 years
        recording.TimeBasedRecording = true;
      }
    }

    /// <summary>
    /// Same agreement rule as the other numeric settings, read from the video source itself rather
    /// than from its recording settings.
    /// </summary>
    public MultiConfigEx<long> SystemMessageWhenLastFullFrameIsTooOldTime
    {
      get
      {
        MultiConfigEx<long> returnvalue = new MultiConfigEx<long>(IsMultiConfig, true, VideoSources[0].SystemMessageWhenLastFullFrameIsTooOldTime);
        // Lower bound 0 and no practical upper bound; a mix reads as 0 with IsUndefined set.
        returnvalue.MinValue = 0L;
        returnvalue.MaxValue = long.MaxValue;

        foreach (VideoSourceEntity vso in VideoSources)
        {
          if (vso.SystemMessageWhenLastFullFrameIsTooOldTime != returnvalue.Value)
          {
            returnvalue.Value = returnvalue.MinValue; // set minimum value if different values between the channels
            returnvalue.IsUndefined = true; // indicator that different values were there
            return returnvalue;
          }
        }

        CheckBounds("SystemMessageWhenLastFullFrameIsTooOldTime", returnvalue);

        return returnvalue;
      }
      set
      {
        // check whether this is a change during multi-config
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoSourceEntity vso in VideoSources)
          {
            // Negative input is stored as 0; there is no upper clamp here.
            if (value.Value < 0L)
            {
              vso.SystemMessageWhenLastFullFrameIsTooOldTime = 0L;
            }
            else
            {
              vso.SystemMessageWhenLastFullFrameIsTooOldTime = value.Value;
            }
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          int i = 0;

          // set original values
          foreach (VideoSourceEntity vso in VideoSources)
          {
            // Restores the value of the original source at the same position.
            vso.SystemMessageWhenLastFullFrameIsTooOldTime = OriginalVideoSources[i].SystemMessageWhenLastFullFrameIsTooOldTime;

            i++;
          } // foreach
        }
      }
    }

    /// <summary>
    /// Same agreement rule as standard recording, applied to the alarm recording settings.
    /// </summary>
    public MultiConfigEx<bool> AlarmRecordingEnabled
    {
      get
      {
        MultiConfigEx<bool> result = new MultiConfigEx<bool>(IsMultiConfig, true, ((VsRecording)VideoSources[0].AlarmRecording).RecordingEnabled);

        foreach (VideoSourceEntity vso in VideoSources)
        {
          if (((VsRecording)vso.AlarmRecording).RecordingEnabled != result.Value)
          {
            result.Value = false;
            result.IsUndefined = true;
            return result;
          }
        }

        return result;
      }
      set
      {
        // check whether this is a change during multi-config
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoSourceEntity vso in VideoSources)
          {
            ((VsRecording)vso.AlarmRecording).RecordingEnabled = value.Value;
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          int i = 0;
          // set original values
          foreach (VideoSourceEntity vso in VideoSources)
          {
            ((VsRecording)vso.AlarmRecording).RecordingEnabled = ((VsRecording)OriginalVideoSources[i].AlarmRecording).RecordingEnabled;
            i++;
          }
        }
      }
    }

    public MultiConfigEx<MultiVideoProfileConfiguration> AlarmRecordingVideoProfile
    {
      get
      {
        // The profile list doubles as SupportedValues, and a profile's position in it is what each
        // source stores as AlarmRecordingStreamIndex.
        List<MultiVideoProfileConfiguration> modes = AllVideoProfiles;

        // modes[0] is the starting value, so at least one profile must exist.
        MultiVideoProfileConfiguration value = modes[0];
        MultiConfigEx<MultiVideoProfileConfiguration> result = new MultiConfigEx<MultiVideoProfileConfiguration>(IsMultiConfig, true, value);

        result.SupportedValues = modes;
        // A stored index at or beyond the list length has no profile to show. Example: with 2
        // profiles, index 2 makes the result undefined.
        if (modes.Count <= VideoSources[0].AlarmRecording.AlarmRecordingStreamIndex)
        {
          result.IsUndefined = true;
        }
        else
        {
          result.Value = modes[(int)VideoSources[0].AlarmRecording.AlarmRecordingStreamIndex];
        }

        foreach (VideoSourceEntity vso in VideoSources)
        {
          // Any source with a different stream index also makes the group undefined.
          if (vso.AlarmRecording.AlarmRecordingStreamIndex != VideoSources[0].AlarmRecording.AlarmRecordingStreamIndex)
          {
            result.IsUndefined = true;
            break;
          }
        }

        if (result.IsUndefined)
        {
          // An empty profile is appended and selected as the placeholder for the undefined state;
          // while IsUndefined stays set, the setter writes nothing.
          MultiVideoProfileConfiguration vp = new MultiVideoProfileConfiguration();
          result.SupportedValues.Add(vp);
          result.Value = vp;
        }

        return result;
      }
      set
      {
        // check whether this is a change during multi-config
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          // Stores the chosen profile's position, and a profile not in the list falls back to
          // index 0. Example: picking the third entry writes 2 to every source.
          long index = value.SupportedValues.IndexOf(value.Value);
          if (index < 0)
            index = 0;

          foreach (VideoSourceEntity vso in VideoSources)
          {
            vso.AlarmRecording.AlarmRecordingStreamIndex = index;
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          int i = 0;
          // set original values
          foreach (VideoSourceEntity vso in VideoSources)
          {
            // Restores the stream index of the original source at the same position.
            vso.AlarmRecording.AlarmRecordingStreamIndex = OriginalVideoSources[i].AlarmRecording.AlarmRecordingStreamIndex;
            i++;
          }
        }
      }
    }

    /// <summary>
    /// Follows the same rules as the standard maximum recording time, applied to alarm recording:
    /// the 600000 ms lower bound, the clamp, and the final pass through
    /// FixSolneDor5RecordingSettings.
    /// </summary>
    public MultiConfigEx<long> AlarmRecordingMaxRecordingTime
    {
      get
      {
        MultiConfigEx<long> returnvalue = new MultiConfigEx<long>(IsMultiConfig, true, ((VsRecording)VideoSources[0].AlarmRecording).GetValueForMaxRecordingTime());
        returnvalue.MinValue = (long)10 * 60 * 1000;
        returnvalue.MaxValue = long.MaxValue;

        foreach (VideoSourceEntity vso in VideoSources)
        {
          if (((VsRecording)vso.AlarmRecording).GetValueForMaxRecordingTime() != returnvalue.Value)
          {
            returnvalue.Value = returnvalue.MinValue; // set minimum value if different values between the channels
            returnvalue.IsUndefined = true; // indicator that different values were there

            return returnvalue;
          }
        }

        CheckBounds("AlarmRecordingMaxRecordingTime", returnvalue);

        return returnvalue;
      }
      // As in the standard variant, the fix pass after the branches runs for every source even
      // when neither branch wrote anything.
      set
      {
        // check whether this is a change during multi-config
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoSourceEntity vso in VideoSources)
          {
            if (value.Value < 0L)
            {
              ((VsRecording)vso.AlarmRecording).MaxRecordingTime = 0L;
            }
            else if (value.Value > 863913600000L) // maximum number of 10 years
            {
              ((VsRecording)vso.AlarmRecording).MaxRecordingTime = 863913600000L;
            }
            else
            {
              ((VsRecording)vso.AlarmRecording).MaxRecordingTime = value.Value;
            }

            // maximum recording time depends on configuration - time range vs record limit
            // enable configuration of maximum recording time by record-limit
            ((VsRecording)vso.AlarmRecording).TimeBasedRecording = true;
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          int i = 0;
          // set original values
          foreach (VideoSourceEntity vso in VideoSources)
          {
            ((VsRecording)vso.AlarmRecording).MaxRecordingTime = ((VsRecording)OriginalVideoSources[i].AlarmRecording).MaxRecordingTime;

            // maximum recording time depends on configuration - time range vs record limit
            // enable configuration of maximum recording time by record-limit
            ((VsRecording)vso.AlarmRecording).TimeBasedRecording = ((VsRecording)OriginalVideoSources[i].AlarmRecording).TimeBasedRecording;

            i++;
          }
        }

        // ensure backward migration to 5.x
        // maximum recording time depends on configuration - time range VS record limit
        // enable configuration of maximum recording time by record-limit
        VideoSources.ForEach(vs => FixSolneDor5RecordingSettings(vs.AlarmRecording));
      }
    }

    public MultiConfigEx<long> AlarmRecordingPreAlarmTime
    {
      get
      {
        MultiConfigEx<long> returnvalue = new MultiConfigEx<long>(IsMultiConfig, true, VideoSources[0].AlarmRecording.PreAlarmTime);
        returnvalue.MinValue = (long)0;
        // Upper bound 1000 * 60 * 60 = 3600000 ms, one hour.
        returnvalue.MaxValue = (long)1000 * 60 * 60; // max. 1 hour = 1000 milliseconds * 60 seconds * 60 minutes

        foreach (VideoSourceEntity vso in VideoSources)
        {
          if (vso.AlarmRecording.PreAlarmTime != returnvalue.Value)
          {
            // A mix reads as 0 with IsUndefined set; unlike the maximum recording times, no
            // CheckBounds call is made.
            returnvalue.Value = (long)0;
            returnvalue.IsUndefined = true;
            return returnvalue;
          }
        }

        return returnvalue;
      }
      set
      {
        // check whether this is a change during multi-config
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoSourceEntity vso in VideoSources)
          {
            // The value is written as given, without clamping to the range above.
            vso.AlarmRecording.PreAlarmTime = value.Value;
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          int i = 0;
          // set original values
          foreach (VideoSourceEntity vso in VideoSources)
          {
            vso.AlarmRecording.PreAlarmTime = OriginalVideoSources[i].AlarmRecording.PreAlarmTime;
            i++;
          }
        }
      }
    }

    /// <summary>
    /// Same pattern as the pre-alarm time, but with no upper bound.
    /// </summary>
    public MultiConfigEx<long> AlarmRecordingPostEventTime
    {
      get
      {
        MultiConfigEx<long> returnvalue = new MultiConfigEx<long>(IsMultiConfig, true, VideoSources[0].AlarmRecording.PostEventTime);
        returnvalue.MinValue = (long)0;
        returnvalue.MaxValue = long.MaxValue;

        foreach (VideoSourceEntity vso in VideoSources)
        {
          if (vso.AlarmRecording.PostEventTime != returnvalue.Value)
          {
            returnvalue.Value = (long)0;
            returnvalue.IsUndefined = true;
            return returnvalue;
          }
        }

        return returnvalue;
      }
      set
      {
        // check whether this is a change during multi-config
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoSourceEntity vso in VideoSources)
          {
            vso.AlarmRecording.PostEventTime = value.Value;
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          int i = 0;
          // set original values
          foreach (VideoSourceEntity vso in VideoSources)
          {
            vso.AlarmRecording.PostEventTime = OriginalVideoSources[i].AlarmRecording.PostEventTime;
            i++;
          }
        }
      }
    }

    /// <summary>
    /// Timeshift is read and written on the alarm recording settings of each source; a mix reads as
    /// false and undefined.
    /// </summary>
    public MultiConfigEx<bool> UseTimeshift
    {
      get
      {
        MultiConfigEx<bool> returnvalue = new MultiConfigEx<bool>(IsMultiConfig, true, VideoSources[0].AlarmRecording.UseTimeshift);
        foreach (VideoSourceEntity vso in VideoSources)
        {
          if (vso.AlarmRecording.UseTimeshift != returnvalue.Value)
          {
            returnvalue.Value = false;
            returnvalue.IsUndefined = true;
            return returnvalue;
          }
        }

        return returnvalue;
      }
      set
      {
        // check whether this is a change during multi-config
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoSourceEntity vso in VideoSources)
          {
            vso.AlarmRecording.UseTimeshift = value.Value;
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          int i = 0;
          // set original values
          foreach (VideoSourceEntity vso in VideoSources)
          {
            vso.AlarmRecording.UseTimeshift = OriginalVideoSources[i].AlarmRecording.UseTimeshift;
            i++;
          }
        }
      }
    }

    public MultiConfigEx<bool> DatabasePriority
    {
      get
      {
        // The numeric DatabasePriority is shown as a flag, where any value above 0 counts as true.
        MultiConfigEx<bool> returnvalue = new MultiConfigEx<bool>(IsMultiConfig, true, VideoSources[0].DatabasePriority > 0);
        foreach (VideoSourceEntity vso in VideoSources)
        {
          // Sources with priorities 1 and 5 agree here, since both are above 0.
          if (vso.DatabasePriority > 0 != returnvalue.Value)
          {
            returnvalue.Value = false;
            returnvalue.IsUndefined = true;
            return returnvalue;
          }
        }

        return returnvalue;
      }
      set
      {
        // check whether this is a change during multi-config
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoSourceEntity vso in VideoSources)
          {
            if (value.Value)
            {
              // Writes 1 or 0, so applying true replaces an earlier higher priority with 1.
              vso.DatabasePriority = 1;
            }
            else
            {
              vso.DatabasePriority = 0;
            }
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          int i = 0;
          // set original values
          foreach (VideoSourceEntity vso in VideoSources)
          {
            // Restore copies the raw number, keeping values above 1.
            vso.DatabasePriority = OriginalVideoSources[i].DatabasePriority;
            i++;
          }
        }
      }
    }

    public MultiConfigEx<bool> DataAgingStandardEnabled
    {
      get
      {
        // Data aging is available only if every affected installation's current license enables
        // it; the loop stops at the first one that does not, and with no affected installations
        // the flag stays false.
        bool enableDA = false;
        foreach (Guid id in AffectedInstallationIDs)
        {
          // Each installation is looked up through the InstallationManager instance.
          enableDA = InstallationManager.GetInstance().GetInstallation(id).LicenseAgent.CurrentLicense.EnableDataAging;
          if (!enableDA)
            break;
        }

        // The license result becomes IsAvailable, so if the UI hands back a wrapper with that flag
        // false, the setter writes nothing.
        MultiConfigEx<bool> returnvalue = new MultiConfigEx<bool>(IsMultiConfig, enableDA, VideoSources[0].DataAging.StandardEnabled);
        foreach (VideoSourceEntity vso in VideoSources)
        {
          if (vso.DataAging.StandardEnabled != returnvalue.Value)
          {
            returnvalue.Value = false;
            returnvalue.IsUndefined = true;
            return returnvalue;
          }
        }

        return returnvalue;
      }
      set
      {
        // check whether this is a change during multi-config
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoSourceEntity vso in VideoSources)
          {
            vso.DataAging.StandardEnabled = value.Value;
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          int i = 0;
          // set original values
          foreach (VideoSourceEntity vso in VideoSources)
          {
            vso.DataAging.StandardEnabled = OriginalVideoSources[i].DataAging.StandardEnabled;
            i++;
          }
        }
      }
    }

    /// <summary>
    /// Same license check and agreement rule as the standard flag, applied to alarm data aging.
    /// </summary>
    public MultiConfigEx<bool> DataAgingAlarmEnabled
    {
      get
      {
        bool enableDA = false;
        foreach (Guid id in AffectedInstallationIDs)
        {
          enableDA = InstallationManager.GetInstance().GetInstallation(id).LicenseAgent.CurrentLicense.EnableDataAging;
          if (!enableDA)
            break;
        }

        MultiConfigEx<bool> returnvalue = new MultiConfigEx<bool>(IsMultiConfig, enableDA, VideoSources[0].DataAging.AlarmEnabled);
        foreach (VideoSourceEntity vso in VideoSources)
        {
          if (vso.DataAging.AlarmEnabled != returnvalue.Value)
          {
            returnvalue.Value = false;
            returnvalue.IsUndefined = true;
            return returnvalue;
          }
        }

        return returnvalue;
      }
      set
      {
        // check whether this is a change during multi-config
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoSourceEntity vso in VideoSources)
          {
            vso.DataAging.AlarmEnabled = value.Value;
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          int i = 0;
          // set original values
          foreach (VideoSourceEntity vso in VideoSources)
          {
            // Restores the alarm data-aging flag of the original source at the same position.
            vso.DataAging.AlarmEnabled = OriginalVideoSources[i].DataAging.AlarmEnabled;
            i++;
          }
        }
      }
    }

    #endregion

  } // end of class MultiVideoSourceConfigurationImpl

} // end of namespace SolneDor.ConfigurationUI
