/*
 * Keeps the generic event triggers of a video server and its video sources in step with the device
 * definitions, shows them on a configuration page and writes edits back. UpdateViewModel first
 * creates disabled trigger entities for each filtered definition that has none yet, then mirrors
 * the server and source configurations into bindable lists. When IsAxisVideoServer holds, server
 * items are split into a main list and an extended list that ShowExtendedCameraOptions hides or
 * shows. The ReloadDefinitions command asks a camera agent on a background task to refresh
 * definitions, then reruns UpdateViewModel on the dispatcher thread. UpdateEntity copies the lists
 * back, and the static helpers report existing trigger entities that no filtered definition
 * matches.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class VSGenericEventTriggersConfigPageViewModel : VSConfigPageViewModel
    {
        /// <summary>
        /// Used only to warn when creating missing trigger entities fails.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Defaults to false, so extended server triggers start hidden; the change callback
        /// reapplies visibility to every item in TriggerListExtended.
        /// </summary>
        public static readonly DependencyProperty ShowExtendedCameraOptionsProperty = DependencyProperty.Register("ShowExtendedCameraOptions", typeof(bool), typeof(VSGenericEventTriggersConfigPageViewModel), new PropertyMetadata(false, OnShowExtendedCameraOptions_Changed));

        /*
         * whitelist
         * M0 M1 M2 M3 M4 M5 M6 M7 M8 M9
         * T0-??? (higher type)
         * A0-??? (higher type)
         * V0-??? (higher type)
         * RuleEngine/*
         * /Tampering
         * AudioSource/TriggerLevel
         * MotionDetection
         * /Connections
         * CameraApplicationPlatform/
         * RadarSource/MotionAlarm
         */
        private static List<string> GenericTriggerWhitelist = new List<string>{"M0",  "M1", "M2", "M3", "M4", "M5", "M6", "M7", "M8", "M9",
            "T0", "A0", "V0", "RuleEngine/",
            "/Tampering", "AudioSource/TriggerLevel", "MotionDetection", "/Connections",
            "CameraApplicationPlatform/",
            "RadarSource/MotionAlarm"};

        public bool ShowExtendedCameraOptions { 
            get { return (bool) GetValue(ShowExtendedCameraOptionsProperty); } 
            set { SetValue(ShowExtendedCameraOptionsProperty, value); }
        }

        /// <summary>
        /// True when at least one server trigger was sorted into the extended list; the list stays
        /// null until UpdateViewModel has run once.
        /// </summary>
        public bool ExtendedOptionsAvailable
        {
            get
            {
                if (TriggerListExtended.Count > 0)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Must be set before UpdateViewModel, ReloadDefinitions, UpdateEntity or DataValid run,
        /// since these dereference it without a null check; its first video source also seeds the
        /// camera agent.
        /// </summary>
        public IMultiVideoSourceConfiguration MultiVideoSource;
        public MultiVideoServerConfiguration MultiVideoServer;

        /// <summary>
        /// Main server items followed by all source items, holding the same instances as
        /// TriggerListServer and TriggerListSource, so an edit here reaches the item UpdateEntity
        /// saves.
        /// </summary>
        public ObservableCollection<MultiConfigViewModel<MultiGenericEventTriggerItem>> TriggerList { get; set; }
        public ObservableCollection<MultiConfigViewModel<MultiGenericEventTriggerItem>> TriggerListSource { get; set; }
        /// <summary>
        /// Every server item in configuration order, index-aligned with
        /// MultiVideoServer.MultiGenericTriggerItems; UpdateEntity saves from this list, so items
        /// shown only in the extended list are stored too.
        /// </summary>
        public ObservableCollection<MultiConfigViewModel<MultiGenericEventTriggerItem>> TriggerListServer { get; set; }
        /// <summary>
        /// Server items not starting with "M" or "RuleEngine" when IsAxisVideoServer holds; empty
        /// otherwise.
        /// </summary>
        public ObservableCollection<MultiConfigViewModel<MultiGenericEventTriggerItem>> TriggerListExtended { get; set; }
        /// <summary>
        /// Created on the first reload and reused by later reloads.
        /// </summary>
        private CameraAgent _camAgent;
        
        /// <summary>
        /// Only for AXIS_VIDEOSOURCE and AXIS_VIDEOSERVER types, replaces the list with the
        /// definitions whose EventType contains any whitelist entry as a substring; any other type
        /// leaves the list as it is.
        /// </summary>
        private static void FilterGenericTrigger(ref List<GenericEventDefinition> trigger, EntityType type)
        {
            if (type == EntityType.AXIS_VIDEOSOURCE || type == EntityType.AXIS_VIDEOSERVER)
            {
                // Substring match: an EventType of "RuleEngine/X" is kept through "RuleEngine/",
                // while one containing no entry anywhere is dropped; FindAll returns a new list,
                // which the ref parameter hands back.
                trigger = trigger.FindAll(p =>
                {
                    foreach (var trig in GenericTriggerWhitelist)
                    {
                        if (p.EventType.Contains(trig))
                            return true;
                    }
                    return false;
                });
            }
        }

        /// <summary>
        /// Ignores objects of other types; for this view model it reapplies extended visibility
        /// right after the value changes.
        /// </summary>
        private static void OnShowExtendedCameraOptions_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = d as VSGenericEventTriggersConfigPageViewModel;

            if (self != null)
            {
                self.ShowExtendedCameraOptions = (bool)e.NewValue;
                self.UpdateTriggerShowExtended();
            }
        }

        private void UpdateTriggerShowExtended()
        {
            // Only extended server triggers are toggled; main-list server triggers and source
            // triggers stay visible.
            foreach (MultiConfigViewModel<MultiGenericEventTriggerItem> mcvm in TriggerListExtended)
            {
                // Only visibility changes here; the items stay in TriggerListServer and are still
                // saved by UpdateEntity.
                mcvm.Value.Visible = ShowExtendedCameraOptions;
            }
        }

        /// <summary>
        /// Both handlers are attached to every server and source item in UpdateViewModel and lead
        /// to the same base notification, whether the item value or the wrapper changed.
        /// </summary>
        public void OnValuePropertyChanged(MultiGenericEventTriggerItem item)
        {
            OnMultiConfigValueChanged();
        }
        public void OnItemPropertyChanged()
        {
            OnMultiConfigValueChanged();
        }

        /// <summary>
        /// The caption comes from text resources; the reload command takes no parameter and always
        /// starts ReloadDefinitions.
        /// </summary>
        public VSGenericEventTriggersConfigPageViewModel()
        {
            PageCaption = Resource1.Configuration_EventTrigger;

            ReloadDefinitionsCommand = new RelayCommand((param =>
            {
                ReloadDefinitions();
            }));
        }

        public ICommand ReloadDefinitionsCommand { get; set; }

        /// <summary>
        /// Requests fresh generic event definitions from the device, then rebuilds the page through
        /// CallUpdateViewModel once the request has been issued.
        /// </summary>
        private void ReloadDefinitions()
        {
            if (_camAgent == null)
            {
                // The agent is built from the first video source, so MultiVideoSource needs at
                // least one entry here, and it is initialised in config mode once.
                _camAgent = (CameraAgent)MediaAgentFactory.CreateMediaAgentInstance(MultiVideoSource.VideoSources[0]);
                _camAgent.Init(StreamMode.MODE_CONFIG);
            }
            System.Threading.Tasks.Task loadEventDefinitionsTask = new System.Threading.Tasks.Task(() =>
            {
                int timeout = 0;
               
                // Polls every 10 ms; timeout passes 5000 after 501 sleeps, about 5 s, and the loop
                // then gives up waiting.
                while (!_camAgent.Initialized)
                {
                    System.Threading.Thread.Sleep(10);
                    timeout += 10;
                    if (timeout > 5000)
                    {
                        break;
                    }
                }
                // Runs whether or not the agent reported Initialized within the wait.
                _camAgent.ReqUpdateGenericEventTrigger();
            });

            // The continuation is attached before Start so it cannot be missed; with default
            // options it runs on a pool thread after the task ends, faulted or not.
            loadEventDefinitionsTask.ContinueWith(CallUpdateViewModel);
            loadEventDefinitionsTask.Start();
        }

        private void CallUpdateViewModel(System.Threading.Tasks.Task task)
        {
            // Called from the pool thread first, so it re-enters itself synchronously through
            // Dispatcher.Invoke; the UI work below then runs only on the dispatcher thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new System.Action<System.Threading.Tasks.Task>(CallUpdateViewModel), new object[] { task });
            }
            else
            {
                // Rebuilds from the current EntityAgent with ignoreModified false, then asks the
                // config layer to show this page again.
                UpdateViewModel(EntityAgent, false);
                ConfigLayerViewModel.SelectConfigPage(this);
            }
        }

        /// <summary>
        /// Order matters: base update, creating missing trigger entities, deleting redundant ones,
        /// then mirroring the configurations into the four lists, so the lists see the entities
        /// just created.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // Suppresses modified tracking while items are rebuilt and handlers reattached; reset
            // at the end.
            IgnoreModified = true;
            base.UpdateViewModel(entityAgent, ignoreModified);

            GenerateGenericTriggerEvents();
            if (!ConversionInProgress)
            {
                // Skipped while a conversion is in progress.
                VideoConfigLayerViewModel.DeleteRedundantGenericEventTriggerEntities(MultiVideoSource);
            }

            if (TriggerListServer == null)
                TriggerListServer = new ObservableCollection<MultiConfigViewModel<MultiGenericEventTriggerItem>>();
            if (TriggerList == null)
                TriggerList = new ObservableCollection<MultiConfigViewModel<MultiGenericEventTriggerItem>>();
            if (TriggerListExtended == null)  
                TriggerListExtended = new ObservableCollection<MultiConfigViewModel<MultiGenericEventTriggerItem>>();
            if (TriggerListSource == null)
                TriggerListSource = new ObservableCollection<MultiConfigViewModel<MultiGenericEventTriggerItem>>();
            
            var triggerItem = MultiVideoServer.MultiGenericTriggerItems;
            
            // A count mismatch rebuilds the server wrappers and empties the main and extended
            // lists, which forces both to be refilled below; equal counts keep the wrappers and
            // only refresh their values.
            if (TriggerListServer.Count != triggerItem.Count)
            {
                TriggerListServer.Clear();
                TriggerList.Clear();
                TriggerListExtended.Clear();

                foreach (var item in triggerItem)
                {
                    TriggerListServer.Add(new MultiConfigViewModel<MultiGenericEventTriggerItem>(item));
                }
            }

            // Handlers are assigned, not added, so repeated updates leave one handler per item.
            for (int index = 0; index < triggerItem.Count; index++)
            {
                TriggerListServer[index].UpdateViewModel(triggerItem[index]);
                TriggerListServer[index].ValueChanged = OnItemPropertyChanged;
                TriggerListServer[index].Value.PropertyChangedEvent = OnValuePropertyChanged;
            }

            var triggerItemSource = MultiVideoSource.MultiGenericTriggerItems;

            // Same count rule as for server items; TriggerList is not cleared here but is refilled
            // below when its total no longer matches.
            if (TriggerListSource.Count != triggerItemSource.Count)
            {
                TriggerListSource.Clear();

                foreach (var item in triggerItemSource)
                {
                    TriggerListSource.Add(new MultiConfigViewModel<MultiGenericEventTriggerItem>(item));
                }
            }

            for (int index = 0; index < triggerItemSource.Count; index++)
            {
                TriggerListSource[index].UpdateViewModel(triggerItemSource[index]);
                TriggerListSource[index].ValueChanged = OnItemPropertyChanged;
                TriggerListSource[index].Value.PropertyChangedEvent = OnValuePropertyChanged;
            }

            var filteredTriggerMain = new ObservableCollection<MultiConfigViewModel<MultiGenericEventTriggerItem>>();
            var filteredTriggerExtended = new ObservableCollection<MultiConfigViewModel<MultiGenericEventTriggerItem>>();
            // The server type is checked per item but is the same for all; for other types every
            // server item goes to the main list.
            foreach (var item in TriggerListServer)
            {
                if (IsAxisVideoServer(MultiVideoServer.VideoServerType.Value))
                {
                    bool isMcvmMGroup = item.Value.GenericTriggerType.StartsWith("M");
                    bool isMcvmREGroup = item.Value.GenericTriggerType.StartsWith("RuleEngine");

                    if (isMcvmMGroup || isMcvmREGroup)
                    {
                        filteredTriggerMain.Add(item);
                    }
                    else
                    {
                        filteredTriggerExtended.Add(item);
                    }
                }
                else
                {
                    filteredTriggerMain.Add(item);
                }
            }
            //Update list if neccesary
            if (TriggerList.Count != filteredTriggerMain.Count + TriggerListSource.Count)
            {
                // Refilled only when the count differs: with 3 main server items and 2 source
                // items, a TriggerList of 5 is kept as is, any other count is replaced by the 3
                // followed by the 2.
                TriggerList.Clear();
                TriggerList.AddRange(filteredTriggerMain);
                TriggerList.AddRange(TriggerListSource);
            }

            // Refilled only on a count mismatch, which includes the clearing done when the server
            // list was rebuilt.
            if (TriggerListExtended.Count != filteredTriggerExtended.Count)
            {
                TriggerListExtended.Clear();
                TriggerListExtended.AddRange(filteredTriggerExtended);
            }

            // Applies the current flag to extended items, including newly created ones whose
            // Visible was not yet set.
            UpdateTriggerShowExtended();

            IgnoreModified = false;
        }

        /// <summary>
        /// True when the server type passes IsEqualOrSubtypeOf against either AXIS0_COMMON or
        /// AXISVIDEOSERVERCOMMON.
        /// </summary>
        private bool IsAxisVideoServer(EntityType type)
        {
            return (EntityAgent.IsEqualOrSubtypeOf(EntityType.AXIS0_COMMON, type) || EntityAgent.IsEqualOrSubtypeOf(EntityType.AXISVIDEOSERVERCOMMON, type));
        }

        /// <summary>
        /// Writes the edited items back after the base update, replacing both trigger item lists
        /// with fresh lists built in the order of TriggerListServer and TriggerListSource.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            List<MultiConfigEx<MultiGenericEventTriggerItem>> tmp = new List<MultiConfigEx<MultiGenericEventTriggerItem>>();
            foreach (var item in TriggerListServer)
            {
                tmp.Add(item.GetMultiConfig());
            }
            MultiVideoServer.MultiGenericTriggerItems = tmp;

            var tmpSource = new List<MultiConfigEx<MultiGenericEventTriggerItem>>();
            // Only source items are written to the source configuration; server triggers are
            // stored with the server above.
            foreach (var item in TriggerListSource)
            {
                tmpSource.Add(item.GetMultiConfig());
            }
            MultiVideoSource.MultiGenericTriggerItems = tmpSource;
        }

        /// <summary>
        /// Motion detection errors block saving only while the video server configuration is
        /// enabled; otherwise, or when motion detection is valid, the base result decides.
        /// </summary>
        public override DataValidResult DataValid()
        {
            bool enabled = VideoConfigLayerViewModel.VideoServerConfiguration.Enabled.Value;
            DataValidResult validResult = MultiVideoSource.MotionDetectionDataValid();
            if (!validResult.IsValid && enabled)
            {
                return validResult;
            }

            return base.DataValid();
        }

        /// <summary>
        /// For each video source and then each video server, takes its device definitions, filters
        /// them, keeps those of its own source number, drops those already present as
        /// GENEVENT_INPUT children, and creates entities for the rest.
        /// </summary>
        protected void GenerateGenericTriggerEvents()
        {
            int nmbr = 0;
            foreach (VideoSourceEntity videoSource in MultiVideoSource.VideoSources)
            {
                if (videoSource != null)
                {
                    // get generic event definitions of the current device instance
                    List<GenericEventDefinition> genericTrigggers = MultiVideoSource.DeviceDefinitions[nmbr].Copy().SupportedGenericEvents;
                    // filter generic trigger definitions
                    FilterGenericTrigger(ref genericTrigggers, videoSource.Type);

                    // remove all definitions, which does not belong to the current video source
                    genericTrigggers.RemoveAll(delegate (GenericEventDefinition e)
                    {
                        // Keeps only definitions whose SourceNumber equals the source's
                        // ServerEntryNr.
                        return (e.SourceNumber != videoSource.ServerEntryNr);
                    });

                    // remove all definitions, which already exist
                    foreach (var child in videoSource.Children)
                    {
                        if (child.Type == EntityType.GENEVENT_INPUT)
                        {
                            GenericEventTriggerInput geti = child as GenericEventTriggerInput;
                            if (geti != null && !string.IsNullOrEmpty(geti.GenericEventType))
                            {
                                // Matches on event type only; each existing child removes at most
                                // one definition, so a type defined twice leaves one copy to be
                                // created.
                                GenericEventDefinition ged = genericTrigggers.Find(p => p.EventType == geti.GenericEventType);
                                if (ged != null)
                                {
                                    genericTrigggers.Remove(ged);
                                }
                            }
                        }
                    }

                    // create entities for all remaining definitions
                    if (genericTrigggers.Count > 0 && CreateMissingGenericEventTriggerEntities(nmbr, genericTrigggers) != Error.OK)
                    {
                        // Logs and moves on to the next entry, so one failing device does not stop
                        // the others.
                        Log.Warn("UpdateViewModel", "CreateEmptyGenericEventTriggerEntities failed. ");
                    }
                }

                // Counted for null entries too, keeping nmbr aligned with DeviceDefinitions and
                // with the lists indexed in CreateMissingGenericEventTriggerEntities.
                nmbr++;
            }

            nmbr = 0;
            foreach (VideoServerEntity videoServer in MultiVideoServer.VideoServers)
            {
                if (videoServer != null)
                {
                    // get generic event definitions of the current device instance
                    List<GenericEventDefinition> genericTrigggers = MultiVideoServer.DeviceDefinitions[nmbr].Copy().SupportedGenericEvents;
                    // filter generic trigger definitions
                    FilterGenericTrigger(ref genericTrigggers, videoServer.Type);

                    // remove all definitions, which does not belong to the current video source
                    genericTrigggers.RemoveAll(delegate (GenericEventDefinition e)
                    {
                        // Server triggers are the definitions with SourceNumber 0.
                        return (e.SourceNumber != 0);
                    });

                    foreach (var child in videoServer.Children)
                    {
                        if (child.Type == EntityType.GENEVENT_INPUT)
                        {
                            GenericEventTriggerInput geti = child as GenericEventTriggerInput;
                            if (geti != null && !string.IsNullOrEmpty(geti.GenericEventType))
                            {
                                GenericEventDefinition ged = genericTrigggers.Find(p => p.EventType == geti.GenericEventType);
                                if (ged != null)
                                {
                                    genericTrigggers.Remove(ged);
                                }
                            }
                        }
                    }
                    if (genericTrigggers.Count > 0 && CreateMissingGenericEventTriggerEntities(nmbr, genericTrigggers) != Error.OK)
                    {
                        Log.Warn("UpdateViewModel", "CreateEmptyGenericEventTriggerEntities failed. ");
                    }
                }

                nmbr++;
            }
        }

        /// <summary>
        /// Creates a generic event trigger (disabled) for each definition: on the device for the definitions of source
        /// number 0, else on the video source, at the index of both lists.
        /// </summary>
        private Error CreateMissingGenericEventTriggerEntities(int index, List<GenericEventDefinition> definitions)
        {
            foreach (GenericEventDefinition definition in definitions)
            {
                // The parent is chosen per definition, so a source whose ServerEntryNr is 0 gets
                // its triggers created under the server at the same index.
                bool onServer = definition.SourceNumber == 0;
                HeavyweightEntity parent = onServer ? (HeavyweightEntity)MultiVideoServer.VideoServers[index] : MultiVideoSource.VideoSources[index];
                HeavyweightEntity originalParent = onServer ? (HeavyweightEntity)MultiVideoServer.OriginalVideoServers[index] : MultiVideoSource.OriginalVideoSources[index];
                // The factory receives the id from AddMissingChild; each new trigger carries its
                // event type and source number and starts disabled.
                Error error = AddMissingChild(id => new GenericEventTriggerInput(id, definition.EventType)
                    { GenericEventType = definition.EventType, SourceNumber = definition.SourceNumber, Enabled = false }, parent, originalParent);
                if (error != Error.OK)
                {
                    // Stops at the first error; definitions after it are not created in this call.
                    return error;
                }
            }
            return Error.OK;
        }

        /// <summary>
        /// Returns the GENEVENT_INPUT children of the source or server at index that no filtered
        /// definition matches, i.e. triggers that would not survive filtering; the result is empty
        /// when nothing is left over.
        /// </summary>
        internal static List<GenericEventTriggerInput> CheckExistingGenericEventTriggerEntities(IMultiVideoSourceConfiguration multiVideoSourceConfiguration, int index, bool searchInVideoServerEntity)
        {
            var missingEvents = new List<GenericEventTriggerInput>();

            // An index outside either list yields an empty result instead of throwing.
            if (multiVideoSourceConfiguration.VideoSources.Count <= index || multiVideoSourceConfiguration.VideoServers.Count <= index)
            {
                return missingEvents;
            }

            //! entri nr of video source and servernr of video server are the same (source connected to server id e.g. /camera/4/Connections/0)

            var vs = multiVideoSourceConfiguration.VideoSources[index];
            var vsv = multiVideoSourceConfiguration.VideoServers[index];
            var dd = multiVideoSourceConfiguration.DeviceDefinitions[index];
            
            // Third-party devices whose server has no DeviceDefinition are skipped with an empty
            // result.
            if (dd.IsMemberOfDeviceGroup(DeviceGroups.THIRD_PARTY) && vsv.DeviceDefinition == null)
            {
                return missingEvents;
            }

            // get generic event definitions of the current device instance
            List<GenericEventDefinition> genericTrigggers = dd.SupportedGenericEvents;

            // filter generic trigger definitions
            FilterGenericTrigger(ref genericTrigggers, vsv.Type);

            // Filtering uses the server's type in both branches. Example: children "M0" and "Foo"
            // with a filtered definition "M0" at source number 0 leave only "Foo" in the server
            // branch.
            if (searchInVideoServerEntity)
            {
                foreach (var child in vsv.Children)
                {
                    if (child.Type == EntityType.GENEVENT_INPUT)
                    {
                        missingEvents.Add(child as GenericEventTriggerInput);
                    }
                }
                foreach (var def in genericTrigggers)
                {
                    // A server child counts as matched only with SourceNumber 0, and each
                    // definition removes at most one child.
                    var e = missingEvents.Find(p => (p.GenericEventType == def.EventType && p.SourceNumber == 0));
                    if (e != null)
                    {
                        missingEvents.Remove(e);
                    }
                }
            }
            else
            {
                foreach (var child in vs.Children)
                {
                    if (child.Type == EntityType.GENEVENT_INPUT)
                    {
                        missingEvents.Add(child as GenericEventTriggerInput);
                    }
                }

                foreach (var def in genericTrigggers)
                {
                    // A source child counts as matched only when its SourceNumber equals both the
                    // source's ServerEntryNr and the definition's SourceNumber.
                    var e = missingEvents.Find(p => (p.GenericEventType == def.EventType && p.SourceNumber == vs.ServerEntryNr && p.SourceNumber == def.SourceNumber));
                    if (e != null)
                    {
                        missingEvents.Remove(e);
                    }
                }
            }
            return missingEvents;
        }
        
        /// <summary>
        /// Returns a list of all trigger names that would be removed during an entity update from the video source configurator. The result of this function depends on the stored multi video source configuration.
        /// </summary>
        public List<string> GetAllNonWhitelistedGenericEventTriggers(IMultiVideoSourceConfiguration multiVideoSourceConfiguration)
        {
            // Uses this view model's MultiVideoServer and lists enabled and disabled triggers.
            return GetNonWhitelistedGenericEventTriggers(multiVideoSourceConfiguration, MultiVideoServer, false);
        }

        /// <summary>
        /// Returns a list of all triggers that would be removed during an entity update. The result of this function depends on the stored multi video source and server configuration.
        /// </summary>
        /// <param name="onlyEnabled">Only return the trigger which are currently enabled.</param>
        public List<string> GetNonWhitelistedGenericEventTriggers(IMultiVideoSourceConfiguration multiVideoSourceConfiguration, bool onlyEnabled)
        {
            // Same as the static variant, with the server configuration taken from this view
            // model.
            return GetNonWhitelistedGenericEventTriggers(multiVideoSourceConfiguration, MultiVideoServer, onlyEnabled);
        }

        /// <summary>
        /// Returns a list of all triggers that would be removed during an entity update.
        /// </summary>
        public static List<string> GetAllNonWhitelistedGenericEventTriggers(IMultiVideoSourceConfiguration multiVideoSourceConfiguration, MultiVideoServerConfiguration multiVideoServerConfiguration)
        {
            // Convenience overload that includes disabled triggers.
            return GetNonWhitelistedGenericEventTriggers(multiVideoSourceConfiguration, multiVideoServerConfiguration, false);
        }

        /// <summary>
        /// Returns a list of all triggers that would be removed during an entity update.
        /// </summary>
        public static List<string> GetNonWhitelistedGenericEventTriggers(IMultiVideoSourceConfiguration multiVideoSourceConfiguration, MultiVideoServerConfiguration multiVideoServerConfiguration, bool onlyEnabled)
        {
            // Builds display lines: an entity name, each leftover trigger name indented by three
            // spaces, then a " " separator, e.g. "Cam1", "   Foo", " "; entities with nothing left
            // add no lines.
            var nonWhiteListedTriggers = new List<string>();

            //! video source entity
            for (int index = 0; index < multiVideoSourceConfiguration.VideoSources.Count; index++)
            {
                var missingEvents = CheckExistingGenericEventTriggerEntities(multiVideoSourceConfiguration, index, false);

                if (onlyEnabled)
                {
                    // Filtering happens before the count check, so an entity whose leftover
                    // triggers are all disabled adds no lines.
                    missingEvents = missingEvents.FindAll(p => p.Enabled == true);
                }

                if (missingEvents.Count > 0)
                {
                    nonWhiteListedTriggers.Add(multiVideoSourceConfiguration.VideoSources[index].Name);
                    foreach (var missingEvent in missingEvents)
                    {
                        nonWhiteListedTriggers.Add("   " + missingEvent.Name);
                    }
                    nonWhiteListedTriggers.Add(" ");
                }
            }

            //! video server entity
            for (int index = 0; index < multiVideoServerConfiguration.VideoServers.Count; index++)
            {
                // The server configuration only supplies the loop count and the names; the
                // triggers themselves are looked up in multiVideoSourceConfiguration's
                // VideoServers.
                var missingEvents = CheckExistingGenericEventTriggerEntities(multiVideoSourceConfiguration, index, true);

                if (onlyEnabled)
                {
                    missingEvents = missingEvents.FindAll(p => p.Enabled == true);
                }

                if (missingEvents.Count > 0)
                {
                    nonWhiteListedTriggers.Add(multiVideoServerConfiguration.VideoServers[index].Name);
                    foreach (var missingEvent in missingEvents)
                    {
                        nonWhiteListedTriggers.Add("   " + missingEvent.Name);
                    }
                    nonWhiteListedTriggers.Add(" ");
                }
            }

            return nonWhiteListedTriggers;
        }
    }
}
