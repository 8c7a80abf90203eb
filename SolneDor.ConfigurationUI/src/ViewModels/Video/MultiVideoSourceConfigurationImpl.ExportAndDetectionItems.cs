/*
 * Presents several video sources as single editable values for one configuration view: alarm
 * export settings, tampering and video-loss detection, hardware motion detection inputs and
 * generic event triggers. Each getter seeds a MultiConfigEx from the first entry of VideoSources
 * and compares it with every source. When the sources disagree, the result gets a fallback value
 * and IsUndefined is set. Each scalar setter either writes the edited value into all sources or,
 * when ChangeOnMultiConfig is false, copies each source's value back from OriginalVideoSources at
 * the same position, so those two lists must stay parallel. The list properties instead group
 * per-source child entities that share an input number or event type into one item per group, and
 * their setters write item fields back into every grouped entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.ConfigurationUI.ViewModels.Video
{
    public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, IMultiVideoSourceConfiguration
    {
        #region Properties

        #region Alarm Export

        /// <summary>
        /// A MaximumDuration of -1 means unlimited, so the flag is true when the first source's
        /// video export holds any other value. Only the video export is read, although the setter
        /// also writes the image sequence export. Like every getter here, it starts from
        /// VideoSources[0], so at least one source is needed.
        /// </summary>
        public MultiConfigEx<bool> AVExportVideoLimitDuration
        {
            get
            {
                bool isSet = ((AlarmExport)VideoSources[0].AlarmExportVideo).MaximumDuration != -1;
                // The loop also visits the first source again, which always matches the seed. On
                // the first disagreement the value falls back to false and IsUndefined is set,
                // which is the mixed state shown in the view.
                MultiConfigEx <bool> multiConfig = new MultiConfigEx<bool>(IsMultiConfig, true, isSet);
                foreach(VideoSourceEntity videoSource in VideoSources)
                {
                    isSet = ((AlarmExport)videoSource.AlarmExportVideo).MaximumDuration != -1;
                    if (isSet != multiConfig.Value)
                    {
                        multiConfig.Value = false;
                        multiConfig.IsUndefined = true;
                        break;
                    }
                }
                return multiConfig;
            }
            set
            {
                // Nothing is written while the value is unavailable or still undefined, so a mixed
                // state left untouched by the user changes no source.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // Switching the limit off writes -1 to both the video and the image
                        // sequence export. Switching it on copies AVExportVideoMaximumDuration to
                        // the unlimited sources only, so limited ones keep their own duration.
                        if (value.Value == false)
                        {
                            ((AlarmExport)videoSource.AlarmExportVideo).MaximumDuration = -1;
                            ((AlarmExport)videoSource.AlarmExportImageSequece).MaximumDuration = -1;
                        }
                        else if (((AlarmExport)videoSource.AlarmExportVideo).MaximumDuration == -1)
                        {
                            ((AlarmExport)videoSource.AlarmExportVideo).MaximumDuration = AVExportVideoMaximumDuration.Value;
                            ((AlarmExport)videoSource.AlarmExportImageSequece).MaximumDuration = AVExportVideoMaximumDuration.Value;
                        }
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // Restores both durations from OriginalVideoSources by position: i pairs the
                    // n-th current source with the n-th original, which relies on both lists
                    // having the same order and at least as many originals as current sources.
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        ((AlarmExport)videoSource.AlarmExportVideo).MaximumDuration = ((AlarmExport)OriginalVideoSources[i].AlarmExportVideo).MaximumDuration;
                        ((AlarmExport)videoSource.AlarmExportImageSequece).MaximumDuration = ((AlarmExport)OriginalVideoSources[i].AlarmExportImageSequece).MaximumDuration;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether the alarm video export uses a reduced frame rate, collapsing to false
        /// plus IsUndefined when the sources differ.
        /// </summary>
        public MultiConfigEx<bool> AVExportVideoReduceFramerate
        {
            get
            {
                MultiConfigEx<bool> multiConfig = new MultiConfigEx<bool>(IsMultiConfig, true, ((AlarmExport)VideoSources[0].AlarmExportVideo).UseReducedFramerate);
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (((AlarmExport)videoSource.AlarmExportVideo).UseReducedFramerate != multiConfig.Value)
                    {
                        multiConfig.Value = false;
                        multiConfig.IsUndefined = true;
                        break;
                    }
                }
                return multiConfig;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        ((AlarmExport)videoSource.AlarmExportVideo).UseReducedFramerate = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // Uses the same positional pairing with OriginalVideoSources as the duration
                    // restore above.
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        ((AlarmExport)videoSource.AlarmExportVideo).UseReducedFramerate = ((AlarmExport)(OriginalVideoSources[i].AlarmExportVideo)).UseReducedFramerate;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Reads and writes CreateZipFile of the image sequence export with the same seed, compare
        /// and write pattern as its neighbours.
        /// </summary>
        public MultiConfigEx<bool> AVExportImagesCreateZIPFile
        {
            get
            {
                MultiConfigEx<bool> multiConfig = new MultiConfigEx<bool>(IsMultiConfig, true, VideoSources[0].AlarmExportImageSequece.CreateZipFile);
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.AlarmExportImageSequece.CreateZipFile != multiConfig.Value)
                    {
                        multiConfig.Value = false;
                        multiConfig.IsUndefined = true;
                        break;
                    }
                }
                return multiConfig;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmExportImageSequece.CreateZipFile = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach(VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmExportImageSequece.CreateZipFile = OriginalVideoSources[i].AlarmExportImageSequece.CreateZipFile;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// AVExportImagesFramerate reads this property to decide whether its own value is
        /// available.
        /// </summary>
        public MultiConfigEx<bool> AVExportImagesReduceFramerate
        {
            get
            {
                MultiConfigEx<bool> multiConfig = new MultiConfigEx<bool>(IsMultiConfig, true, ((AlarmExport)VideoSources[0].AlarmExportImageSequece).UseReducedFramerate);
                foreach(VideoSourceEntity videoSource in VideoSources)
                {
                    if (((AlarmExport)videoSource.AlarmExportImageSequece).UseReducedFramerate != multiConfig.Value)
                    {
                        multiConfig.Value = false;
                        multiConfig.IsUndefined = true;
                        break;
                    }
                }
                return multiConfig;
            }
            set
            {
                if(value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        ((AlarmExport)videoSource.AlarmExportImageSequece).UseReducedFramerate = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach(VideoSourceEntity videoSource in VideoSources)
                    {
                        ((AlarmExport)videoSource.AlarmExportImageSequece).UseReducedFramerate = ((AlarmExport)(OriginalVideoSources[i].AlarmExportImageSequece)).UseReducedFramerate;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Frame rate of the image sequence export. Availability follows
        /// AVExportImagesReduceFramerate.Value. That value is false both when reduction is off and
        /// when the sources disagree, so the frame rate is unavailable in either case.
        /// </summary>
        public MultiConfigEx<int> AVExportImagesFramerate
        {
            
            get
            {
                MultiConfigEx<bool> isSelect = AVExportImagesReduceFramerate;
                MultiConfigEx<int> multiConfig = new MultiConfigEx<int>(IsMultiConfig, isSelect.Value, ((AlarmExport)VideoSources[0].AlarmExportImageSequece).Framerate);
                // A stored -1 is shown as 2000, so in the loop below a source holding -1 and one
                // holding 2000 compare as equal.
                if (multiConfig.Value == -1)
                {
                    multiConfig.Value = 2000;
                }
                // SupportedValues is rebuilt on every get with the six selectable values.
                multiConfig.SupportedValues = new List<int>(new int[] {250, 500, 1000, 2000, 5000, 10000});
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    int val = ((AlarmExport)videoSource.AlarmExportImageSequece).Framerate;
                    if (val == -1)
                    {
                        val = 2000;
                    }
                    if(val != multiConfig.Value)
                    {
                        // On disagreement the value falls back to 2000, the same value that stands
                        // in for -1.
                        multiConfig.Value = 2000;
                        multiConfig.IsUndefined = true;
                        break;
                    }
                }
                return multiConfig;
            }
            set
            {
                // The chosen value is written as it is, so a source that stored -1 holds the
                // concrete number after an edit.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        ((AlarmExport)videoSource.AlarmExportImageSequece).Framerate = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        ((AlarmExport)videoSource.AlarmExportImageSequece).Framerate = ((AlarmExport)OriginalVideoSources[i].AlarmExportImageSequece).Framerate;
                        i++;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Availability comes from the first device's CanDetectTampering. If any device differs in
        /// that capability, the result is returned at once as unavailable and false, before any
        /// source value is compared. If all devices agree, the availability stays as read even when
        /// it is false, and the source values are still compared.
        /// </summary>
        public MultiConfigEx<bool> EnableTampering
        {
            get 
            {
                MultiConfigEx<bool> multiConfig = new MultiConfigEx<bool>(IsMultiConfig, DeviceDefinitions[0].MiscVideoServerCapabilities.CanDetectTampering, VideoSources[0].EnableTampering);
                foreach (DeviceDefinition deviceDefinition in DeviceDefinitions)
                {
                    if (deviceDefinition.MiscVideoServerCapabilities.CanDetectTampering != DeviceDefinitions[0].MiscVideoServerCapabilities.CanDetectTampering)
                    {
                        multiConfig.Value = false;
                        multiConfig.IsAvailable = false;
                        return multiConfig;
                    }
                }
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.EnableTampering != multiConfig.Value)
                    {
                        multiConfig.Value = false;
                        multiConfig.IsUndefined = true;
                        break;
                    }
                }
                return multiConfig;
            }
            set
            {
                // A value the getter marked unavailable is never written back, because both
                // branches require IsAvailable.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EnableTampering = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EnableTampering = OriginalVideoSources[i].EnableTampering;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors EnableTampering using CanDetectVideoloss and EnableVideoloss: a mixed capability
        /// makes the value unavailable, and mixed settings make it undefined.
        /// </summary>
        public MultiConfigEx<bool> EnableVideoloss
        {
            get
            {
                MultiConfigEx<bool> multiConfig = new MultiConfigEx<bool>(IsMultiConfig, DeviceDefinitions[0].MiscVideoServerCapabilities.CanDetectVideoloss, VideoSources[0].EnableVideoloss);
                foreach (DeviceDefinition deviceDefinition in DeviceDefinitions)
                {
                    if (deviceDefinition.MiscVideoServerCapabilities.CanDetectVideoloss != DeviceDefinitions[0].MiscVideoServerCapabilities.CanDetectVideoloss)
                    {
                        multiConfig.Value = false;
                        multiConfig.IsAvailable = false;
                        return multiConfig;
                    }
                }
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.EnableVideoloss != multiConfig.Value)
                    {
                        multiConfig.Value = false;
                        multiConfig.IsUndefined = true;
                        break;
                    }
                }
                return multiConfig;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EnableVideoloss = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EnableVideoloss = OriginalVideoSources[i].EnableVideoloss;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one item for each hardware motion detection input number that every source has.
        /// For example, if source A has inputs 0, 1 and 2 and source B has 0 and 2, the items cover
        /// numbers 0 and 2. Each item keeps the matching input entity of every source, in
        /// VideoSources order, so the setter can write to all of them.
        /// </summary>
        public List<MultiConfigEx<MultiHWMotionDetectionItem>> MultiMotionDetectionItems
        {
            get
            {
                List<MultiConfigEx<MultiHWMotionDetectionItem>> multiMotionDetectionItems = new List<MultiConfigEx<MultiHWMotionDetectionItem>>();

                List<Tuple<HeavyweightEntity, List<HWMotionDetectionInput>>> motionDetectionTuples =
                    new List<Tuple<HeavyweightEntity, List<HWMotionDetectionInput>>>();
                int counter = 0;
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // The stream at the same position in GetSelectedStreams() gives this source's
                    // input limit, so the selected streams are expected to line up with
                    // VideoSources.
                    int noOfMotionInputs = BaseProfileStandard.GetSelectedStreams()[counter].NoOfHWMDInputs;
                    List<HWMotionDetectionInput> motionDetectionInputs = new List<HWMotionDetectionInput>();
                    foreach (HeavyweightEntity child in videoSource.Children)
                    {
                        if (child is HWMotionDetectionInput input)
                        {
                            motionDetectionInputs.Add(input);
                            // Inputs are taken in child order, and collection stops once the limit
                            // is reached; later inputs of the same source appear in no item.
                            if (motionDetectionInputs.Count >= noOfMotionInputs)
                                break;
                        }
                    }
                    motionDetectionTuples.Add(new Tuple<HeavyweightEntity, List<HWMotionDetectionInput>>(videoSource,
                        motionDetectionInputs));
                    counter++;
                }

                // inputMax starts at 0, so number 0 is tried in the loop below even when no source
                // has any inputs.
                int inputMax = 0;
                foreach (Tuple<HeavyweightEntity, List<HWMotionDetectionInput>> motionDetectionTuple in
                    motionDetectionTuples)
                {
                    foreach (HWMotionDetectionInput mDetectionInput in motionDetectionTuple.Item2)
                    {
                        if (mDetectionInput.InputNumber > inputMax)
                            inputMax = mDetectionInput.InputNumber;
                    }
                }

                // Numbers from 0 to inputMax are tried in ascending order, and a number missing
                // from any one source produces no item.
                for (int i = 0; i <= inputMax; i++)
                {
                    bool isInputAviable = true;
                    foreach (Tuple<HeavyweightEntity, List<HWMotionDetectionInput>> motionDetectionTuple in
                        motionDetectionTuples)
                    {
                        // Find returns the first input with this number, so a number repeated
                        // within one source is represented only by its first occurrence.
                        HWMotionDetectionInput input = motionDetectionTuple.Item2.Find(e => e.InputNumber == i);
                        if (input == null)
                        {
                            isInputAviable = false;
                            break;
                        }
                    }

                    if (isInputAviable)
                    {
                        List<HWMotionDetectionInput> hwMotionDetectionInputs = new List<HWMotionDetectionInput>();
                        foreach (Tuple<HeavyweightEntity, List<HWMotionDetectionInput>> motionDetectionTuple in
                            motionDetectionTuples)
                        {

                            HWMotionDetectionInput input =
                                motionDetectionTuple.Item2.Find(e => e.InputNumber == i);
                            hwMotionDetectionInputs.Add(input);
                        }

                        // The first source's input seeds the shown values; the comparison loop
                        // further down resets every field that differs.
                        HWMotionDetectionInput hwMotionDetectionInputEntity =
                            motionDetectionTuples[0].Item2.Find(e => e.InputNumber == i);
                        MultiHWMotionDetectionItem item = new MultiHWMotionDetectionItem();

                        item.HWMotionDetectionInputEntities = hwMotionDetectionInputs;

                        item.InputNumber = hwMotionDetectionInputEntity.InputNumber;
                        item.Enabled = hwMotionDetectionInputEntity.Enabled;
                        item.Name = hwMotionDetectionInputEntity.Name;
                        // DeadTime is stored in milliseconds and shown in whole seconds; integer
                        // division drops the remainder, so 2500 ms becomes 2 s.
                        item.DeadTime = (hwMotionDetectionInputEntity.DeadTime / 1000);

                        try
                        {
                            // The offered ONVIF event types come from the first device only. On a
                            // VxPie device, every type whose lower-case name contains input is
                            // left out, and the remaining types are sorted.
                            List<string> notUsedTypes = new List<string>();
                            foreach (OnvifEventDefinition def in DeviceDefinitions[0].SupportedOnvifEvents)
                            {
                                if (DeviceDefinitions[0].Type == DeviceProfile.VxPie &&
                                    def.EventType.ToLower().Contains("input"))
                                {
                                    continue;
                                }
                                notUsedTypes.Add(def.EventType);
                            }
                            notUsedTypes.Sort();

                            item.OnvifTypes.AddRange(notUsedTypes);

                            // The stored type is preselected only when it is non-empty and among
                            // the offered types; otherwise SelectedOnvifType keeps the value the
                            // new item started with.
                            if (hwMotionDetectionInputEntity.OnvifEventType != null &&
                                hwMotionDetectionInputEntity.OnvifEventType.Length > 0 &&
                                item.OnvifTypes.Count > 0 &&
                                item.OnvifTypes.Contains(hwMotionDetectionInputEntity.OnvifEventType))
                            {
                                item.SelectedOnvifType = hwMotionDetectionInputEntity.OnvifEventType;
                            }
                        }
                        catch (Exception e)
                        {
                            // A failure while building the type list is logged, and the item is
                            // still added with whatever types were filled in up to that point.
                            Log.Error("MultiMotionDetectionItems.get", "Exception: " + e);
                        }

                        // isMulti records whether any field differed across the grouped inputs and
                        // is passed as the fourth MultiConfigEx constructor argument below.
                        bool isMulti = false;
                        foreach (Tuple<HeavyweightEntity, List<HWMotionDetectionInput>> motionDetectionTuple in
                            motionDetectionTuples)
                        {
                            HWMotionDetectionInput hwMotionDetectionInputEntity2 =
                                motionDetectionTuple.Item2.Find(e => e.InputNumber == i);
                            if (item.InputNumber != hwMotionDetectionInputEntity2.InputNumber)
                            {
                                item.InputNumber = -1;
                                isMulti = true;
                            }

                            if (item.Enabled != hwMotionDetectionInputEntity2.Enabled)
                            {
                                item.Enabled = false;
                                isMulti = true;
                            }

                            if (item.Name != hwMotionDetectionInputEntity2.Name)
                            {
                                item.Name = string.Empty;
                                isMulti = true;
                            }

                            // The comparison is made in seconds, so 2000 ms and 2500 ms both give
                            // 2 and count as equal.
                            if (item.DeadTime != (hwMotionDetectionInputEntity2.DeadTime / 1000))
                            {
                                item.DeadTime = -1;
                                isMulti = true;
                            }

                            // The preselected type is compared with each raw stored type, and any
                            // difference clears the selection to null.
                            if (item.SelectedOnvifType != hwMotionDetectionInputEntity2.OnvifEventType)
                            {
                                item.SelectedOnvifType = null;
                                isMulti = true;
                            }
                        }


                        multiMotionDetectionItems.Add(new MultiConfigEx<MultiHWMotionDetectionItem>(IsMultiConfig, true, item, isMulti));
                    }
                }
                // Items are ordered by InputNumber before being returned.
                multiMotionDetectionItems.Sort((lhs, rhs) => lhs.Value.InputNumber.CompareTo(rhs.Value.InputNumber));
                // Only the list from the first get is kept in _multiMotionDetectionItemsOriginal;
                // later gets build new item objects and leave that field unchanged.
                if (_multiMotionDetectionItemsOriginal == null)
                    _multiMotionDetectionItemsOriginal = multiMotionDetectionItems;
                return multiMotionDetectionItems;
            }
            // Writes every field of each item that is available and flagged ChangeOnMultiConfig
            // into all of its grouped input entities, turning seconds back into milliseconds, so 3
            // becomes 3000. Items not flagged are skipped, and there is no restore from
            // OriginalVideoSources here.
            set
            {
                foreach (MultiConfigEx<MultiHWMotionDetectionItem> item in value)
                {
                    if (item.ChangeOnMultiConfig && item.IsAvailable)
                    {
                        foreach(HWMotionDetectionInput input in item.Value.HWMotionDetectionInputEntities)
                        {
                            input.InputNumber = (int)item.Value.InputNumber;
                            input.Enabled = item.Value.Enabled;
                            input.Name = item.Value.Name;
                            input.DeadTime = (item.Value.DeadTime * 1000);
                            input.OnvifEventType = item.Value.SelectedOnvifType;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Groups generic event trigger inputs by GenericEventType. An item is made for each type
        /// the first source has, provided every other source has it too, and items follow the
        /// ordinal order of the type names.
        /// </summary>
        public List<MultiConfigEx<MultiGenericEventTriggerItem>> MultiGenericTriggerItems
        {
            get
            {
                List<MultiConfigEx<MultiGenericEventTriggerItem>> multiGenericEventTriggerItems =
                    new List<MultiConfigEx<MultiGenericEventTriggerItem>>();

                List<Tuple<HeavyweightEntity, List<GenericEventTriggerInput>>> genericEventTriggerTuples =
                    new List<Tuple<HeavyweightEntity, List<GenericEventTriggerInput>>>();

                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    List<GenericEventTriggerInput> geTriggerInputs = new List<GenericEventTriggerInput>();
                    foreach (HeavyweightEntity child in videoSource.Children)
                    {
                        if (child is GenericEventTriggerInput genericEventTrigger)
                        {
                            geTriggerInputs.Add(genericEventTrigger);
                        }
                    }
                    // Sorting each source's triggers by type with ordinal comparison fixes the
                    // order in which the first source's types, and so the items, appear.
                    geTriggerInputs.Sort((e1, e2) => string.CompareOrdinal(e1.GenericEventType, e2.GenericEventType));
                    genericEventTriggerTuples.Add(new Tuple<HeavyweightEntity, List<GenericEventTriggerInput>>(
                        videoSource,
                        geTriggerInputs));
                }

                // Only the first source's types are candidates, and genericEventTriggerTuples[0]
                // requires at least one source.
                foreach (GenericEventTriggerInput genericEventTriggerInputEntity in genericEventTriggerTuples[0].Item2)
                {
                    bool isInputAvailable = true;
                    foreach (Tuple<HeavyweightEntity, List<GenericEventTriggerInput>> genericEventTriggerTuple in
                        genericEventTriggerTuples)
                    {
                        // Types are matched with string equality, and Find returns the first
                        // match, so a type repeated within one source is represented by its first
                        // trigger only.
                        GenericEventTriggerInput input = genericEventTriggerTuple.Item2.Find(e =>
                            e.GenericEventType == genericEventTriggerInputEntity.GenericEventType);
                        if (input == null)
                        {
                            isInputAvailable = false;
                            break;
                        }
                    }

                    if (isInputAvailable)
                    {
                        List<GenericEventTriggerInput> genericEventTriggerInputs =
                            new List<GenericEventTriggerInput>();
                        foreach (Tuple<HeavyweightEntity, List<GenericEventTriggerInput>> genericEventTriggerTuple in
                            genericEventTriggerTuples)
                        {

                            GenericEventTriggerInput input = genericEventTriggerTuple.Item2.Find(e =>
                                e.GenericEventType == genericEventTriggerInputEntity.GenericEventType);

                            genericEventTriggerInputs.Add(input);
                        }

                        MultiGenericEventTriggerItem item = new MultiGenericEventTriggerItem();

                        item.GenericEventTriggerEntity = genericEventTriggerInputs;

                        // Values are seeded from the first source's trigger. GenericTriggerType
                        // and SourceNumber come from that trigger alone and are not compared with
                        // the other sources.
                        item.Enabled = genericEventTriggerInputEntity.Enabled;
                        item.RecordOnMotion = genericEventTriggerInputEntity.RecordOnMotion;
                        item.Name = genericEventTriggerInputEntity.Name;
                        // Milliseconds are shown as whole seconds by integer division, the same as
                        // for motion inputs.
                        item.DeadTime = (genericEventTriggerInputEntity.DeadTime / 1000);
                        item.GenericTriggerType = genericEventTriggerInputEntity.GenericEventType;
                        item.SourceNumber = genericEventTriggerInputEntity.SourceNumber;

                        bool isMulti = false;
                        foreach (Tuple<HeavyweightEntity, List<GenericEventTriggerInput>> genericEventTriggerTuple in
                            genericEventTriggerTuples)
                        {
                            GenericEventTriggerInput genericEventTriggerInputEntity2 =
                                genericEventTriggerTuple.Item2.Find(e =>
                                    e.GenericEventType == genericEventTriggerInputEntity.GenericEventType);

                            // Differing fields fall back to false, an empty name or -1 seconds,
                            // and set isMulti.
                            if (item.Enabled != genericEventTriggerInputEntity2.Enabled)
                            {
                                item.Enabled = false;
                                isMulti = true;
                            }

                            if (item.RecordOnMotion != genericEventTriggerInputEntity2.RecordOnMotion)
                            {
                                item.RecordOnMotion = false;
                                isMulti = true;
                            }

                            if (item.Name != genericEventTriggerInputEntity2.Name)
                            {
                                item.Name = string.Empty;
                                isMulti = true;
                            }

                            if (item.DeadTime != (genericEventTriggerInputEntity2.DeadTime / 1000))
                            {
                                item.DeadTime = -1;
                                isMulti = true;
                            }
                        }
                        multiGenericEventTriggerItems.Add(new MultiConfigEx<MultiGenericEventTriggerItem>(IsMultiConfig, true, item, isMulti));
                    }
                }
                // Unlike the motion detection items, this list is neither re-sorted nor cached.
                return multiGenericEventTriggerItems;
            }
            set
            {
                // Each item that is available and flagged ChangeOnMultiConfig is written into
                // every trigger it groups; other items leave their triggers untouched.
                foreach (MultiConfigEx<MultiGenericEventTriggerItem> item in value)
                {
                    if (item.ChangeOnMultiConfig && item.IsAvailable)
                    {
                        // When Record On Motion is switched on for a group that holds a disabled
                        // trigger whose flag differs, the item is enabled before the loop. Without
                        // this step, triggers handled before that disabled one would be written
                        // with the old Enabled value. For example, if A is disabled with the flag
                        // on and B is disabled with it off, this check finds B, so both A and B
                        // end up enabled.
                        if (item.Value.RecordOnMotion && item.Value.GenericEventTriggerEntity.Any(e => e.Enabled == false && e.RecordOnMotion != item.Value.RecordOnMotion))
                        {
                            item.Value.Enabled = true;
                        }
                        foreach(GenericEventTriggerInput input in item.Value.GenericEventTriggerEntity)
                        {
                            // Enable the input when Record On Motion gets switched on
                            if (input.RecordOnMotion != item.Value.RecordOnMotion)
                            {
                                if (input.Enabled == false) 
                                {
                                    if (item.Value.RecordOnMotion == true)
                                    {
                                        item.Value.Enabled = true;
                                        input.Enabled = true;
                                    }
                                }

                                input.RecordOnMotion = item.Value.RecordOnMotion;
                            }
                            
                            // Enabled is then copied from the item to every trigger, so a trigger
                            // enabled just above stays enabled only because the item was enabled
                            // as well.
                            input.Enabled = item.Value.Enabled;
                            // The name is copied unconditionally, so a mixed group left with an
                            // empty name writes that empty name to all its triggers once the item
                            // is flagged.
                            input.Name = item.Value.Name;
                           
                            // This compares the stored milliseconds with the item seconds
                            // converted to milliseconds. The write converts seconds back to
                            // milliseconds, for example 3 s becomes 3000 ms.
                            if (input.DeadTime != (item.Value.DeadTime * 1000))
                            {
                                input.DeadTime = (item.Value.DeadTime * 1000);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
