/*
 * Builds merged, multi-device views of three kinds of settings on the selected video sources:
 * hardware motion-detection inputs, generic event triggers and privacy masks. Each getter takes
 * the first source's value as the reference and compares every source against it. Disagreement is
 * marked either with sentinel values plus a changeDetected flag, or with IsUndefined. Each setter
 * writes an edited wrapper back to every underlying entity or mask, but only when the wrapper is
 * available, defined and flagged ChangeOnMultiConfig. The privacy-mask properties share
 * PrivacyMaskCache, indexed in step with VideoSources, and all edit one PrivacyMaskMode flag set,
 * so several setters rebuild the mode from other bits and two of them read EnableScramblingMode
 * while writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI
{
    public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, MultiVideoSourceConfiguration
    {
        #region MotionDetection

        /// <summary>
        /// One wrapped item per hardware motion input number that is present on every selected
        /// source; the getter rebuilds the list on each call from the current child entities.
        /// </summary>
        public List<MultiConfigEx<MultiHWMotionDetectionItem>> MultiMotionDetectionItems
        {
            get
            {
                List<MultiConfigEx<MultiHWMotionDetectionItem>> retval = new List<MultiConfigEx<MultiHWMotionDetectionItem>>();
                // All HWMotion detection inputs. We'll build one list of HWMotionDetectionItems per VideoSource
                List<Tuple<HeavyweightEntity, List<HWMotionDetectionInput>>> allHWMotionDetectionInputs = new List<Tuple<HeavyweightEntity, List<HWMotionDetectionInput>>>();

                // original list of all available inputs. Needed for detecting changes
                List<Tuple<HeavyweightEntity, List<HWMotionDetectionInput>>> allOrgHWMotionDetectionInputs = new List<Tuple<HeavyweightEntity, List<HWMotionDetectionInput>>>();

                // highest used input number
                int maxAvailableHWMotionInput = 0;

                // Position in VideoSources, used to pick the stream config at the same position;
                // GetSelectedStreams() must return at least as many entries as there are video
                // sources, in the same order.
                int videoIndex = 0;

                //Fill AllHWMotionDetectionInputs
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // get corresponding config
                    int noOfAvailableInputs = BaseProfileStandard.GetSelectedStreams()[videoIndex].NoOfHWMDInputs;

                    // Inputs are taken in child order, so which ones count depends on the order of
                    // videoSource.Children, not on their input numbers.
                    List<HWMotionDetectionInput> videoSourceHWMotionInputs = new List<HWMotionDetectionInput>();

                    // only use as much elements as needed by the configuration
                    foreach (HeavyweightEntity element in videoSource.Children)
                    {
                        HWMotionDetectionInput entity = element as HWMotionDetectionInput;
                        if (entity != null)
                        {
                            videoSourceHWMotionInputs.Add(entity);
                            // The limit is checked after adding, so a config allowing zero inputs
                            // still keeps the first input found; with a limit of 2, only the first
                            // two inputs among the children are kept.
                            if (videoSourceHWMotionInputs.Count >= noOfAvailableInputs)
                            {
                                break;
                            }
                        }
                    }

                    // A source without any motion input still gets an empty entry, which later
                    // makes every input number fail the all-sources test, so no items are
                    // produced.
                    allHWMotionDetectionInputs.Add(
                        new Tuple<HeavyweightEntity, List<HWMotionDetectionInput>>(videoSource, videoSourceHWMotionInputs)
                    );

                    videoIndex++;
                }

                if(MultiMotionDetectionItemsOriginal == null) //Fill OriginalList only once
                {
                    //Fill allOrgHWMotionDetectionInputs
                    foreach (VideoSourceEntity origVideoSource in OriginalVideoSources)
                    {
                        List<HWMotionDetectionInput> origVideoSourceHwMotionInputs = new List<HWMotionDetectionInput>();

                        foreach (HeavyweightEntity element in origVideoSource.Children)
                        {
                            HWMotionDetectionInput entity = element as HWMotionDetectionInput;
                            if (entity != null)
                            {
                                origVideoSourceHwMotionInputs.Add(entity);
                            }
                        }
                        allOrgHWMotionDetectionInputs.Add(
                            new Tuple<HeavyweightEntity, List<HWMotionDetectionInput>>(origVideoSource, origVideoSourceHwMotionInputs)
                            );
                    }
                }

                //Determine the highest available Input Number
                foreach (Tuple<HeavyweightEntity, List<HWMotionDetectionInput>> video in allHWMotionDetectionInputs)
                {
                    // Because the maximum starts at 0, number 0 is always tried below even when no
                    // input exists, and negative input numbers are never tried.
                    foreach (HWMotionDetectionInput input in video.Item2)
                    {
                        if(input.InputNumber > maxAvailableHWMotionInput)
                        {
                            maxAvailableHWMotionInput = input.InputNumber;
                        }
                    }
                }

                // Each number from 0 up to the highest is tested, and a number yields an item only
                // if every source has an input with it. Example: source A holds 1, 2, 3 and source
                // B holds 1, 3, so the maximum is 3, numbers 0 and 2 are skipped and items are
                // made for 1 and 3.
                for (int currentInput = 0; currentInput <= maxAvailableHWMotionInput; currentInput++)
                {
                    bool foundInputOnAllSources = true;
                    
                    foreach (Tuple<HeavyweightEntity, List<HWMotionDetectionInput>> video in allHWMotionDetectionInputs)
                    {
                        // Find returns the first match, so if a source has two inputs with the
                        // same number only the first one is grouped.
                        if(video.Item2.Find(e => e.InputNumber == currentInput) == null)
                        {
                            foundInputOnAllSources = false;
                            break;
                        }
                    }

                    if(foundInputOnAllSources)
                    {
                        // found input on all sources
                        List<HWMotionDetectionInput> entities = new List<HWMotionDetectionInput>();
                        foreach (Tuple<HeavyweightEntity, List<HWMotionDetectionInput>> video in allHWMotionDetectionInputs)
                        {
                            // The entities list follows the order of VideoSources, one entry per
                            // source.
                            HWMotionDetectionInput input = video.Item2.Find(e => e.InputNumber == currentInput);
                            entities.Add(input);
                        }

                        // Original Entity needed for DetectChanges
                        HWMotionDetectionInput origEntity = allHWMotionDetectionInputs[0].Item2.Find( e => e.InputNumber == currentInput );



                        // The item starts with the first source's values; the comparison loop
                        // below overwrites a field with a sentinel when any source differs.
                        MultiHWMotionDetectionItem mcItem = new MultiHWMotionDetectionItem();
                        mcItem.HWMotionDetectionInputEntities = entities;
                        mcItem.InputNumber = origEntity.InputNumber;
                        mcItem.Enabled = origEntity.Enabled;
                        mcItem.Name = origEntity.Name;
                        // DeadTime is shown divided by 1000, and the setter multiplies it back by
                        // 1000 when writing.
                        mcItem.DeadTime = origEntity.DeadTime / 1000;

                        // Failures while reading the ONVIF event definitions are logged and
                        // swallowed, so the item is still returned, just without the remaining
                        // ONVIF data.
                        try
                        {
                            var onvifEventList = new List<string>();
                            // Only the first device definition supplies the event types offered
                            // for all sources. For the one device type tested inside the loop,
                            // event types whose lowercased name contains "input" are left out.
                            foreach (OnvifEventDefinition onvifEvent in DeviceDefinitions[0].SupportedOnvifEvents)
                            {
                                // workaround until BL07 1595 is fixed, remove input events for neutron
                                if (!(((long)DeviceDefinitions[0].Type == 0x315E0 && onvifEvent.EventType.ToLower().Contains("input"))))
                                {
                                    onvifEventList.Add(onvifEvent.EventType);
                                }
                            }
                            // The list is sorted before being added, so the offered types appear
                            // in string order.
                            onvifEventList.Sort();
                            mcItem.OnvifTypes.AddRange(onvifEventList);
                            // The first source's event type is preselected only when it is
                            // non-empty and one of the offered types; otherwise SelectedOnvifType
                            // keeps its initial value.
                            if(origEntity.OnvifEventType != null &&
                                origEntity.OnvifEventType.Length > 0 &&
                                mcItem.OnvifTypes.Count > 0 &&
                                mcItem.OnvifTypes.Contains(origEntity.OnvifEventType))
                            {
                                mcItem.SelectedOnvifType = origEntity.OnvifEventType;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("MultiMotionDetectionItems.get", "Exception: " + ex);
                        }

                        // changeDetected becomes true if any field differs between sources. The
                        // loop includes the first source, which matches the reference; once a
                        // field holds its sentinel it keeps comparing against the sentinel, so the
                        // flag stays set.
                        bool changeDetected = false;
                        foreach (var video in allHWMotionDetectionInputs)
                        {
                            HWMotionDetectionInput input = video.Item2.Find(e => e.InputNumber == currentInput);
                            if(mcItem.InputNumber != input.InputNumber)
                            {
                                mcItem.InputNumber = -1;
                                changeDetected = true;
                            }
                            // For Enabled the sentinel is false, which looks the same as a real
                            // disabled value; only changeDetected tells the two apart.
                            if(mcItem.Enabled != input.Enabled)
                            {
                                mcItem.Enabled = false;
                                changeDetected = true;
                            }
                            if(mcItem.Name != input.Name)
                            {
                                mcItem.Name = string.Empty;
                                changeDetected = true;
                            }
                            // Example: dead times of 5000 and 3000 give 5 and 3, which differ, so
                            // DeadTime becomes -1.
                            if(mcItem.DeadTime != input.DeadTime/1000)
                            {
                                mcItem.DeadTime = -1;
                                changeDetected = true;
                            }
                            if(mcItem.SelectedOnvifType != input.OnvifEventType)
                            {
                                mcItem.SelectedOnvifType = null;
                                changeDetected = true;
                            }
                        }

                        // The changeDetected flag is passed into the wrapper alongside the merged
                        // item.
                        retval.Add(new MultiConfigEx<MultiHWMotionDetectionItem>(IsMultiConfig, true, mcItem, changeDetected ));
                    }
                }

                // sort by inputNumber
                retval.Sort(
                    (lhs, rhs) =>
                    {
                        // Items are ordered by ascending input number.
                        return lhs.Value.InputNumber.CompareTo(rhs.Value.InputNumber);
                    });

                // Only the list from the first call is stored as the original; later calls return
                // fresh lists and leave it unchanged.
                if(MultiMotionDetectionItemsOriginal == null)
                {
                    MultiMotionDetectionItemsOriginal = retval;
                }
                return retval;
            }

            // Writes each edited item back to all entities it groups; items not flagged
            // ChangeOnMultiConfig or not available leave their entities untouched.
            set
            {
                foreach (MultiConfigEx<MultiHWMotionDetectionItem> mcItem in value)
                {
                    if (mcItem.ChangeOnMultiConfig && mcItem.IsAvailable == true)
                    {
                        foreach (var hwMotionInput in mcItem.Value.HWMotionDetectionInputEntities)
                        {
                            // InputNumber is cast to int before it is stored on the entity.
                            hwMotionInput.InputNumber = (int)mcItem.Value.InputNumber;
                            hwMotionInput.Enabled = mcItem.Value.Enabled;
                            hwMotionInput.Name = mcItem.Value.Name;
                            // Multiplying by 1000 reverses the division done in the getter.
                            hwMotionInput.DeadTime = mcItem.Value.DeadTime * 1000;
                            // OnvifEventType receives SelectedOnvifType as is, including null.
                            hwMotionInput.OnvifEventType = mcItem.Value.SelectedOnvifType;
                        } 
                    }

                } // end of foreach loop
            }
        }
        #endregion

        #region GenericEventTrigger

        /// <summary>
        /// One wrapped item per generic event type present on every selected source, built again on
        /// each get; unlike the motion items, no original copy is kept.
        /// </summary>
        public List<MultiConfigEx<MultiGenericEventTriggerItem>> MultiGenericTriggerItems
        {
            get
            {
                List<MultiConfigEx<MultiGenericEventTriggerItem>> retval = new List<MultiConfigEx<MultiGenericEventTriggerItem>>();
                // All GenericTriggers. We'll build one list of MultiGenericTriggerItems per VideoSource
                List<Tuple<HeavyweightEntity, List<GenericEventTriggerInput>>> allGenericTriggerInputs = new List<Tuple<HeavyweightEntity, List<GenericEventTriggerInput>>>();


                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    List<GenericEventTriggerInput> videoSouceGenericEvents = new List<GenericEventTriggerInput>();

                    // All GenericEventTriggerInput children are collected with no count limit,
                    // then sorted by GenericEventType using String.Compare.
                    foreach (HeavyweightEntity element in videoSource.Children)
                    {
                        GenericEventTriggerInput entity = element as GenericEventTriggerInput;
                        if (entity != null)
                        {
                            videoSouceGenericEvents.Add(entity);
                        }
                    }
                    // sort
                    videoSouceGenericEvents.Sort((e1, e2) => String.Compare(e1.GenericEventType, e2.GenericEventType));

                    // Each source keeps its own sorted list; only the first source's order decides
                    // the order of the resulting items.
                    allGenericTriggerInputs.Add(
                        new Tuple<HeavyweightEntity, List<GenericEventTriggerInput>>(videoSource, videoSouceGenericEvents)
                        );
                }
                // compute intersection of all input signals. 
                //This ensures that only suggested input signals are available for all selected devices
                List<GenericEventTriggerInput> commonGenericTriggerInputSignals = new List<GenericEventTriggerInput>();
                // The first source's triggers drive the intersection. A type present there but
                // missing on any other source is dropped. A type listed twice on the first source
                // produces two items, both grouping the first matching trigger of each source.
                foreach (GenericEventTriggerInput genericEventTriggerInputEntity in allGenericTriggerInputs[0].Item2)
                {
                    bool foundSignalOnAllSources = true;

                    foreach (var input in allGenericTriggerInputs)
                    {
                        // Trigger types are matched with ==, an ordinal, case-sensitive string
                        // comparison, unlike the culture-aware sort above.
                        if (input.Item2.Find(e => e.GenericEventType == genericEventTriggerInputEntity.GenericEventType) == null)
                        {
                            foundSignalOnAllSources = false;
                            break;
                        }
                    }

                    if (foundSignalOnAllSources == true)
                    {
                        List<GenericEventTriggerInput> entities = new List<GenericEventTriggerInput>();
                        foreach (var input in allGenericTriggerInputs)
                        {
                            GenericEventTriggerInput item = input.Item2.Find(e => e.GenericEventType == genericEventTriggerInputEntity.GenericEventType);
                            entities.Add(item);
                        }

                        // The record starts from the first source's values, and the loop below
                        // replaces any field that differs on some source with a sentinel.
                        MultiGenericEventTriggerItem record = new MultiGenericEventTriggerItem();
                        record.GenericEventTriggerEntity = entities;
                        record.Enabled = genericEventTriggerInputEntity.Enabled;
                        record.RecordOnMotion = genericEventTriggerInputEntity.RecordOnMotion;
                        record.Name = genericEventTriggerInputEntity.Name;
                        record.DeadTime = genericEventTriggerInputEntity.DeadTime / 1000;
                        // GenericTriggerType and SourceNumber come from the first source only and
                        // are not compared across sources.
                        record.GenericTriggerType = genericEventTriggerInputEntity.GenericEventType;
                        record.SourceNumber = genericEventTriggerInputEntity.SourceNumber;

                        // Example: names "Door" and "Gate" leave Name empty and set
                        // changeDetected, while Enabled values that match stay as they are.
                        bool changeDetected = false;
                        foreach (var input in allGenericTriggerInputs)
                        {
                            GenericEventTriggerInput item = input.Item2.Find(e => e.GenericEventType == genericEventTriggerInputEntity.GenericEventType);

                            // For Enabled and RecordOnMotion the sentinel is false; for Name it is
                            // empty and for DeadTime it is -1.
                            if (record.Enabled != item.Enabled)
                            {
                                record.Enabled = false;
                                changeDetected = true;
                            }
                            if (record.RecordOnMotion != item.RecordOnMotion)
                            {
                                record.RecordOnMotion = false;
                                changeDetected = true;
                            }
                            if (record.Name != item.Name)
                            {
                                record.Name = string.Empty;
                                changeDetected = true;
                            }
                            if (record.DeadTime != item.DeadTime / 1000)
                            {
                                record.DeadTime = -1;
                                changeDetected = true;
                            }
                        }
                        // Items keep the order of the first source's sorted list; no further sort
                        // is applied.
                        retval.Add(new MultiConfigEx<MultiGenericEventTriggerItem>(IsMultiConfig, true, record, changeDetected));
                    }
                }
                return retval;
            }
            // Pushes each available, ChangeOnMultiConfig-flagged record onto all grouped triggers,
            // writing a field only when the entity's value differs.
            set
            {
                foreach (MultiConfigEx<MultiGenericEventTriggerItem> mcItem in value)
                {
                    if (mcItem.ChangeOnMultiConfig && mcItem.IsAvailable == true)
                    {
                        // Switching RecordOnMotion on for a disabled trigger also enables it. The
                        // shared Enabled value is set to true before the loop, so the Enabled copy
                        // below enables every source, the earlier ones too.
                        if (mcItem.Value.RecordOnMotion && mcItem.Value.GenericEventTriggerEntity.Exists(e => !e.Enabled && e.RecordOnMotion != mcItem.Value.RecordOnMotion))
                        {
                            mcItem.Value.Enabled = true;
                        }
                        foreach (var genericTriggerInput in mcItem.Value.GenericEventTriggerEntity)
                        {
                            // RecordOnMotion is handled first so that a disabled trigger switched
                            // to recording is enabled before the Enabled copy below runs.
                            if (genericTriggerInput.RecordOnMotion != mcItem.Value.RecordOnMotion)
                            {
                                if(!genericTriggerInput.Enabled && mcItem.Value.RecordOnMotion == true)
                                {
                                    mcItem.Value.Enabled = true;
                                    genericTriggerInput.Enabled = true;
                                }
                                genericTriggerInput.RecordOnMotion = mcItem.Value.RecordOnMotion;
                            }
                            if (genericTriggerInput.Enabled != mcItem.Value.Enabled)
                            {
                                genericTriggerInput.Enabled = mcItem.Value.Enabled;
                            }
                            if (genericTriggerInput.Name != mcItem.Value.Name)
                            {
                                genericTriggerInput.Name = mcItem.Value.Name;
                            }
                            // The stored dead time is the displayed value times 1000; it is
                            // compared first, so entities that already hold that value are not
                            // written.
                            if (genericTriggerInput.DeadTime != (mcItem.Value.DeadTime * 1000))
                            {
                                genericTriggerInput.DeadTime = mcItem.Value.DeadTime * 1000;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region PrivacyMasking

        // currently we assume the multiconfiguration process only allows access to privacy masks if only a single VS is selected

        // the reference image to be displayed. it can be empty (= null), an image retrieved from the VS or a new image provided by the user
        public MultiConfigEx<ImageSource> PrivacyMaskingOfficeModeReferenceImage
        {
            // Only a single selected source gets a usable image. With zero or several sources the
            // wrapper built on the next line stays unavailable with a null value.
            get
            {
                MultiConfigEx<ImageSource> CurrentMask = new MultiConfigEx<ImageSource>(IsMultiConfig, false, null);
                if (VideoSources.Count == 1)
                {
                    // Stored bytes are decoded only if the first cached mask exists and holds at
                    // least one byte; otherwise the else branch reports an available wrapper with
                    // no image.
                    if (PrivacyMaskCache[0] != null && PrivacyMaskCache[0].ReferenceImage != null && PrivacyMaskCache[0].ReferenceImage.Length > 0)
                    {
                        Stream mem = new MemoryStream(PrivacyMaskCache[0].ReferenceImage);
                        if (mem != null)
                        {
                            // The bytes are read as JPEG; data the decoder cannot parse raises an
                            // exception from the decoder or the frame access, and none is caught
                            // here.
                            JpegBitmapDecoder decoder = new JpegBitmapDecoder(mem, BitmapCreateOptions.None, BitmapCacheOption.Default);
                            CurrentMask.IsAvailable = true;
                            var image = decoder.Frames[0];
                            if (image != null)
                            {
                                // Freezing makes the frame immutable, so WPF lets it be shared and
                                // used from other threads.
                                image.Freeze();
                                CurrentMask.Value = image;
                            }
                        }
                    }
                    else
                    {
                        CurrentMask.IsAvailable = true;
                        CurrentMask.Value = null;
                    }

                }
                return CurrentMask;
            }
            // Stores a new reference image on the first cached mask, or on a newly created mask
            // when none is cached.
            set
            {
                // The image is written only when the wrapper is available, defined and flagged as
                // changed; otherwise the mask stays as it is.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // Only the first cached mask is touched, matching the single-source case the
                    // getter serves.
                    VsPrivacyMask mask = PrivacyMaskCache[0];
                    byte[] imageData = null;

                    // Any value that is not a BitmapSource, including null, leaves imageData null,
                    // which then clears the stored reference image.
                    if (value.Value is BitmapSource)
                    {
                        BitmapSource currentSource = value.Value as BitmapSource;
                        JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(currentSource));
                        // 100 is the JPEG encoder's highest quality setting, which keeps loss from
                        // recompressing the image low.
                        encoder.QualityLevel = 100;
                        using (var memstream = new MemoryStream())
                        {
                            encoder.Save(memstream);
                            imageData = memstream.ToArray();
                            memstream.Close();
                        }
                    }
                    if (mask != null)
                    {
                        // change local copy of mask
                        mask.ReferenceImage = imageData;
                    }
                    else
                    {
                        // The new mask is added to VideoSources[0].PrivacyMasks directly and
                        // receives only the reference image; its other properties keep their
                        // defaults.
                        VsPrivacyMask newPrivacyMask = new VsPrivacyMask();
                        newPrivacyMask.ReferenceImage = imageData;
                        VideoSources[0].PrivacyMasks.Add(newPrivacyMask);
                    }
                }
            }
        }

        /// <summary>
        /// Combined enable flag across all sources; a source without a cached mask counts as
        /// disabled.
        /// </summary>
        public MultiConfigEx<bool> EnablePrivacyMasking
        {
            get
            {
                // The first source's flag is the reference. PrivacyMaskCache must hold at least
                // one entry, and at least as many as VideoSources, since both are indexed
                // directly.
                VsPrivacyMask mask = PrivacyMaskCache[0];
                bool firstBool = false;
                if(mask != null)
                {
                    firstBool = mask.Enabled;
                }
                MultiConfigEx<bool> CurrentMask = new MultiConfigEx<bool>(IsMultiConfig, true, firstBool);
                for (int i = 0; i < VideoSources.Count; i++)
                {
                    VsPrivacyMask currMask = PrivacyMaskCache[i];
                    bool boolValue = false;
                    if(currMask != null)
                    {
                        boolValue = currMask.Enabled;
                    }
                    // On the first disagreement the result is reported as undefined with Value
                    // false, and the loop stops. Example: true and false, or true and a missing
                    // mask, give undefined; false and a missing mask give a defined false.
                    if (boolValue != CurrentMask.Value)
                    {
                        CurrentMask.Value = false;
                        CurrentMask.IsUndefined = true;
                        return CurrentMask;
                    }
                }
                return CurrentMask;
            }
            // Sets Enabled on every cached mask; sources without a mask are skipped, and no mask
            // is created for them.
            set
            {
                foreach (VsPrivacyMask mask in PrivacyMaskCache)
                {
                    // The wrapper flags are checked for each mask, so an unavailable, undefined or
                    // unchanged value writes nothing.
                    if (mask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        mask.Enabled = value.Value;
                    }
                }
            }
        }

        /// <summary>
        /// True when the first source's mode has the BlackenStaticObjects bit and every other
        /// source agrees.
        /// </summary>
        public MultiConfigEx<bool> EnableStaticObjectsMode
        {
            get
            {
                // A missing first mask gives a reference of false.
                VsPrivacyMask mask = PrivacyMaskCache[0];
                MultiConfigEx<bool> CurrentMask = new MultiConfigEx<bool>(IsMultiConfig, true, false);
                if (mask != null && (mask.Mode & PrivacyMaskMode.BlackenStaticObjects) == PrivacyMaskMode.BlackenStaticObjects)
                {
                    CurrentMask.Value = true;
                }
                // Sources are compared on the BlackenStaticObjects bit; a missing mask counts as
                // the bit being clear.
                for (int i = 0; i < VideoSources.Count; i++ )
                {
                    VsPrivacyMask currMask = PrivacyMaskCache[i];
                    if (currMask != null)
                    {
                        bool blackenStaticObjectSet = false;
                        if ((currMask.Mode & PrivacyMaskMode.BlackenStaticObjects) == PrivacyMaskMode.BlackenStaticObjects)
                        {
                            blackenStaticObjectSet = true;
                        }

                        if (blackenStaticObjectSet != CurrentMask.Value)
                        {
                            CurrentMask.Value = false;
                            CurrentMask.IsUndefined = true;
                            return CurrentMask;
                        }
                    }
                    else
                    {
                        // Example: a first source with the bit and a second without a mask gives
                        // undefined; if the first lacks the bit, a missing mask agrees with it.
                        if (CurrentMask.Value == true)
                        {
                            CurrentMask.Value = false;
                            CurrentMask.IsUndefined = true;
                            return CurrentMask;
                        }
                    }
                }
                return CurrentMask;
            }
            // Setting true adds BlackenStaticObjects and keeps all other bits; setting false
            // rebuilds the mode from scratch.
            set
            {
                foreach (VsPrivacyMask mask in PrivacyMaskCache)
                {
                    if (mask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        if (value.Value)
                        {
                            mask.Mode = mask.Mode | PrivacyMaskMode.BlackenStaticObjects;
                        }
                        else
                        {
                            // restore default = blackout only moving objects
                            PrivacyMaskMode newMode = PrivacyMaskMode.None;
                            // Only the scramble and office bits are carried over, so clearing this
                            // flag drops BlackenStaticObjects and any bit other than these two.
                            if ((mask.Mode & PrivacyMaskMode.ScrambleMovingObjects) == PrivacyMaskMode.ScrambleMovingObjects)
                            {
                                newMode |= PrivacyMaskMode.ScrambleMovingObjects;
                            }
                            if ((mask.Mode & PrivacyMaskMode.OfficeMode) == PrivacyMaskMode.OfficeMode)
                            {
                                newMode |= PrivacyMaskMode.OfficeMode;
                            }
                            mask.Mode = newMode;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports scrambling as on when a source has either ScrambleMovingObjects or OfficeMode
        /// set, and compares all sources on that combined test.
        /// </summary>
        public MultiConfigEx<bool> EnableScramblingMode
        {
            get
            {
                VsPrivacyMask mask = PrivacyMaskCache[0];
                MultiConfigEx<bool> CurrentMask = new MultiConfigEx<bool>(IsMultiConfig, true, false);
                // enable scrambling mode if blank/office mode is selected as well
                // (which also includes scrambling). The masks might have been created/changed prior to the introduction of the 
                // Blank/white out mask. Users will expect blank/white out masking to include scrambling.
                if (mask != null)
                {
                    if ((mask.Mode & PrivacyMaskMode.ScrambleMovingObjects) == PrivacyMaskMode.ScrambleMovingObjects ||
                        (mask.Mode & PrivacyMaskMode.OfficeMode) == PrivacyMaskMode.OfficeMode)
                    {
                        CurrentMask.Value = true;
                    }
                }
                // A missing mask counts as having neither bit set, so it only makes the result
                // undefined when the reference is true.
                for (int i = 0; i < VideoSources.Count; i++)
                {
                    VsPrivacyMask currMask = PrivacyMaskCache[i];
                    if (currMask != null)
                    {
                        bool scrambleOrOfficeSet = false;
                        if ((currMask.Mode & PrivacyMaskMode.ScrambleMovingObjects) == PrivacyMaskMode.ScrambleMovingObjects ||
                            (currMask.Mode & PrivacyMaskMode.OfficeMode) == PrivacyMaskMode.OfficeMode)
                        {
                            scrambleOrOfficeSet = true;
                        }

                        if (scrambleOrOfficeSet != CurrentMask.Value)
                        {
                            CurrentMask.Value = false;
                            CurrentMask.IsUndefined = true;
                            return CurrentMask;
                        }
                    }
                    else
                    {
                        if (CurrentMask.Value == true)
                        {
                            CurrentMask.Value = false;
                            CurrentMask.IsUndefined = true;
                            return CurrentMask;
                        }
                    }
                }
                return CurrentMask;                
            }
            // Setting true adds ScrambleMovingObjects and leaves an existing OfficeMode bit in
            // place.
            set
            {
                foreach (VsPrivacyMask mask in PrivacyMaskCache)
                {
                    if (mask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        if (value.Value)
                        {
                            mask.Mode = mask.Mode | PrivacyMaskMode.ScrambleMovingObjects;
                        }
                        else
                        {
                            // reset to blackout
                            PrivacyMaskMode newMode = PrivacyMaskMode.None;
                            // Only BlackenStaticObjects survives, so both ScrambleMovingObjects
                            // and OfficeMode are cleared. Example: ScrambleMovingObjects plus
                            // BlackenStaticObjects becomes BlackenStaticObjects alone.
                            if ((mask.Mode & PrivacyMaskMode.BlackenStaticObjects) == PrivacyMaskMode.BlackenStaticObjects)
                            {
                                newMode |= PrivacyMaskMode.BlackenStaticObjects;
                            }
                            mask.Mode = newMode;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when sources lack the OfficeMode bit; for sources that have a mask, the value is
        /// the inverse of the one EnableOfficeMode reads.
        /// </summary>
        public MultiConfigEx<bool> EnableMovingObjects
        {
            get
            {
                VsPrivacyMask mask = PrivacyMaskCache[0];
                MultiConfigEx<bool> CurrentMask = new MultiConfigEx<bool>(IsMultiConfig, true, false);
                // A first source without a mask leaves the reference false.
                if (mask != null)
                {
                    if ((mask.Mode & PrivacyMaskMode.OfficeMode) != PrivacyMaskMode.OfficeMode)
                    {
                        CurrentMask.Value = true;
                    }
                }
                // The reference is true when the first source lacks the office bit. Each other
                // source is judged by the same test.
                bool firstValue = CurrentMask.Value;
                for (int i = 0; i < VideoSources.Count; i++)
                {
                    VsPrivacyMask currMask = PrivacyMaskCache[i];
                    if (currMask != null)
                    {
                        if (firstValue != ((currMask.Mode & PrivacyMaskMode.OfficeMode) != PrivacyMaskMode.OfficeMode))
                        {
                            CurrentMask.Value = false;
                            CurrentMask.IsUndefined = true;
                            return CurrentMask;
                        }
                    }
                    else
                    {
                        // A source without a mask makes the result undefined only when the first
                        // source's value is true.
                        if (CurrentMask.Value == true)
                        {
                            CurrentMask.Value = false;
                            CurrentMask.IsUndefined = true;
                            return CurrentMask;
                        }
                    }
                }
                return CurrentMask;
            }
            // Turning moving objects on drops the office bit; turning them off converts scrambling
            // into office mode, the same mode EnableOfficeMode produces when enabled.
            set
            {
                foreach (VsPrivacyMask mask in PrivacyMaskCache)
                {
                    if (mask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        if (value.Value)
                        {
                            // enable blacking/scrambling of moving objects
                            PrivacyMaskMode newMode = PrivacyMaskMode.None;
                            if ((mask.Mode & PrivacyMaskMode.BlackenStaticObjects) == PrivacyMaskMode.BlackenStaticObjects)
                            {
                                newMode |= PrivacyMaskMode.BlackenStaticObjects;
                            }
                            // EnableScramblingMode is read across all sources inside the loop, so
                            // it reflects masks already rewritten by earlier iterations, and an
                            // undefined result reads as false and adds no scramble bit. Example: a
                            // single mask in OfficeMode reads as scrambling on and becomes
                            // ScrambleMovingObjects.
                            if (this.EnableScramblingMode.Value == true)
                            {
                                newMode |= PrivacyMaskMode.ScrambleMovingObjects;
                            }
                            mask.Mode = newMode;
                        }
                        else
                        {
                            // Both ScrambleMovingObjects and OfficeMode map to OfficeMode, and the
                            // scramble bit is never kept. Example: ScrambleMovingObjects plus
                            // BlackenStaticObjects becomes OfficeMode plus BlackenStaticObjects.
                            PrivacyMaskMode newMode = PrivacyMaskMode.None;
                            if ((mask.Mode & PrivacyMaskMode.BlackenStaticObjects) == PrivacyMaskMode.BlackenStaticObjects)
                            {
                                newMode |= PrivacyMaskMode.BlackenStaticObjects;
                            }
                            if ((mask.Mode & PrivacyMaskMode.ScrambleMovingObjects) == PrivacyMaskMode.ScrambleMovingObjects)
                            {
                                newMode |= PrivacyMaskMode.OfficeMode;
                            }
                            if ((mask.Mode & PrivacyMaskMode.OfficeMode) == PrivacyMaskMode.OfficeMode)
                            {
                                newMode |= PrivacyMaskMode.OfficeMode;
                            }
                            mask.Mode = newMode;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the first source's mode has OfficeMode and every source agrees on that bit.
        /// </summary>
        public MultiConfigEx<bool> EnableOfficeMode
        {
            get
            {
                VsPrivacyMask mask = PrivacyMaskCache[0];
                MultiConfigEx<bool> CurrentMask = new MultiConfigEx<bool>(IsMultiConfig, true, false);
                if (mask != null)
                {
                    if ((mask.Mode & PrivacyMaskMode.OfficeMode) == PrivacyMaskMode.OfficeMode)
                    {
                        CurrentMask.Value = true;
                    }
                }
                // The reference is fixed here; CurrentMask.Value only changes right before
                // returning, so both checks below compare against the same value.
                bool firstValue = CurrentMask.Value;
                for (int i = 0; i < VideoSources.Count; i++)
                {
                    VsPrivacyMask currMask = PrivacyMaskCache[i];
                    if (currMask != null)
                    {
                        // Each source's office bit is compared with the reference.
                        if (firstValue != ((currMask.Mode & PrivacyMaskMode.OfficeMode) == PrivacyMaskMode.OfficeMode))
                        {
                            CurrentMask.Value = false;
                            CurrentMask.IsUndefined = true;
                            return CurrentMask;
                        }
                    }
                    else
                    {
                        // A source without a mask makes the result undefined only when the first
                        // source's value is true.
                        if (CurrentMask.Value == true)
                        {
                            CurrentMask.Value = false;
                            CurrentMask.IsUndefined = true;
                            return CurrentMask;
                        }
                    }
                }
                return CurrentMask;
            }
            // Enabling and disabling both keep BlackenStaticObjects; the branches differ only in
            // how they treat the scramble and office bits.
            set
            {
                foreach (VsPrivacyMask mask in PrivacyMaskCache)
                {
                    if (mask != null && value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                    {
                        if (!value.Value)
                        {
                            // Disabling rebuilds the mode from the static-objects bit plus the
                            // current scrambling state, so the office bit is cleared.
                            PrivacyMaskMode newMode = PrivacyMaskMode.None;
                            if ((mask.Mode & PrivacyMaskMode.BlackenStaticObjects) == PrivacyMaskMode.BlackenStaticObjects)
                            {
                                newMode |= PrivacyMaskMode.BlackenStaticObjects;
                            }
                            // As in EnableMovingObjects, this reads the merged scrambling state of
                            // all sources inside the loop; since OfficeMode counts as scrambling
                            // there, a lone office-mode mask becomes ScrambleMovingObjects.
                            if (this.EnableScramblingMode.Value == true)
                            {
                                newMode |= PrivacyMaskMode.ScrambleMovingObjects;
                            }
                            mask.Mode = newMode;
                        }
                        else
                        {
                            PrivacyMaskMode newMode = PrivacyMaskMode.None;
                            if ((mask.Mode & PrivacyMaskMode.BlackenStaticObjects) == PrivacyMaskMode.BlackenStaticObjects)
                            {
                                newMode |= PrivacyMaskMode.BlackenStaticObjects;
                            }
                            // Enabling converts a scramble bit into the office bit and keeps an
                            // existing office bit, so the resulting mode never holds the scramble
                            // bit.
                            if ((mask.Mode & PrivacyMaskMode.ScrambleMovingObjects) == PrivacyMaskMode.ScrambleMovingObjects)
                            {
                                newMode |= PrivacyMaskMode.OfficeMode;
                            }
                            if ((mask.Mode & PrivacyMaskMode.OfficeMode) == PrivacyMaskMode.OfficeMode)
                            {
                                newMode |= PrivacyMaskMode.OfficeMode;
                            }
                            // Example: ScrambleMovingObjects alone becomes OfficeMode, while
                            // BlackenStaticObjects with no other bit stays BlackenStaticObjects.
                            mask.Mode = newMode;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
