/*
 * Presents the dewarping, failure-action, streaming-action, feature and type settings of one or
 * more selected video sources as MultiConfigEx values for the configuration UI, and writes user
 * choices back. Each getter starts from the first entry of VideoSources and the matching entries
 * of the parallel VideoServers, VideoCameraDefinitions and DeviceDefinitions lists, then checks
 * the remaining sources and marks the result undefined where they disagree. Most setters either
 * push one value to every source when ChangeOnMultiConfig is set or copy each source's value back
 * from OriginalVideoSources by position. The orientation and lens getters both read
 * DewarpingEnabled and branch on the dewarping manufacturer string, which the lens setter
 * rewrites. The Type setter also refreshes camera definitions and can save a linked external PTZ
 * entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using OrientationType = SolneDor.BusinessLogic.HeavyweightEntities.DewarpingOrientation;

namespace SolneDor.ConfigurationUI
{
    public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, MultiVideoSourceConfiguration
    {
        /// <summary>
        /// Builds the orientation choice from the first source: the current orientation is the
        /// value, and the list of offered orientations depends on the dewarping manufacturer. The
        /// Grandeye case also checks the first camera definition's manufacturer.
        /// </summary>
        public MultiConfigEx<DewarpingOrientionElement> DewarpingOrientation
        {
            get
            {
                MultiConfigEx<bool> enabled = DewarpingEnabled;
                // Orientation is only offered when DewarpingEnabled is both available and true; an
                // unavailable setting counts as off. This differs from DewarpingLense, which only
                // checks availability.
                bool value = enabled.IsAvailable ? enabled.Value : false;
                MultiConfigEx<DewarpingOrientionElement> c = new MultiConfigEx<DewarpingOrientionElement>(IsMultiConfig,
                    value, new DewarpingOrientionElement(VideoSources[0].Dewarping.DewarpingOrientation));
                // The list starts empty, so when dewarping is off no orientation is offered and
                // the fallback step below is skipped.
                c.SupportedValues = new List<DewarpingOrientionElement>();
                if (value)
                {
                    if (VideoSources[0].Dewarping.Manufacturer == "Grandeye" || VideoCameraDefinitions[0].Manufacturer == "Grandeye")
                    {
                        c.SupportedValues.Add(new DewarpingOrientionElement(OrientationType.Ceiling));
                        c.SupportedValues.Add(new DewarpingOrientionElement(OrientationType.Floor));
                        c.SupportedValues.Add(new DewarpingOrientionElement(OrientationType.Wall));
                        c.SupportedValues.Add(new DewarpingOrientionElement(OrientationType.FreeStyle));
                    }
                    else if (VideoSources[0].Dewarping.Manufacturer == "Vivotek")
                    {
                        // Because && binds tighter than ||, this reads as: in the Vivotek tilt/pan
                        // group, or (a capture mode resolution exists and its display name
                        // contains "Fisheye"). The null check keeps DisplayResolution from being
                        // read on a missing resolution.
                        if (DeviceDefinitions[0].IsMemberOfDeviceGroup(DeviceGroups.DG_VIVOTEK_BROADCAST_CAMERA_TILT_PAN)
                            || VideoServers[0].CaptureModeResolution != null && VideoServers[0].CaptureModeResolution.DisplayResolution.Contains("Fisheye"))
                        {
                            c.SupportedValues.Add(new DewarpingOrientionElement(OrientationType.Fisheye));
                            c.SupportedValues.Add(new DewarpingOrientionElement(OrientationType.Panorama));
                            c.SupportedValues.Add(new DewarpingOrientionElement(OrientationType.Ptz));
                        }
                        else
                        {
                            // A Vivotek source outside fisheye mode gets no orientation at all.
                            // Returning here also skips the SupportedValues[0] fallback, which
                            // would fail on the empty list.
                            c.IsAvailable = false;
                            return c;
                        }
                    }
                    else if (VideoSources[0].Dewarping.Manufacturer == "D-Link")
                    {
                        c.SupportedValues.Add(new DewarpingOrientionElement(OrientationType.Ceiling_DLink));
                        c.SupportedValues.Add(new DewarpingOrientionElement(OrientationType.Floor_DLink));
                        c.SupportedValues.Add(new DewarpingOrientionElement(OrientationType.Wall_DLink));
                    }
                    else if (VideoSources[0].Dewarping.Manufacturer == "Sentry360")
                    {
                        c.SupportedValues.Add(new DewarpingOrientionElement(OrientationType.Ceiling2x2));
                        c.SupportedValues.Add(new DewarpingOrientionElement(OrientationType.Ceiling1p));
                    }
                    else if (VideoSources[0].Dewarping.Manufacturer == "Samsung")
                    {
                        c.SupportedValues.Add(new DewarpingOrientionElement(OrientationType.Ceiling_Samsung));
                        c.SupportedValues.Add(new DewarpingOrientionElement(OrientationType.Wall_Samsung));
                        c.SupportedValues.Add(new DewarpingOrientionElement(OrientationType.Desktop_Samsung));
                    }
                    else
                    {
                        // Any other manufacturer string, including an empty one, ends up with this
                        // three-entry list.
                        c.SupportedValues.Add(new DewarpingOrientionElement(OrientationType.Wall_ImmerVision));
                        c.SupportedValues.Add(new DewarpingOrientionElement(OrientationType.Table));
                        c.SupportedValues.Add(new DewarpingOrientionElement(OrientationType.Wall));
                    }
                    // When Contains (using the element type's Equals) finds no entry equal to the
                    // stored orientation, the first offered entry becomes the value. For example,
                    // a Floor orientation read while the D-Link list is offered becomes
                    // Ceiling_DLink if no list entry is equal to it.
                    if (!c.SupportedValues.Contains(c.Value)) c.Value = c.SupportedValues[0];
                }
                return c;
            }
            // Only the orientation field is written. Values that are unavailable or undefined
            // leave every source untouched.
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    foreach (var videoSource in VideoSources)
                        videoSource.Dewarping.DewarpingOrientation = value.Value.DewarpingOrientation;
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // Without ChangeOnMultiConfig, each source gets back its own original
                    // orientation. OriginalVideoSources must be in the same order as VideoSources
                    // and at least as long.
                    int i = 0;
                    foreach (var videoSource in VideoSources)
                    {
                        videoSource.Dewarping.DewarpingOrientation = OriginalVideoSources[i]
                            .Dewarping.DewarpingOrientation;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the lens choice from the first source's dewarping data. The value defaults to a
        /// "No" entry with an empty manufacturer, which the setter treats as switching dewarping
        /// off.
        /// </summary>
        public MultiConfigEx<DewarpingLense> DewarpingLense
        {
            get
            {
                MultiConfigEx<bool> enabled = DewarpingEnabled;

                // Availability follows DewarpingEnabled.IsAvailable alone, not its value, so a
                // lens can still be picked while dewarping is disabled.
                MultiConfigEx<DewarpingLense> dewarpingLense = new MultiConfigEx<DewarpingLense>(IsMultiConfig,
                    enabled.IsAvailable, new DewarpingLense("", TextResources.Resource1.No, null));

                dewarpingLense.SupportedValues = new List<DewarpingLense>();
                if (enabled.IsAvailable)
                {
                    if (VideoSources[0].Dewarping.Manufacturer == "Grandeye" || VideoCameraDefinitions[0].Manufacturer == "Grandeye")
                    {
                        // Grandeye always shows and offers a single fisheye lens, whatever lens is
                        // stored.
                        dewarpingLense.Value = new DewarpingLense("Grandeye", "Fisheye", null);
                        dewarpingLense.SupportedValues.Add(new DewarpingLense("Grandeye", "Fisheye", null));
                    }
                    else if (VideoSources[0].Dewarping.Manufacturer == "Vivotek")
                    {
                        if (DeviceDefinitions[0].IsMemberOfDeviceGroup(DeviceGroups.DG_VIVOTEK_BROADCAST_CAMERA_TILT_PAN)
                           || VideoServers[0].CaptureModeResolution != null && VideoServers[0].CaptureModeResolution.DisplayResolution.Contains("Fisheye"))
                        {
                            dewarpingLense.Value = new DewarpingLense("Vivotek", "Fisheye", null);
                            dewarpingLense.SupportedValues.Add(new DewarpingLense("Vivotek", "Fisheye", null));
                        }
                        else
                        {
                            // A Vivotek source outside fisheye mode stays available, but it offers
                            // only the "No" entry. The orientation getter marks it unavailable
                            // instead.
                            dewarpingLense.SupportedValues.Add(new DewarpingLense("", TextResources.Resource1.No, null));
                            dewarpingLense.Value = dewarpingLense.SupportedValues[0];
                        }
                    }
                    else if (VideoSources[0].Dewarping.Manufacturer == "D-Link")
                    {
                        dewarpingLense.Value = new DewarpingLense("D-Link", "Fisheye", null);
                        dewarpingLense.SupportedValues.Add(new DewarpingLense("D-Link", "Fisheye", null));
                    }
                    else if(VideoSources[0].Dewarping.Manufacturer == "Sentry360")
                    {
                        // Sentry360 offers its fisheye lens or "No". The stored lens is shown only
                        // while dewarping is enabled; otherwise the default "No" entry stays as
                        // the value.
                        dewarpingLense.SupportedValues.Add(new DewarpingLense("Sentry360", "Fisheye", null));
                        dewarpingLense.SupportedValues.Add(new DewarpingLense("", TextResources.Resource1.No, null));
                        if (VideoSources[0].Dewarping.Enabled) 
                            dewarpingLense.Value = VideoSources[0].Dewarping.DewarpingLense;
                    }
                    else if (VideoSources[0].Dewarping.Manufacturer == "Samsung" && !AreAllDevicesMemberOfDeviceGroup(DeviceGroups.DG_DVS))
                    {
                        dewarpingLense.SupportedValues.Add(new DewarpingLense("Samsung", "Fisheye", null));
                        if (VideoSources[0].Dewarping.Enabled) 
                            dewarpingLense.Value = VideoSources[0].Dewarping.DewarpingLense;
                    }
                    else
                    {
                        // General case: "No" first, then every ImmerVision lens, plus a Samsung
                        // fisheye entry for the Samsung calibration image processor type.
                        dewarpingLense.SupportedValues.Add(new DewarpingLense("", TextResources.Resource1.No, null));
                        dewarpingLense.SupportedValues.AddRange(ImmerVisionLenses);
                        if (VideoSources[0].Type == EntityType.DT_IMAGEPROCESSOR_Samsung_Calibration)
                        {
                            dewarpingLense.SupportedValues.Add(new DewarpingLense("Samsung", "Fisheye", null));
                        }
                        if (VideoSources[0].Dewarping.Enabled)
                        {
                            // An enabled source whose stored lens has an empty manufacturer shows
                            // the first ImmerVision lens. This needs ImmerVisionLenses to have at
                            // least one entry.
                            if (VideoSources[0].Dewarping.DewarpingLense.Manufacturer == string.Empty)
                                dewarpingLense.Value = ImmerVisionLenses[0];
                            else
                                dewarpingLense.Value = VideoSources[0].Dewarping.DewarpingLense;
                        }
                    }
                }
                return dewarpingLense;
            }
            // Choosing a lens also decides whether dewarping is on. It writes
            // Dewarping.Manufacturer, which both getters branch on, so the next read of
            // DewarpingOrientation may offer a different list.
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (var videoSource in VideoSources)
                    {
                        // The "No" entry only clears Enabled; the stored lens and manufacturer are
                        // left as they were.
                        if (value.Value.Manufacturer == string.Empty)
                        {
                            videoSource.Dewarping.Enabled = false;
                        }
                        else
                        {
                            videoSource.Dewarping.Enabled = true;
                            videoSource.Dewarping.DewarpingLense = value.Value;
                            videoSource.Dewarping.Manufacturer = value.Value.Manufacturer;
                        }
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (var videoSource in VideoSources)
                    {
                        // Restores enabled state, lens and manufacturer together from the original
                        // at the same position, so the three stay consistent.
                        videoSource.Dewarping.Enabled = OriginalVideoSources[i].Dewarping.Enabled;
                        videoSource.Dewarping.DewarpingLense = OriginalVideoSources[i].Dewarping.DewarpingLense;
                        videoSource.Dewarping.Manufacturer = OriginalVideoSources[i].Dewarping.Manufacturer;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the first source's inactivity action when every source has the same ActionID,
        /// Enabled, ServiceID and Timeout; otherwise the value is null and marked undefined. The
        /// first iteration compares the first source with itself.
        /// </summary>
        public MultiConfigEx<VsInactivityAction> InactivityAction
        {
            get
            {
                MultiConfigEx<VsInactivityAction> c = new MultiConfigEx<VsInactivityAction>(IsMultiConfig, true, VideoSources[0].InactivityAction);
                foreach (var videoSource in VideoSources)
                {
                    // On the first pass this catches a missing action on the first source, which
                    // is returned as undefined with a null value instead of being compared.
                    if (c.Value == null)
                    {
                        c.IsUndefined = true;
                        return c;
                    }
                    if (videoSource.InactivityAction.ActionID != c.Value.ActionID || videoSource.InactivityAction.Enabled != c.Value.Enabled
                        || videoSource.InactivityAction.ServiceID != c.Value.ServiceID || videoSource.InactivityAction.Timeout != c.Value.Timeout)
                    {
                        // Differing sources return early, so availability keeps the constructor's
                        // setting and the installation/branch check below is not applied.
                        c.Value = null;
                        c.IsUndefined = true;
                        return c;
                    }
                }
                // For matching sources, the setting is available only when a single installation
                // (not Guid.Empty) and a single branch (not -1) are known.
                c.IsAvailable = SingleInstallationID != Guid.Empty && SingleBranchID != -1;

                return c;
            }
            set
            {
                // With ChangeOnMultiConfig, the same action object is assigned to every source.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    foreach (var videoSource in VideoSources)
                        videoSource.InactivityAction = value.Value;
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // Otherwise each source's action is put back from OriginalVideoSources at the
                    // same index.
                    int i = 0;
                    foreach (var videoSource in VideoSources)
                    {
                        videoSource.InactivityAction = OriginalVideoSources[i].InactivityAction;
                        i++;
                    }
                }
            }
        }

        public MultiConfigEx<VsNetworkFailureAction> NetworkFailureAction
        {
            get
            {
                // Same pattern as InactivityAction, applied to the network failure action.
                MultiConfigEx<VsNetworkFailureAction> c = new MultiConfigEx<VsNetworkFailureAction>(IsMultiConfig, true, VideoSources[0].NetworkFailureAction);
                foreach (var videoSource in VideoSources)
                {
                    // As with InactivityAction, a null action on the first source is shown as
                    // undefined rather than compared field by field.
                    if (c.Value == null)
                    {
                        c.IsUndefined = true;
                        return c;
                    }
                    // The four compared fields decide whether the sources agree; any other field
                    // of the action is not compared.
                    if (videoSource.NetworkFailureAction.ActionID != c.Value.ActionID || videoSource.NetworkFailureAction.Enabled != c.Value.Enabled
                        || videoSource.NetworkFailureAction.ServiceID != c.Value.ServiceID || videoSource.NetworkFailureAction.Timeout != c.Value.Timeout)
                    {
                        c.Value = null;
                        c.IsUndefined = true;
                        return c;
                    }
                }
                // Only reached when all sources agree; it needs a single known installation and
                // branch.
                c.IsAvailable = SingleInstallationID != Guid.Empty && SingleBranchID != -1;

                return c;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    foreach (var videoSource in VideoSources)
                        videoSource.NetworkFailureAction = value.Value;
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // Restores each source's original network failure action by position.
                    int i = 0;
                    foreach (var videoSource in VideoSources)
                    {
                        videoSource.NetworkFailureAction = OriginalVideoSources[i].NetworkFailureAction;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Dead time after a network failure action, as a number with a lower bound of 1000 and no
        /// practical upper bound.
        /// </summary>
        public MultiConfigEx<long> NetworkFailureActionDeadTime
        {
            get
            {
                MultiConfigEx<long> c = new MultiConfigEx<long>(IsMultiConfig, true, VideoSources[0].NetworkFailureActionDeadtime);
                c.MinValue = 1000;
                c.MaxValue = long.MaxValue;

                foreach (var videoSource in VideoSources)
                {
                    // As soon as one source differs from the first, a fixed 3600000 is shown and
                    // the value is marked undefined. Availability then keeps the constructor's
                    // setting.
                    if (videoSource.NetworkFailureActionDeadtime != c.Value)
                    {
                        c.Value = 3600000;
                        c.IsUndefined = true;
                        return c;
                    }
                }
                // Matching sources are available only with a single known installation and branch.
                c.IsAvailable = SingleInstallationID != Guid.Empty && SingleBranchID != -1;

                return c;
            }
            set
            {
                // The setter copies the number to all sources or restores each source's original.
                // Nothing here enforces MinValue on the value written.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    foreach (var videoSource in VideoSources)
                        videoSource.NetworkFailureActionDeadtime = value.Value;
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (var videoSource in VideoSources)
                    {
                        videoSource.NetworkFailureActionDeadtime = OriginalVideoSources[i].NetworkFailureActionDeadtime;
                        i++;
                    }
                }
            }
        }
        /// <summary>
        /// Start action follows the same four-field agreement test as the failure actions.
        /// Disagreement gives a null, undefined value.
        /// </summary>
        public MultiConfigEx<VsStartAction> VideoStreamingStartAction
        {
            get
            {
                MultiConfigEx<VsStartAction> c = new MultiConfigEx<VsStartAction>(IsMultiConfig, true, VideoSources[0].VideoStreamingStartAction);
                foreach (var videoSource in VideoSources)
                {
                    if (videoSource.VideoStreamingStartAction.ActionID != c.Value.ActionID || videoSource.VideoStreamingStartAction.Enabled != c.Value.Enabled
                        || videoSource.VideoStreamingStartAction.ServiceID != c.Value.ServiceID || videoSource.VideoStreamingStartAction.Timeout != c.Value.Timeout)
                    {
                        c.Value = null;
                        c.IsUndefined = true;
                        return c;
                    }
                }
                // Availability again depends on a single installation and branch being known.
                c.IsAvailable = SingleInstallationID != Guid.Empty && SingleBranchID != -1;

                return c;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    foreach (var videoSource in VideoSources)
                        videoSource.VideoStreamingStartAction = value.Value;
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // Without ChangeOnMultiConfig, each source's original start action is restored
                    // by index.
                    int i = 0;
                    foreach (var videoSource in VideoSources)
                    {
                        videoSource.VideoStreamingStartAction = OriginalVideoSources[i].VideoStreamingStartAction;
                        i++;
                    }
                }
            }
        }
        /// <summary>
        /// Stop action uses the same agreement test and write-back rules as the start action.
        /// </summary>
        public MultiConfigEx<VsStopAction> VideoStreamingStopAction
        {
            get
            {
                MultiConfigEx<VsStopAction> c = new MultiConfigEx<VsStopAction>(IsMultiConfig, true, VideoSources[0].VideoStreamingStopAction);
                foreach (var videoSource in VideoSources)
                {
                    if (videoSource.VideoStreamingStopAction.ActionID != c.Value.ActionID || videoSource.VideoStreamingStopAction.Enabled != c.Value.Enabled
                        || videoSource.VideoStreamingStopAction.ServiceID != c.Value.ServiceID || videoSource.VideoStreamingStopAction.Timeout != c.Value.Timeout)
                    {
                        c.Value = null;
                        c.IsUndefined = true;
                        return c;

                    }
                }
                // Only reached when all stop actions match.
                c.IsAvailable = SingleInstallationID != Guid.Empty && SingleBranchID != -1;

                return c;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    foreach (var videoSource in VideoSources)
                        videoSource.VideoStreamingStopAction = value.Value;
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (var videoSource in VideoSources)
                    {
                        videoSource.VideoStreamingStopAction = OriginalVideoSources[i].VideoStreamingStopAction;
                        i++;
                    }
                }
            }
        }
        /// <summary>
        /// The value comes from the first camera definition's features, not from the features
        /// stored on the source. The second constructor argument is !IsMultiConfig.
        /// </summary>
        public MultiConfigEx<VsFeatures> Features
        {
            get
            {
                MultiConfigEx<VsFeatures> c = new MultiConfigEx<VsFeatures>(IsMultiConfig, !IsMultiConfig, VideoCameraDefinitions[0].Features);

                // With several sources the features are marked undefined but forced available.
                if (VideoSources.Count > 1)
                {
                    c.IsUndefined = true;
                    c.IsAvailable = true;
                }
                else if (VideoSources.Count == 1 && !VsFeatures.Equals(VideoSources[0].Features, c.Value) && VideoServers[0].VideoCameraDefinition != null)
                {
                    // A single source whose stored features differ from its camera definition's
                    // features, on a server that has a camera definition, sets ModifiedOnLoad. The
                    // definition's features are what the UI shows.
                    ModifiedOnLoad = true;
                }
                return c;
            }
            // Writes the chosen features to every source, or restores each source's original
            // features by index.
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    foreach (var videoSource in VideoSources)
                        videoSource.Features = value.Value;
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (var videoSource in VideoSources)
                    {
                        videoSource.Features = OriginalVideoSources[i].Features;
                        i++;
                    }
                }
            }
        }
        /// <summary>
        /// Offers only the video source types supported by every device definition, and may add the
        /// external PTZ pseudo-type for a single source.
        /// </summary>
        public MultiConfigEx<EntityType> Type
        {
            get
            {
                MultiConfigEx<EntityType> c = new MultiConfigEx<EntityType>(IsMultiConfig, true, VideoSources[0].Type);
                // SupportedValues is assigned the first definition's list itself, not a copy, so
                // the removals below act on that list.
                c.SupportedValues = DeviceDefinitions[0].SupportedVideoSourceTypes;
                foreach (var deviceDefinition in DeviceDefinitions)
                {
                    // Items to drop are collected first and then removed, because removing from a
                    // List while enumerating it with foreach throws.
                    List<EntityType> toBeRemoved = new List<EntityType>();
                    foreach (var supportedValue in c.SupportedValues)
                    {
                        if (deviceDefinition.SupportedVideoSourceTypes.Contains(supportedValue) == false) toBeRemoved.Add(supportedValue);
                    }

                    foreach (var type in toBeRemoved)
                    {
                        c.SupportedValues.Remove(type);
                    }
                    toBeRemoved.Clear();

                    // An empty intersection makes the type setting unavailable.
                    if (c.SupportedValues.Count == 0) c.IsAvailable = false;

                    if (VideoSources.Count == 1)
                    {
                        // The external PTZ choice is added only for a single source whose first
                        // device cannot PTZ or is in the DVS group, and only when at least one
                        // external PTZ device is offered.
                        if (DeviceDefinitions[0].MiscVideoServerCapabilities.CanPTZ == false || DeviceDefinitions[0].IsMemberOfDeviceGroup(DeviceGroups.DG_DVS) == true)
                        {
                            if (ExternalPTZDevice.SupportedValues.Count > 0)
                            {
                                c.SupportedValues.Add(EntityType.DT_EXTERNAL_PTZ_DEVICE);
                                // With an external PTZ ID that is set and nonzero, the pseudo-type
                                // is shown. Returning here skips the agreement check and the
                                // fallback below.
                                if (ExternalPtzID.IsAvailable && ExternalPtzID.IsUndefined == false && ExternalPtzID.Value != 0)
                                {
                                    c.Value = EntityType.DT_EXTERNAL_PTZ_DEVICE;
                                    return c;
                                }
                            }
                        }
                    }
                }

                foreach (var videoSource in VideoSources)
                {
                    // Any source whose type differs from the first gives DT_UNKNOWN and an
                    // undefined value.
                    if (videoSource.Type != c.Value)
                    {
                        c.Value = EntityType.DT_UNKNOWN;
                        c.IsUndefined = true;
                    }
                }
                // A defined type that is not supported is replaced by the first supported one, or
                // by default(EntityType) when the list is empty.
                if (!c.IsUndefined && !c.SupportedValues.Contains(c.Value)) c.Value = c.SupportedValues.FirstOrDefault();
                return c;
            }

            // Only the ChangeOnMultiConfig case is handled. Without it, the setter changes nothing
            // and does not restore originals.
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // One entity agent, taken from the first source's installation, serves the
                    // external PTZ updates of all sources.
                    var entityAgent = InstallationManager.GetInstance().GetInstallation(VideoSources[0].InstallationID).EntityAgent;

                    for(int i = 0; i < VideoSources.Count; i++)
                    {
                        var videoSource = VideoSources[i];
                        if (value.Value == EntityType.DT_EXTERNAL_PTZ_DEVICE)
                        {
                            // Choosing external PTZ gives the source the first entity type its
                            // device supports. A zero ExternalPTZID is replaced by -1, while a
                            // nonzero one is kept.
                            videoSource.Type = DeviceDefinitions[0].SupportedVideoSourceEntityTypes[0];
                            if (videoSource.ExternalPTZID == 0)
                                videoSource.ExternalPTZID = -1;
                        }
                        else
                        {
                            videoSource.Type = value.Value;

                            // VideoServers and VideoCameraDefinitions are indexed in step with
                            // VideoSources. The server's own camera definition wins; otherwise the
                            // definition is looked up by the new type.
                            if (VideoServers[i].VideoCameraDefinition != null)
                            {
                                VideoCameraDefinitions[i] = VideoServers[i].VideoCameraDefinition;
                            }
                            else
                            {
                                VideoCameraDefinitions[i] = Definitions.GetVideoCameraDefinition(videoSource.Type);
                            }
                            // Type.SupportedValues[0] re-runs the Type getter. A linked source
                            // switching to the first supported type has its link removed on both
                            // sides.
                            if (videoSource.ExternalPTZBackReference != 0 && videoSource.Type == Type.SupportedValues[0])
                            {
                                var externalPtzMethodResult = entityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(videoSource.ExternalPTZBackReference);
                                if (externalPtzMethodResult.Result == Error.OK)
                                {
                                    var externalPtz = externalPtzMethodResult.ReturnValue;
                                    // Records the previous back-reference and, below, sets
                                    // ExternalPTZDeviceChanged, even when saving the linked entity
                                    // fails and is only logged.
                                    OldExternalPtzBackReference = videoSource.ExternalPTZBackReference;
                                    externalPtz.ExternalPTZBackReference = 0;
                                    externalPtz.ExternalPTZID = 0;
                                    // The unlinked entity gets its features back from the camera
                                    // definition of its own type before it is saved.
                                    externalPtz.Features = Definitions.GetVideoCameraDefinition(externalPtz.Type).Features;
                                    var result = entityAgent.SetEntity(externalPtz);
                                    if (result != Error.OK)
                                    {
                                        Log.Error("ExternalPTZDevice", "Error resetting ExternalPTZBackReference in affected Device" + result.ToString());
                                    }
                                    ExternalPTZDeviceChanged = true;
                                }
                                else
                                {
                                    Log.Error("ExternalPTZDevice", "Failed to get external ptz device entity.(2)" + externalPtzMethodResult.Result.ToString());
                                }
                                // The source's own back-reference is cleared whether or not the
                                // linked entity could be loaded.
                                videoSource.ExternalPTZBackReference = 0;
                            }
                            else if (videoSource.ExternalPTZBackReference != 0 && videoSource.Type != Type.SupportedValues[0])
                            {
                                var externalPtzMethodResult = entityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(videoSource.ExternalPTZBackReference);
                                if (externalPtzMethodResult.Result == Error.OK)
                                {
                                    var externalPtz = externalPtzMethodResult.ReturnValue;
                                    OldExternalPtzBackReference = videoSource.ExternalPTZBackReference;
                                    externalPtz.Features = TypeAsDefinition.Value.Features;
                                    var result = entityAgent.SetEntity(externalPtz);
                                    if (result != Error.OK)
                                    {
                                        Log.Error("ExternalPTZDevice", "Error resetting ExternalPTZEntity Features in affected Device" + result.ToString());
                                    }
                                    ExternalPTZDeviceChanged = true;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
