/*
 * Exposes the server-side video analysis settings of a group of selected channels as MultiConfigEx
 * values that one editor can bind to. Every getter reads the first entry of
 * _internalServerBasedMotionDetectionChannels as the candidate value. It then checks the other
 * channels, and if any differs it returns a placeholder flagged IsUndefined. Every setter either
 * writes one value to all channels or restores each channel by position from
 * _internalOriginalServerBasedMotionDetectionChannels, as chosen by ChangeOnMultiConfig. The
 * tampering, motion and reference-image setters also recompute each channel's Enabled flag. The
 * REID written by the module selection decides whether those three switches read as on.
 */
using SolneDor.BusinessLogic;
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using System.Linq;
using System;

namespace SolneDor.ConfigurationUI.ViewModels.Video
{
    public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, IMultiVideoSourceConfiguration
    {
        #region Server Based Motion & Tampering Detection

        #region Server-Based Tampering

        /// <summary>
        /// Combined tampering switch: the getter folds the per-channel PerformTampering flags into
        /// one value, and the setter either pushes one flag to every channel or restores each
        /// channel's own original.
        /// </summary>
        public MultiConfigEx<bool> EnablePerformServerSideTampering
        {
            get
            {
                // Starts available and defined with value false. IsMultiConfig from the base class
                // is passed through unchanged.
                MultiConfigEx<bool> retVal = new MultiConfigEx<bool>(IsMultiConfig, true, false);

                // A null or empty list, or a null first entry, returns the default false as
                // available and defined, so the switch shows as off rather than hidden.
                if (_internalServerBasedMotionDetectionChannels == null || _internalServerBasedMotionDetectionChannels.Count < 1 || _internalServerBasedMotionDetectionChannels[0] == null)
                {
                    return retVal;
                }

                var oneChannel = _internalServerBasedMotionDetectionChannels[0];

                if (oneChannel != null)
                {
                    // The first channel only reads as tampering-enabled when its REID is positive,
                    // meaning a module was assigned through
                    // ServerBasedMotionDetectionSelectedModule. With REID 0 the value is false
                    // even if the flag itself is set.
                    retVal.Value = (oneChannel.REID > 0 ? oneChannel.PerformTampering : false);
                }

                // With a single channel the loop is skipped, so the REID-gated value stands as
                // read.
                if (_internalServerBasedMotionDetectionChannels.Count > 1)
                {
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Raw flags, the first channel's included, are compared with the gated
                        // value. For example, with two channels whose first has REID 0 and
                        // PerformTampering true, the gated value is false, the first entry then
                        // differs, and the result is undefined.
                        if (entry.PerformTampering != retVal.Value)
                        {
                            // The first mismatch is enough: false is kept as a neutral
                            // placeholder, the value is marked undefined, and later entries are
                            // not inspected.
                            retVal.Value = false;
                            retVal.IsUndefined = true;

                            // stop check loop if undefined
                            return retVal;
                        }
                    }
                }
                return retVal;
            }
            set
            {
                // Only an available, defined value is acted on. An undefined value, meaning a
                // mixed state the user left untouched, changes no channel. ChangeOnMultiConfig
                // chooses between applying the value and reverting.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // set the value on each device
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Every channel gets the same flag, which overwrites any per-channel
                        // differences seen by the getter.
                        entry.PerformTampering = value.Value;

                        // if any video analytics features are enabled, enable the VA Feature on device level
                        // this notation is a legacy setting, it might be removed in the future
                        if (entry.PerformAutomaticReferenceImageCheck || entry.PerformMotiondetection || entry.PerformTampering)
                        {
                            // Enabled is derived from all three feature flags, not just this one.
                            // Turning tampering off therefore keeps a channel enabled while motion
                            // detection or the reference-image check is still on.
                            entry.Enabled = true;
                            entry.UseIFramesOnly = true;
                            // While any feature is on, UseIFramesOnly is set and CameraFPS forced
                            // to 1000 as well. These two are not reset when all features go off;
                            // only Enabled is cleared then.
                            entry.CameraFPS = 1000;
                        }
                        else
                        {
                            // With all three flags false the channel is disabled, which
                            // IsAnyServerBasedMotionDetectionEnabled reports.
                            entry.Enabled = false;
                        }
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // revert to original if multi config was cancelled
                    int cidIterator = 0;
                    // Revert pairs live channels with originals by position. Both lists must be in
                    // the same order, and the originals list must be at least as long, or the
                    // indexer throws ArgumentOutOfRangeException.
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Only this one flag is restored. The other two feature flags keep their
                        // current live values when Enabled is recomputed below.
                        entry.PerformTampering = _internalOriginalServerBasedMotionDetectionChannels[cidIterator].PerformTampering;

                        cidIterator++;

                        // if any video analytics features are enabled, enable the VA Feature on device level
                        // this notation is a legacy setting, it might be removed in the future
                        if (entry.PerformAutomaticReferenceImageCheck || entry.PerformMotiondetection || entry.PerformTampering)
                        {
                            // Unlike the apply branch, reverting only recomputes Enabled;
                            // UseIFramesOnly and CameraFPS stay as they currently are.
                            entry.Enabled = true;
                        }
                        else
                        {
                            entry.Enabled = false;
                        }
                    }
                }
            }
        }

        #endregion Server-Based Tampering

        #region Server-Based Motion Detection

        /// <summary>
        /// Same fold-and-apply pattern as the tampering switch, applied to PerformMotiondetection:
        /// the REID gate, the mismatch handling and the Enabled recomputation work the same way.
        /// </summary>
        public MultiConfigEx<bool> EnablePerformServerBasedMotionDetection
        {
            get
            {
                MultiConfigEx<bool> retVal = new MultiConfigEx<bool>(IsMultiConfig, true, false);

                if (_internalServerBasedMotionDetectionChannels == null || _internalServerBasedMotionDetectionChannels.Count < 1 || _internalServerBasedMotionDetectionChannels[0] == null)
                {
                    return retVal;
                }

                var oneChannel = _internalServerBasedMotionDetectionChannels[0];

                if (oneChannel != null)
                {
                    // A first channel without a positive REID reads as motion detection off,
                    // whatever its stored flag.
                    retVal.Value = (oneChannel.REID > 0 ? oneChannel.PerformMotiondetection : false);
                }

                if (_internalServerBasedMotionDetectionChannels.Count > 1)
                {
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // The first channel is compared too, so a set flag behind REID 0 on it
                        // makes a multi-channel result undefined.
                        if (entry.PerformMotiondetection != retVal.Value)
                        {
                            retVal.Value = false;
                            retVal.IsUndefined = true;

                            // stop check loop if undefined
                            return retVal;
                        }
                    }
                }

                return retVal;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // set the value on each device
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Applied to every channel; the Enabled recomputation that follows covers
                        // all three feature flags.
                        entry.PerformMotiondetection = value.Value;

                        // if any video analytics features are enabled, enable the VA Feature on device level
                        // this notation is a legacy setting, it might be removed in the future
                        if (entry.PerformAutomaticReferenceImageCheck || entry.PerformMotiondetection || entry.PerformTampering)
                        {
                            // Turning motion detection on also forces UseIFramesOnly and CameraFPS
                            // 1000, just as the other two feature setters do.
                            entry.Enabled = true;
                            entry.UseIFramesOnly = true;
                            entry.CameraFPS = 1000;
                        }
                        else
                        {
                            entry.Enabled = false;
                        }
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // revert to original if multi config was cancelled
                    int cidIterator = 0;
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Restores by index from the originals list, which must match the live
                        // list in order and length.
                        entry.PerformMotiondetection = _internalOriginalServerBasedMotionDetectionChannels[cidIterator].PerformMotiondetection;

                        cidIterator++;

                        // if any video analytics features are enabled, enable the VA Feature on device level
                        // this notation is a legacy setting, it might be removed in the future
                        if (entry.PerformAutomaticReferenceImageCheck || entry.PerformMotiondetection || entry.PerformTampering)
                        {
                            // On revert only Enabled follows the restored flags; the frame
                            // settings are left alone.
                            entry.Enabled = true;
                        }
                        else
                        {
                            entry.Enabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the FastModeMotionDetection flag in a MotionDetectionMode object, so the editor
        /// can offer a choice between two entries instead of a bare switch.
        /// </summary>
        public MultiConfigEx<MotionDetectionMode> MotionDetectionMode
        {
            get
            {
                MultiConfigEx<MotionDetectionMode> retVal = new MultiConfigEx<MotionDetectionMode>(IsMultiConfig, true, new MotionDetectionMode(false));

                if (_internalServerBasedMotionDetectionChannels == null || _internalServerBasedMotionDetectionChannels.Count < 1 || _internalServerBasedMotionDetectionChannels[0] == null)
                {
                    // Unlike the boolean switches, a missing list or missing first channel marks
                    // this setting unavailable rather than showing a default.
                    retVal.IsAvailable = false;
                    return retVal;
                }

                // The choices are exactly two modes, fast mode off first, then on. They are fresh
                // instances on every read.
                retVal.SupportedValues = new List<MotionDetectionMode>();
                retVal.SupportedValues.Add(new MotionDetectionMode(false));
                retVal.SupportedValues.Add(new MotionDetectionMode(true));

                var oneChannel = _internalServerBasedMotionDetectionChannels[0];

                if (oneChannel != null)
                {
                    // No REID gate here: the first channel's fast-mode flag is used whether or not
                    // a module is assigned.
                    retVal.Value = new MotionDetectionMode(oneChannel.FastModeMotionDetection);
                }

                if (_internalServerBasedMotionDetectionChannels.Count > 1)
                {
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Channels are compared through their booleans against
                        // retVal.Value.FastMode, so no equality between MotionDetectionMode
                        // instances is relied on.
                        if (entry.FastModeMotionDetection != retVal.Value.FastMode)
                        {
                            // A mixed set falls back to a non-fast instance flagged undefined.
                            retVal.Value = new MotionDetectionMode(false);
                            retVal.IsUndefined = true;

                            // stop check loop if undefined
                            return retVal;
                        }
                    }
                }

                return retVal;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // set the value on each device
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Choosing either mode also forces UseIFramesOnly and CameraFPS 1000 on
                        // every channel. Enabled is not touched here.
                        entry.FastModeMotionDetection = value.Value.FastMode;
                        entry.UseIFramesOnly = true;
                        entry.CameraFPS = 1000;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // revert to original if multi config was cancelled
                    int cidIterator = 0;
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Revert restores only the fast-mode flag; UseIFramesOnly and CameraFPS
                        // keep what an earlier apply set.
                        entry.FastModeMotionDetection = _internalOriginalServerBasedMotionDetectionChannels[cidIterator].FastModeMotionDetection;

                        cidIterator++;
                    }
                }
            }
        }

        /// <summary>
        /// Plain per-channel filter flag with no REID gate and no effect on Enabled. The setter
        /// only copies the boolean.
        /// </summary>
        public MultiConfigEx<bool> ActivateGaussFilter
        {
            get
            {
                MultiConfigEx<bool> retVal = new MultiConfigEx<bool>(IsMultiConfig, true, false);

                if (_internalServerBasedMotionDetectionChannels == null || _internalServerBasedMotionDetectionChannels.Count < 1 || _internalServerBasedMotionDetectionChannels[0] == null)
                {
                    // A missing list or first channel gives false, available and defined, as with
                    // the other switches.
                    return retVal;
                }

                var oneChannel = _internalServerBasedMotionDetectionChannels[0];

                if (oneChannel != null)
                {
                    retVal.Value = oneChannel.ActivateGaussFilter;
                }

                if (_internalServerBasedMotionDetectionChannels.Count > 1)
                {
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // The first mismatch returns false marked undefined.
                        if (entry.ActivateGaussFilter != retVal.Value)
                        {
                            retVal.Value = false;
                            retVal.IsUndefined = true;

                            // stop check loop if undefined
                            return retVal;
                        }
                    }
                }

                return retVal;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // set the value on each device
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Written to every channel without touching any other channel setting.
                        entry.ActivateGaussFilter = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // revert to original if multi config was cancelled
                    int cidIterator = 0;
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Restored by position from the originals, so the two lists must line up
                        // index for index.
                        entry.ActivateGaussFilter = _internalOriginalServerBasedMotionDetectionChannels[cidIterator].ActivateGaussFilter;
                        cidIterator++;
                    }
                }
            }
        }

        #endregion Server-Based Motion Detection

        #region Server-Based Auto Reference Comparison

        /// <summary>
        /// Reference-image check switch, following the same REID gate, mismatch rule and Enabled
        /// recomputation as the tampering and motion switches.
        /// </summary>
        public MultiConfigEx<bool> EnablePerformAutoRefImageComparison
        {
            get
            {
                MultiConfigEx<bool> retVal = new MultiConfigEx<bool>(IsMultiConfig, true, false);

                if (_internalServerBasedMotionDetectionChannels == null || _internalServerBasedMotionDetectionChannels.Count < 1 || _internalServerBasedMotionDetectionChannels[0] == null)
                {
                    return retVal;
                }

                var oneChannel = _internalServerBasedMotionDetectionChannels[0];

                if (oneChannel != null)
                {
                    // Reads false for a first channel without a positive REID.
                    retVal.Value = (oneChannel.REID > 0 ? oneChannel.PerformAutomaticReferenceImageCheck : false);
                }

                if (_internalServerBasedMotionDetectionChannels.Count > 1)
                {
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // A multi-channel result becomes undefined as soon as any raw flag differs
                        // from the gated first value.
                        if (entry.PerformAutomaticReferenceImageCheck != retVal.Value)
                        {
                            retVal.Value = false;
                            retVal.IsUndefined = true;

                            // stop check loop if undefined
                            return retVal;
                        }
                    }
                }

                return retVal;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // set the value on each device
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Every channel gets the flag, and Enabled is recomputed from all three
                        // features below.
                        entry.PerformAutomaticReferenceImageCheck = value.Value;

                        // if any video analytics features are enabled, enable the VA Feature on device level
                        // this notation is a legacy setting, it might be removed in the future
                        if (entry.PerformAutomaticReferenceImageCheck || entry.PerformMotiondetection || entry.PerformTampering)
                        {
                            entry.Enabled = true;
                            entry.UseIFramesOnly = true;
                            // Enabling any feature forces these frame settings; disabling all
                            // three leaves them and only clears Enabled.
                            entry.CameraFPS = 1000;
                        }
                        else
                        {
                            entry.Enabled = false;
                        }
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // revert to original if multi config was cancelled
                    int cidIterator = 0;
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Revert takes the original flag by index.
                        entry.PerformAutomaticReferenceImageCheck = _internalOriginalServerBasedMotionDetectionChannels[cidIterator].PerformAutomaticReferenceImageCheck;

                        cidIterator++;

                        // if any video analytics features are enabled, enable the VA Feature on device level
                        // this notation is a legacy setting, it might be removed in the future
                        if (entry.PerformAutomaticReferenceImageCheck || entry.PerformMotiondetection || entry.PerformTampering)
                        {
                            // Enabled follows the restored flag together with the live values of
                            // the other two features.
                            entry.Enabled = true;
                        }
                        else
                        {
                            entry.Enabled = false;
                        }
                    }
                }
            }
        }

        #endregion Server-Based Auto Reference Comparison

        #region Server-Based Threshold

        /// <summary>
        /// Tampering threshold, offered within 1..100, with 8 shown when no channel supplies a
        /// value.
        /// </summary>
        public MultiConfigEx<int> ThresholdServerBasedTampering
        {
            get
            {
                MultiConfigEx<int> retVal = new MultiConfigEx<int>(IsMultiConfig, true, 8);
                retVal.MinValue = 1;
                retVal.MaxValue = 100;

                // Only Count is tested, so the list itself must be non-null. An empty list keeps
                // the default 8.
                if (_internalServerBasedMotionDetectionChannels.Count > 0 && _internalServerBasedMotionDetectionChannels[0] != null)
                {
                    retVal.Value = _internalServerBasedMotionDetectionChannels[0].ThresholdTamperingValueEx;
                }

                // The loop also runs for a single channel; it then compares that channel with its
                // own value and always matches.
                foreach (var entry in _internalServerBasedMotionDetectionChannels)
                {
                    if (entry.ThresholdTamperingValueEx != retVal.Value)
                    {
                        // Channels that differ report MinValue, 1, as a placeholder marked
                        // undefined.
                        retVal.Value = retVal.MinValue;
                        retVal.IsUndefined = true;

                        // stop check loop if undefined
                        return retVal;
                    }
                }

                return retVal;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // set the value on each device
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // The value is written as given; MinValue and MaxValue are only offered to
                        // the editor and are not enforced here.
                        entry.ThresholdTamperingValueEx = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int cidIterator = 0;
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Revert copies the original threshold by position.
                        entry.ThresholdTamperingValueEx = _internalOriginalServerBasedMotionDetectionChannels[cidIterator].ThresholdTamperingValueEx;
                        cidIterator++;
                    }
                }
            }
        }

        /// <summary>
        /// Reference-image threshold, shown in units 1000 times the stored
        /// VARefImageCompareProperties.Threshold and offered within 1000..100000.
        /// </summary>
        public MultiConfigEx<int> ThresholdAutoRefImageComparison
        {
            get
            {
                // The constructor's 10 stays only when there are no channels; any first channel
                // overwrites it with a scaled value.
                MultiConfigEx<int> retVal = new MultiConfigEx<int>(IsMultiConfig, true, 10);
                retVal.MinValue = 1000;
                retVal.MaxValue = 100000;

                if (_internalServerBasedMotionDetectionChannels.Count > 0 && _internalServerBasedMotionDetectionChannels[0] != null)
                {
                    // For example, a stored Threshold of 5 is shown as 5000.
                    retVal.Value = _internalServerBasedMotionDetectionChannels[0].VARefImageCompareProperties.Threshold * 1000;
                }

                foreach (var entry in _internalServerBasedMotionDetectionChannels)
                {
                    // Both sides are scaled by 1000, so this matches a comparison of the stored
                    // thresholds.
                    if (entry.VARefImageCompareProperties.Threshold * 1000 != retVal.Value)
                    {
                        // A mixed set shows MinValue, 1000, marked undefined.
                        retVal.Value = retVal.MinValue;
                        retVal.IsUndefined = true;

                        // stop check loop if undefined
                        return retVal;
                    }
                }

                return retVal;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // set the value on each device
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // value.Value / 1000 is integer division, so the shown value is truncated.
                        // For example, 5500 stores 5, which reads back as 5000, and anything below
                        // 1000 stores 0.
                        entry.VARefImageCompareProperties.Threshold = value.Value / 1000;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // revert to original if multi config was cancelled
                    int cidIterator = 0;
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Revert copies the stored, unscaled threshold directly, so no division is
                        // applied.
                        entry.VARefImageCompareProperties.Threshold = _internalOriginalServerBasedMotionDetectionChannels[cidIterator].VARefImageCompareProperties.Threshold;
                        cidIterator++;
                    }
                }
            }
        }

        #endregion Server-Based Threshold

        #region Server-Based Schedule

        /// <summary>
        /// Daily run time of the reference-image comparison. Index 0 is read while the wrapper is
        /// built, before any check, so at least one channel is required.
        /// </summary>
        public MultiConfigEx<DateTime> ExecutionTimePointDaily
        {
            get
            {
                MultiConfigEx<DateTime> retVal = new MultiConfigEx<DateTime>(IsMultiConfig,
                                                                             true,
                                                                             _internalServerBasedMotionDetectionChannels[0].VARefImageCompareProperties.ExecutionTimePointDaily);
                // MinValue doubles as the placeholder written when channels differ.
                retVal.MinValue = DateTime.MinValue;
                retVal.MaxValue = DateTime.MinValue;

                foreach (var entry in _internalServerBasedMotionDetectionChannels)
                {
                    // The whole DateTime is compared, date part included, so equal times of day on
                    // different dates count as different.
                    if (entry.VARefImageCompareProperties.ExecutionTimePointDaily != retVal.Value)
                    {
                        // Channels that differ show DateTime.MinValue marked undefined.
                        retVal.Value = retVal.MinValue;
                        retVal.IsUndefined = true;

                        // stop check loop if undefined
                        return retVal;
                    }
                }
                return retVal;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // set the value on each device
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // The same DateTime is written into each channel's compare properties.
                        entry.VARefImageCompareProperties.ExecutionTimePointDaily = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int cidIterator = 0;
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Revert restores each channel's own daily time by position.
                        entry.VARefImageCompareProperties.ExecutionTimePointDaily = _internalOriginalServerBasedMotionDetectionChannels[cidIterator].VARefImageCompareProperties.ExecutionTimePointDaily;
                        cidIterator++;
                    }
                }
            }
        }

        /// <summary>
        /// Weekly run time, following the same rules as the daily one: index 0 is read up front,
        /// the full DateTime is compared, and DateTime.MinValue marks a mixed set.
        /// </summary>
        public MultiConfigEx<DateTime> ExecutionTimePointWeekly
        {
            get
            {
                MultiConfigEx<DateTime> retVal = new MultiConfigEx<DateTime>(IsMultiConfig,
                                                                             true,
                                                                             _internalServerBasedMotionDetectionChannels[0].VARefImageCompareProperties.ExecutionTimePointWeekly);
                retVal.MinValue = DateTime.MinValue;
                retVal.MaxValue = DateTime.MinValue;

                foreach (var entry in _internalServerBasedMotionDetectionChannels)
                {
                    // The first differing channel ends the scan.
                    if (entry.VARefImageCompareProperties.ExecutionTimePointWeekly != retVal.Value)
                    {
                        retVal.Value = retVal.MinValue;
                        retVal.IsUndefined = true;

                        // stop check loop if undefined
                        return retVal;
                    }
                }
                return retVal;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // set the value on each device
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Written to every channel unchanged.
                        entry.VARefImageCompareProperties.ExecutionTimePointWeekly = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int cidIterator = 0;
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Restored by index from the originals list.
                        entry.VARefImageCompareProperties.ExecutionTimePointWeekly = _internalOriginalServerBasedMotionDetectionChannels[cidIterator].VARefImageCompareProperties.ExecutionTimePointWeekly;
                        cidIterator++;
                    }
                }
            }
        }

        /// <summary>
        /// Execution mode of the reference-image comparison. Channel 0 is read up front, so the
        /// list must hold at least one channel. No range is set, as the value is an enum.
        /// </summary>
        public MultiConfigEx<ExecuteModeEnum> ExecutionMode
        {
            get
            {
                MultiConfigEx<ExecuteModeEnum> retVal = new MultiConfigEx<ExecuteModeEnum>(IsMultiConfig,
                                                                                           true,
                                                                                           _internalServerBasedMotionDetectionChannels[0].VARefImageCompareProperties.ExecutionMode);

                foreach (var entry in _internalServerBasedMotionDetectionChannels)
                {
                    if (entry.VARefImageCompareProperties.ExecutionMode != retVal.Value)
                    {
                        // A mixed set reports Hourly, flagged undefined, as its placeholder.
                        retVal.Value = ExecuteModeEnum.Hourly;
                        retVal.IsUndefined = true;

                        // stop check loop if undefined
                        return retVal;
                    }
                }
                return retVal;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // set the value on each device
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Every channel gets the chosen mode.
                        entry.VARefImageCompareProperties.ExecutionMode = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int cidIterator = 0;
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Revert copies each original mode by position.
                        entry.VARefImageCompareProperties.ExecutionMode = _internalOriginalServerBasedMotionDetectionChannels[cidIterator].VARefImageCompareProperties.ExecutionMode;
                        cidIterator++;
                    }
                }
            }
        }

        /// <summary>
        /// Execution interval, offered within 0..168. Channel 0 is read up front, so at least one
        /// channel is required.
        /// </summary>
        public MultiConfigEx<long> ExecutionIntervalMinutes
        {
            get
            {
                MultiConfigEx<long> retVal = new MultiConfigEx<long>(IsMultiConfig,
                                                                     true,
                                                                     _internalServerBasedMotionDetectionChannels[0].VARefImageCompareProperties.ExecutionIntervalMinutes);
                retVal.MinValue = 0;
                retVal.MaxValue = 168;

                // Unlike the schedule times and the mode, the comparison loop runs only when there
                // is more than one channel.
                if (_internalServerBasedMotionDetectionChannels.Count > 1)
                {
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        if (entry.VARefImageCompareProperties.ExecutionIntervalMinutes != retVal.Value)
                        {
                            // Channels that differ show MinValue, 0, marked undefined.
                            retVal.Value = retVal.MinValue;
                            retVal.IsUndefined = true;

                            // stop check loop if undefined
                            return retVal;
                        }
                    }
                }
                return retVal;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // set the value on each device
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Written as given; the 0..168 range is not enforced here.
                        entry.VARefImageCompareProperties.ExecutionIntervalMinutes = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int cidIterator = 0;
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Revert restores each channel's interval by index.
                        entry.VARefImageCompareProperties.ExecutionIntervalMinutes = _internalOriginalServerBasedMotionDetectionChannels[cidIterator].VARefImageCompareProperties.ExecutionIntervalMinutes;
                        cidIterator++;
                    }
                }
            }
        }

        /// <summary>
        /// Weekday set on which the reference-image comparison runs. The first channel's
        /// WeekDayList is the candidate value, read without a check, so at least one channel is
        /// required.
        /// </summary>
        public MultiConfigEx<VaWeekDays> ExecutionDayList
        {
            get
            {
                MultiConfigEx<VaWeekDays> retVal = new MultiConfigEx<VaWeekDays>(IsMultiConfig,
                                                                                 true, _internalServerBasedMotionDetectionChannels[0].VARefImageCompareProperties.WeekDayList);

                foreach (var entry in _internalServerBasedMotionDetectionChannels)
                {
                    // Each channel's set, the first one's included, is compared with the candidate
                    // through IsEqual.
                    if (!(entry.VARefImageCompareProperties.WeekDayList.IsEqual(retVal.Value)))
                    {
                        // A separate day set is cleared here, so the first channel's stored days
                        // stay as they are when channels differ.
                        retVal.Value = new VaWeekDays();
                        retVal.Value.SetAllValues(false);

                        retVal.IsUndefined = true;

                        // stop check loop if undefined
                        return retVal;
                    }
                }

                return retVal;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // set the value on each device
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // The channel's WeekDayList property is never reassigned; its contents are
                        // filled from value.Value through CopyValuesFrom.
                        entry.VARefImageCompareProperties.WeekDayList.CopyValuesFrom(value.Value);
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int cidIterator = 0;
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // On revert the original's days are copied into the channel's own set,
                        // so later edits to this set do not change the stored original.
                        entry.VARefImageCompareProperties.WeekDayList.CopyValuesFrom(_internalOriginalServerBasedMotionDetectionChannels[cidIterator].VARefImageCompareProperties.WeekDayList);
                        cidIterator++;
                    }
                }
            }
        }

        #endregion Server-Based Schedule

        #region Module Selection

        /// <summary>
        /// Reports whether any channel currently has Enabled set, which the three feature setters
        /// maintain. It returns on the first hit, gives false for an empty list, and needs a
        /// non-null list.
        /// </summary>
        public bool IsAnyServerBasedMotionDetectionEnabled
        {
            get
            {
                foreach (var entry in _internalServerBasedMotionDetectionChannels)
                {
                    if (entry.Enabled)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Picks the video analysis module entity referenced by each channel's REID. The getter
        /// also builds the list of modules the editor may offer.
        /// </summary>
        public MultiConfigEx<LightweightEntity> ServerBasedMotionDetectionSelectedModule
        {
            get
            {
                // With no channels, oneChannel stays null and the selected entity stays null.
                VideoAnalysisMotionDetectionChannel oneChannel = null;
                if (_internalServerBasedMotionDetectionChannels.Count > 0)
                {
                    oneChannel = _internalServerBasedMotionDetectionChannels[0];
                }

                LightweightEntity selectedEntity = null;

                if (oneChannel != null)
                {
                    // The first channel's REID is resolved to a lightweight entity through the
                    // config-mode entity agent.
                    selectedEntity = ConfigModeEntityAgent.GetLightweightEntity(oneChannel.REID);
                }

                MultiConfigEx<LightweightEntity> retVal = new MultiConfigEx<LightweightEntity>(IsMultiConfig, true, selectedEntity);
                // SupportedValues is created empty before the branch test, so an unavailable
                // result still carries an empty list rather than null.
                retVal.SupportedValues = new List<LightweightEntity>();
                // A SingleBranchID of -1 makes the setting unavailable. This early return also
                // skips the consistency check below, so mixed REIDs are not flagged then.
                if (SingleBranchID == -1)
                {
                    retVal.IsAvailable = false;
                    return retVal;
                }

                // Modules are searched in the branch and the branches below it first.
                List<LightweightEntity> modules = ConfigModeEntityAgent.GetLightweightEntitiesByTypeInBranchAndBelow(EntityType.VideoAnalysisModule, SingleBranchID);
                if (modules != null)
                {
                    // Only an empty, non-null result triggers the fallback to branch 0. A null
                    // result is logged below and leaves the offered list empty.
                    if (modules.Count <= 0)
                    {
                        modules = ConfigModeEntityAgent.GetLightweightEntitiesByTypeInBranch(EntityType.VideoAnalysisModule, 0);

                        // A null from the branch-0 lookup is logged, and modules stays null, so
                        // nothing is offered.
                        if (modules == null)
                        {
                            Log.Error("ServerBasedMotionDetectionSelectedModule", "Failed to retrieve any runtimes from server");
                        }
                    }
                }
                else
                {
                    Log.Error("ServerBasedMotionDetectionSelectedModule", "Failed to retrieve the runtimes from server");
                }

                // The SupportedValues null test always passes, since the list was created above;
                // only the module result decides whether anything is added.
                if (modules != null && modules.Count > 0 && retVal.SupportedValues != null)
                {
                    retVal.SupportedValues.AddRange(modules);
                }

                // If the first channel's entity is null, either because there are no channels or
                // the lookup gave null, the check is skipped and the result is never marked
                // undefined.
                if (retVal.Value != null)
                {
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Channels are compared by REID against the entity ID. For example, REIDs
                        // 4, 4, 7 with entity ID 4 turn undefined at the third channel.
                        if (entry.REID != retVal.Value.ID)
                        {
                            retVal.Value = null;
                            retVal.IsUndefined = true;

                            // stop check loop if undefined
                            return retVal;
                        }
                    }
                }
                return retVal;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // set the value on each device
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Value must be non-null here, since its ID is read. The new REID also
                        // changes the REID > 0 gate in the tampering, motion and reference-image
                        // getters.
                        entry.REID = value.Value.ID;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // revert to original if multi config was cancelled
                    int cidIterator = 0;
                    foreach (var entry in _internalServerBasedMotionDetectionChannels)
                    {
                        // Revert restores each channel's original module reference by position.
                        entry.REID = _internalOriginalServerBasedMotionDetectionChannels[cidIterator].REID;
                        cidIterator++;
                    }
                }
            }
        }

        #endregion Module Selection

        #endregion Server Based Motion & Tampering Detection
    }
}
