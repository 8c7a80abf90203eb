/*
 * Exposes settings of one or more selected video sources as MultiConfigEx wrappers. Each getter
 * folds the per-source values into one value, and when the sources disagree it returns a fallback
 * value marked IsUndefined. Every setter ignores an undefined value. Privacy masking works on
 * PrivacyMaskCache, which InitNewestPrivacyMasks fills with one entry per source in VideoSources
 * order; the masking getters and setters use only that cache, and StorePrivacyMasks writes changed
 * entries into each source's mask history and then rebuilds the cache. Server-side analysis
 * settings work the same way on InternalServerBasedMotionDetectionChannels, and several setters
 * restore each entry from the original lists by position when a defined value is not marked
 * ChangeOnMultiConfig.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using System.Windows;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using System.Linq;
using System.Windows.Media;
using DotNetIMV1Wrapper;
using System.Runtime.InteropServices;

namespace SolneDor.ConfigurationUI
{
    public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, MultiVideoSourceConfiguration
    {
        #region Static objects masking (Moving objects masking)

        /// <summary>
        /// Per Video Source: Color of masked area.<para></para>
        /// </summary>
        public MultiConfigEx<KeyValuePair<string, Color>> StaticObjectsModeMaskColor
        {
            get
            {
                // The result starts as black and available. IsMultiConfig comes from the server
                // count, not the source count. The first cached mask, if any, then supplies the
                // reference color that every source is compared against.
                var colorToReturn = new MultiConfigEx<KeyValuePair<string, Color>>(IsMultiConfig, true, new KeyValuePair<string, Color>(Colors.Black.ToString(), Colors.Black));
                // PrivacyMaskCache is indexed by video source position, so entry 0 belongs to
                // VideoSources[0]. This read needs at least one cache entry, which
                // InitNewestPrivacyMasks adds for each source.
                VsPrivacyMask firstPrivacyMask = PrivacyMaskCache[0];
                if (firstPrivacyMask != null)
                {
                    colorToReturn.Value = new KeyValuePair<string, Color>(firstPrivacyMask.MaskColor.ToString(), firstPrivacyMask.MaskColor);
                }

                // The loop starts at 0, so the first mask is compared with itself and always
                // matches. Any disagreement ends the scan early with black marked undefined.
                // Trace: the first entry is null, so the value stays black; the second mask is
                // black, and black equals black, so the result is a defined black.
                for (int i = 0; i < VideoSources.Count; i++)
                {
                    VsPrivacyMask privacyMask = PrivacyMaskCache[i];
                    if (privacyMask != null)
                    {
                        // Color is a struct, so this compares the channel values rather than
                        // references.
                        if (privacyMask.MaskColor != colorToReturn.Value.Value)
                        {
                            // not all privacy masks have the same color.
                            colorToReturn.Value = new KeyValuePair<string, Color>(Colors.Black.ToString(), Colors.Black);
                            colorToReturn.IsUndefined = true;
                            return colorToReturn;
                        }
                    }
                    else
                    {
                        // A missing mask counts as a disagreement only when the first source has
                        // one. If the first entry is also null, the null entries are skipped.
                        if (firstPrivacyMask != null)
                        {
                            // not all privacy masks have the same color.
                            colorToReturn.Value = new KeyValuePair<string, Color>(Colors.Black.ToString(), Colors.Black);
                            colorToReturn.IsUndefined = true;
                            return colorToReturn;
                        }
                    }
                }

                return colorToReturn;
            }
            set
            {
                // Writes go to the PrivacyMaskCache entries; StorePrivacyMasks later compares them
                // with each source's newest mask. Null entries are left as they are. Because an
                // undefined value is rejected, a mixed selection keeps each source's own color.
                foreach (VsPrivacyMask privacyMask in PrivacyMaskCache)
                {
                    if (privacyMask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        // Only the Color half of the pair is stored; the key string is ignored.
                        privacyMask.MaskColor = value.Value.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Per Video Source: Transparency of masked area.<para></para>
        /// </summary>
        public MultiConfigEx<int> StaticObjectsModeTransparencyLevel
        {
            get
            {
                var firstPrivacyMask = PrivacyMaskCache[0];
                // The range 0 to 100 is attached to the wrapper so that the CheckBounds call at
                // the end of this getter can clamp the shared value.
                var transparencyToReturn = new MultiConfigEx<int>(IsMultiConfig, true, 0) { MinValue = 0, MaxValue = 100 };
                if (firstPrivacyMask != null)
                {
                    transparencyToReturn.Value = firstPrivacyMask.TransparencyLevel;
                }

                // Same fold as the color getter. The first mask's level is the reference, and a
                // mismatch, or a null entry after a non-null first entry, yields 0 marked
                // undefined.
                for (int i = 0; i < VideoSources.Count; i++)
                {
                    VsPrivacyMask privacyMask = PrivacyMaskCache[i];
                    if (privacyMask != null)
                    {
                        if (privacyMask.TransparencyLevel != transparencyToReturn.Value)
                        {
                            // not all privacy masks have the same transparency.
                            transparencyToReturn.Value = 0;
                            transparencyToReturn.IsUndefined = true;
                            return transparencyToReturn;
                        }
                    }
                    else
                    {
                        if (firstPrivacyMask != null)
                        {
                            // not all privacy masks have the same transparency.
                            transparencyToReturn.Value = 0;
                            transparencyToReturn.IsUndefined = true;
                            return transparencyToReturn;
                        }
                    }
                }
                // Clamps only the returned wrapper, not the stored mask. For example, a shared
                // stored level of 130 comes back as 100 and a log entry is written. The undefined
                // path returns before this point, with 0 already in range.
                CheckBounds("StaticObjectsModeTransparencyLevel", transparencyToReturn);
                return transparencyToReturn;
            }
            set
            {
                foreach (VsPrivacyMask privacyMask in PrivacyMaskCache)
                {
                    if (privacyMask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        // The setter writes the wrapper's value as given; clamping happens only on
                        // the read side.
                        privacyMask.TransparencyLevel = value.Value;
                    }
                }
            }
        }


        public MultiConfigEx<bool> EnableFullStaticObjectsMode
        {
            get
            {
                // Full static masking is offered only when a single source is selected. With two
                // or more sources it is unavailable and false. With zero or one source it is
                // available and true. There is no setter.
                if (VideoSources.Count > 1)
                {
                    return new MultiConfigEx<bool>(IsMultiConfig, false, false);
                }
                return new MultiConfigEx<bool>(IsMultiConfig, true, true);
            }
        }

        /// <summary>
        /// Per Video Source: Privacy duration in ms.<para></para>
        /// </summary>
        public MultiConfigEx<int> MovingObjectsMaskingDuration
        {
            get
            {
                var firstPrivacyMask = PrivacyMaskCache[0];
                // Both the default and the undefined fallback are 1. The range runs from 0 to
                // Int32.MaxValue, and no clamp is applied here.
                var durationToReturn = new MultiConfigEx<int>(IsMultiConfig, true, 1) { MinValue = 0, MaxValue = Int32.MaxValue };
                if (firstPrivacyMask != null)
                {
                    durationToReturn.Value = firstPrivacyMask.PrivacyDuration;
                }

                // Same fold as the other mask getters, on PrivacyDuration. The first entry sets
                // the reference, and any mismatch or late null returns 1 marked undefined.
                for (int i = 0; i < VideoSources.Count; i++)
                {
                    VsPrivacyMask privacyMask = PrivacyMaskCache[i];
                    if (privacyMask != null)
                    {
                        if (privacyMask.PrivacyDuration != durationToReturn.Value)
                        {
                            // not all privacy masks have the same duration.
                            durationToReturn.Value = 1;
                            durationToReturn.IsUndefined = true;
                            return durationToReturn;
                        }
                    }
                    else
                    {
                        if (firstPrivacyMask != null)
                        {
                            // not all privacy masks have the same duration.
                            durationToReturn.Value = 1;
                            durationToReturn.IsUndefined = true;
                            return durationToReturn;
                        }
                    }
                }
                return durationToReturn;
            }
            set
            {
                foreach (VsPrivacyMask privacyMask in PrivacyMaskCache)
                {
                    if (privacyMask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        privacyMask.PrivacyDuration = value.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Per Video Source: Masking granularity in pixels.<para></para>
        /// </summary>
        public MultiConfigEx<int> MovingObjectsMaskingGranularity
        {
            get
            {
                var firstPrivacyMask = PrivacyMaskCache[0];
                // Reads PrivacySize, with 1 as both default and undefined fallback. The range is
                // attached but not enforced in this getter.
                var granularityToReturn = new MultiConfigEx<int>(IsMultiConfig, true, 1) { MinValue = 0, MaxValue = Int32.MaxValue };
                if (firstPrivacyMask != null)
                {
                    granularityToReturn.Value = firstPrivacyMask.PrivacySize;
                }

                // Same early-exit fold as the duration getter.
                for (int i = 0; i < VideoSources.Count; i++)
                {
                    VsPrivacyMask privacyMask = PrivacyMaskCache[i];
                    if (privacyMask != null)
                    {
                        if (privacyMask.PrivacySize != granularityToReturn.Value)
                        {
                            // not all privacy masks have the same size.
                            granularityToReturn.Value = 1;
                            granularityToReturn.IsUndefined = true;
                            return granularityToReturn;
                        }
                    }
                    else
                    {
                        if (firstPrivacyMask != null)
                        {
                            // not all privacy masks have the same size.
                            granularityToReturn.Value = 1;
                            granularityToReturn.IsUndefined = true;
                            return granularityToReturn;
                        }
                    }
                }
                return granularityToReturn;
            }
            set
            {
                foreach (VsPrivacyMask privacyMask in PrivacyMaskCache)
                {
                    if (privacyMask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        privacyMask.PrivacySize = value.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Per Video Source: Privacy Sensitivity (min:0, max:100)<para></para>
        /// * 0: Masking is deactivated<para></para>
        /// * 1: All detected motions get masked<para></para>
        /// * 2-100: There must be a minimum of 'privacySensitivity' pixel in the same area to cause a masking.<para></para>
        /// </summary>
        public MultiConfigEx<int> MovingObjectsMaskingSensitivity
        {
            get
            {
                var firstPrivacyMask = PrivacyMaskCache[0];
                // The value is stored in the mask's PrivacySensibility field, with 1 as the
                // default and the fallback.
                var sensitivityToReturn = new MultiConfigEx<int>(IsMultiConfig, true, 1) { MinValue = 0, MaxValue = Int32.MaxValue };
                if (firstPrivacyMask != null)
                {
                    sensitivityToReturn.Value = firstPrivacyMask.PrivacySensibility;
                }

                // Same early-exit fold. A disagreement returns 1 marked undefined.
                for (int i = 0; i < VideoSources.Count; i++)
                {
                    VsPrivacyMask privacyMask = PrivacyMaskCache[i];
                    if (privacyMask != null)
                    {
                        if (privacyMask.PrivacySensibility != sensitivityToReturn.Value)
                        {
                            // not all privacy masks have the same sensitivity.
                            sensitivityToReturn.Value = 1;
                            sensitivityToReturn.IsUndefined = true;
                            return sensitivityToReturn;
                        }
                    }
                    else
                    {
                        if (firstPrivacyMask != null)
                        {
                            // not all privacy masks have the same sensitivity.
                            sensitivityToReturn.Value = 1;
                            sensitivityToReturn.IsUndefined = true;
                            return sensitivityToReturn;
                        }
                    }
                }
                return sensitivityToReturn;
            }
            set
            {
                foreach (VsPrivacyMask privacyMask in PrivacyMaskCache)
                {
                    if (privacyMask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        privacyMask.PrivacySensibility = value.Value;
                    }
                }
            }
        }

        public MultiConfigEx<bool> MovingObjectsEnableBlackWhite
        {
            get
            {
                var firstPrivacyMask = PrivacyMaskCache[0];
                // Black/white defaults to false, and false is also the value reported when the
                // sources disagree.
                var enableBW = new MultiConfigEx<bool>(IsMultiConfig, true, false);
                if (firstPrivacyMask != null)
                {
                    enableBW.Value = firstPrivacyMask.PrivacyBW;
                }

                // Same fold on PrivacyBW. A null entry after a non-null first entry also makes the
                // result undefined.
                for (int i = 0; i < VideoSources.Count; i++)
                {
                    VsPrivacyMask privacyMask = PrivacyMaskCache[i];
                    if (privacyMask != null)
                    {
                        if (privacyMask.PrivacyBW != enableBW.Value)
                        {
                            // not all privacy masks have the same black/white setting.
                            enableBW.Value = false;
                            enableBW.IsUndefined = true;
                            return enableBW;
                        }
                    }
                    else
                    {
                        if (firstPrivacyMask != null)
                        {
                            // not all privacy masks have the same black/white setting.
                            enableBW.Value = false;
                            enableBW.IsUndefined = true;
                            return enableBW;
                        }
                    }
                }
                return enableBW;
            }
            set
            {
                foreach (VsPrivacyMask privacyMask in PrivacyMaskCache)
                {
                    if (privacyMask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        // Office mode takes precedence: while EnableOfficeMode's value is true,
                        // black/white is written as false into every cached mask, whatever value
                        // was requested.
                        if (EnableOfficeMode.Value)
                        {
                            privacyMask.PrivacyBW = false;
                        }
                        else
                        {
                            privacyMask.PrivacyBW = value.Value;
                        }
                    }
                }
            }
        }

        public MultiConfigEx<UniversalShapeCollection> StaticObjectsMasks
        {
            get
            {
                // Static areas can be edited only when exactly one source is selected; the first
                // cached mask's StaticAreas are then returned as available. In every other case
                // the wrapper is unavailable and holds null.
                if (VideoSources.Count == 1)
                {
                    return new MultiConfigEx<UniversalShapeCollection>(IsMultiConfig, true, PrivacyMaskCache[0].StaticAreas);
                }
                return new MultiConfigEx<UniversalShapeCollection>(IsMultiConfig, false, null);
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // Only cache entry 0 is written, which matches the getter's single-source
                    // case. This setter does not check the source count itself.
                    PrivacyMaskCache[0].StaticAreas = value.Value;
                }
            }
        }

        public VsPrivacyMask GetNewestStaticObjectsMask()
        {
            // Gated on StaticObjectsMasks being available, which means exactly one source is
            // selected. It reads through VideoSources[0].GetNewestPrivacyMask rather than from
            // PrivacyMaskCache.
            if (StaticObjectsMasks.IsAvailable)
            {
                return VideoSources[0].GetNewestPrivacyMask();
            }
            return null;
        }

        public void DeletePrivacyMaskingHistory()
        {
            // Clears each source's PrivacyMasks list in place. PrivacyMaskCache is left untouched,
            // so its entries remain until InitNewestPrivacyMasks runs again.
            foreach (VideoSourceEntity videoSource in VideoSources)
            {
                videoSource.PrivacyMasks.Clear();
            }
        }

        public void InitNewestPrivacyMasks()
        {
            // Rebuilds the cache from scratch in VideoSources order. The mask getters and
            // StorePrivacyMasks index the cache by source position, so this must run before them.
            PrivacyMaskCache.Clear();
            foreach (VideoSourceEntity videoSource in VideoSources)
            {
                // Each non-null result is stored through its Copy property.
                var newestVsPrivacyMask = videoSource.GetNewestPrivacyMask();
                if (newestVsPrivacyMask != null)
                {
                    // A source without a mask adds a null entry, so the cache index always
                    // matches the video source index.
                    PrivacyMaskCache.Add(newestVsPrivacyMask.Copy);
                }
                else
                {
                    // A source with no mask is logged as a warning before its null placeholder is
                    // added.
                    Log.Warn("InitNewestPrivacyMasks", " GetNewestPrivacyMask returned no valid privacy mask.");    
                    PrivacyMaskCache.Add(null);
                }
                
            }
        }

        /// <summary>
        /// Checks if current valid mask is different from the privacy mask cache, and thus needs to be stored. Does so for all video sources.
        /// Should only be called after confirmation from the user.
        /// </summary>
        public void StorePrivacyMasks()
        {
            // Iterates over the cache count and uses the same index for VideoSources, which relies
            // on the one-to-one order that InitNewestPrivacyMasks built.
            for (int i = 0; i < PrivacyMaskCache.Count; i++)
            {
                VsPrivacyMask cachedPrivacyMask = PrivacyMaskCache[i];
                List<VsPrivacyMask> privacyMaskHistory = VideoSources[i].PrivacyMasks;
                VsPrivacyMask currentPrivacyMask = VideoSources[i].GetNewestPrivacyMask();

                // A null cache entry means the source had no mask, so nothing is stored for it.
                // The comparison ignores validity dates, so only a change in content produces new
                // history entries.
                if (cachedPrivacyMask != null && !cachedPrivacyMask.EqualsIgnoreValidDates(currentPrivacyMask))
                {
                    // Once the history holds more than 200 entries, the oldest (index 0) is
                    // dropped. Only one entry is dropped per store, before up to two are appended.
                    if (privacyMaskHistory.Count > 200)
                    {
                        privacyMaskHistory.RemoveAt(0);
                    }

                    // The current newest mask is removed and then appended again below with its
                    // closed period, so it does not appear twice.
                    if (privacyMaskHistory.Contains(currentPrivacyMask))
                    {
                        privacyMaskHistory.Remove(currentPrivacyMask);
                    }

                    // insert the old masks to the list and add the new masks to the privacy mask manager
                    // validFrom of the new mask will be DateTime.Now converted to a long. validTill of the old mask = validFrom - 1ms and validFrom is validFrom of the old mask + 1ms. 
                    // validTill of the new mask is the maximum time that can be used.
                    long now = TimeConversion.DateTimeToLong(DateTime.Now);
                    // Handover with N as the current time: the previous mask now ends at N, and
                    // the edited cached mask is valid from N + 1 until TimeConversion.MaxAsLong,
                    // so the two periods do not overlap.
                    currentPrivacyMask.ValidTill = now;

                    cachedPrivacyMask.ValidFrom = now + 1;
                    cachedPrivacyMask.ValidTill = TimeConversion.MaxAsLong;

                    // The closed mask is appended before the open one, so the edited mask ends up
                    // last in the list.
                    privacyMaskHistory.Add(currentPrivacyMask);
                    privacyMaskHistory.Add(cachedPrivacyMask);
                }
                
            }
            // Refreshes the cache from the updated histories, so later edits and comparisons start
            // from the stored masks.
            InitNewestPrivacyMasks();
        }

        #endregion

        /// <summary>
        /// Turns audio off in the base profile and in every video profile of each source whose ID
        /// differs from newAudioSourceID. The matching source is left unchanged rather than
        /// switched on.
        /// </summary>
        public void DisableAudioInAllProfiles(long newAudioSourceID)
        {
            foreach (VideoSourceEntity videoSource in VideoSources)
            {
                if (videoSource.ID != newAudioSourceID)
                {
                    videoSource.BaseProfileAudioEnabled = false;
                    foreach (VideoProfile videoProfile in videoSource.VideoProfiles)
                    {
                        videoProfile.AudioEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Built lazily once and kept in IMMERVISIONLENSES, so later reads return the same list
        /// without calling the native interface again.
        /// </summary>
        private unsafe List<DewarpingLense> ImmerVisionLenses
        {
            get
            {
                if (IMMERVISIONLENSES != null)
                {
                    return IMMERVISIONLENSES;
                }

                // The count and the pointer come from two separate static calls. The pointer is
                // read as a contiguous block of that many LensDescription structures.
                int immervisionLensesCount = CameraInterface.StaticGetLensDescriptionCount();

                sbyte* lensDescriptions = CameraInterface.StaticGetLensDescription();
                IntPtr ptr = new IntPtr(lensDescriptions);

                IMMERVISIONLENSES = new List<DewarpingLense>();

                // size holds the byte size of the element read in the previous pass. The first
                // pass therefore adds 0 and reads at the base address, and each later pass steps
                // past the previous element; with three elements of S bytes, the reads happen at
                // offsets 0, S and 2S.
                int size = 0;
                for (int i = 0; i < immervisionLensesCount; i++)
                {
                    ptr = IntPtr.Add(ptr, size);
                    // Marshal.PtrToStructure copies the native bytes into a managed
                    // LensDescription, and Marshal.SizeOf of that element supplies the stride for
                    // the next pass.
                    LensDescription element = (LensDescription)Marshal.PtrToStructure(ptr, typeof(LensDescription));
                    size = Marshal.SizeOf(element); //"size" of the current lens description
                    // Each lens keeps its native Name and RPL under the fixed label passed as the
                    // first argument.
                    IMMERVISIONLENSES.Add(new DewarpingLense("Immervision", element.Name, element.RPL));

                }

                return IMMERVISIONLENSES;
            }   
        }

        public void EnableVCam(bool enable)
        {
            // Pairs each source with the server and the device definition at the same index, so
            // VideoServers and DeviceDefinitions need at least as many entries as VideoSources.
            for (int i = 0; i < VideoSources.Count; i++)
            {
                VideoSourceEntity vsEntity = VideoSources[i];
                VideoConfigLayerViewModel.ModifyVCamVideoSource(ref vsEntity, VideoServers[i], DeviceDefinitions[i]);
            }
        }

        /// <summary>
        /// checks if selected device & Vs are applicable for VirtualCamera
        /// </summary>
        public bool CanVCam
        {
            get
            {
                // The virtual camera needs exactly one selected source, a device definition that
                // supports virtual-camera cropping, and cropping enabled on that source. Every
                // other case returns false.
                if (VideoSources.Count != 1)
                {
                    return false;
                }
                if (DeviceDefinitions[0].VirtualCameraDefinition.CanVirtualCameraCropping && VideoSources[0].Cropping.Enabled)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// true if more than one Server is selected
        /// </summary>
        public bool IsMultiConfig
        {
            get
            {
                // Counts servers, not sources, so several sources on one server do not count as
                // multi config here. Each wrapper built in this class receives this flag as its
                // first argument.
                return VideoServers.Count > 1;
            }
        }
        
        public MultiConfigEx<int> RecordOnMotionPostAlert
        {
            get
            {
                bool isMultiConfig = true;
                // Seeded from the first source, so VideoSources must not be empty. The second
                // constructor argument is true, which marks the value as available.
                MultiConfigEx<int> recordOnMotionPostAlert = new MultiConfigEx<int>(IsMultiConfig, isMultiConfig, VideoSources[0].RecordOnMotionProperty.RecordOnMotionPostAlarm);
                recordOnMotionPostAlert.MinValue = 0;
                recordOnMotionPostAlert.MaxValue = Int32.MaxValue;

                // Unlike the mask getters, this loop does not stop at a mismatch. After the first
                // mismatch the value becomes RecOnMotionPostDefaultValue, later sources are
                // compared against that default, and IsUndefined stays true. Trace: 5, 7, 5
                // becomes the default at 7 and is returned undefined.
                foreach (var vs in VideoSources)
                {
                    if (vs.RecordOnMotionProperty.RecordOnMotionPostAlarm != recordOnMotionPostAlert.Value)
                    {
                        recordOnMotionPostAlert.Value = RecordOnMotionProperties.RecOnMotionPostDefaultValue;
                        recordOnMotionPostAlert.IsUndefined = true;
                    }
                }
                return recordOnMotionPostAlert;
            }
            // Writes the value to every source unless it is undefined, whatever its IsAvailable
            // or ChangeOnMultiConfig flags say.
            set
            {
                if (value.IsUndefined)
                {
                    return;
                }
                foreach (var vs in VideoSources)
                {
                    vs.RecordOnMotionProperty.RecordOnMotionPostAlarm = value.Value;
                }
            }
        }

        public MultiConfigEx<int> RecordOnMotionPreAlert
        {
            get
            {
                bool isMultiConfig = true;
                // Seeded from the first source as in the post-alarm getter, so at least one source
                // must be selected.
                MultiConfigEx<int> recordOnMotionPreAlert = new MultiConfigEx<int>(IsMultiConfig, isMultiConfig, VideoSources[0].RecordOnMotionProperty.RecordOnMotionPreAlarm);
                recordOnMotionPreAlert.MinValue = 0;
                recordOnMotionPreAlert.MaxValue = Int32.MaxValue;

                // Same non-stopping fold as the post-alarm getter, with RecOnMotionPreDefaultValue
                // as the value reported for a mixed selection.
                foreach (var vs in VideoSources)
                {
                    if (vs.RecordOnMotionProperty.RecordOnMotionPreAlarm != recordOnMotionPreAlert.Value)
                    {
                        recordOnMotionPreAlert.Value = RecordOnMotionProperties.RecOnMotionPreDefaultValue;
                        recordOnMotionPreAlert.IsUndefined = true;
                    }
                }
                return recordOnMotionPreAlert;
            }
            // Writes the value to every source unless it is undefined. The other flags are not checked.
            set
            {
                if (value.IsUndefined)
                {
                    return;
                }
                foreach (var vs in VideoSources)
                {
                    vs.RecordOnMotionProperty.RecordOnMotionPreAlarm = value.Value;
                }
            }
        }

        public MultiConfigEx<bool> RecordOnMotionEnabled
        {
            get
            {
                bool isMultiConfig = true;
                // Seeded from the first source; a mixed selection yields false marked undefined,
                // and the loop keeps running after the first mismatch.
                MultiConfigEx<bool> recordOnMotionEnabled = new MultiConfigEx<bool>(IsMultiConfig, isMultiConfig, VideoSources[0].RecordOnMotionProperty.RecordOnMotionEnabled);

                foreach (var vs in VideoSources)
                {
                    if (vs.RecordOnMotionProperty.RecordOnMotionEnabled != recordOnMotionEnabled.Value)
                    {
                        recordOnMotionEnabled.Value = false;
                        recordOnMotionEnabled.IsUndefined = true;
                    }
                }
                return recordOnMotionEnabled;
            }
            set
            {
                // An available, defined value marked for change goes to every source. The same
                // value without ChangeOnMultiConfig instead restores each source's original flag
                // from OriginalVideoSources by position, which must line up with VideoSources.
                // Unavailable or undefined values change nothing.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (var vs in VideoSources)
                    {
                        vs.RecordOnMotionProperty.RecordOnMotionEnabled = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    var pos = 0;
                    foreach (var vs in VideoSources)
                    {
                        vs.RecordOnMotionProperty.RecordOnMotionEnabled = OriginalVideoSources[pos].RecordOnMotionProperty.RecordOnMotionEnabled;
                        pos++;
                    }
                }
            }
        }


        /// <summary>
        /// Clamps the value in place to the range from MinValue to MaxValue and logs each
        /// correction. The maximum is checked first, so if MinValue exceeded MaxValue, the minimum
        /// would win. Example: a value of -5 with a minimum of 0 becomes 0.
        /// </summary>
        internal static void CheckBounds(string methodName, MultiConfigEx<int> multiConfig)
        {
            if (multiConfig.Value > multiConfig.MaxValue)
            {
                Log.Info(methodName, "Value (" + multiConfig.Value + ") was greater than MaxValue (" + multiConfig.MaxValue + "), Setting it to MAX_VALUE");
                multiConfig.Value = multiConfig.MaxValue;
            }

            if (multiConfig.Value < multiConfig.MinValue)
            {
                Log.Info(methodName, "Value (" + multiConfig.Value + ") was smaller than MinValue (" + multiConfig.MinValue + "), Setting it to MinValue");
                multiConfig.Value = multiConfig.MinValue;
            }
        }

        /// <summary>
        /// The long overload applies the same order and logging to long values.
        /// </summary>
        internal static void CheckBounds(string methodName, MultiConfigEx<long> multiConfig)
        {
            if (multiConfig.Value > multiConfig.MaxValue)
            {
                Log.Info(methodName, "Value (" + multiConfig.Value + ") was greater than MaxValue (" + multiConfig.MaxValue + "), Setting it to MAX_VALUE");
                multiConfig.Value = multiConfig.MaxValue;
            }

            if (multiConfig.Value < multiConfig.MinValue)
            {
                Log.Info(methodName, "Value (" + multiConfig.Value + ") was smaller than MinValue (" + multiConfig.MinValue + "), Setting it to MinValue");
                multiConfig.Value = multiConfig.MinValue;
            }
        }

        public MultiConfigEx<bool> EnablePerformServerSideTampering
        {
            get
            {
                // Starts as false and available. It stays available even when there are no
                // channels to read.
                MultiConfigEx<bool> isPerformTampering = new MultiConfigEx<bool>(IsMultiConfig, true, false);

                // Returns the default when the channel list is missing, is empty or has a null
                // first entry.
                if (InternalServerBasedMotionDetectionChannels == null ||
                    InternalServerBasedMotionDetectionChannels.Count < 1 ||
                    InternalServerBasedMotionDetectionChannels[0] == null)
                {
                    return isPerformTampering;
                }

                var firstVa = InternalServerBasedMotionDetectionChannels[0];
                if (firstVa != null)
                {
                    // The first channel counts only when its REID is positive; otherwise the
                    // reference value is false even if that channel's flag is set.
                    isPerformTampering.Value = (firstVa.REID > 0) ? firstVa.PerformTampering : false ;

                }

                // if more than one device is chosen, check if they deliver same values
                if (InternalServerBasedMotionDetectionChannels.Count > 1)
                {
                    // The scan covers every channel, including the first, and stops at the first
                    // mismatch with false marked undefined. Trace: one channel with REID 0 and
                    // tampering on gives a defined false, because the loop needs more than one
                    // channel; two such channels give an undefined result.
                    foreach (var actualVa in InternalServerBasedMotionDetectionChannels)
                    {
                        if (actualVa.PerformTampering != isPerformTampering.Value)
                        {
                            isPerformTampering.Value = false;
                            isPerformTampering.IsUndefined = true;
                            return isPerformTampering;
                        }
                    }
                }

                return isPerformTampering;
            }
            set
            {
                // Change branch: every channel takes the new tampering flag, then its enabled
                // state is recomputed.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // VideoAnalytics is algorithm based stream (server evaluated) or sent to external Motion detection
                    foreach (VideoAnalysisMotionDetectionChannel va in InternalServerBasedMotionDetectionChannels)
                    {
                        va.PerformTampering = value.Value;
                        // A channel is enabled when reference image check, motion detection or
                        // tampering is on, and enabling also sets I-frames only and a CameraFPS of
                        // 1000. When all three are off, the channel is disabled but those two
                        // fields keep their values.
                        if (va.PerformAutomaticReferenceImageCheck || va.PerformMotiondetection || va.PerformTampering)
                        {
                            va.Enabled = true;
                            va.UseIFramesOnly = true;
                            va.CameraFPS = 1000;
                        }
                        else
                        {
                            va.Enabled = false;
                        }
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // Restore branch: each channel gets its original tampering flag by position
                    // from InternalOriginalServerBasedMotionDetectionChannels. Only Enabled is
                    // recomputed; UseIFramesOnly and CameraFPS are not touched.
                    var pos = 0;
                    foreach (var va in InternalServerBasedMotionDetectionChannels)
                    {
                        va.PerformTampering = InternalOriginalServerBasedMotionDetectionChannels[pos].PerformTampering;
                        pos++;
                        if (va.PerformAutomaticReferenceImageCheck || va.PerformMotiondetection || va.PerformTampering)
                        {
                            va.Enabled = true;
                        }
                        else
                        {
                            va.Enabled = false;
                        }
                    }
                }
            }
        }

        public MultiConfigEx<bool> EnablePerformServerBasedMotionDetection
        {
            get
            {
                bool defaultValue = false;

                MultiConfigEx<bool> isMotionDetectionActivated = new MultiConfigEx<bool>(IsMultiConfig, true, defaultValue);

                // Same guard as the tampering getter: with no usable channel list, the result is
                // an available false.
                if (InternalServerBasedMotionDetectionChannels == null ||
                    InternalServerBasedMotionDetectionChannels.Count < 1 ||
                    InternalServerBasedMotionDetectionChannels[0] == null)
                {
                    return isMotionDetectionActivated;
                }

                var firstVa = InternalServerBasedMotionDetectionChannels[0];
                if (firstVa != null)
                {
                    // As with tampering, the first channel contributes its flag only when its REID
                    // is positive.
                    isMotionDetectionActivated.Value = (firstVa.REID > 0) ? firstVa.PerformMotiondetection : false;
                }

                // if more than one device is chosen, check if they deliver same values
                if (InternalServerBasedMotionDetectionChannels.Count > 1)
                {
                    // Every channel, the first included, is compared with the reference. Any
                    // difference returns false marked undefined.
                    foreach (var actualVa in InternalServerBasedMotionDetectionChannels)
                    {
                        if (actualVa.PerformMotiondetection != isMotionDetectionActivated.Value)
                        {
                            isMotionDetectionActivated.Value = false;
                            isMotionDetectionActivated.IsUndefined = true;
                            return isMotionDetectionActivated;
                        }
                    }
                }

                return isMotionDetectionActivated;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // VideoAnalytics is algorithm based stream (server evaluated)or sent to external Motion detection
                    foreach (VideoAnalysisMotionDetectionChannel va in InternalServerBasedMotionDetectionChannels)
                    {
                        va.PerformMotiondetection = value.Value;
                        // Same enable rule as the tampering setter. Because both setters recompute
                        // Enabled from all three flags, turning motion detection off keeps the
                        // channel enabled while tampering or the reference image check is still
                        // on.
                        if (va.PerformAutomaticReferenceImageCheck || va.PerformMotiondetection || va.PerformTampering)
                        {
                            va.Enabled = true;
                            va.UseIFramesOnly = true;
                            va.CameraFPS = 1000;
                        }
                        else
                        {
                            va.Enabled = false;
                        }
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    var pos = 0;
                    foreach (var va in InternalServerBasedMotionDetectionChannels)
                    {
                        // Restores each channel's original motion-detection flag by position, then
                        // recomputes only Enabled.
                        va.PerformMotiondetection = InternalOriginalServerBasedMotionDetectionChannels[pos].PerformMotiondetection;
                        pos++;
                        if (va.PerformAutomaticReferenceImageCheck || va.PerformMotiondetection || va.PerformTampering)
                        {
                            va.Enabled = true;
                        }
                        else
                        {
                            va.Enabled = false;
                        }
                    }
                }
            }
        }

        public MultiConfigEx<MotionDetectionMode> MotionDetectionMode
        {
            get
            {
                // The default mode is normal (a false fast flag).
                MultiConfigEx<MotionDetectionMode> motionMode = new MultiConfigEx<MotionDetectionMode>(IsMultiConfig, true, new MotionDetectionMode(false));

                if(InternalServerBasedMotionDetectionChannels == null || 
                    InternalServerBasedMotionDetectionChannels.Count < 1 || 
                    InternalServerBasedMotionDetectionChannels[0] == null)
                {
                    // Unlike the boolean analysis properties, a missing channel list makes this
                    // property unavailable instead of returning an available default.
                    motionMode.IsAvailable = false;
                    return motionMode;
                }

                // add mode - normal and fast
                motionMode.SupportedValues = new List<MotionDetectionMode>();
                // The choices offered are normal (false) and then fast (true).
                motionMode.SupportedValues.Add(new MotionDetectionMode(false));
                motionMode.SupportedValues.Add(new MotionDetectionMode(true));

                var firstVa = InternalServerBasedMotionDetectionChannels[0];
                if (firstVa != null)
                {
                    motionMode.Value = new MotionDetectionMode(firstVa.FastModeMotionDetection);
                }
                
                // if more than one device is chosen, check if they deliver same values
                if (InternalServerBasedMotionDetectionChannels.Count > 1)
                {
                    foreach (var actualVa in InternalServerBasedMotionDetectionChannels)
                    {
                        // Channels are compared on FastMode only. A mismatch reports normal mode
                        // marked undefined.
                        if (actualVa.FastModeMotionDetection != motionMode.Value.FastMode)
                        {
                            motionMode.Value = new MotionDetectionMode(false);
                            motionMode.IsUndefined = true;
                            return motionMode;
                        }
                    }
                }
                
                return motionMode;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoAnalysisMotionDetectionChannel va in InternalServerBasedMotionDetectionChannels)
                    {
                        // Every channel gets the fast flag, I-frames only and a CameraFPS of 1000,
                        // whether or not it is enabled; Enabled itself is not changed.
                        va.FastModeMotionDetection = value.Value.FastMode;

                        va.UseIFramesOnly = true;
                        va.CameraFPS = 1000;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    var pos = 0;
                    foreach (var va in InternalServerBasedMotionDetectionChannels)
                    {
                        // Restore branch: only the fast-mode flag is copied back from the original
                        // channel at the same position.
                        va.FastModeMotionDetection = InternalOriginalServerBasedMotionDetectionChannels[pos].FastModeMotionDetection;
                        pos++;
                    }
                }
            }
        }

        public MultiConfigEx<bool> ActivateGaussFilter
        {
            get
            {
                bool defaultValue = false;

                MultiConfigEx<bool> isGaussFilterActivated = new MultiConfigEx<bool>(IsMultiConfig, true, defaultValue);

                if (InternalServerBasedMotionDetectionChannels == null ||
                    InternalServerBasedMotionDetectionChannels.Count < 1 ||
                    InternalServerBasedMotionDetectionChannels[0] == null)
                {
                    return isGaussFilterActivated;
                }

                var firstMotionDetection = InternalServerBasedMotionDetectionChannels[0];
                if (firstMotionDetection != null)
                {
                    // There is no REID check here, unlike the tampering and motion-detection
                    // getters, so the first channel's flag is always used.
                    isGaussFilterActivated.Value = firstMotionDetection.ActivateGaussFilter; 
                    
                }

                // if more than one device is chosen, check if they deliver same values
                if (InternalServerBasedMotionDetectionChannels.Count > 1)
                {
                    // Any channel that differs from the first channel's flag makes the result
                    // false and undefined.
                    foreach (var amdc in InternalServerBasedMotionDetectionChannels)
                    {
                        if (amdc.ActivateGaussFilter != isGaussFilterActivated.Value)
                        {
                            isGaussFilterActivated.Value = false;
                            isGaussFilterActivated.IsUndefined = true;
                            return isGaussFilterActivated;
                        }
                    }
                }

                return isGaussFilterActivated;
            }

            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoAnalysisMotionDetectionChannel amdc in InternalServerBasedMotionDetectionChannels)
                    {
                        // Only the filter flag is written; Enabled, UseIFramesOnly and CameraFPS
                        // stay as they are.
                        amdc.ActivateGaussFilter = value.Value;                                             
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    var pos = 0;
                    foreach (var amdc in InternalServerBasedMotionDetectionChannels)
                    {
                        // Copies each channel's original filter flag back by position. The
                        // original list must have at least as many entries as the current one.
                        amdc.ActivateGaussFilter = InternalOriginalServerBasedMotionDetectionChannels[pos].ActivateGaussFilter; ;
                        pos++;
                    }
                }
            }
        }


    }
}
