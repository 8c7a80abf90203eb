/*
 * Combines the video profiles of one or more video sources into `MultiConfigEx` values for a
 * configuration UI, so that several profiles can be shown and edited as one. The lists
 * `VideoServers`, `DeviceDefinitions`, `VideoSources`, `VideoProfiles` and `OriginalVideoProfiles`
 * are read in parallel by index, so entry i of each must describe the same channel. Each getter
 * starts from profile 0's value and narrows the supported values or the min/max range to what
 * every selected stream allows. It marks the result undefined when the profiles disagree, and in
 * single-device mode it may correct the value and set `ModifiedOnLoad`. Each setter either writes
 * one value to every profile or, when `ChangeOnMultiConfig` is false, restores each profile from
 * its original by index. Most getters depend on `GetSelectedStreams` and
 * `GetSupportedResolutionSets`, which resolve every device's capture mode and stream the same way.
 * Some getters write to the model as a side effect.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.ConfigurationUI.ViewModels.Video;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.ConfigurationUI
{
  /// <summary>
  /// Holds no state of its own beyond the four public lists below; every value is recomputed from
  /// the entities on each property read. Callers should not expect two reads to return the same
  /// objects.
  /// </summary>
  public class MultiVideoProfileConfiguration : MultiDeviceConfigurationBase
  {
    #region Definitions

    /// <summary>
    /// Logger resolved by reflection from the declaring type, so it stays tied to this class if the
    /// class is renamed.
    /// </summary>
    private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    #endregion Definitions

    #region Chapters

    #region Other Methods

    /// <summary>
    /// Builds a short label for lists. With no video sources it returns the localized undefined
    /// text. Otherwise it returns the profile name, and appends width and whole frames per second
    /// when both resolution and frame rate are defined.
    /// </summary>
    public override string ToString()
    {
      if (VideoSources.Count == 0)
      {
        return TextResources.Resource1.Configuration_Undefined;
      }

      // When the profiles' names differ, `Name.Value` is already the localized undefined text, so
      // the label starts with that text.
      string returnstring = Name.Value;

      if (!Resolutions.IsUndefined && !Framerate.IsUndefined)
      {
        // `Framerate` is held in thousandths of a frame, and integer division truncates: a width
        // of 1920 with 12500 gives "  1920@12". Reading `Resolutions` here is not free, because
        // that getter can write `ImageSize` back into the profiles and set `ModifiedOnLoad`.
        returnstring += "  " + Resolutions.Value.Width + "@" + (Framerate.Value / 1000);
      }

      return returnstring;
    }

    #endregion Other Methods

    #region Configuration Values

    /// <summary>
    /// Offers the streams that every selected device can provide in its current capture mode, and
    /// reports which one the profiles use. Streams from different devices count as the same when
    /// `StreamingMode` and `FilteredStreamName` match, not when they are the same object.
    /// </summary>
    public MultiConfigEx<StreamDefinition> VideoStream
    {
      get
      {
        // Ergebniswert vorbereiten
        //
        MultiConfigEx<StreamDefinition> resultvalue = new MultiConfigEx<StreamDefinition>(IsMultiConfig, true, null);

        // Ausgewählte Streams und SupportedValues berechnen
        //
        List<StreamDefinition> selectedstreams = new List<StreamDefinition>();
        // Starts as a copy of device 0's streams and is then narrowed device by device, so it ends
        // as the intersection across all devices.
        List<StreamDefinition> supportedvaluesStreamDefinitions = new List<StreamDefinition>();
        // Assumes `DeviceDefinitions`, `VideoProfiles` and `VideoSources` have at least as many
        // entries as `VideoServers`, in the same order; a shorter list throws an index exception.
        for (int i = 0; i < VideoServers.Count; i++)
        {
          VideoServerEntity videoServerEntity = VideoServers[i];
          DeviceDefinition devicedefinition = DeviceDefinitions[i];
          List<StreamDefinition> ausgewählteStreamsDesI = new List<StreamDefinition>();

          // The capture mode is resolved the same way here as in `GetSelectedStreams` and
          // `GetSupportedResolutionSets`, so a change to this rule has to be made in all three
          // places.
          CaptureModeDefinition capturemode;
          // A stored capture resolution is matched against the supported modes with
          // `EqualsWithoutLimits`, so a mode counts as matching even if its limit fields differ
          // from the stored value.
          if (videoServerEntity.CaptureModeResolution != null)
          {
            // Ausgewählte Aufnahmeauflösung

            capturemode = devicedefinition.SupportedCaptureModes.Find(t => t.Resolution.EqualsWithoutLimits(videoServerEntity.CaptureModeResolution));
          }
          else
          {
            // Standard Aufnahmeauflösung
            //
            capturemode = devicedefinition.DefaultCaptureMode;
          }

          // A device with exactly one capture mode always uses it, even when the stored resolution
          // pointed elsewhere or found no match.
          if (devicedefinition.SupportedCaptureModes.Count == 1)
          {
            capturemode = devicedefinition.SupportedCaptureModes[0];
          }
          // `Find` returns null when no mode matches the stored resolution, and
          // `DefaultCaptureMode` may be null as well; either case falls back to the first mode. An
          // empty mode list would throw at the indexer.
          if (capturemode == null)
          {
            capturemode = devicedefinition.SupportedCaptureModes[0];
            Log.Info("GetSelectedStreams", "Could not determine selected CaptureModeDefinition. Selecting first in List as Failover");
          }

          // Copies the entries into a fresh per-device list, so the clear and add below do not
          // touch the capture mode's own list.
          ausgewählteStreamsDesI.AddRange(capturemode.MultiStreamingDefinitions);

          // For devices in this group, only the base profile gets the capture mode's full stream
          // list; any other profile is limited to the single `Pelco2ndStream` entry. That limit
          // also narrows the intersection for every other device.
          if (devicedefinition.IsMemberOfDeviceGroup(Base.DeviceGroups.SBV412)                    // Wenn es sich um eine SBC-412 handelt
              && !VideoProfiles[i].IsBaseProfile                                                  // and it is not the standard profile
              )
          {
            // Standardprofil
            ausgewählteStreamsDesI.Clear();
            ausgewählteStreamsDesI.Add(StreamDefinition.Pelco2ndStream);
          }


          // Beim ersten Durchlauf die SupportedValues mit kopie der Ausgewählten Streams befüllen.
          if (i==0)
          {
            // Device 0 seeds the supported list. Later devices can only remove entries, never add
            // any.
            supportedvaluesStreamDefinitions.AddRange(ausgewählteStreamsDesI);
          }
          else
          {
            // Aus den SupportedValues alles entfernen was nicht in den ausgewählten Streams gefunden wird.
            List<StreamDefinition> supportedvaluesStreamDefinitions_List_Copy = new List<StreamDefinition>();
            supportedvaluesStreamDefinitions_List_Copy.AddRange(supportedvaluesStreamDefinitions);
            foreach (StreamDefinition supportedValueDefinition in supportedvaluesStreamDefinitions_List_Copy)
            {
              bool notinselecteditems = true;

              foreach (StreamDefinition selectedDefinition in ausgewählteStreamsDesI)
              {
                // Example: device 0 offers (H264,"a") and (MJPEG,"a"), and device 1 offers only
                // (H264,"a"). The MJPEG entry is dropped and device 0's H264 instance is kept as
                // the shared supported value.
                if (selectedDefinition.StreamingMode == supportedValueDefinition.StreamingMode
                    && selectedDefinition.FilteredStreamName == supportedValueDefinition.FilteredStreamName)
                {
                  notinselecteditems = false;
                  break;
                }
              }
              if (notinselecteditems)
              {
                // Removes the exact instance taken from the snapshot, so duplicate-looking entries
                // are removed one at a time as each fails the test.
                supportedvaluesStreamDefinitions.Remove(supportedValueDefinition);
              }
            }
          }

          // Defaults are applied only in single-device mode, only for a source not yet flagged as
          // configured with defaults, and only when the entity has a device definition. In
          // multi-device mode the flag is set by the setter instead.
          if (VideoSources[i].IsConfiguredWithDefaults == false
              && videoServerEntity.DeviceDefinition != null
              && !IsMultiConfig)
          {
            // Defaultwerte für Profile einstellen
            if (VideoServers.First().DeviceDefinition.DeviceGroupMemberships.Contains(DeviceGroups.SolneDorMetaCam))
            {
              // Hier beim initialien laden Anhand des Defaultwertes die GUI SBC einstellen
              StreamDefinition streamdefinition = videoServerEntity.DeviceDefinition.DefaultCaptureMode
                                                                                    ?.MultiStreamingDefinitions?.FirstOrDefault(j => j.StreamingMode == MediaCodec.H264) ??
                                                  videoServerEntity.DeviceDefinition.DefaultCaptureMode
                                                                                    ?.MultiStreamingDefinitions?.FirstOrDefault();
              if (streamdefinition != null)
              {
                VideoProfiles[i].StreamName = streamdefinition.FilteredStreamName;
                VideoProfiles[i].StreamingMode = streamdefinition.StreamingMode;
                // `Resolutions` is evaluated here, after `StreamName` and `StreamingMode` were
                // changed, so the comparison uses resolution sets for the newly chosen stream.
                // Classification 1 is added only when that value compares at or above `HD_720p`.
                if (Resolutions?.Value >= CameraResolution.HD_720p)
                {
                  VideoProfiles[i].Classifications.Add(1);
                }
                // Must run before the flag below is set: `InitializeProfiles` skips any source
                // already flagged as configured with defaults, so the maximum recording sizes
                // would never be applied.
                InitializeProfiles();
                VideoSources[i].IsConfiguredWithDefaults = true;

                // Tells the caller that reading this property changed the model, so the change can
                // be saved even though the user edited nothing.
                ModifiedOnLoad = true;
              }
              else
              {
                // The flag is set even when no stream was found, so this defaults branch does not
                // run again on every later read.
                VideoSources[i].IsConfiguredWithDefaults = true;
              }
            }
          }

          // Ausgewählte Streams durchsuchen
          foreach (StreamDefinition streamdefinition in ausgewählteStreamsDesI)
          {
            if (streamdefinition.FilteredStreamName != "")
            {
              if ((VideoProfiles[i].StreamName == streamdefinition.FilteredStreamName)   // Wenn Streamname übereinstimmt
                  && (VideoProfiles[i].StreamingMode == streamdefinition.StreamingMode)) // Bei gleichem StreamingMode (Streamingcodec)
              {
                selectedstreams.Add(streamdefinition);
                break;
              }
            }
            else
            {
              // Der Geräte-Stream bei dem kein Name gesetzt ist, hat nur eine Codec-Option.
              if (VideoProfiles[i].StreamingMode == streamdefinition.StreamingMode)
              {
                selectedstreams.Add(streamdefinition);
                break;
              }
            }
          }

        }

        // Daten in Ergebniswert übertragen
        //
        resultvalue.SupportedValues = new List<StreamDefinition>();
        resultvalue.SupportedValues.AddRange(supportedvaluesStreamDefinitions.ToArray());
        // When no stream is common to all devices, the value is undefined and disabled.
        // `UndefinedStream` is added as the only supported value so the UI still has an entry to
        // show.
        if (supportedvaluesStreamDefinitions.Count == 0)
        {
          resultvalue.Value = StreamDefinition.UndefinedStream;
          resultvalue.IsUndefined = true;
          resultvalue.IsAvailable = false;
          resultvalue.SupportedValues.Add(StreamDefinition.UndefinedStream);
          return resultvalue;
        }

        // The first device's selected stream is the candidate, and every other selection must
        // agree with it. Any disagreement makes the value undefined and returns before the limit
        // pruning below.
        if (selectedstreams.Count > 0)
        {
          resultvalue.Value = selectedstreams[0];
          foreach (StreamDefinition definition in selectedstreams)
          {
            if (definition.FilteredStreamName != "")
            {
              // This compares FilteredStreamName on both sides, like the other checks.
              if (resultvalue.Value.FilteredStreamName != definition.FilteredStreamName ||
                  resultvalue.Value.StreamingMode != definition.StreamingMode)
              {
                resultvalue.Value = StreamDefinition.UndefinedStream;
                resultvalue.IsUndefined = true;
                resultvalue.SupportedValues.Add(StreamDefinition.UndefinedStream);
                return resultvalue;
              }
            }
            else if (definition.StreamingMode != resultvalue.Value.StreamingMode)
            {
              resultvalue.Value = StreamDefinition.UndefinedStream;
              resultvalue.IsUndefined = true;
              resultvalue.SupportedValues.Add(StreamDefinition.UndefinedStream);
              return resultvalue;
            }
          }
        }
        else
        {
          // When no device's profile matched any of its streams, the result is undefined. The code
          // does not return here, so limit pruning still runs.
          resultvalue.Value = StreamDefinition.UndefinedStream;
          resultvalue.IsUndefined = true;
          resultvalue.SupportedValues.Add(StreamDefinition.UndefinedStream);
        }

        // Checks auf SupportedValues ob limits überschritten sind
        foreach (StreamDefinition supportedValue in supportedvaluesStreamDefinitions)
        {
          // Iterates the local intersection list rather than `SupportedValues`, so the removal
          // below does not disturb the enumeration.
          if (!CheckStreamLimit(supportedValue))
          {
            if (!supportedValue.Equals(resultvalue.Value))
            {
              resultvalue.SupportedValues.Remove(supportedValue);
            }
          }
        }

        return resultvalue;
      }
      set
      {
        // A change is written only when the value is available, defined, flagged for multi-config
        // change and not `UndefinedStream`. Both `StreamingMode` and `StreamName` are copied to
        // every profile.
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig && value.Value != StreamDefinition.UndefinedStream)
        {
          // Wert wurde geändert => setzen
          //

          for (int i = 0; i < VideoProfiles.Count; i++)
          {
            VideoProfiles[i].StreamingMode = value.Value.StreamingMode;
            VideoProfiles[i].StreamName = value.Value.FilteredStreamName;
            // Flags each source as configured with defaults, so the defaults branch of the getter
            // does not later overwrite the stream the user chose.
            if (VideoSources[i].IsConfiguredWithDefaults == false
                && IsMultiConfig)
            {
              VideoSources[i].IsConfiguredWithDefaults = true;
            }
          }
        }
        else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
        {
          // Orginalwert setzen

          int i = 0;
          foreach (VideoProfile videoProfile in VideoProfiles)
          {
            videoProfile.StreamingMode = OriginalVideoProfiles[i].StreamingMode;
            videoProfile.StreamName = OriginalVideoProfiles[i].StreamName;
            i++;
          }
        }
      }
    }

    /// <summary>
    /// Sets the standard and alarm recording sizes to the largest available resolution, only for a
    /// single server in this device group and only for sources not yet configured with defaults.
    /// </summary>
    private void InitializeProfiles()
    {
      // With `VideoServers` null, empty, or holding more than one server, the method returns
      // before any other check, so the `DeviceDefinition` access in the third condition only runs
      // for exactly one server.
      if (VideoServers == null || VideoServers.Count != 1 || !VideoServers.First().DeviceDefinition.DeviceGroupMemberships.Contains(DeviceGroups.SolneDorMetaCam))
      {
        return;
      }

      for (int i = 0; i < VideoSources.Count; i++)
      {
        VideoSourceEntity videoSource = VideoSources[i];
        if (VideoServers.Count == 1 && videoSource.IsConfiguredWithDefaults == false)
        {
          // Aufnahmeauflösung wie beim MetaCam auf größte einstellen
          if (VideoServers[0].DeviceDefinition?.VideoSourceCapabilities != null
              && videoSource.ServerEntryNr > 0
              && VideoServers[0].DeviceDefinition?.VideoSourceCapabilities.Count > videoSource.ServerEntryNr - 1)
          {
            // A capability entry without a resolution list makes the source keep its sizes; the
            // default capture mode fallback below is not tried for it.
            if (VideoServers[0].DeviceDefinition?.VideoSourceCapabilities[videoSource.ServerEntryNr - 1].Resolutions == null)
            {
              continue;
            }
            CameraResolution maxResolution = CameraResolution.GetMaximumResolution(VideoServers[0].DeviceDefinition?.VideoSourceCapabilities[videoSource.ServerEntryNr - 1].Resolutions);
            videoSource.StandardRecording.ImageSize = maxResolution;
            videoSource.AlarmRecording.ImageSize = maxResolution;
            // Skips the fallback, so capability resolutions take precedence over the default
            // stream's resolutions.
            continue;
          }
          // Used when no capability entry covers this source: the largest resolution of the
          // default capture mode's default stream is applied to both recordings.
          if (VideoServers[0].DeviceDefinition?.DefaultCaptureMode?.DefaultStreamDefinition?.SupportedCameraResolutions != null)
          {
            videoSource.StandardRecording.ImageSize = CameraResolution.GetMaximumResolution(VideoServers[0].DeviceDefinition?.DefaultCaptureMode?.DefaultStreamDefinition?.SupportedCameraResolutions);
            videoSource.AlarmRecording.ImageSize = CameraResolution.GetMaximumResolution(VideoServers[0].DeviceDefinition?.DefaultCaptureMode?.DefaultStreamDefinition?.SupportedCameraResolutions);
          }
        }
      }
    }

    /// <summary>
    /// Reports the smallest `NoOfHWMDInputs` among the selected streams, so only inputs that every
    /// device supports are offered. With no servers, the indexer on an empty list throws.
    /// </summary>
    public int NoOfCommonHwmdInputs
    {
      get
      {
        // Entries can be `UndefinedStream` for devices without a matching stream, and their input
        // count then takes part in the minimum.
        List<StreamDefinition> selectedStreams = GetSelectedStreams();
        int numberOfHwmdInputs = selectedStreams[0].NoOfHWMDInputs;
        foreach (StreamDefinition streamdefinition in selectedStreams)
        {
          numberOfHwmdInputs = Math.Min(numberOfHwmdInputs, streamdefinition.NoOfHWMDInputs);
        }

        return numberOfHwmdInputs;
      }
    }

    /// <summary>
    /// Returns exactly one stream per server, in server order: the capture mode's only stream, the
    /// stream matching the profile, or `StreamDefinition.UndefinedStream` when nothing matches.
    /// Callers rely on this, indexing the result with [0] and looping over all of it. Unlike
    /// `VideoStream`, it does not apply the group rule that limits non-base profiles to one stream.
    /// </summary>
    public List<StreamDefinition> GetSelectedStreams()
    {
      List<StreamDefinition> selectedstreams = new List<StreamDefinition>();
      for (int i = 0; i < VideoServers.Count; i++)
      {
        VideoServerEntity videoServerEntity = VideoServers[i];
        DeviceDefinition devicedefinition = DeviceDefinitions[i];

        StreamDefinition showstream = StreamDefinition.UndefinedStream;

        CaptureModeDefinition capturemode;
        if (videoServerEntity.CaptureModeResolution != null)
        {
          //  Ausgewählte Aufnahmeauflösung
          //
          capturemode =
            devicedefinition.SupportedCaptureModes.Find(
              t => t.Resolution.EqualsWithoutLimits(videoServerEntity.CaptureModeResolution));
        }
        else
        {
          // Standard Aufnahmeauflösung
          //
          capturemode = devicedefinition.DefaultCaptureMode;
        }

        if (devicedefinition.SupportedCaptureModes.Count == 1)
        {
          capturemode = devicedefinition.SupportedCaptureModes[0];
        }
        if (capturemode == null)
        {
          capturemode = devicedefinition.SupportedCaptureModes[0];
          Log.Info("GetSelectedStreams", "Could not determine selected CaptureModeDefinition. Selecting first in List as Failover");
        }

        // A capture mode with a single stream is taken as is, without checking that the profile's
        // name or codec matches it.
        if (capturemode.MultiStreamingDefinitions.Count == 1)
        {
          // only one stream is supported
          //
          selectedstreams.Add(capturemode.MultiStreamingDefinitions[0]);
        }
        else
        {
          // find selected stream
          //
          foreach (StreamDefinition streamdefinition in capturemode.MultiStreamingDefinitions)
          {
            // Named streams need a name and codec match, while an unnamed stream is matched by
            // codec only. The first stream in list order that matches is used.
            if (streamdefinition.FilteredStreamName != "")
            {
              if ((VideoProfiles[i].StreamName == streamdefinition.FilteredStreamName) &&
                  (VideoProfiles[i].StreamingMode == streamdefinition.StreamingMode))
              {
                showstream = streamdefinition;
                break;
              }
            }
            else
            {
              if (VideoProfiles[i].StreamingMode == streamdefinition.StreamingMode)
              {
                showstream = streamdefinition;
                break;
              }
            }
          }
          selectedstreams.Add(showstream);
        }
      }
      return selectedstreams;
    }

    private List<StreamDefinition> GetPossibleStreams()
    {
      List<StreamDefinition> possibelStreams = new List<StreamDefinition>();
      for (int i = 0; i < VideoServers.Count; i++)
      {
        VideoServerEntity videoServerEntity = VideoServers[i];
        DeviceDefinition devicedefinition = DeviceDefinitions[i];

        CaptureModeDefinition capturemode;
        if (videoServerEntity.CaptureModeResolution != null)
        {
          //  Ausgewählte Aufnahmeauflösung
          //
          capturemode = devicedefinition.SupportedCaptureModes.Find(
            t => t.Resolution.EqualsWithoutLimits(videoServerEntity.CaptureModeResolution));
        }
        else
        {
          // Standard Aufnahmeauflösung
          //
          capturemode = devicedefinition.DefaultCaptureMode;
        }

        if (devicedefinition.SupportedCaptureModes.Count == 1)
        {
          capturemode = devicedefinition.SupportedCaptureModes[0];
        }
        if (capturemode == null)
        {
          capturemode = devicedefinition.SupportedCaptureModes[0];
          Log.Info("GetSelectedStreams", "Could not determine selected CaptureModeDefinition. Selecting first in List as Failover");
        }

        foreach (StreamDefinition streamdefinition in capturemode.MultiStreamingDefinitions)
        {
        }
      }
      return possibelStreams;
    }

    /// <summary>
    /// Returns one resolution list per server, in server order, for intersection in `Resolutions`
    /// and `Framerate`. A per-source capability entry's resolutions take precedence; otherwise the
    /// list comes from the stream selected in the current capture mode.
    /// </summary>
    private List<List<CameraResolution>> GetSupportedResolutionSets()
    {
      List<List<CameraResolution>> returnList = new List<List<CameraResolution>>();
      for (int i = 0; i < VideoServers.Count; i++)
      {
        VideoServerEntity videoServerEntity = VideoServers[i];
        DeviceDefinition devicedefinition = DeviceDefinitions[i];

        //Card programming
        if (devicedefinition.VideoSourceCapabilities != null)
        {
          // `ServerEntryNr` is 1-based and must lie within the device's capability list. Entry 3
          // needs at least three capabilities and reads index 2.
          if (VideoServers[0].DeviceDefinition?.VideoSourceCapabilities.Count > 0
              && VideoSources[i].ServerEntryNr > 0
              && devicedefinition.VideoSourceCapabilities.Count >= VideoSources[i].ServerEntryNr)
          {
            VideoSourceCapabilities capability = devicedefinition.VideoSourceCapabilities[VideoSources[i].ServerEntryNr - 1];
            // An empty or missing resolution list in the capability entry falls through to the
            // stream-based lookup below, so the device still contributes a list.
            if (capability.Resolutions != null && capability.Resolutions.Count > 0)
            {
              returnList.Add(capability.Resolutions);
              continue;
            }
          }
        }

        //Normal programming
        StreamDefinition showstream = StreamDefinition.UndefinedStream;

        CaptureModeDefinition capturemode;
        if (videoServerEntity.CaptureModeResolution != null)
        {
          //  Ausgewählte Aufnahmeauflösung
          //
          capturemode = devicedefinition.SupportedCaptureModes.Find(t => t.Resolution.EqualsWithoutLimits(videoServerEntity.CaptureModeResolution));
        }
        else
        {
          // Standard Aufnahmeauflösung
          //
          capturemode = devicedefinition.DefaultCaptureMode;
        }

        if (devicedefinition.SupportedCaptureModes.Count == 1)
        {
          capturemode = devicedefinition.SupportedCaptureModes[0];
        }
        if (capturemode == null)
        {
          capturemode = devicedefinition.SupportedCaptureModes[0];
          Log.Info("GetSelectedStreams", "Could not determine selected CaptureModeDefinition. Selecting first in List as Failover");
        }

        if (capturemode.MultiStreamingDefinitions.Count == 1)
        {
          // only one stream is supported
          //
          returnList.Add(capturemode.MultiStreamingDefinitions[0].SupportedCameraResolutions);
        }
        else
        {
          // find selected stream
          //
          foreach (StreamDefinition streamdefinition in capturemode.MultiStreamingDefinitions)
          {
            // `IsNullOrEmpty` treats a null stream name the same as an empty one, so such a stream
            // is matched by codec alone.
            if (!String.IsNullOrEmpty(streamdefinition.FilteredStreamName))
            {
              if ((VideoProfiles[i].StreamName == streamdefinition.FilteredStreamName) && (VideoProfiles[i].StreamingMode == streamdefinition.StreamingMode))
              {
                showstream = streamdefinition;
                break;
              }
            }
            else
            {
              if (VideoProfiles[i].StreamingMode == streamdefinition.StreamingMode)
              {
                showstream = streamdefinition;
                break;
              }
            }
          }
          // When no stream matches, `showstream` stays `UndefinedStream`, and that object's
          // resolution list is the one added for this server.
          returnList.Add(showstream.SupportedCameraResolutions);
        }
      }

      return returnList;
    }

    /// <summary>
    /// Offers the resolutions common to all devices, with the smallest stream and resolution limits
    /// among them, and keeps the profiles' `ImageSize` in step with that value. The getter writes
    /// to the model: it normalizes `ImageSize` and may set `ModifiedOnLoad`.
    /// </summary>
    public MultiConfigEx<CameraResolution> Resolutions
    {
      get
      {
        // Ergebniswert vorbereiten
        //
        MultiConfigEx<CameraResolution> resultvalue = new MultiConfigEx<CameraResolution>(IsMultiConfig, true, null);

        // With no servers this list is empty, and `selectionLists[0]` below throws.
        List<List<CameraResolution>> selectionLists = GetSupportedResolutionSets();

        // Supported Values
        //
        resultvalue.SupportedValues = new List<CameraResolution>();
        // The first device's set is the starting point, and entries missing from any other set are
        // removed. The same objects stay referenced, so the limit updates below change the first
        // set's resolution objects.
        resultvalue.SupportedValues.AddRange(selectionLists[0]);

        // Schleife durch alle erlaubten Auflösungssets
        //
        foreach (CameraResolution camresolution in selectionLists[0])
        {
          // Example: set 0 holds A with `StreamLimit` 4 and B, and set 1 holds only A with
          // `StreamLimit` 2. B is removed and A keeps `StreamLimit` 2. Set 0 is compared with
          // itself too, which changes nothing.
          foreach (List<CameraResolution> resAsWithBOrPAR in selectionLists)
          {
            CameraResolution camResolutionInResult = resAsWithBOrPAR.Find(a => a.EqualsWithoutFPSAndLimits(camresolution));
            if (camResolutionInResult == null)
            {
              // Wenn in dieser Resoltuion-Auswahl diese Resolution nicht enthalten ist
              // wird die Resolutin aus den SupportedValues entfernt.
              //
              resultvalue.SupportedValues.Remove(camresolution);
            }
            else
            {
              // Streamlimits herausfinden und kleines verwenden.
              //
              CameraResolution resultValueForUpdatingLimits = resultvalue.SupportedValues.Find(a => a.EqualsWithoutFPSAndLimits(camresolution));

              if (resultValueForUpdatingLimits != null)
              {
                resultValueForUpdatingLimits.StreamLimit = Math.Min(camResolutionInResult.StreamLimit, resultValueForUpdatingLimits.StreamLimit);

                resultValueForUpdatingLimits.ResolutionLimit = Math.Min(camResolutionInResult.ResolutionLimit, resultValueForUpdatingLimits.ResolutionLimit);
              }
            }
          }
        }

        if (resultvalue.SupportedValues.Count == 0)
        {
          resultvalue.IsAvailable = false;
        }

        // Value bestimmen
        //
        CameraResolution valueinlist = VideoProfiles[0].ImageSize;
        foreach (CameraResolution camresolution in selectionLists[0])
        {
          if (valueinlist.EqualsWithoutFPSAndLimits(camresolution))
          {
            valueinlist = camresolution;
            break;
          }
        }
        resultvalue.Value = valueinlist;

        // Nachschauen, ob Angezeigtes Profile denselben Wert hat
        //
        foreach (VideoProfile videoprofile in VideoProfiles)
        {
          // Profiles that disagree on size, ignoring frame rate and limits, make the value
          // undefined. `CameraResolution.Undefined` is added so the UI can show it.
          if (!videoprofile.ImageSize.EqualsWithoutFPSAndLimits(valueinlist))
          {
            resultvalue.Value = CameraResolution.Undefined;
            resultvalue.SupportedValues.Add(CameraResolution.Undefined);
            resultvalue.IsUndefined = true;
            break;
          }
        }

        // Im Modell abändern
        //
        if (resultvalue.IsAvailable && !resultvalue.IsUndefined && resultvalue.Value != null)
        {
          // Every read writes the shared value back to all profiles' `ImageSize`, replacing their
          // own objects with the set's object.
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            videoprofile.ImageSize = resultvalue.Value;
          }
        }

        // Überprüfen ob die Resolutions in den Limits sind
        //
        List<CameraResolution> ListWhereRemoveOutOfLimitElements = new List<CameraResolution>();
        ListWhereRemoveOutOfLimitElements.AddRange(resultvalue.SupportedValues.ToArray());
        if (resultvalue.Value != null)
        {
          foreach (CameraResolution resolution in ListWhereRemoveOutOfLimitElements)
          {
            // Wenn CheckResolutionLimit false gibt es die Resolution in für eine andere Aufnahme
            // Bildgröße bereits schon öfter als es in den Limits angegeben ist vor.
            if (CheckResolutionLimit(resolution, VideoProfiles[0].IsBaseProfile) == false && !resultvalue.Value.EqualsWithoutFPSAndLimits(resolution))
            {
              resultvalue.SupportedValues.Remove(resolution);
            }
          }
        }

        // Überprüfen auf max konfigurierte Streamlimits
        //
        ListWhereRemoveOutOfLimitElements.Clear();
        ListWhereRemoveOutOfLimitElements.AddRange(resultvalue.SupportedValues.ToArray());
        // A resolution whose stream limit is below the largest number of streams any source runs
        // is removed, even when it is the current value. Example: a source with two extra profiles
        // needs 3, so `StreamLimit` 2 is dropped.
        foreach (CameraResolution res in ListWhereRemoveOutOfLimitElements)
        {
          if (res.StreamLimit < MaxConfiguredStreams)
          {
            resultvalue.SupportedValues.Remove(res);
          }
        }

        // In single-device mode, an unsupported value is first replaced by set 0's first
        // resolution. If that too was pruned, it is replaced by the first remaining supported
        // value. Either change sets `ModifiedOnLoad`.
        if (CanSetModifiedOnLoad(resultvalue))
        {
          if (!resultvalue.SupportedValues.Contains(resultvalue.Value))
          {
            resultvalue.Value = selectionLists[0][0];
            ModifiedOnLoad = true;
          }

          if (!resultvalue.SupportedValues.Contains(resultvalue.Value) && resultvalue.SupportedValues.Count > 0)
          {
            resultvalue.Value = resultvalue.SupportedValues[0];
            ModifiedOnLoad = true;
          }
        }

        return resultvalue;
      }
      // Writes the chosen resolution to every profile, or with `ChangeOnMultiConfig` false
      // restores each profile's original size by index.
      set
      {
        // Im Modell abändern
        //
        if (value.IsAvailable && !value.IsUndefined && value.Value != null && value.ChangeOnMultiConfig)
        {
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            videoprofile.ImageSize = value.Value;
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.ImageSize = OriginalVideoProfiles[i].ImageSize;
              i++;
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns false when any single source already uses this resolution `ResolutionLimit` times or
    /// more; counts do not add up across sources. `Int32.MaxValue` means no limit and returns true
    /// at once.
    /// </summary>
    private bool CheckResolutionLimit(CameraResolution camresolution, bool isBaseProfile)
    {
      if (camresolution.ResolutionLimit < Int32.MaxValue)
      {
        foreach (VideoSourceEntity vEntity in VideoSources)
        {
          int resolutioncounter = 0;

          // For non-base profiles, an enabled standard recording of this size counts once. An
          // alarm recording counts only when the standard one did not, so recordings add at most
          // 1. Example: limit 2, standard recording at this size plus one profile at this size
          // gives 2 and returns false.
          if (isBaseProfile == false)
          {
            if (vEntity.StandardRecording.RecordingEnabled &&
                vEntity.StandardRecording.ImageSize.EqualsWithoutFPSAndLimits(
                  camresolution))
            {
              resolutioncounter++;
            }
            else if (vEntity.AlarmRecording.RecordingEnabled &&
                     vEntity.AlarmRecording.ImageSize.EqualsWithoutFPSAndLimits(
                       camresolution))
            {
              resolutioncounter++;
            }
          }
                
          // Every profile of the source with an equal size counts, including the profile being
          // edited.
          foreach (VideoProfile vProfile in vEntity.VideoProfiles)
          {
            if (vProfile.ImageSize.EqualsWithoutFPSAndLimits(camresolution))
            {
              resolutioncounter++;
            }
          }
          if (resolutioncounter >= camresolution.ResolutionLimit)
          {
            return false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Public overload that always counts recordings, as for a non-base profile.
    /// </summary>
    public bool CheckResolutionLimit(CameraResolution camresolution)
    {
      return CheckResolutionLimit(camresolution, false);
    }

    /// <summary>
    /// Check, if StreamLimit is reached
    /// </summary>
    public bool CheckStreamLimit(StreamDefinition stream)
    {
      foreach (VideoSourceEntity vEntity in VideoSources)
      {
        int streamingcounter = 0;

        // For a named stream, a match needs the same name and codec. The base profile is read from
        // the source's `BaseProfileStreamName` and source-level `StreamingMode`.
        if (stream.FilteredStreamName != String.Empty)
        {
          if (vEntity.BaseProfileStreamName == stream.FilteredStreamName && vEntity.StreamingMode == stream.StreamingMode)
          {
            streamingcounter++;
          }
          foreach (VideoProfile vProfile in vEntity.VideoProfiles)
          {
            if (vProfile.StreamName == stream.FilteredStreamName && vProfile.StreamingMode == stream.StreamingMode)
            {
              streamingcounter++;
            }
          }
        }
        else
        {
          // For an unnamed stream only the codec is compared, and the base profile codec is read
          // from `BaseProfileStandard`. Example: `MaxNumberOfStreams` 2, a base H264 stream and
          // one H264 profile give 2 and return false.
          if (vEntity.BaseProfileStandard.StreamingMode == stream.StreamingMode)
          {
            streamingcounter++;
          }
          foreach (VideoProfile vProfile in vEntity.VideoProfiles)
          {
            if (vProfile.StreamingMode == stream.StreamingMode)
            {
              streamingcounter++;
            }
          }
        }
        if (streamingcounter >= stream.MaxNumberOfStreams)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// The largest number of streams any single source runs: 1 for the base profile plus its extra
    /// profiles. Example: sources with 0 and 2 extra profiles give 3. Returns 0 when there are no
    /// sources.
    /// </summary>
    private int MaxConfiguredStreams
    {
      get
      {
        int mconfiguredstreams = 0;
        foreach (VideoSourceEntity videoSourceEntity in VideoSources)
        {
          // 1 + additional VideoProfiles
          //
          mconfiguredstreams = Math.Max(1 + videoSourceEntity.VideoProfiles.Count, mconfiguredstreams);
        }
        return mconfiguredstreams;
      }
    }



    /// <summary>
    /// Offers only the MPEG profiles supported by every selected stream. The int stored in each
    /// profile is converted to and from the `MPEGProfiles` enum.
    /// </summary>
    public MultiConfigEx<MPEGProfiles> MPEGProfiles
    {
      get
      {
        // Ergebniswert vorbereiten
        //
        MultiConfigEx<MPEGProfiles> resultvalue =
          new MultiConfigEx<MPEGProfiles>(IsMultiConfig, true, (MPEGProfiles)VideoProfiles[0].MPEGProfile);

        // Ausgewählte Streams berechnen
        //
        List<StreamDefinition> selectedstreams = GetSelectedStreams();

        // Supported Values
        //
        resultvalue.SupportedValues = new List<MPEGProfiles>();
        // The first selected stream's profiles are the candidates. Any candidate missing from
        // another stream is removed, so the result is their intersection.
        resultvalue.SupportedValues.AddRange(selectedstreams[0].SupportedMPEGProfiles);
        foreach (MPEGProfiles mpeg in selectedstreams[0].SupportedMPEGProfiles)
        {
          // Schleife durch jeden ausgewählten Stream
          //
          foreach (StreamDefinition selectedstreamdefinition in selectedstreams)
          {
            if (!selectedstreamdefinition.SupportedMPEGProfiles.Contains(mpeg))
            {
              resultvalue.SupportedValues.Remove(mpeg);
            }
          }
        }
        if (resultvalue.SupportedValues.Count == 0)
        {
          resultvalue.IsAvailable = false;
        }

        // When the shared codec is not a streaming codec, the MPEG profile field is disabled even
        // if values are supported.
        if (!StreamingCodec.Value.IsStreamingCodec())
        {
          resultvalue.IsAvailable = false;
        }

        // Value bestimmen
        //
        MPEGProfiles valueinlist = (MPEGProfiles)VideoProfiles[0].MPEGProfile;
        {
          resultvalue.Value = valueinlist;

          // Nachschauen, ob Angezeigtes Profile denselben Wert hat
          //
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            // Disagreeing profiles make the value undefined. `Undefined` is not added to the
            // supported list here.
            if (videoprofile.MPEGProfile != (int) valueinlist)
            {
              resultvalue.Value = Base.MPEGProfiles.Undefined;
              resultvalue.IsUndefined = true;
              break;
            }
          }
        }

        // GUI Initialen wert setzen wenn default truffelt
        if (CanSetModifiedOnLoad(resultvalue))
        {
          // In single-device mode an unsupported value is replaced by the first supported one, and
          // `ModifiedOnLoad` is set so the change gets saved.
          if (!resultvalue.SupportedValues.Contains(resultvalue.Value) && resultvalue.SupportedValues.Count > 0)
          {
            resultvalue.Value = resultvalue.SupportedValues[0];
            ModifiedOnLoad = true;
          }
        }

        return resultvalue;
      }
      set
      {
        // Im Modell abändern
        //
        // wenn undefined
        //
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig && value.Value != Base.MPEGProfiles.Undefined)
        {
          // Writes the enum as int to every profile; an `Undefined` value is refused by the
          // condition above.
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            videoprofile.MPEGProfile = (int) value.Value;
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.MPEGProfile = OriginalVideoProfiles[i].MPEGProfile;
              i++;
            }
          }
        }
      }
    }

    /// <summary>
    /// Offers the transmission types supported by every selected stream, and collects each stream's
    /// default type as a fallback for single-device correction.
    /// </summary>
    public MultiConfigEx<Transmission> TransmissionMode
    {
      get
      {
        // Ergebniswert vorbereiten
        //
        MultiConfigEx<Transmission> resultvalue = new MultiConfigEx<Transmission>(IsMultiConfig, true, VideoProfiles[0].Transmission);

        // Ausgewählte Streams berechnen
        //
        resultvalue.SupportedValues = new List<Transmission>();
        List<StreamDefinition> selectedstreamdefinitions = GetSelectedStreams();
        List<TransmissionType> supportdTransmissionType = new List<TransmissionType>();
        List<Transmission> streamTransmissions = new List<Transmission>();
        supportdTransmissionType.AddRange(selectedstreamdefinitions[0].SupportedTransmissionTypes);

        foreach (StreamDefinition streamdefinition in selectedstreamdefinitions)
        {
          // Iterates stream 0's types while removing from the separate working list, so the
          // removals do not disturb the loop.
          foreach (TransmissionType transmissiontype in selectedstreamdefinitions[0].SupportedTransmissionTypes)
          {
            if (!streamdefinition.SupportedTransmissionTypes.Contains(transmissiontype))
            {
              supportdTransmissionType.Remove(transmissiontype);
            }
          }
          // One default per selected stream, in server order; used below when the current value is
          // not supported.
          streamTransmissions.Add(new Transmission(streamdefinition.DefaultTransmissionType));
        }

        foreach (TransmissionType transmissiontype in supportdTransmissionType)
        {
          resultvalue.SupportedValues.Add(new Transmission(transmissiontype));
        }

        // With no common type the field is disabled, and an undefined `Transmission` is both the
        // value and the only supported value.
        if (resultvalue.SupportedValues.Count == 0)
        {
          resultvalue.IsAvailable = false;
          resultvalue.Value = new Transmission(TransmissionType.Undefined);
          resultvalue.SupportedValues.Add(new Transmission(TransmissionType.Undefined));
          return resultvalue;
        }

        // Value bestimmen
        //
        foreach (VideoProfile videoprofile in VideoProfiles)
        {
          // Compared with profile 0's `Transmission` through `Equals`. The supported list is built
          // from new `Transmission` instances, so `Contains` checks below also depend on how
          // `Transmission` defines equality.
          if (!videoprofile.Transmission.Equals(resultvalue.Value))
          {
            resultvalue.Value = new Transmission(TransmissionType.Undefined);
            resultvalue.SupportedValues.Add(new Transmission(TransmissionType.Undefined));
            resultvalue.IsUndefined = true;
            return resultvalue;
          }
        }

        // GUI Initialen wert setzen wenn default truffelt
        if (CanSetModifiedOnLoad(resultvalue))
        {
          // Without a break, the last supported default wins: defaults [X, Y] that are both
          // supported give Y. If none is supported, the next check takes the first supported
          // value.
          if (!resultvalue.SupportedValues.Contains(resultvalue.Value))
          {
            foreach (Transmission streamtransmission in streamTransmissions)
            {
              if (resultvalue.SupportedValues.Contains(streamtransmission))
              {
                resultvalue.Value = streamtransmission;
                ModifiedOnLoad = true;
              }
            }
          }
          if (!resultvalue.SupportedValues.Contains(resultvalue.Value) && resultvalue.SupportedValues.Count > 0)
          {
            resultvalue.Value = resultvalue.SupportedValues[0];
            ModifiedOnLoad = true;
          }
        }

        return resultvalue;
      }
      set
      {
        // Im Modell abändern
        //
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig && value.Value != null && value.Value.TransmissionType != TransmissionType.Undefined)
        {
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            videoprofile.Transmission = value.Value;
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.Transmission = OriginalVideoProfiles[i].Transmission;
              i++;
            }
          }
        }
      }
    }

    /// <summary>
    /// Offers constant bitrate only if every selected stream can do it, and variable bitrate
    /// likewise. Example: one stream with only CBR and one with both gives {Constant}.
    /// </summary>
    public MultiConfigEx<BandwidthControlMode> BandwithControls
    {
      get
      {
        // Ergebniswert vorbereiten
        //
        MultiConfigEx<BandwidthControlMode> resultvalue =
          new MultiConfigEx<BandwidthControlMode>(IsMultiConfig, true, new BandwidthControlMode(VideoProfiles[0].BandwidthControl));

        // Ausgewählte Streams berechnen
        //
        resultvalue.SupportedValues = new List<BandwidthControlMode>();
        List<StreamDefinition> selectedstreams = GetSelectedStreams();

        bool canCBR = selectedstreams[0].BitrateSettings.CanCBR;
        bool canVBR = selectedstreams[0].BitrateSettings.CanVBR;

        foreach (StreamDefinition definition in selectedstreams)
        {
          if (!definition.BitrateSettings.CanCBR)
          {
            canCBR = false;
          }
          if (!definition.BitrateSettings.CanVBR)
          {
            canVBR = false;
          }
        }

        if (canCBR)
        {
          resultvalue.SupportedValues.Add(BandwidthControlMode.Constant);
        }
        if (canVBR)
        {
          resultvalue.SupportedValues.Add(BandwidthControlMode.Variable);
        }

        // When neither mode is common, the field is disabled and `Undefined` is the only choice.
        if (!canCBR && !canVBR)
        {
          resultvalue.Value = BandwidthControlMode.Undefined;
          resultvalue.SupportedValues.Add(BandwidthControlMode.Undefined);
          resultvalue.IsAvailable = false;
          return resultvalue;
        }

        // Value bestimmen
        //
        foreach (VideoProfile videoprofile in VideoProfiles)
        {
          // `BandwidthControlMode` wraps the profile's raw value. Comparison uses the inner
          // `Value`, since the wrapper was created from profile 0's raw value.
          if (videoprofile.BandwidthControl != resultvalue.Value.Value)
          {
            // Wert nicht eindeutig - setzen auf etwas im Wertebereich
            //
            resultvalue.Value = BandwidthControlMode.Undefined;
            resultvalue.SupportedValues.Add(BandwidthControlMode.Undefined);
            resultvalue.IsUndefined = true;
            break;
          }
        }

        // GUI Initialen wert setzen wenn default truffelt
        if (CanSetModifiedOnLoad(resultvalue))
        {
          if (!resultvalue.SupportedValues.Contains(resultvalue.Value) && resultvalue.SupportedValues.Count > 0)
          {
            resultvalue.Value = resultvalue.SupportedValues[0];
            ModifiedOnLoad = true;
          }
        }
        return resultvalue;
      }
      set
      {
        // Im Modell abändern
        //
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            // Stores the raw inner value back into each profile.
            videoprofile.BandwidthControl = value.Value.Value;
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.BandwidthControl = OriginalVideoProfiles[i].BandwidthControl;
              i++;
            }
          }
        }
      }
    }

    /// <summary>
    /// Reports the classifications present in every profile.
    /// </summary>
    public MultiConfigEx<List<int>> Classifications
    {
      get
      {
        // Ergebniswert vorbereiten
        //
        MultiConfigEx<List<int>> resultvalue = new MultiConfigEx<List<int>>(IsMultiConfig, true, new List<int>());

        // Value bestimmen
        //
        foreach (int checkclassification in VideoProfiles[0].Classifications)
        {
          // Schleife durch alle Klassifikators
          //
          bool checkedclassification = true;
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            // When a classification is missing from some profile, the value becomes undefined and
            // everything gathered so far is cleared, but later common entries are still added.
            // Example: {1,2,3} against {1,3} gives value {3} and undefined.
            if (!videoprofile.Classifications.Contains(checkclassification))
            {
              resultvalue.IsUndefined = true;
              resultvalue.Value.Clear();
              checkedclassification = false;
              break;
            }
          }
          if (checkedclassification)
          {
            resultvalue.Value.Add(checkclassification);
          }
        }
        return resultvalue;
      }
      set
      {
        // Im Modell abändern
        //
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            // Assigns the same list instance to every profile, so a later change made through one
            // profile's list shows in all of them.
            videoprofile.Classifications = value.Value;
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              // Restores by index and shares the original's list instance with the profile.
              videoprofile.Classifications = OriginalVideoProfiles[i].Classifications;
              i++;
            }
          }
        }
      }
    }

    /// <summary>
    /// Reports the codec shared by all profiles, or `MediaCodec.Undefined` when they differ. Other
    /// getters use this value to enable or disable their fields.
    /// </summary>
    public MultiConfigEx<MediaCodec> StreamingCodec
    {
      get
      {
        // Ergebniswert vorbereiten
        //
        MultiConfigEx<MediaCodec> resultvalue = new MultiConfigEx<MediaCodec>(IsMultiConfig, true, VideoProfiles[0].StreamingMode);

        // Value bestimmen
        //
        MediaCodec valueinlist = VideoProfiles[0].StreamingMode;
        {
          resultvalue.Value = valueinlist;

          // Nachschauen, ob Angezeigtes Profile denselben Wert hat
          //
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            if (videoprofile.StreamingMode != valueinlist)
            {
              resultvalue.IsUndefined = true;
              resultvalue.Value = MediaCodec.Undefined;
              break;
            }
          }
        }

        return resultvalue;
      }
      set
      {
        // Im Modell abändern
        //
        if (value.IsAvailable && !value.IsUndefined && value.Value != MediaCodec.Undefined)
        {
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            videoprofile.StreamingMode = value.Value;
          }
        }
      }
    }

    /// <summary>
    /// Frame rate in thousandths of a frame. The range is narrowed to what every profile's
    /// resolution allows and, where discrete rates exist, to the rates common to all.
    /// </summary>
    public MultiConfigEx<int> Framerate
    {
      get
      {
        // Ergebniswert vorbereiten
        //
        MultiConfigEx<int> resultvalue = new MultiConfigEx<int>(IsMultiConfig, true, VideoProfiles[0].Framerate);

        // Ausgewählte Streams berechnen
        //
        List<StreamDefinition> selectedstreams = GetSelectedStreams();

        var selectedresolutions = GetSupportedResolutionSets();

        // Profile 0's size is looked up in set 0. If it is not found there, the field is disabled
        // and returned before any range is set.
        var selectedresolution = selectedresolutions[0].FirstOrDefault(a => a.EqualsWithoutFPSAndLimits(VideoProfiles[0].ImageSize));
        if (selectedresolution == null)
        {
          Log.Info("Framerate", "Could not find Resolution in SupportedCameraResolutions for this Stream");
          resultvalue.IsAvailable = false;
          return resultvalue;
        }

        int min = selectedresolution.MinMilliFPS;
        int max = selectedresolution.MaxMilliFPS;

        List<int> valueFromresolution = new List<int>();
        List<int> supportedValues = new List<int>();

        bool supportedValuesinResultolution = false;
        // Discrete rates, when present, replace the min/max range with their lowest and highest
        // entries after sorting.
        if (selectedresolution.SupportedFrameRates != null
            && selectedresolution.SupportedFrameRates.Count > 0)
        {
          valueFromresolution.AddRange(selectedresolution.SupportedFrameRates);
          supportedValues.AddRange(selectedresolution.SupportedFrameRates);
          valueFromresolution.Sort();
          supportedValues.Sort();
          min = valueFromresolution.First();
          max = valueFromresolution.Last();
          supportedValuesinResultolution = true;
        }

        // min und max berechnen
        //
        foreach (StreamDefinition stream in selectedstreams)
        {
          // Any selected stream that hides the field disables it for all.
          if (stream.HideFPSField)
          {
            resultvalue.IsAvailable = false;
          }
        }

        // A selection that mixes the device types tested by that property is undefined there, and
        // then the frame rate field is disabled.
        if (IsBaslerBip2.IsUndefined)
        {
          resultvalue.IsAvailable = false;
        }

        int countIndex = 0;
        foreach (VideoProfile videoprofile in VideoProfiles)
        {
          // Uses `countIndex` to pair each profile with its own server's resolution set, so
          // `VideoProfiles` must not be longer than the set list.
          var currentResolution = selectedresolutions[countIndex].FirstOrDefault(a => a.EqualsWithoutFPSAndLimits(videoprofile.ImageSize));
          if (currentResolution == null)
          {
            Log.Info("Framerate", "Could not find Resolution in SupportedCameraResolutions for this Stream");
            // When the profile's size is not in its set, the profile's own `ImageSize` object
            // supplies the limits.
            currentResolution = videoprofile.ImageSize;
          }
          countIndex++;

          int minmil = currentResolution.MinMilliFPS;
          int maxmil = currentResolution.MaxMilliFPS;

          if (currentResolution.SupportedFrameRates != null
              && currentResolution.SupportedFrameRates.Count > 0)
          {
            supportedValuesinResultolution = true;
            // Sorts the resolution's own rate list in place, so the list is left sorted
            // afterwards.
            currentResolution.SupportedFrameRates.Sort();
            minmil = currentResolution.SupportedFrameRates.First();
            maxmil = currentResolution.SupportedFrameRates.Last();

            // Example: set 0 offers {5000, 12500, 25000} and another profile's resolution offers
            // {12500, 25000, 30000}. Supported becomes {12500, 25000}, min 12500, max 25000.
            foreach (int i in valueFromresolution)
            {
              if (!currentResolution.SupportedFrameRates.Contains(i))
              {
                supportedValues.Remove(i);
              }
            }
          }

          // Max only goes down and min only goes up, so the final range fits every profile. If
          // they cross, min ends above max.
          if (maxmil < max)
          {
            max = maxmil;
          }
          if (minmil > min)
          {
            min = minmil;
          }
        }

        if (supportedValuesinResultolution)
        {
          resultvalue.SupportedValues = supportedValues;

          if (resultvalue.SupportedValues.Count == 0)
          {
            resultvalue.IsAvailable = false;
          }
        }

        // Min und Max ins Ergebnis
        //
        resultvalue.MinValue = min; // min
        resultvalue.MaxValue = max; // max

        // Value bestimmen
        //
        foreach (VideoProfile videoprofile in VideoProfiles)
        {
          // Disagreeing profiles give the range minimum and an undefined value. The early return
          // skips the bounds check.
          if (videoprofile.Framerate != resultvalue.Value)
          {
            // Wert nicht eindeutig - setzen auf etwas im Wertebereich
            //
            resultvalue.Value = resultvalue.MinValue;
            resultvalue.IsUndefined = true;
            return resultvalue;
          }
        }

        MultiVideoSourceConfigurationImpl.CheckBounds("Framerate", resultvalue);
        return resultvalue;
      }
      set
      {
        // Im Modell abändern
        //
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          // The incoming value goes through the same bounds helper as the getter before it is
          // written to every profile.
          MultiVideoSourceConfigurationImpl.CheckBounds("Framerate", value);
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            videoprofile.Framerate = value.Value;
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.Framerate = OriginalVideoProfiles[i].Framerate;
              i++;
            }
          }
        }
      }
    }

    /// <summary>
    /// Quality uses a fixed range of 0 to 100000. The field is disabled when any selected stream
    /// hides it, or when the current bandwidth mode does not allow quality for some stream.
    /// </summary>
    public MultiConfigEx<int> Quality
    {
      get
      {
        // Ergebniswert vorbereiten
        //
        MultiConfigEx<int> resultvalue = new MultiConfigEx<int>(IsMultiConfig, true, VideoProfiles[0].Quality);
        List<StreamDefinition> selectedstreams = GetSelectedStreams();

        resultvalue.MaxValue = 100000; // max
        resultvalue.MinValue = 0; // min

        // Reading `BandwithControls` recomputes the selected streams. When that mode is undefined,
        // neither mode test below applies, so only the hide flags matter.
        MultiConfigEx<BandwidthControlMode> bandwithmode = BandwithControls;

        // min und max berechnen
        //
        foreach (StreamDefinition stream in selectedstreams)
        {
          if (stream.HideKompressionField)
          {
            resultvalue.IsAvailable = false;
          }
          if (bandwithmode.Value == BandwidthControlMode.Constant &&
              !stream.BitrateSettings.CanCBRQuality)
          {
            resultvalue.IsAvailable = false;
          }
          if (bandwithmode.Value == BandwidthControlMode.Variable &&
              !stream.BitrateSettings.CanVBRQuality)
          {
            resultvalue.IsAvailable = false;
          }
        }

        // Value bestimmen
        //
        foreach (VideoProfile videoprofile in VideoProfiles)
        {
          // Disagreeing profiles give the minimum 0 and an undefined value, and return before the
          // bounds check.
          if (videoprofile.Quality != resultvalue.Value)
          {
            // Wert nicht eindeutig - setzen auf etwas im Wertebereich
            //
            resultvalue.Value = resultvalue.MinValue;
            resultvalue.IsUndefined = true;
            return resultvalue;
          }
        }
        MultiVideoSourceConfigurationImpl.CheckBounds("Quality", resultvalue);
        return resultvalue;
      }
      set
      {
        // Im Modell abändern
        //
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            videoprofile.Quality = value.Value;
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.Quality = OriginalVideoProfiles[i].Quality;
              i++;
            }
          }
        }
      }
    }

    /// <summary>
    /// Target bitrate: the range is the overlap of all selected streams' bandwidth ranges and,
    /// where discrete bitrates exist, the bitrates common to all. Availability depends on the
    /// bandwidth control mode.
    /// </summary>
    public MultiConfigEx<int> Bandwidth
    {
      get
      {
        // Ausgewählte Streams berechnen
        //
        List<StreamDefinition> selectedstreams = GetSelectedStreams();

        int min = selectedstreams[0].BitrateSettings.MinBandwidth;
        int max = selectedstreams[0].BitrateSettings.MaxBandwidth;

        // The initial availability is true for Constant mode, and for Variable mode only when the
        // first stream allows VBR bandwidth. Mode is read twice, and each read recomputes
        // `BandwithControls`.
        bool isavailable = (BandwithControls.Value == BandwidthControlMode.Constant) ||
                           (BandwithControls.Value == BandwidthControlMode.Variable &&
                            selectedstreams[0].BitrateSettings.CanVBRBandwidth);

        // Ergebniswert vorbereiten
        //
        MultiConfigEx<int> resultvalue = new MultiConfigEx<int>(IsMultiConfig, isavailable, VideoProfiles[0].BandWidth);

        List<int> valueFromresolution = new List<int>();
        List<int> supportedValues = new List<int>();
        bool supportedValuesinResultolution = false;
        // Discrete bitrates from the first stream, when present, seed the candidate list and
        // replace its range with their lowest and highest values after sorting.
        if (selectedstreams[0].BitrateSettings.SupportedBitrates != null
            && selectedstreams[0].BitrateSettings.SupportedBitrates.Count > 0)
        {
          valueFromresolution.AddRange(selectedstreams[0].BitrateSettings.SupportedBitrates);
          supportedValues.AddRange(selectedstreams[0].BitrateSettings.SupportedBitrates);
          valueFromresolution.Sort();
          supportedValues.Sort();
          min = valueFromresolution.First();
          max = valueFromresolution.Last();
          supportedValuesinResultolution = true;
        }

        // min und max berechnen
        //
        foreach (StreamDefinition definition in selectedstreams)
        {
          if (definition.BitrateSettings.MaxBandwidth < max)
          {
            max = definition.BitrateSettings.MaxBandwidth;
          }
          if (definition.BitrateSettings.MinBandwidth > min)
          {
            min = definition.BitrateSettings.MinBandwidth;
          }
        }

        foreach (StreamDefinition stream in selectedstreams)
        {
          int minmil = stream.BitrateSettings.MinBandwidth;
          int maxmil = stream.BitrateSettings.MaxBandwidth;

          // Second pass: discrete bitrates narrow the range and remove candidates missing from a
          // stream. `Sort` reorders the stream's own list in place.
          if (stream.BitrateSettings.SupportedBitrates != null
              && stream.BitrateSettings.SupportedBitrates.Count > 0)
          {
            supportedValuesinResultolution = true;
            stream.BitrateSettings.SupportedBitrates.Sort();
            minmil = stream.BitrateSettings.SupportedBitrates.First();
            maxmil = stream.BitrateSettings.SupportedBitrates.Last();

            foreach (int i in valueFromresolution)
            {
              if (!stream.BitrateSettings.SupportedBitrates.Contains(i))
              {
                supportedValues.Remove(i);
              }
            }
          }

          if (maxmil < max)
          {
            max = maxmil;
          }
          if (minmil > min)
          {
            min = minmil;
          }
        }

        if (supportedValuesinResultolution)
        {
          resultvalue.SupportedValues = supportedValues;

          if (resultvalue.SupportedValues.Count == 0)
          {
            resultvalue.IsAvailable = false;
          }
        }

        // workaround für UPnP
        //
        if (max == 0)
        {
          max = 24567;
        }

        // Min und Max ins Ergebnis
        //
        resultvalue.MaxValue = max; // max
        resultvalue.MinValue = min; // min

        // Einschalten wenn: IsAvailable and SteamControl = Variable and Stream.CanVBRBandwidth

        foreach (StreamDefinition stream in selectedstreams)
        {
          if (stream.HideBandwithField)
          {
            resultvalue.IsAvailable = false;
          }
        }

        // This loop runs after the other availability checks. In Variable mode, any stream that
        // allows VBR bandwidth sets the field available again, even after a hide flag or an empty
        // discrete list turned it off.
        MultiConfigEx<BandwidthControlMode> bandwithmode = BandwithControls;

        foreach (StreamDefinition stream in selectedstreams)
        {
          if (stream.HideBandwithField)
          {
            resultvalue.IsAvailable = false;
          }
          if (bandwithmode.Value == BandwidthControlMode.Variable &&
              stream.BitrateSettings.CanVBRBandwidth)
          {
            resultvalue.IsAvailable = true;
          }
        }

        // Value bestimmen
        //
        foreach (VideoProfile videoprofile in VideoProfiles)
        {
          // Disagreeing profiles give the minimum and an undefined value. The loop breaks instead
          // of returning, so the bounds check still runs.
          if (videoprofile.BandWidth != resultvalue.Value)
          {
            // Wert nicht eindeutig - setzen auf etwas im Wertebereich
            //
            resultvalue.Value = resultvalue.MinValue;
            resultvalue.IsUndefined = true;
            break;
          }
        }

        MultiVideoSourceConfigurationImpl.CheckBounds("Bandwidth", resultvalue);
        return resultvalue;
      }
      set
      {
        // Im Modell abändern
        //
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            videoprofile.BandWidth = value.Value;
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.BandWidth = OriginalVideoProfiles[i].BandWidth;
              i++;
            }
          }
        }
      }
    }

    /// <summary>
    /// I-frame distance: the allowed range is the overlap of all selected streams' ranges. The
    /// field is disabled when any stream hides it or the codec is not a streaming codec.
    /// </summary>
    public MultiConfigEx<int> IFrameDistance
    {
      get
      {
        // Ergebniswert vorbereiten
        //
        MultiConfigEx<int> resultvalue = new MultiConfigEx<int>(IsMultiConfig, true, VideoProfiles[0].IFrameDistance);

        // Ausgewählte Streams berechnen
        //
        List<StreamDefinition> selectedstreams = GetSelectedStreams();

        // Example: streams with ranges 1–60 and 10–300 give a range of 10–60.
        int min = selectedstreams[0].MinIFrameDistance;
        int max = selectedstreams[0].MaxIFrameDistance;

        // min und max berechnen
        //
        foreach (StreamDefinition definition in selectedstreams)
        {
          // On a hidden field, the range narrowed so far is returned with its minimum as the
          // value, and later streams are not examined.
          if (definition.HideIFrameField)
          {
            resultvalue.MinValue = min;
            resultvalue.MaxValue = max;
            resultvalue.Value = min;
            resultvalue.IsAvailable = false;
            return resultvalue;
          }
          min = Math.Max(min, definition.MinIFrameDistance);
          max = Math.Min(max, definition.MaxIFrameDistance);
        }

        // Min und Max ins Ergebnis
        //
        resultvalue.MinValue = min; // min
        resultvalue.MaxValue = max; // max

        // A non-streaming codec, or an undefined one because the profiles disagree, is checked
        // with `IsStreamingCodec`. When that check fails, the field is disabled with the minimum
        // as value.
        if (!StreamingCodec.Value.IsStreamingCodec())
        {
          resultvalue.Value = resultvalue.MinValue;
          resultvalue.IsAvailable = false;
          return resultvalue;
        }

        // Value bestimmen
        //
        foreach (VideoProfile videoprofile in VideoProfiles)
        {
          if (videoprofile.IFrameDistance != resultvalue.Value)
          {
            // Wert nicht eindeutig - setzen auf etwas im Wertebereich
            //
            resultvalue.Value = resultvalue.MinValue;
            resultvalue.IsUndefined = true;
            return resultvalue;
          }
        }

        MultiVideoSourceConfigurationImpl.CheckBounds("IFrameDistance", resultvalue);
        return resultvalue;
      }
      set
      {
        // Im Modell abändern
        //
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            videoprofile.IFrameDistance = value.Value;
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.IFrameDistance = OriginalVideoProfiles[i].IFrameDistance;
              i++;
            }
          }
        }
      }
    }

    /// <summary>
    /// Multicast settings come from the video sources when all profiles are standard profiles, and
    /// from the profiles otherwise. Availability follows the license's `EnableMulticast` flag.
    /// </summary>
    public MultiConfigEx<bool> MulticastEnabled
    {
      get
      {
        // When the profiles disagree on being standard, `IsStandardProfile.Value` is false, so the
        // profile branch is used.
        if (IsStandardProfile.Value)
        {
          bool isMulticastLicensed = false;
          InstallationFacade installation = InstallationManager.GetInstance()
            .GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID);
          // If the installation, its license agent or the current license is null, multicast is
          // reported as unlicensed and the field is disabled.
          if (installation != null && installation.LicenseAgent != null && installation.LicenseAgent.CurrentLicense != null)
          {
            isMulticastLicensed = installation.LicenseAgent.CurrentLicense.EnableMulticast;
          }

          // Ergebniswert vorbereiten
          //
          MultiConfigEx<bool> resultvalue =
            new MultiConfigEx<bool>(IsMultiConfig, isMulticastLicensed, VideoSources[0].Multicast.Enabled);

          // Value bestimmen
          //
          foreach (VideoSourceEntity videosource in VideoSources)
          {
            // Sources that disagree give false and undefined.
            if (videosource.Multicast.Enabled != resultvalue.Value)
            {
              resultvalue.Value = false;
              resultvalue.IsUndefined = true;
              return resultvalue;
            }
          }
          return resultvalue;
        }
        else
        {
          bool isMulticastLicensed = InstallationManager.GetInstance()
            .GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID).LicenseAgent.CurrentLicense.EnableMulticast;

          // Ergebniswert vorbereiten
          //
          MultiConfigEx<bool> resultvalue = new MultiConfigEx<bool>(IsMultiConfig, isMulticastLicensed, VideoProfiles[0].Multicast.Enabled);

          // Value bestimmen
          //
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            if (videoprofile.Multicast.Enabled != resultvalue.Value)
            {
              resultvalue.Value = false;
              resultvalue.IsUndefined = true;
              return resultvalue;
            }
          }
          return resultvalue;
        }
      }
      set
      {
        // Im Modell abändern
        //

        if(value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          // Writes to the sources or to the profiles, following the same standard-profile test as
          // the getter. The target therefore changes if `IsStandardProfile` changes between
          // reading and writing.
          if (IsStandardProfile.Value)
          {
            foreach (VideoSourceEntity videosource in VideoSources)
            {
              videosource.Multicast.Enabled = value.Value;
            }
          }
          else
          {
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.Multicast.Enabled = value.Value;
            }
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            // Sources are restored from `OriginalVideoSources` and profiles from
            // `OriginalVideoProfiles`, each by index.
            if (IsStandardProfile.Value)
            {
              foreach (VideoSourceEntity videosource in VideoSources)
              {
                videosource.Multicast.Enabled = OriginalVideoSources[i].Multicast.Enabled;
                i++;
              }
            }
            else
            {
              foreach (VideoProfile videoprofile in VideoProfiles)
              {
                videoprofile.Multicast.Enabled = OriginalVideoProfiles[i].Multicast.Enabled;
                i++;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Address follows the same source-or-profile split as `MulticastEnabled`, and its availability
    /// mirrors that property's, so the address is editable exactly when multicast is licensed.
    /// </summary>
    public MultiConfigEx<string> MulticastAddress
    {
      get
      {
        // Ergebniswert vorbereiten
        //
        if (IsStandardProfile.Value)
        {
          MultiConfigEx<String> resultvalue =
            new MultiConfigEx<String>(IsMultiConfig, MulticastEnabled.IsAvailable, VideoSources[0].Multicast.Address);

          // Value bestimmen
          //
          foreach (VideoSourceEntity videosource in VideoSources)
          {
            // Disagreeing addresses show the localized undefined text as the value.
            if (videosource.Multicast.Address != resultvalue.Value)
            {
              resultvalue.Value = TextResources.Resource1.Configuration_Undefined;
              resultvalue.IsUndefined = true;
              return resultvalue;
            }
          }
          return resultvalue;
        }
        else
        {
          MultiConfigEx<String> resultvalue = new MultiConfigEx<String>(IsMultiConfig, MulticastEnabled.IsAvailable, VideoProfiles[0].Multicast.Address);

          // Value bestimmen
          //
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            if (videoprofile.Multicast.Address != resultvalue.Value)
            {
              resultvalue.Value = TextResources.Resource1.Configuration_Undefined;
              resultvalue.IsUndefined = true;
              return resultvalue;
            }
          }
          return resultvalue;
        }
      }
      set
      {
        // Im Modell abändern
        //

        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          if (IsStandardProfile.Value)
          {
            foreach (VideoSourceEntity videosource in VideoSources)
            {
              videosource.Multicast.Address = value.Value;
            }
          }
          else
          {
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.Multicast.Address = value.Value;
            }
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            if (IsStandardProfile.Value)
            {
              foreach (VideoSourceEntity videosource in VideoSources)
              {
                videosource.Multicast.Address = OriginalVideoSources[i].Multicast.Address;
                i++;
              }
            }
            else
            {
              foreach (VideoProfile videoprofile in VideoProfiles)
              {
                videoprofile.Multicast.Address = OriginalVideoProfiles[i].Multicast.Address;
                i++;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Port in 1–65535, split by standard profile like `MulticastEnabled` and available under the
    /// same license condition. Disagreeing ports show 1 and skip the bounds check.
    /// </summary>
    public MultiConfigEx<int> MulticastPort
    {
      get
      {
        if (IsStandardProfile.Value)
        {
          //Ergebniswert vorbereiten
          MultiConfigEx<int> resultvalue =
            new MultiConfigEx<int>(IsMultiConfig, MulticastEnabled.IsAvailable, VideoSources[0].Multicast.Port)
            {
              MinValue = 1,
              MaxValue = 65535
            };

          // Value bestimmen
          //
          foreach (VideoSourceEntity videosource in VideoSources)
          {
            if (videosource.Multicast.Port != resultvalue.Value)
            {
              // Wert nicht eindeutig - setzen auf etwas im Wertebereich
              //
              resultvalue.Value = resultvalue.MinValue;
              resultvalue.IsUndefined = true;
              return resultvalue;
            }
          }

          MultiVideoSourceConfigurationImpl.CheckBounds("MulticastPort", resultvalue);
          return resultvalue;
        }
        else
        {
          // Ergebniswert vorbereiten
          //
          MultiConfigEx<int> resultvalue =
             new MultiConfigEx<int>(IsMultiConfig, MulticastEnabled.IsAvailable, VideoProfiles[0].Multicast.Port)
             {
               MinValue = 1,
               MaxValue = 65535
             };

          // Value bestimmen
          //
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            if (videoprofile.Multicast.Port != resultvalue.Value)
            {
              // Wert nicht eindeutig - setzen auf etwas im Wertebereich
              //
              resultvalue.Value = resultvalue.MinValue;
              resultvalue.IsUndefined = true;
              return resultvalue;
            }
          }

          MultiVideoSourceConfigurationImpl.CheckBounds("MulticastPort", resultvalue);
          return resultvalue;
        }
      }
      set
      {
        // Im Modell abändern
        //

        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          if (IsStandardProfile.Value)
          {
            foreach (VideoSourceEntity videosource in VideoSources)
            {
              videosource.Multicast.Port = value.Value;
            }
          }
          else
          {
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.Multicast.Port = value.Value;
            }
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            if (IsStandardProfile.Value)
            {
              foreach (VideoSourceEntity videosource in VideoSources)
              {
                videosource.Multicast.Port = OriginalVideoSources[i].Multicast.Port;
                i++;
              }
            }
            else
            {
              foreach (VideoProfile videoprofile in VideoProfiles)
              {
                videoprofile.Multicast.Port = OriginalVideoProfiles[i].Multicast.Port;
                i++;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Time-to-live in 1–255, split by standard profile and licensed like the other multicast
    /// fields. Disagreeing values show 1 and skip the bounds check.
    /// </summary>
    public MultiConfigEx<int> MulticastTTL
    {
      get
      {
        if (IsStandardProfile.Value)
        {
          // Ergebniswert vorbereiten
          //
          MultiConfigEx<int> resultvalue =
            new MultiConfigEx<int>(IsMultiConfig, MulticastEnabled.IsAvailable, VideoSources[0].Multicast.TTL);
          resultvalue.MinValue = 1;
          resultvalue.MaxValue = 255;

          // Value bestimmen
          //
          foreach (VideoSourceEntity videosource in VideoSources)
          {
            if (videosource.Multicast.TTL != resultvalue.Value)
            {
              // Wert nicht eindeutig - setzen auf etwas im Wertebereich
              //
              resultvalue.Value = resultvalue.MinValue;
              resultvalue.IsUndefined = true;
              return resultvalue;
            }
          }

          MultiVideoSourceConfigurationImpl.CheckBounds("MulticastTTL", resultvalue);
          return resultvalue;
        }
        else
        {
          // Ergebniswert vorbereiten
          //
          MultiConfigEx<int> resultvalue =
             new MultiConfigEx<int>(IsMultiConfig, MulticastEnabled.IsAvailable, VideoProfiles[0].Multicast.TTL);
          resultvalue.MinValue = 1;
          resultvalue.MaxValue = 255;

          // Value bestimmen
          //
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            if (videoprofile.Multicast.TTL != resultvalue.Value)
            {
              // Wert nicht eindeutig - setzen auf etwas im Wertebereich
              //
              resultvalue.Value = resultvalue.MinValue;
              resultvalue.IsUndefined = true;
              return resultvalue;
            }
          }

          MultiVideoSourceConfigurationImpl.CheckBounds("MulticastTTL", resultvalue);
          return resultvalue;
        }
      }
      set
      {
        // Im Modell abändern
        //

        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          if (IsStandardProfile.Value)
          {
            foreach (VideoSourceEntity videosource in VideoSources)
            {
              videosource.Multicast.TTL = value.Value;
            }
          }
          else
          {
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.Multicast.TTL = value.Value;
            }
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            if (IsStandardProfile.Value)
            {
              foreach (VideoSourceEntity videosource in VideoSources)
              {
                videosource.Multicast.TTL = OriginalVideoSources[i].Multicast.TTL;
                i++;
              }
            }
            else
            {
              foreach (VideoProfile videoprofile in VideoProfiles)
              {
                videoprofile.Multicast.TTL = OriginalVideoProfiles[i].Multicast.TTL;
                i++;
              }
            }

          }
        }
      }
    }

    /// <summary>
    /// Device-side multicast is available only when the common transmission types include
    /// `DeviceMulticast` and every device belongs to the relay-mode group. With no servers, the
    /// flag stays true.
    /// </summary>
    public MultiConfigEx<bool> DeviceMulticastEnabled
    {
      get
      {


        if (IsStandardProfile.Value)
        {

          bool isdeviceMulticastLicensed = true;

          for (int i = 0; i < VideoServers.Count; i++)
          {
            DeviceDefinition devicedefinition = DeviceDefinitions[i];

            // `TransmissionMode` is recomputed on every loop pass, although its result does not
            // depend on i; only the group test varies per device.
            bool capabilities = TransmissionMode.SupportedValues.Contains(new Transmission(TransmissionType.DeviceMulticast));
            bool installationcapabilities = devicedefinition.IsMemberOfDeviceGroup(DeviceGroups.SolneDorMetaCamRelayMode);
            // Accumulated with `&=`, so a single device failing either test makes the field
            // unavailable.
            isdeviceMulticastLicensed &= capabilities && installationcapabilities;
          }

          // Ergebniswert vorbereiten
          //
          MultiConfigEx<bool> resultvalue =
            new MultiConfigEx<bool>(IsMultiConfig, isdeviceMulticastLicensed, VideoSources[0].DeviceMulticast.Enabled);

          // Value bestimmen
          //
          foreach (VideoSourceEntity videosource in VideoSources)
          {
            if (videosource.DeviceMulticast.Enabled != resultvalue.Value)
            {
              resultvalue.Value = false;
              resultvalue.IsUndefined = true;
              return resultvalue;
            }
          }
          return resultvalue;
        }
        else
        {
          // The same availability rule as the standard branch; only the value source differs, here
          // the profiles' `DeviceMulticast`.
          bool isdeviceMulticastLicensed = true;

          for (int i = 0; i < VideoServers.Count; i++)
          {
            DeviceDefinition devicedefinition = DeviceDefinitions[i];

            bool capabilities = TransmissionMode.SupportedValues.Contains(new Transmission(TransmissionType.DeviceMulticast));
            bool installationcapabilities = devicedefinition.IsMemberOfDeviceGroup(DeviceGroups.SolneDorMetaCamRelayMode);
            isdeviceMulticastLicensed &= capabilities && installationcapabilities;
          }

          // Ergebniswert vorbereiten
          //
          MultiConfigEx<bool> resultvalue =
            new MultiConfigEx<bool>(IsMultiConfig, isdeviceMulticastLicensed, VideoProfiles[0].DeviceMulticast.Enabled);

          // Value bestimmen
          //
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            if (videoprofile.DeviceMulticast.Enabled != resultvalue.Value)
            {
              resultvalue.Value = false;
              resultvalue.IsUndefined = true;
              return resultvalue;
            }
          }
          return resultvalue;
        }
      }
      set
      {
        // Im Modell abändern
        //

        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          if (IsStandardProfile.Value)
          {
            foreach (VideoSourceEntity videosource in VideoSources)
            {
              // Like the other multicast setters, this writes to the sources or the profiles
              // depending on `IsStandardProfile`.
              videosource.DeviceMulticast.Enabled = value.Value;
            }
          }
          else
          {
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.DeviceMulticast.Enabled = value.Value;
            }
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            if (IsStandardProfile.Value)
            {
              foreach (VideoSourceEntity videosource in VideoSources)
              {
                videosource.DeviceMulticast.Enabled = OriginalVideoSources[i].DeviceMulticast.Enabled;
                i++;
              }
            }
            else
            {
              foreach (VideoProfile videoprofile in VideoProfiles)
              {
                videoprofile.DeviceMulticast.Enabled = OriginalVideoProfiles[i].DeviceMulticast.Enabled;
                i++;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Device multicast address, split by standard profile, and available exactly when
    /// `DeviceMulticastEnabled` is available.
    /// </summary>
    public MultiConfigEx<string> DeviceMulticastAddress
    {
      get
      {
        // Ergebniswert vorbereiten
        //
        if (IsStandardProfile.Value)
        {
          MultiConfigEx<String> resultvalue =
            new MultiConfigEx<String>(IsMultiConfig, DeviceMulticastEnabled.IsAvailable, VideoSources[0].DeviceMulticast.Address);

          // Value bestimmen
          //
          foreach (VideoSourceEntity videosource in VideoSources)
          {
            if (videosource.DeviceMulticast.Address != resultvalue.Value)
            {
              resultvalue.Value = TextResources.Resource1.Configuration_Undefined;
              resultvalue.IsUndefined = true;
              return resultvalue;
            }
          }
          return resultvalue;
        }
        else
        {
          MultiConfigEx<String> resultvalue = new MultiConfigEx<String>(IsMultiConfig, DeviceMulticastEnabled.IsAvailable, VideoProfiles[0].DeviceMulticast.Address);

          // Value bestimmen
          //
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            if (videoprofile.DeviceMulticast.Address != resultvalue.Value)
            {
              resultvalue.Value = TextResources.Resource1.Configuration_Undefined;
              resultvalue.IsUndefined = true;
              return resultvalue;
            }
          }
          return resultvalue;
        }
      }
      set
      {
        // Im Modell abändern
        //

        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          if (IsStandardProfile.Value)
          {
            foreach (VideoSourceEntity videosource in VideoSources)
            {
              videosource.DeviceMulticast.Address = value.Value;
            }
          }
          else
          {
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.DeviceMulticast.Address = value.Value;
            }
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            if (IsStandardProfile.Value)
            {
              foreach (VideoSourceEntity videosource in VideoSources)
              {
                videosource.DeviceMulticast.Address = OriginalVideoSources[i].DeviceMulticast.Address;
                i++;
              }
            }
            else
            {
              foreach (VideoProfile videoprofile in VideoProfiles)
              {
                videoprofile.DeviceMulticast.Address = OriginalVideoProfiles[i].DeviceMulticast.Address;
                i++;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Device multicast port in 1–65535, with availability taken from `DeviceMulticastEnabled`.
    /// Disagreeing ports show 1 and skip the bounds check.
    /// </summary>
    public MultiConfigEx<int> DeviceMulticastPort
    {
      get
      {
        if (IsStandardProfile.Value)
        {
          //Ergebniswert vorbereiten
          MultiConfigEx<int> resultvalue =
            new MultiConfigEx<int>(IsMultiConfig, DeviceMulticastEnabled.IsAvailable, VideoSources[0].DeviceMulticast.Port)
            {
              MinValue = 1,
              MaxValue = 65535
            };

          // Value bestimmen
          //
          foreach (VideoSourceEntity videosource in VideoSources)
          {
            if (videosource.DeviceMulticast.Port != resultvalue.Value)
            {
              // Wert nicht eindeutig - setzen auf etwas im Wertebereich
              //
              resultvalue.Value = resultvalue.MinValue;
              resultvalue.IsUndefined = true;
              return resultvalue;
            }
          }

          MultiVideoSourceConfigurationImpl.CheckBounds("DeviceMulticastPort", resultvalue);
          return resultvalue;
        }
        else
        {
          // Ergebniswert vorbereiten
          //
          MultiConfigEx<int> resultvalue =
             new MultiConfigEx<int>(IsMultiConfig, DeviceMulticastEnabled.IsAvailable, VideoProfiles[0].DeviceMulticast.Port)
             {
               MinValue = 1,
               MaxValue = 65535
             };

          // Value bestimmen
          //
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            if (videoprofile.DeviceMulticast.Port != resultvalue.Value)
            {
              // Wert nicht eindeutig - setzen auf etwas im Wertebereich
              //
              resultvalue.Value = resultvalue.MinValue;
              resultvalue.IsUndefined = true;
              return resultvalue;
            }
          }

          MultiVideoSourceConfigurationImpl.CheckBounds("DeviceMulticastPort", resultvalue);
          return resultvalue;
        }
      }
      set
      {
        // Im Modell abändern
        //

        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          if (IsStandardProfile.Value)
          {
            foreach (VideoSourceEntity videosource in VideoSources)
            {
              videosource.DeviceMulticast.Port = value.Value;
            }
          }
          else
          {
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.DeviceMulticast.Port = value.Value;
            }
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            if (IsStandardProfile.Value)
            {
              foreach (VideoSourceEntity videosource in VideoSources)
              {
                videosource.DeviceMulticast.Port = OriginalVideoSources[i].DeviceMulticast.Port;
                i++;
              }
            }
            else
            {
              foreach (VideoProfile videoprofile in VideoProfiles)
              {
                videoprofile.DeviceMulticast.Port = OriginalVideoProfiles[i].DeviceMulticast.Port;
                i++;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Device multicast TTL in 1–255, with availability from `DeviceMulticastEnabled`. Disagreeing
    /// values show 1 and skip the bounds check.
    /// </summary>
    public MultiConfigEx<int> DeviceMulticastTTL
    {
      get
      {
        if (IsStandardProfile.Value)
        {
          // Ergebniswert vorbereiten
          //
          MultiConfigEx<int> resultvalue =
            new MultiConfigEx<int>(IsMultiConfig, DeviceMulticastEnabled.IsAvailable, VideoSources[0].DeviceMulticast.TTL);
          resultvalue.MinValue = 1;
          resultvalue.MaxValue = 255;

          // Value bestimmen
          //
          foreach (VideoSourceEntity videosource in VideoSources)
          {
            if (videosource.DeviceMulticast.TTL != resultvalue.Value)
            {
              // Wert nicht eindeutig - setzen auf etwas im Wertebereich
              //
              resultvalue.Value = resultvalue.MinValue;
              resultvalue.IsUndefined = true;
              return resultvalue;
            }
          }

          MultiVideoSourceConfigurationImpl.CheckBounds("DeviceMulticastTTL", resultvalue);
          return resultvalue;
        }
        else
        {
          // Ergebniswert vorbereiten
          //
          MultiConfigEx<int> resultvalue =
             new MultiConfigEx<int>(IsMultiConfig, DeviceMulticastEnabled.IsAvailable, VideoProfiles[0].DeviceMulticast.TTL);
          resultvalue.MinValue = 1;
          resultvalue.MaxValue = 255;

          // Value bestimmen
          //
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            if (videoprofile.DeviceMulticast.TTL != resultvalue.Value)
            {
              // Wert nicht eindeutig - setzen auf etwas im Wertebereich
              //
              resultvalue.Value = resultvalue.MinValue;
              resultvalue.IsUndefined = true;
              return resultvalue;
            }
          }

          MultiVideoSourceConfigurationImpl.CheckBounds("DeviceMulticastTTL", resultvalue);
          return resultvalue;
        }
      }
      set
      {
        // Im Modell abändern
        //

        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          if (IsStandardProfile.Value)
          {
            foreach (VideoSourceEntity videosource in VideoSources)
            {
              videosource.DeviceMulticast.TTL = value.Value;
            }
          }
          else
          {
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.DeviceMulticast.TTL = value.Value;
            }
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            if (IsStandardProfile.Value)
            {
              foreach (VideoSourceEntity videosource in VideoSources)
              {
                videosource.DeviceMulticast.TTL = OriginalVideoSources[i].DeviceMulticast.TTL;
                i++;
              }
            }
            else
            {
              foreach (VideoProfile videoprofile in VideoProfiles)
              {
                videoprofile.DeviceMulticast.TTL = OriginalVideoProfiles[i].DeviceMulticast.TTL;
                i++;
              }
            }

          }
        }
      }
    }

    /// <summary>
    /// RTSP port in 1–65535. A hardware port on a server, meaning any value other than -1, takes
    /// precedence over the profile's configured port.
    /// </summary>
    public MultiConfigEx<int> RTSPPort
    {
      get
      {
        int rtspPort = VideoProfiles[0].RTSPPort;
        if (VideoServers[0].HardwareRtspPort != -1)
        {
          rtspPort = VideoServers[0].HardwareRtspPort;
        }

        // Ergebniswert vorbereiten
        //
        MultiConfigEx<int> resultvalue =
          new MultiConfigEx<int>(IsMultiConfig, true, rtspPort);

        List<StreamDefinition> selectedstreams = GetSelectedStreams();

        // min und max berechnen
        //
        resultvalue.MaxValue = 65535;
        resultvalue.MinValue = 1;

        foreach (StreamDefinition definition in selectedstreams)
        {
          // Any selected stream that cannot change its port disables the field, with 1 shown as
          // the value.
          if (!definition.RtspSettings.CanChangeRtspPort)
          {
            resultvalue.Value = resultvalue.MinValue;
            resultvalue.IsAvailable = false;
            return resultvalue;
          }
          // A non-base profile is disabled when a stream allows only one RTSP port, because that
          // port belongs to the base profile.
          if (!definition.RtspSettings.CanMultipleRtspPorts && !VideoProfiles[0].IsBaseProfile)
          {
            resultvalue.Value = resultvalue.MinValue;
            resultvalue.IsAvailable = false;
            return resultvalue;
          }
        }

        int count = 0;

        // Value bestimmen
        //
        foreach (VideoProfile videoprofile in VideoProfiles)
        {
          // A profile acting as the alarm recording's base profile disables the field.
          if (videoprofile.IsBaseProfileAlarmRecording)
          {
            resultvalue.Value = resultvalue.MinValue;
            resultvalue.IsAvailable = false;
            return resultvalue;
          }

          var profileRTSPport = videoprofile.RTSPPort;
          // Server `count` supplies the hardware port for profile `count`, so profiles and servers
          // must be in the same order.
          if (VideoServers[count].HardwareRtspPort != -1)
          {
            profileRTSPport = VideoServers[count].HardwareRtspPort;
          }

          if (profileRTSPport != resultvalue.Value)
          {
            // Wert nicht eindeutig - setzen auf etwas im Wertebereich
            //
            resultvalue.Value = resultvalue.MinValue;
            resultvalue.IsUndefined = true;
            return resultvalue;
          }
          count++;
        }

        // In single-device mode, a stored port below 1 is replaced with the selected stream's
        // `DefaultRtspPort` and `ModifiedOnLoad` is set, unless a query is in progress.
        if (!IsMultiConfig
            && !resultvalue.IsUndefined
            && resultvalue.IsAvailable
            && resultvalue.Value < resultvalue.MinValue)
        {
          foreach (StreamDefinition definition in selectedstreams)
          {
            if (resultvalue.Value > resultvalue.MinValue &&
                definition.RtspSettings.DefaultRtspPort != resultvalue.Value)
            {
              resultvalue.Value = resultvalue.MinValue;
              resultvalue.IsUndefined = true;
              ModifiedOnLoad = false;
              return resultvalue;
            }
            if(!IsQueryInProgress)
            {
              resultvalue.Value = definition.RtspSettings.DefaultRtspPort;
              ModifiedOnLoad = true;
            }
          }
        }

        MultiVideoSourceConfigurationImpl.CheckBounds("RTSPPort", resultvalue);
        return resultvalue;
      }
      set
      {
        // Im Modell abändern
        //

        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          // Standardanzeige
          //
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            // Writes the port to the profiles shown here.
            videoprofile.RTSPPort = value.Value;
          }

          // When the first selected stream allows only one RTSP port, the port is also copied to
          // both base profiles and to every profile of each source, so they all share it.
          if (!GetSelectedStreams()[0].RtspSettings.CanMultipleRtspPorts)
          {
            // variable Anzeige
            //
            foreach (VideoSourceEntity videoSource in VideoSources)
            {
              videoSource.BaseProfileAlarm.RTSPPort = value.Value;
              videoSource.BaseProfileStandard.RTSPPort = value.Value;
              foreach (VideoProfile videoprofile in videoSource.VideoProfiles)
              {
                videoprofile.RTSPPort = value.Value;
              }
            }
          }

          // Clears every hardware port to -1 so the getter shows the configured port instead of
          // the hardware one.
          foreach (VideoServerEntity videoServer in VideoServers)
          {
            videoServer.HardwareRtspPort = -1;
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            // Standardanzeige
            //
            int i = 0;
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.RTSPPort = OriginalVideoProfiles[i].RTSPPort;
              i++;
            }

            // After restoring, a single-port stream makes each source's profiles take the standard
            // base profile's port again, keeping them consistent.
            if (!GetSelectedStreams()[0].RtspSettings.CanMultipleRtspPorts)
            {
              // variable Anzeige
              //
              foreach (VideoSourceEntity videoSource in VideoSources)
              {
                foreach (VideoProfile videoprofile in videoSource.VideoProfiles)
                {
                  videoprofile.RTSPPort = videoSource.BaseProfileStandard.RTSPPort;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Encoding interval: the minimum is the largest minimum among the selected streams, and the
    /// upper bound is fixed at `Int32.MaxValue`. The field is available only when every device
    /// belongs to the polling group.
    /// </summary>
    public MultiConfigEx<int> EncodingInterval
    {
      get
      {
        // Ergebniswert vorbereiten
        //
        MultiConfigEx<int> resultvalue = new MultiConfigEx<int>(IsMultiConfig, true, VideoProfiles[0].EncodingInterval);
        List<StreamDefinition> selectedstreams = GetSelectedStreams(); ;

        // min und max berechnen
        //
        int min = selectedstreams[0].EncodingIntervalMin;
        int max = selectedstreams[0].EncodingIntervalMax;
        foreach (StreamDefinition stream in selectedstreams)
        {
          if (stream.EncodingIntervalMax < max)
          {
            max = stream.EncodingIntervalMax;
          }
          if (stream.EncodingIntervalMin > min)
          {
            min = stream.EncodingIntervalMin;
          }
        }

        resultvalue.MaxValue = Int32.MaxValue; // max
        resultvalue.MinValue = min; // min

        foreach (DeviceDefinition definition in DeviceDefinitions)
        {
          if (!definition.IsMemberOfDeviceGroup(DeviceGroups.PollingDepositionMode))
          {
            // One device outside the polling group disables the field and sets the minimum as
            // value. The agreement check below can still mark the value undefined.
            resultvalue.Value = resultvalue.MinValue;
            resultvalue.IsAvailable = false;
            break;
          }
        }

        // Value bestimmen
        //
        foreach (VideoProfile videoprofile in VideoProfiles)
        {
          if (videoprofile.EncodingInterval != resultvalue.Value)
          {
            // Wert nicht eindeutig - setzen auf etwas im Wertebereich
            //
            resultvalue.Value = resultvalue.MinValue;
            resultvalue.IsUndefined = true;
            break;
          }
        }
        MultiVideoSourceConfigurationImpl.CheckBounds("EncodingInterval", resultvalue);
        return resultvalue;
      }
      set
      {
        // Im Modell abändern
        //
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            videoprofile.EncodingInterval = value.Value;
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.EncodingInterval = OriginalVideoProfiles[i].EncodingInterval;
              i++;
            }
          }
        }
      }
    }

    /// <summary>
    /// The audio switch is available only when all devices agree on `CanAudio`, and each server's
    /// audio source is its own video source.
    /// </summary>
    public MultiConfigEx<bool> AudioEnabled
    {
      get
      {
        // Ergebniswert vorbereiten
        //
        MultiConfigEx<bool> resultvalue = new MultiConfigEx<bool>(IsMultiConfig, DeviceDefinitions[0].AudioCapabilities.CanAudio, VideoProfiles[0].AudioEnabled);

        // Prüfen ob alle Geräte CanAudio unterstützen
        foreach (DeviceDefinition definition in DeviceDefinitions)
        {
          if (definition.AudioCapabilities.CanAudio != DeviceDefinitions[0].AudioCapabilities.CanAudio)
          {
            resultvalue.Value = false;
            resultvalue.IsAvailable = false;
            return resultvalue;
          }
        }

        for (int i = 0; i < VideoProfiles.Count; i++)
        {
          // Pairs server i with source i. Any mismatch, or more profiles than servers, leaves
          // audio off or throws.
          if (VideoServers[i].AudioSourceID != VideoSources[i].ID)
          {
            resultvalue.Value = false;
            resultvalue.IsAvailable = false;
            return resultvalue;
          }
        }

        // wenn undefined
        //
        MultiConfigEx<MediaCodec> streamingcodec = StreamingCodec;
        // An undefined or disabled codec switches audio off.
        if (streamingcodec.IsUndefined || (streamingcodec.IsAvailable == false))
        {
          resultvalue.Value = false;
          resultvalue.IsAvailable = false;
          return resultvalue;
        }

        // When every device is in the collaboration group, audio is shown as on and cannot be
        // changed.
        if (this.AreAllDevicesMemberOfDeviceGroup(DeviceGroups.CollaborationSolution))
        {
          resultvalue.Value = true;
          resultvalue.IsAvailable = false;
          return resultvalue;
        }

        // Auf streaming codec prüfen
        if (!streamingcodec.Value.IsAudioAvailableToVideo())
        {
          resultvalue.Value = false;
          resultvalue.IsAvailable = false;
          return resultvalue;
        }

        // Value bestimmen
        //
        foreach (VideoProfile videoprofile in VideoProfiles)
        {
          if (videoprofile.AudioEnabled != resultvalue.Value)
          {
            resultvalue.Value = false;
            resultvalue.IsUndefined = true;
            return resultvalue;
          }
        }
        return resultvalue;
      }
      set
      {
        // Im Modell abändern
        //
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            videoprofile.AudioEnabled = value.Value;
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.AudioEnabled = OriginalVideoProfiles[i].AudioEnabled;
              i++;
            }
          }
        }
      }
    }

    public MultiConfigEx<String> GenericRtspurl
    {
      get
      {
        string value = TextResources.Resource1.Configuration_Undefined;
        // Disabled and undefined unless the exact condition below holds. The fourth constructor
        // argument is passed only here.
        MultiConfigEx<string> resultvalue = new MultiConfigEx<string>(IsMultiConfig, false, value, true);

        // Shown only for a single profile on a source of the generic MJPEG type. Casting both
        // sides to `uint` compares their underlying numbers.
        if (VideoProfiles.Count == 1 && (uint)VideoSources[0].Type == (uint)DeviceTypes.GenericCameraMJPEG)
        {
          resultvalue.Value = VideoProfiles[0].GenericRTSPUrl;
          resultvalue.IsUndefined = false;
          resultvalue.IsAvailable = true;
        }
        return resultvalue;
      }
      set
      {
        // Im Modell abändern
        //
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          // Writes only in the single-profile case; with several profiles the change is ignored.
          if (VideoProfiles.Count == 1)
          {
            VideoProfiles[0].GenericRTSPUrl = value.Value;
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.GenericRTSPUrl = OriginalVideoProfiles[i].GenericRTSPUrl;
              i++;
            }
          }
        }
      }
    }

    /// <summary>
    /// Profiles being edited, index-aligned with `VideoSources`, `VideoServers` and
    /// `DeviceDefinitions`. Most getters read entry 0 and throw on an empty list.
    /// </summary>
    public List<VideoProfile> VideoProfiles = new List<VideoProfile>();
    /// <summary>
    /// Sources of the profiles, by index. Multicast settings are stored here for standard profiles.
    /// </summary>
    public List<VideoSourceEntity> VideoSources = new List<VideoSourceEntity>();
    /// <summary>
    /// Snapshot used to restore the sources' multicast settings when a value arrives with
    /// `ChangeOnMultiConfig` false.
    /// </summary>
    public List<VideoSourceEntity> OriginalVideoSources = new List<VideoSourceEntity>();
    /// <summary>
    /// Snapshot used to restore the profiles' fields by index; it must cover every entry of
    /// `VideoProfiles`.
    /// </summary>
    public List<VideoProfile> OriginalVideoProfiles = new List<VideoProfile>();

    public MultiConfigEx<String> Name
    {
      get
      {
        // Ergebniswert vorbereiten
        //
        MultiConfigEx<string> resultvalue = new MultiConfigEx<string>(IsMultiConfig, true, VideoProfiles[0].Name);

        // Value bestimmen
        //
        foreach (VideoProfile videoprofile in VideoProfiles)
        {
          // Disagreeing names show the localized undefined text. The loop continues without
          // returning, which changes nothing further.
          if (videoprofile.Name != resultvalue.Value)
          {
            resultvalue.Value = TextResources.Resource1.Configuration_Undefined;
            resultvalue.IsUndefined = true;
          }
        }
        return resultvalue;
      }
      set
      {
        // Im Modell abändern
        //
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            videoprofile.Name = value.Value;
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.Name = OriginalVideoProfiles[i].Name;
              i++;
            }
          }
        }
      }
    }

    public MultiConfigEx<String> StreamAlias
    {
      get
      {
        // The alias field is available only when every device belongs to the alias group.
        bool shouldbevisible = AreAllDevicesMemberOfDeviceGroup(DeviceGroups.StreamNameAlias);

        // Ergebniswert vorbereiten
        //
        MultiConfigEx<string> resultvalue = new MultiConfigEx<string>(IsMultiConfig, shouldbevisible, VideoProfiles[0].StreamAlias);

        // Value bestimmen
        //
        foreach (VideoProfile videoprofile in VideoProfiles)
        {
          if (videoprofile.StreamAlias != resultvalue.Value)
          {
            resultvalue.Value = TextResources.Resource1.Configuration_Undefined;
            resultvalue.IsUndefined = true;
          }
        }
        return resultvalue;
      }
      set
      {
        // Im Modell abändern
        //
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            videoprofile.StreamAlias = value.Value;
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.StreamAlias = OriginalVideoProfiles[i].StreamAlias;
              i++;
            }
          }
        }
      }
    }

    /// <summary>
    /// Reports whether all profiles are standard profiles. The multicast properties use it to
    /// choose between source-level and profile-level settings.
    /// </summary>
    public MultiConfigEx<bool> IsStandardProfile
    {
      get
      {
        // Ergebniswert vorbereiten
        //
        MultiConfigEx<bool> resultvalue =
          new MultiConfigEx<bool>(IsMultiConfig, true, VideoProfiles[0].IsStandardProfile);

        // Value bestimmen
        //
        foreach (VideoProfile videoprofile in VideoProfiles)
        {
          // Mixed profiles give false and undefined, so the multicast properties then work on the
          // profiles.
          if (videoprofile.IsStandardProfile != resultvalue.Value)
          {
            resultvalue.Value = false;
            resultvalue.IsUndefined = true;
            return resultvalue;
          }
        }
        return resultvalue;
      }
      set
      {
        // Im Modell abändern
        //
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            videoprofile.IsStandardProfile = value.Value;
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.IsStandardProfile = OriginalVideoProfiles[i].IsStandardProfile;
              i++;
            }
          }
        }
      }
    }

    public MultiConfigEx<bool> FetchPermanently
    {
      get
      {

        // Available unless any device belongs to the group that does not support peer-to-peer.
        bool isavailable = !IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.P2PNotSupported);
      
        // Ergebniswert vorbereiten
        //
        MultiConfigEx<bool> resultvalue =
          new MultiConfigEx<bool>(IsMultiConfig, isavailable, VideoProfiles[0].FetchPermanently);

        // Value bestimmen
        //
        foreach (VideoProfile videoprofile in VideoProfiles)
        {
          if (videoprofile.FetchPermanently != resultvalue.Value)
          {
            resultvalue.Value = false;
            resultvalue.IsUndefined = true;
            return resultvalue;
          }
        }
        return resultvalue;
      }
      set
      {
        // Im Modell abändern
        //
        if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
        {
          foreach (VideoProfile videoprofile in VideoProfiles)
          {
            videoprofile.FetchPermanently = value.Value;
          }
        }
        else
        {
          if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
          {
            int i = 0;
            foreach (VideoProfile videoprofile in VideoProfiles)
            {
              videoprofile.FetchPermanently = OriginalVideoProfiles[i].FetchPermanently;
              i++;
            }
          }
        }
      }
    }

    /// <summary>
    /// True when every device is one of the listed models and its profile uses a streaming codec,
    /// false when none is, and undefined for a mix. Read-only; `Framerate` disables itself on the
    /// mixed case.
    /// </summary>
    public MultiConfigEx<bool> IsBaslerBip2
    {
      get
      {
        // Ergebniswert vorbereiten
        //
        MultiConfigEx<bool> resultvalue = new MultiConfigEx<bool>(IsMultiConfig, true, false);

        bool isBip2 = false;
        bool isOther = false;
        int countIndex = 0;
        foreach (DeviceDefinition device in DeviceDefinitions)
        {
          // A device of another make, a model not in the list, or a listed model without a
          // streaming codec counts as other. With no devices the value is false.
          if (device.Manufacturer == "Basler")
          {
            if (
              (uint)device.Type == (uint)Base.DeviceTypes.AHDBasler_BIP2_1340_AP ||
              (uint)device.Type == (uint)Base.DeviceTypes.AHDBasler_BIP2_1340_ANFP ||
              (uint)device.Type == (uint)Base.DeviceTypes.AHDBasler_BIP2_1340_ANFPR ||

              (uint)device.Type == (uint)Base.DeviceTypes.AHDBasler_BIP2_1340_OP_6mm ||
              (uint)device.Type == (uint)Base.DeviceTypes.AHDBasler_BIP2_1340_OP_4mm ||
              (uint)device.Type == (uint)Base.DeviceTypes.AHDBasler_BIP2_1340_OPR_4mm ||

              (uint)device.Type == (uint)Base.DeviceTypes.AHDBasler_BIP2_1340_OA_2_8_12mm ||

              (uint)device.Type == (uint)Base.DeviceTypes.AHDBasler_BIP2_1340_VP_2_8_12mm ||
              (uint)device.Type == (uint)Base.DeviceTypes.AHDBasler_BIP2_1340_VPR_2_8_12mm ||

              (uint)device.Type == (uint)Base.DeviceTypes.AHDBasler_BIP2_1340_BP_2_8_12mm ||
              (uint)device.Type == (uint)Base.DeviceTypes.AHDBasler_BIP2_1340_BPR_2_8_12mm)
            {
              // Pairs device i with profile i through `countIndex`.
              if (VideoProfiles[countIndex].StreamingMode.IsStreamingCodec())
              {
                isBip2 = true;
              }
              else
              {
                isOther = true;
              }
            }
            else
            {
              isOther = true;
            }
          }
          else
          {
            isOther = true;
          }
          countIndex++;
        }

        if (isBip2 && isOther)
        {
          resultvalue.IsUndefined = true;
          return resultvalue;
        }

        resultvalue.Value = isBip2;
        return resultvalue;
      }
    }

    /// <summary>
    /// More than one server means multi-device editing. With zero or one server this is false, and
    /// the single-device defaults and corrections apply.
    /// </summary>
    public bool IsMultiConfig
    {
      get { return VideoServers.Count > 1; }
    }

    /// <summary>
    /// Getters may correct a value and set `ModifiedOnLoad` only outside a query, in single-device
    /// mode, and for a defined, available value, so several profiles that disagree are never
    /// silently changed.
    /// </summary>
    private bool CanSetModifiedOnLoad<T>(MultiConfigEx<T> returnvalue)
    {
      return (!IsQueryInProgress && !IsMultiConfig && !returnvalue.IsUndefined && returnvalue.IsAvailable);
    }
    #endregion Configuration Values
  }

  #endregion Chapters

}
