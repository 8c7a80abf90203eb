/*
 * Edits one video server, or several servers that each contribute one selected video source, as a
 * tree of configuration pages inside a configuration layer. Init collects the selected entities,
 * and SetVideoserverWithVideoSource loads their heavyweight entities and device definitions into
 * VideoServerConfiguration and VideoSourceConfigurations, snapshots them through
 * UpdateOriginalCopys, builds the pages with CreateConfigPages and initializes each page.
 * SaveConfiguration writes back only entities that differ from those snapshots, matching children
 * by position, then adjusts the virtual camera count and deletes surplus motion detection and
 * generic event trigger entities; Apply_Callback refreshes the snapshots and may run Init again. A
 * camera converter window uses the Check and Conversion methods to compare the original entities
 * with new device definitions, and the two conversion flags pause rights checks and force a full
 * save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.Hardware;
using SolneDor.ConfigurationUI.ViewModels.Video;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.ImageResources;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    using System.Linq.Expressions;
    using System.Windows;
    using OemResources = SolneDor.TextResources.OemResources;

    /// <summary>
    /// Most loops in this class index several lists in parallel:
    /// VideoServerConfiguration.VideoServers with its DeviceDefinitions and OriginalVideoServers,
    /// and each source configuration's VideoSources with its DeviceDefinitions,
    /// VideoCameraDefinitions and OriginalVideoSources. Entries therefore have to be added and
    /// removed at matching positions, or the index-based lookups in loading, checking and saving
    /// will pair the wrong entities or run out of range.
    /// </summary>
    public class VideoConfigLayerViewModel : ConfigLayerViewModel
    {
        #region MemberVariables

        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Node under which the server-level pages (general, digital inputs, digital outputs) are
        /// inserted; CreateConfigPages replaces it on every rebuild and adds it as the first child
        /// of the tree root, which is why per-source nodes start at child index 1.
        /// </summary>
        private ConfigLayerNodeEntry _videoServerNodeEntry;
        /// <summary>
        /// The entities the layer was opened for, after Init has expanded selected servers into
        /// their physical children. LoadEntitiesAndDefinitions reads them to decide which servers
        /// to load; CheckVideoSourceNumber and Apply_Callback pass them to Init again, and
        /// SetVideoserverWithVideoSource replaces them with the one source it was given.
        /// </summary>
        private List<LightweightEntity> _lightweightEntitys;
        /// <summary>
        /// Created on the first load and reused on later loads, with its server and definition
        /// lists cleared and refilled, so references held by pages built earlier stay pointed at
        /// the same object.
        /// </summary>
        internal MultiVideoServerConfiguration VideoServerConfiguration;
        /// <summary>
        /// In single-server mode there is one entry per video source of that server; when several
        /// servers are open there is a single entry holding the one selected source of each server,
        /// in server order.
        /// </summary>
        internal List<IMultiVideoSourceConfiguration> VideoSourceConfigurations = new List<IMultiVideoSourceConfiguration>();
        /// <summary>
        /// Snapshot of the sources taken by UpdateOriginalCopys, one inner list per source
        /// configuration. SaveConfiguration compares the edited source at position [i2][j] with
        /// this list, so the outer index follows the order of VideoSourceConfigurations.
        /// </summary>
        public List<List<VideoSourceEntity>> OriginalVideoSources = new List<List<VideoSourceEntity>>();
        private Guid _installationIDProperty;
        /// <summary>
        /// While set, UpdateRights returns at once and SetVideoserverWithVideoSource does not call
        /// it; SetConversionFlag also forwards the value to every source page.
        /// </summary>
        private bool _conversionInProgress = false;
        /// <summary>
        /// Once set, SaveConfiguration writes every server and source whether or not it changed,
        /// and Apply skips the base apply path and stores directly.
        /// </summary>
        private bool _conversionWasInProgress = false;
        /// <summary>
        /// Names of enabled generic event triggers that are not whitelisted, gathered by
        /// CreateConfigPages and listed in the confirmation dialog shown by
        /// SetVideoserverWithVideoSource.
        /// </summary>
        private List<string> _nonWhiteListedGenericEventTriggers = new List<string>();
        /// <summary>
        /// Set by CreateConfigPages when disabled non-whitelisted triggers exist;
        /// SetVideoserverWithVideoSource then refreshes the generic event trigger pages without
        /// asking the user.
        /// </summary>
        private bool _performDeletionOfNonWhiteListedGenericEventTriggers = false;
        /// <summary>
        /// -1 means no conversion was started; OpenCameraConverter stores the first original server
        /// ID here so CameraConverterCancelHandler can reopen that server after the layer closes.
        /// </summary>
        private long _originalVideoServerIDForCameraConversion = -1;
        /// <summary>
        /// Set by the background task started in CheckVideoSourceNumber while it creates video
        /// sources and runs Init again, so the nested CheckVideoSourceNumber call made during that
        /// Init returns false instead of starting another task.
        /// </summary>
        private bool _ignoreEntityChanges = false;
        /// <summary>
        /// Called by CloseLayer after the base layer has been closed; null means nothing extra
        /// happens.
        /// </summary>
        internal Action OnClose;
        /// <summary>
        /// Converter window opened by OpenCameraConverter; set to null when it is closed, which
        /// LayerSelected and LayerDeselected check before touching it.
        /// </summary>
        private CameraConverterWindow _cameraConverterWindow;
        #endregion

        #region Properties

        /// <summary>
        /// Exposes the same object as VideoServerConfiguration, so changes made through either name
        /// are seen by both.
        /// </summary>
        public MultiVideoServerConfiguration ServerConfiguration
        {
            get { return VideoServerConfiguration; }
        }

        /// <summary>
        /// Exposes the same list instance as VideoSourceConfigurations; the converter checks read
        /// it.
        /// </summary>
        public List<IMultiVideoSourceConfiguration> SourceConfigurations
        {
            get { return VideoSourceConfigurations; }
        }

        /// <summary>
        /// Taken from the first selected entity in Init, so it is empty until Init has run.
        /// </summary>
        public override Guid InstallationID
        {
            get { return _installationIDProperty; }
        }

        /// <summary>
        /// Reads the ID of the loaded server configuration, so it can only be used after a load has
        /// set VideoServerConfiguration; GetVideoConfigLayer compares against it.
        /// </summary>
        public override long ID
        {
            get { return VideoServerConfiguration.ID; }
        }

        /// <summary>
        /// The base refresh hook is left empty, so SetVideoserverWithVideoSource's call to it
        /// changes nothing; pages are filled by their own Init, and UpdateViewModelsInPagesEx does
        /// the full refresh for the converter.
        /// </summary>
        protected override void UpdateViewModelsInPages(bool ignoreModified)
        {
            //do nothing
        }

        /// <summary>
        /// Set to true by CreateConfigPages when any enabled non-whitelisted generic event trigger
        /// is found; SetVideoserverWithVideoSource reads it to decide whether to show the
        /// confirmation dialog.
        /// </summary>
        protected virtual bool ShowWarningNonWhiteListedGenericEventTriggersAreEnabled { get; set; }

        #endregion

        #region Contructors
        
        /// <summary>
        /// The dispatcher wrapper is handed to the base class; CheckForValidData and
        /// CheckVideoSourceNumber use it to move work onto the UI thread.
        /// </summary>
        public VideoConfigLayerViewModel(IDispatcherWrapper dispatcher)
            : base(dispatcher)
        {
        }

        /// <summary>
        /// Passes a null dispatcher to the base constructor.
        /// </summary>
        public VideoConfigLayerViewModel()
            : this(null)
        {
        }
        #endregion

        #region Converter Methods

        /// <summary>
        /// Only stores the flag; SaveConfiguration and Apply read it on the next save.
        /// </summary>
        public void SetWasConversionFlag(bool wasConversion)
        {
            this._conversionWasInProgress = wasConversion;
        }

        /// <summary>
        /// Requires VideoServerConfiguration to be a MultiVideoServerConfigurationImpl, because the
        /// cast throws otherwise; LoadEntitiesAndDefinitions creates it as that type.
        /// </summary>
        public void SetConversionFlag(bool conversion)
        {
            this._conversionInProgress = conversion;
            ((MultiVideoServerConfigurationImpl)this.VideoServerConfiguration).MultiDigitalInputItemsProperty = null;
            ((MultiVideoServerConfigurationImpl)this.VideoServerConfiguration).MultiDigitalOutputItemsProperty = null;

            // Only source pages carry the flag; pages of other types are passed over.
            foreach (IConfigPageViewModel page in base.ConfigPages)
            {
                VSConfigPageViewModel vsPage = page as VSConfigPageViewModel;
                if (vsPage != null)
                {
                    vsPage.ConversionInProgress = conversion;
                }
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Refreshes all pages and gathers their validation messages for the converter. A first
        /// pass pulls entity data into each page and writes it straight back with
        /// UpdateEntity(null), then the GUI is updated and the layer marked modified. A second pass
        /// refreshes again and turns each failed DataValid into an entry with InvalidEntries set,
        /// plus one plain entry for each failing DataReasonable result. Example: a page with one
        /// invalid value and two warnings adds three entries; an empty list means every page
        /// passed.
        /// </summary>
        public List<CameraConverterResultViewModel> UpdateViewModelsInPagesEx()
        {
            List<CameraConverterResultViewModel> resultList = new List<CameraConverterResultViewModel>();

            foreach (IConfigPageViewModel page in base.ConfigPages)
            {
                // The first pass must finish for all pages before validation, so each page is
                // validated against values every other page has already written back.
                page.UpdateViewModel(base.EntityAgent, false);
                page.UpdateEntity(null);
            }
            base.UpdateGUI();
            this.IsModified = true;

            foreach (IConfigPageViewModel page in base.ConfigPages)
            {
                page.UpdateViewModel(base.EntityAgent, false);

                // Only hard errors set InvalidEntries; the DataReasonable entries added below
                // leave it at its default.
                DataValidResult dataValidResult = page.DataValid();
                if (!dataValidResult.IsValid)
                {
                    CameraConverterResultViewModel configPageValidationResult = new CameraConverterResultViewModel();
                    configPageValidationResult.ConfigPage = page;
                    configPageValidationResult.ErrorMsg = dataValidResult.Message;
                    configPageValidationResult.InvalidEntries = true;
                    resultList.Add(configPageValidationResult);
                }
                //results could only be warning or info messages
                foreach (DataValidResult dataValidWarningResult in page.DataReasonable())
                {
                    if (!dataValidWarningResult.IsValid)
                    {
                        CameraConverterResultViewModel configPageValidationResult = new CameraConverterResultViewModel();
                        configPageValidationResult.ConfigPage = page;
                        configPageValidationResult.ErrorMsg = dataValidWarningResult.Message;
                        resultList.Add(configPageValidationResult);
                    }
                }
            }

            return resultList;
        }

        /// <summary>
        /// Lists what a conversion to the new device definitions would lose. It queues every
        /// trigger that would disappear, mapped to its parent server or source, adds page-level
        /// warnings on the way, and finally runs one reference search over all queued IDs, adding
        /// one formatted message for each reference found. Surplus triggers that nothing references
        /// only show up through the page-level warnings.
        /// </summary>
        public List<CameraConverterResultViewModel> ConversionCheckForTriggerReferences()
        {
            List<CameraConverterResultViewModel> resultList = new List<CameraConverterResultViewModel>();
            // Maps each trigger that may be lost to the server or source that owns it; the parent
            // later gives context to the reference entry built for each search result.
            Dictionary<LightweightEntity, LightweightEntity> dictToCheck = new Dictionary<LightweightEntity, LightweightEntity>();
            // Not cleared between servers or sources, so it accumulates every generic event
            // trigger found so far in both loops.
            List<HeavyweightEntity> genericEventTriggerList = new List<HeavyweightEntity>();

            //Special Treatment if number of triggers has changed - only show conversion errors for used (by user) triggers
            for(int i = 0; i < this.ServerConfiguration.OriginalVideoServers.Count; i++)
            {
                int originalNumOfInput = 0;
                int originalNumOfOutput = 0;
                int newNumOfInput = this.ServerConfiguration.DeviceDefinitions[i].NoOfInputs;
                int newNumOfOutput = this.ServerConfiguration.DeviceDefinitions[i].NoOfOutputs;
                LightweightEntity parent = EntityAgent.GetLightweightEntity(this.ServerConfiguration.OriginalVideoServers[i].ID);

                // Only high-level digital children are counted; every generic event trigger of the
                // server is queued regardless of the counts, because a conversion can drop any of
                // them.
                foreach (HeavyweightEntity child in this.ServerConfiguration.OriginalVideoServers[i].Children)
                {
                    if (child.Type == EntityType.DigitalInputHigh)
                    {
                        originalNumOfInput++;
                    }
                    else if (child.Type == EntityType.DigitalOutputHigh)
                    {
                        originalNumOfOutput++;
                    }
                    else if (child.Type == EntityType.GenericEventTriggerInput)
                    {
                        genericEventTriggerList.Add(child);
                        LightweightEntity triggerToCheck = EntityAgent.GetLightweightEntity(child.ID);
                        dictToCheck.Add(triggerToCheck, parent);
                    }
                }

                // Example: 8 original high inputs but 4 in the new definition gives diff 4, so j
                // runs 4 to 7 and the fifth to eighth high inputs, plus the low inputs at the same
                // positions, are queued. Only the first digital input page gets the warning,
                // because of the break.
                if(originalNumOfInput > newNumOfInput)
                {
                    foreach (IConfigPageViewModel configPage in base.ConfigPages)
                    {
                        if(configPage is VSrvDigitalInputConfigPageViewModel)
                        {
                            CameraConverterResultViewModel configPageValidationResult = new CameraConverterResultViewModel();
                            configPageValidationResult.ConfigPage = configPage;
                            configPageValidationResult.ErrorMsg = Resource1.Conversion_DigitalIO_Warning;
                            resultList.Add(configPageValidationResult);
                            break;
                        }
                    }

                    // The high and low lists keep the server's child order, so the j-th low input
                    // is taken as the partner of the j-th high input.
                    List<HeavyweightEntity> digInTrigger = this.ServerConfiguration.OriginalVideoServers[i].Children.FindAll(p => p.Type == EntityType.DigitalInputHigh);
                    int diff = (originalNumOfInput - newNumOfInput);
                    if (diff > 0)
                    {
                        List<HeavyweightEntity> digInLowTrigger = this.ServerConfiguration.OriginalVideoServers[i].Children.FindAll(p => p.Type == EntityType.DigitalInputLow);
                        for (int j = newNumOfInput; j < (newNumOfInput + diff); j++)
                        {
                            LightweightEntity digHigh = EntityAgent.GetLightweightEntity(digInTrigger[j].ID);
                            LightweightEntity digLow = EntityAgent.GetLightweightEntity(digInLowTrigger[j].ID);

                            dictToCheck.Add(digHigh, parent);
                            dictToCheck.Add(digLow, parent);
                        }
                    }
                }

                // Same rule as for inputs: example 4 original outputs and 2 new gives j = 2 and 3,
                // queuing the third and fourth high outputs and the low outputs at those
                // positions.
                if (originalNumOfOutput > newNumOfOutput)
                {
                    foreach (IConfigPageViewModel configPage in base.ConfigPages)
                    {
                        if (configPage is VSrvDigitalOutputConfigPageViewModel)
                        {
                            CameraConverterResultViewModel configPageValidationResult = new CameraConverterResultViewModel();
                            configPageValidationResult.ConfigPage = configPage;
                            configPageValidationResult.ErrorMsg = Resource1.Conversion_DigitalO_Warning;
                            resultList.Add(configPageValidationResult);
                            break;
                        }
                    }

                    List<HeavyweightEntity> digOutTrigger = this.ServerConfiguration.OriginalVideoServers[i].Children.FindAll(p => p.Type == EntityType.DigitalOutputHigh);
                    int diff = (originalNumOfOutput - newNumOfOutput);
                    if (diff > 0)
                    {
                        List<HeavyweightEntity> digOutLowTrigger = this.ServerConfiguration.OriginalVideoServers[i].Children.FindAll(p => p.Type == EntityType.DigitalOutputLow);
                        for (int j = newNumOfOutput; j < (newNumOfOutput + diff); j++)
                        {
                            LightweightEntity digHigh = EntityAgent.GetLightweightEntity(digOutTrigger[j].ID);
                            LightweightEntity digLow = EntityAgent.GetLightweightEntity(digOutLowTrigger[j].ID);

                            dictToCheck.Add(digHigh, parent);
                            dictToCheck.Add(digLow, parent);
                        }
                    }
                }
            }
            
            //Check source triggers such as motion detection and generic event triggers
            for (int i = 0; i < this.SourceConfigurations.Count; i++)
            {
                for (int j = 0; j < this.SourceConfigurations[i].OriginalVideoSources.Count; j++)
                {
                    int originalHwmdNumOfInput = 0;
                    HeavyweightEntity refImageDeviation = null;
                    HeavyweightEntity videoLossTrigger = null;
                    LightweightEntity videoSource = EntityAgent.GetLightweightEntity(this.SourceConfigurations[i].OriginalVideoSources[j].ID);
                    // The new motion detection input count comes from the configuration as a
                    // whole, so every source in it is compared against the same number.
                    int newHwmdNumOfInput = this.SourceConfigurations[i].NoOfHwmdInputs;

                    // For video loss and reference image deviation only the last matching child is
                    // kept; motion detection inputs are counted and generic event triggers queued.
                    foreach (HeavyweightEntity child in this.SourceConfigurations[i].OriginalVideoSources[j].Children)
                    {
                        if (child.Type == EntityType.HWMotionDetectionInput)
                        {
                            originalHwmdNumOfInput++;
                        }
                        else if (child.Type == EntityType.VideoAnalysis_VideoLossTrigger)
                        {
                            videoLossTrigger = child;
                        }
                        else if (child.Type == EntityType.VideoAnalysis_ReferenceImageDeviationTrigger)
                        {
                            refImageDeviation = child;
                        }
                        else if (child.Type == EntityType.GenericEventTriggerInput)
                        {
                            genericEventTriggerList.Add(child);
                            LightweightEntity triggerToCheck = EntityAgent.GetLightweightEntity(child.ID);
                            dictToCheck.Add(triggerToCheck, videoSource);
                        }
                    }

                    // There is no break here, so every matching page gets an entry for this
                    // source. Because genericEventTriggerList is never cleared, the generic event
                    // check is true for this source and every later one once any trigger from a
                    // server or an earlier source has been collected.
                    foreach (IConfigPageViewModel configPage in base.ConfigPages)
                    {
                        if (originalHwmdNumOfInput > newHwmdNumOfInput)
                        {
                            if (configPage is VSHDMotionDetectionViewModel)
                            {
                                CameraConverterResultViewModel configPageValidationResult = new CameraConverterResultViewModel();
                                configPageValidationResult.ConfigPage = configPage;
                                configPageValidationResult.ErrorMsg = Resource1.Conversion_MotionDetectionIO_Warning;
                                resultList.Add(configPageValidationResult);
                            }
                        }
                        if (genericEventTriggerList.Count > 0)
                        {
                            if (configPage is VSGenericEventTriggersConfigPageViewModel)
                            {
                                CameraConverterResultViewModel configPageValidationResult = new CameraConverterResultViewModel();
                                configPageValidationResult.ConfigPage = configPage;
                                configPageValidationResult.ErrorMsg = Resource1.Conversion_GenericEvents_Warning;
                                resultList.Add(configPageValidationResult);
                            }
                        }
                    }

                    // Example: 4 original motion detection inputs and 1 in the new definition
                    // gives diff 3, so k runs 1 to 3 and the second to fourth inputs, in child
                    // order, are queued under this source.
                    if (originalHwmdNumOfInput > newHwmdNumOfInput)
                    {
                        List<HeavyweightEntity> hwmdInTrigger = this.SourceConfigurations[i].OriginalVideoSources[j].Children.FindAll(p => p.Type == EntityType.HWMotionDetectionInput);
                        int diff = (originalHwmdNumOfInput - newHwmdNumOfInput);

                        if (diff > 0)
                        {
                            for (int k = newHwmdNumOfInput; k < (newHwmdNumOfInput + diff); k++)
                            {
                                LightweightEntity add = EntityAgent.GetLightweightEntity(hwmdInTrigger[k].ID);
                                dictToCheck.Add(add, videoSource);
                            }
                        }
                    }
                    // When the new definition cannot detect tampering, a warning without a page is
                    // added and the deviation trigger is queued for the reference search.
                    if (refImageDeviation != null && !this.SourceConfigurations[i].DeviceDefinitions[j].MiscVideoServerCapabilities.CanDetectTampering)
                    {
                        CameraConverterResultViewModel configPageValidationResult = new CameraConverterResultViewModel() { ConfigPage = null, ErrorMsg = Resource1.Conversion_Tampering_Warning };
                        resultList.Add(configPageValidationResult);
                        LightweightEntity add = EntityAgent.GetLightweightEntity(refImageDeviation.ID);
                        dictToCheck.Add(add, videoSource);
                    }
                    // Same rule for video loss: a page-less warning, and the trigger is queued for
                    // the reference search.
                    if (videoLossTrigger != null && !this.SourceConfigurations[i].DeviceDefinitions[j].MiscVideoServerCapabilities.CanDetectVideoloss)
                    {
                        CameraConverterResultViewModel configPageValidationResult = new CameraConverterResultViewModel() { ConfigPage = null, ErrorMsg = Resource1.Conversion_Videoloss_Warning };
                        resultList.Add(configPageValidationResult);
                        LightweightEntity add = EntityAgent.GetLightweightEntity(videoLossTrigger.ID);
                        dictToCheck.Add(add, videoSource);
                    }
                }
            }

            //check remaining entities for references
            if (dictToCheck.Count > 0)
            {
                List<long> ids = new List<long>();
                foreach (LightweightEntity entity in dictToCheck.Keys)
                {
                    ids.Add(entity.ID);
                }

                // One search covers every queued ID in the config-mode installation; each result
                // names the found entity and what refers to it.
                List<EntityReferenceSearchResult> results = new EntityReferenceSearch().GetReferences(ApplicationViewModel.ViewModel.ConfigModeInstallationID, 0, ids.ToArray()).ReturnValue;
                foreach (EntityReferenceSearchResult result in results)
                {
                    // The indexer lookup needs result.FoundEntity to compare equal to the key
                    // queued above; the parent stored under that key gives the entry its context.
                    ConfigModeSearchReferencesEntryViewModel configModeSearchReferences = new ConfigModeSearchReferencesEntryViewModel(dictToCheck[result.FoundEntity], result);
                    CameraConverterResultViewModel configPageValidationResult = new CameraConverterResultViewModel() { ConfigPage = null };
                    // The message is chosen by the found entity's type; for digital inputs and
                    // outputs the high and low variants share one text.
                    if (result.FoundEntity.IsEqualOrSubtypeOf(EntityType.DigitalInputHigh) || result.FoundEntity.IsEqualOrSubtypeOf(EntityType.DigitalInputLow))
                    {
                        configPageValidationResult.ErrorMsg = String.Format(Resource1.Conversion_DigitalIO_UsedWarning, configModeSearchReferences.FoundEntity, configModeSearchReferences.ReferenceDescription, configModeSearchReferences.ReferenceEntity);
                    }
                    else if (result.FoundEntity.IsEqualOrSubtypeOf(EntityType.DigitalOutputHigh) || result.FoundEntity.IsEqualOrSubtypeOf(EntityType.DigitalOutputLow))
                    {
                        configPageValidationResult.ErrorMsg = String.Format(Resource1.Conversion_DigitalO_UsedWarning, configModeSearchReferences.FoundEntity, configModeSearchReferences.ReferenceDescription, configModeSearchReferences.ReferenceEntity);
                    }
                    else if (result.FoundEntity.IsEqualOrSubtypeOf(EntityType.HWMotionDetectionInput))
                    {
                        configPageValidationResult.ErrorMsg = String.Format(Resource1.Conversion_MotionDetection_UsedWarning, configModeSearchReferences.FoundEntity, configModeSearchReferences.ReferenceDescription, configModeSearchReferences.ReferenceEntity);
                    }
                    else if (result.FoundEntity.IsEqualOrSubtypeOf(EntityType.VideoAnalysis_ReferenceImageDeviationTrigger))
                    {
                        configPageValidationResult.ErrorMsg = String.Format(Resource1.Conversion_Tampering_UsedWarning, configModeSearchReferences.FoundEntity, configModeSearchReferences.ReferenceDescription, configModeSearchReferences.ReferenceEntity);
                    }
                    else if (result.FoundEntity.IsEqualOrSubtypeOf(EntityType.VideoAnalysis_VideoLossTrigger))
                    {
                        configPageValidationResult.ErrorMsg = String.Format(Resource1.Conversion_Videoloss_UsedWarning, configModeSearchReferences.FoundEntity, configModeSearchReferences.ReferenceDescription, configModeSearchReferences.ReferenceEntity);
                    }
                    else if (result.FoundEntity.IsEqualOrSubtypeOf(EntityType.GenericEventTriggerInput))
                    {
                        configPageValidationResult.ErrorMsg = String.Format(Resource1.Conversion_GenericEvent_UsedWarning, configModeSearchReferences.FoundEntity, configModeSearchReferences.ReferenceDescription, configModeSearchReferences.ReferenceEntity);
                    }

                    resultList.Add(configPageValidationResult);
                }
            }

            return resultList;
        }

        /// <summary>
        /// Checks each original source against the stream limit of its new definition's default
        /// capture mode. The base stream counts as one, so the total is VideoProfiles.Count + 1;
        /// example: 3 additional profiles give 4, which exceeds a maximum of 3. However many
        /// sources exceed the limit, one entry is returned, and null means none did.
        /// </summary>
        public CameraConverterResultViewModel CheckNumberOfStreams()
        {
            CameraConverterResultViewModel resultViewModel = null;
            for (int i = 0; i < this.SourceConfigurations.Count; i++)
            {
                for (int j = 0; j < this.SourceConfigurations[i].OriginalVideoSources.Count; j++)
                {
                    if ((this.SourceConfigurations[i].OriginalVideoSources[j].VideoProfiles.Count + 1) > this.SourceConfigurations[i].DeviceDefinitions[j].DefaultCaptureMode.MaxTotalNumberOfStreams)
                    {
                        resultViewModel = new CameraConverterResultViewModel();
                        resultViewModel.ErrorMsg = Resource1.Conversion_Streams_Warning;
                    }
                }
            }
            return resultViewModel;
        }

        /// <summary>
        /// Warns only for sources that have presets enabled and at least one PresetPositionEntity
        /// child. The entry points at the first preset page; null comes back when no source
        /// qualifies or no preset page exists.
        /// </summary>
        public CameraConverterResultViewModel CheckPTZPresets()
        {
            CameraConverterResultViewModel resultViewModel = null;
            for (int i = 0; i < this.SourceConfigurations.Count; i++)
            {
                for (int j = 0; j < this.SourceConfigurations[i].OriginalVideoSources.Count; j++)
                {
                    if(this.SourceConfigurations[i].OriginalVideoSources[j].PresetPositionsEnabled)
                    {
                        int index = 0;
                        // index counts preset children; only whether it is above zero matters.
                        foreach (HeavyweightEntity child in this.SourceConfigurations[i].OriginalVideoSources[j].Children)
                        {
                            if(child is PresetPositionEntity)
                            {
                                index++;
                            }
                        }

                        if(index > 0)
                        {
                            foreach(IConfigPageViewModel page in base.ConfigPages)
                            {
                                if(page is VSPreSetConfigPageViewModel)
                                {
                                    resultViewModel = new CameraConverterResultViewModel();
                                    resultViewModel.ConfigPage = page;
                                    resultViewModel.ErrorMsg = Resource1.Conversion_PTZ_Preset_Warning;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return resultViewModel;
        }

        /// <summary>
        /// After the camera's PTZ setting changed, each preset page takes the kind it would be created with: a source
        /// without PTZ on a core of version 6.5 or later has digital presets, with their caption.
        /// </summary>
        public void UpdatePresetPageName()
        {
            // The version test needs the agent to be the concrete EntityAgentImpl; with any other
            // agent, or a page without a camera entity, the page is set to non-digital.
            foreach (VSPreSetConfigPageViewModel page in ConfigPages.OfType<VSPreSetConfigPageViewModel>())
            {
                page.IsDigitalPresetConfigPage = page.CameraEntity != null && !page.CameraEntity.PTZEnabled
                    && this.EntityAgent is EntityAgentImpl agent && agent.ServerVersion >= new Version("6.5");
            }
        }

        /// <summary>
        /// Each original server-based motion detection channel is checked on its own: tampering and
        /// the automatic reference image check each add a page-less entry, so a channel with both
        /// adds two. An empty list means neither feature was on.
        /// </summary>
        public List<CameraConverterResultViewModel> CheckTamperingReferenceImage()
        {
            List<CameraConverterResultViewModel> resultViewModelList = new List<CameraConverterResultViewModel>();

            for (int i = 0; i < this.SourceConfigurations.Count; i++)
            {
                for (int j = 0; j < this.SourceConfigurations[i].OriginalServerBasedMotionDetectionChannels.Count; j++)
                {
                    if (this.SourceConfigurations[i].OriginalServerBasedMotionDetectionChannels[j].PerformTampering)
                    {
                        CameraConverterResultViewModel resultViewModel = new CameraConverterResultViewModel();
                        resultViewModel.ConfigPage = null;
                        resultViewModel.ErrorMsg = Resource1.Conversion_Tampering_Warning;
                        resultViewModelList.Add(resultViewModel);
                    }

                    if (this.SourceConfigurations[i].OriginalServerBasedMotionDetectionChannels[j].PerformAutomaticReferenceImageCheck)
                    {
                        CameraConverterResultViewModel resultViewModel = new CameraConverterResultViewModel();
                        resultViewModel.ConfigPage = null;
                        resultViewModel.ErrorMsg = Resource1.Conversion_Reference_Warning;
                        resultViewModelList.Add(resultViewModel);
                    }
                }
            }
            return resultViewModelList;
        }

        /// <summary>
        /// Only enabled masks count; a source whose masks are all disabled adds no warning. The
        /// entry points at the first privacy masking page, and null means no source qualified or no
        /// such page exists.
        /// </summary>
        public CameraConverterResultViewModel CheckPrivacyMask()
        {
            CameraConverterResultViewModel resultViewModel = null;
            for (int i = 0; i < this.SourceConfigurations.Count; i++)
            {
                for (int j = 0; j < this.SourceConfigurations[i].OriginalVideoSources.Count; j++)
                {
                    if (this.SourceConfigurations[i].OriginalVideoSources[j].PrivacyMasks.Count > 0)
                    {
                        int index = 0;
                        foreach (VsPrivacyMask privacyMask in this.SourceConfigurations[i].OriginalVideoSources[j].PrivacyMasks)
                        {
                            if (privacyMask.Enabled)
                            {
                                index++;
                            }
                        }

                        if (index > 0)
                        {
                            foreach (IConfigPageViewModel page in base.ConfigPages)
                            {
                                if (page is VSPrivacyMaskingConfigPageViewModel)
                                {
                                    resultViewModel = new CameraConverterResultViewModel();
                                    resultViewModel.ConfigPage = page;
                                    resultViewModel.ErrorMsg = Resource1.Conversion_Privacy_Warning;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return resultViewModel;
        }

        /// <summary>
        /// Prepares a source's cropping for virtual cameras. Cropping is switched on exactly when
        /// the server uses virtual cameras, and the crop rectangle is filled from the capture mode
        /// only where its height or width is not positive. The aspect flags are chosen only when
        /// this call filled in a missing size, so a rectangle set earlier keeps its ratio.
        /// </summary>
        public static void ModifyVCamVideoSource(ref VideoSourceEntity videoSourceEntity, VideoServerEntity videoServer, DeviceDefinition deviceDefinition)
        {
            videoSourceEntity.Cropping.Enabled = videoServer.UseVirtualCameras;
            var captureMode = videoServer.CaptureModeResolution;
            // A missing or zero-width server capture mode falls back to the definition's default
            // capture mode; if that is null too, the cropping is left untouched.
            if (captureMode == null || captureMode.Width < 1)
            {
                captureMode = deviceDefinition.DefaultCaptureMode.Resolution;
            }
            if (captureMode != null)
            {
                bool initializeCropping = false;
                if (videoSourceEntity.Cropping.CroppingRectangleHeight <= 0)
                {
                    videoSourceEntity.Cropping.CroppingRectangleHeight = captureMode.Height;
                    initializeCropping = true;
                }
                if (videoSourceEntity.Cropping.CroppingRectangleWidth <= 0)
                {
                    videoSourceEntity.Cropping.CroppingRectangleWidth = captureMode.Width;
                    initializeCropping = true;
                }
                // Virtual test camera types get neither ratio flag, whatever the size.
                if (GetEntityAgent(videoServer.InstallationID).IsEqualOrSubtypeOf(EntityType.VirtualTestCam, videoServer.Type))
                {
                    videoSourceEntity.Cropping.Use16to9 = false;
                    videoSourceEntity.Cropping.Use4to3 = false;
                }
                else
                {
                    if (initializeCropping)
                    {
                        // Integer division: 1920x1080 gives 120 = 120, so 16:9; 640x480 gives 53
                        // against 40, so 4:3. Near sizes such as 1920x1088 also give 120 = 120 and
                        // count as 16:9.
                        if ((captureMode.Height / 9) == (captureMode.Width / 16))
                        {
                            videoSourceEntity.Cropping.Use16to9 = true;
                            videoSourceEntity.Cropping.Use4to3 = false;
                        }
                        else
                        {
                            videoSourceEntity.Cropping.Use16to9 = false;
                            videoSourceEntity.Cropping.Use4to3 = true;
                        }
                    }
                }
            }
        }
        #endregion

        #region Overridden Methods

        /// <summary>
        /// Wraps the single entity so both overloads follow the same path.
        /// </summary>
        public override Error Init(LightweightEntity entity)
        {
            return Init(new List<LightweightEntity> { entity});
        }

        /// <summary>
        /// Refuses to open while any open video layer holds a multi-server configuration. It takes
        /// the installation from the first entity, which requires a non-empty list. When several
        /// entities are given, each server is replaced by its physical children and duplicates are
        /// dropped. Example: a server S with sources A and B, selected together with A, gives [A,
        /// B, A] and then [A, B]. It then loads everything and marks the layer modified if any
        /// source has surplus motion detection inputs.
        /// </summary>
        public override Error Init(List<LightweightEntity> entitys)
        {
            //Loop through all opened video configurations and check that no other layer is a multiconfig layer
            foreach (ConfigLayerViewModel viewModel in ApplicationViewModel.ViewModel.GetAllOpenConfigLayers())
            {
                if (viewModel is VideoConfigLayerViewModel)
                {
                    if ((viewModel as VideoConfigLayerViewModel).VideoServerConfiguration.IsMultiConfig)
                    {
                        return new Error(ErrorCode.CouldNotOpenConfigLayer);
                    }
                }
            }
            
            // Indexing the first entry requires at least one entity; the other entities are taken
            // to belong to the same installation.
            _installationIDProperty = entitys[0].InstallationID;
            if (entitys.Count > 1)
            {
                List<LightweightEntity> multi = new List<LightweightEntity>();
                foreach (LightweightEntity entity in entitys)
                {
                    if (EntityAgent.IsEqualOrSubtypeOf(SolneDor.Base.EntityType.VideoServer, entity.Type))
                    {
                        multi.AddRange(entity.GetPhysicalChildren());
                    }
                    else
                    {
                        multi.Add(entity);
                    }
                }
                entitys = multi.Distinct().ToList();
            }
            _lightweightEntitys = entitys;
            // Commands are set up before loading so pages created below can bind to them.
            this.InitCommands();

            // Passing nulls makes the load use _lightweightEntitys as set just above.
            Error error = SetVideoserverWithVideoSource(null, null);
            
            // Marking the layer modified makes the surplus motion detection inputs count as an
            // unsaved change, which SaveConfiguration removes through DeleteRedundantEntities.
            this.CheckForRedundantMotionDetectionInputsAndMarkAsModified();
            return error;
        }

        private void CheckForRedundantMotionDetectionInputsAndMarkAsModified()
        {
            foreach (IMultiVideoSourceConfiguration config in VideoSourceConfigurations)
            {
                // The callback ignores its three arguments; finding any surplus at all is enough
                // to set IsModified.
                this.CheckForRedundantMotionDetectionInputsAndExecuteFunction(config, (dummyA, dummyB, dummyC) => { IsModified = true; return Error.OK; });
            }
        }

        /// <summary>
        /// Has two modes. With null servers, the entities come from _lightweightEntitys. With a
        /// list of servers, videoSourceEntity must be non-null; it becomes the only selected
        /// source, and _lightweightEntitys is replaced by a lightweight entity built from it so
        /// later reloads reopen that source. Both modes then snapshot the originals, rebuild and
        /// initialize the pages, and hook up event and license handlers; the result is the first
        /// page init error, or OperationCanceled when the user rejects the trigger warning.
        /// </summary>
        public Error SetVideoserverWithVideoSource(List<VideoServerEntity> videoServers, VideoSourceEntity videoSourceEntity)
        {
            // Because the list is emptied here, the loader always builds fresh source
            // configurations on this path instead of reusing existing entries.
            VideoSourceConfigurations.Clear();

            Error error;
            if (videoServers == null)
            {
                error = LoadEntitiesAndDefinitions();
            }
            else
            {
                List<long> videoSourceIDs = new List<long>();
                videoSourceIDs.Add(videoSourceEntity.ID);

                error = LoadEntitiesAndDefinitions(videoServers, videoSourceIDs);

                _lightweightEntitys = new List<LightweightEntity>(){
                    new LightweightEntity(videoSourceEntity.InstallationID, videoSourceEntity.ID, videoSourceEntity.Name, videoSourceEntity.Type, 
                        videoSourceEntity.MediaID, videoSourceEntity.Enabled, videoSourceEntity.Status)
                };
            }

            // On a load error nothing is snapshotted or rebuilt, and the existing pages stay as
            // they were.
            if (error != Error.OK)
            {
                return error;
            }

            // The root is created only once and keeps its first name; CreateConfigPages clears its
            // children on each rebuild.
            if (ConfigPagesTreeRoot == null)
            {
                ConfigPagesTreeRoot = new ConfigLayerNodeEntry(VideoServerConfiguration.Name.Value);
            }

            // The snapshot has to exist before CreateConfigPages, because CreateSecondStream adds
            // its new profile to OriginalVideoSources[0] of each configuration.
            UpdateOriginalCopys();

            this.CreateConfigPages();

            if(EventAgent != null)
            {
                // Unsubscribing before subscribing keeps exactly one handler when this method runs
                // several times on the same layer.
                EventAgent.HeavyweightEventReceived -= OnEntityEvent;
                EventAgent.HeavyweightEventReceived += OnEntityEvent;
            }

            var initError = Error.OK;
            // Only the first failing page's error is kept; later pages are still initialized with
            // their errors discarded, and they do not get this layer assigned as
            // ConfigLayerViewModel here.
            foreach (IConfigPageViewModel configPage in base.ConfigPages)
            {

                if (initError == Error.OK)
                {
                    configPage.ConfigLayerViewModel = this;
                    configPage.Init(base.EntityAgent, out initError);
                }
                else
                {
                    Error dummy;
                    configPage.Init(base.EntityAgent, out dummy);
                }
                
            }

            UpdateViewModelsInPages(false);

            // The first node is selected so the layer opens with a page showing.
            if (ConfigLayerNodes.Count != 0)
            {
                ConfigLayerNodes[0].IsSelected = true;
            }

            // This may reload definitions and rebuild the pages, or start a background task that
            // creates missing sources and calls Init again.
            this.CheckForOutstandingOnlineDefinitions(); //it needs to be called first so it can update definitions in all targets

            if (!this._conversionInProgress)
            {
                this.UpdateRights();
            }
            // Removed first and then added, so repeated calls leave one subscription per event;
            // Dispose removes them.
            InstallationManager.GetInstance().AuthorizationChanged -= InstallationChanged;
            InstallationManager.GetInstance().AuthorizationChanged += InstallationChanged;
            LicenseChangeNotification.GetInstance().LicenseChanged -= InstallationChanged;
            LicenseChangeNotification.GetInstance().LicenseChanged += InstallationChanged;            
            // Passing false means only nodes of sources in _lightweightEntitys end up expanded.
            SetConfigPagesIsExpandedState(_lightweightEntitys, false);
            CheckForOldConfiguration();
            // The dialog lists the names gathered by CreateConfigPages; OK refreshes every generic
            // event trigger page under a wait cursor, and any other answer returns
            // OperationCanceled with the layer already loaded.
            if (ShowWarningNonWhiteListedGenericEventTriggersAreEnabled)
            {
                if (VmsDialogs.ShowMessages(Resource1.ConfigurationDeleteGenericEventTriggerWarning, _nonWhiteListedGenericEventTriggers, VmsDialogImage.Exclamation) == VmsDialogResult.OK)
                {
                    // Update all Generic Event Trigger Page: this resets the dropdown because the combination in the database is invalid so the database would never return a valid combination!
                    DelegateUtils.WaitCursor = true;
                    foreach (IConfigPageViewModel configPage in base.ConfigPages.FindAll(p => p is VSGenericEventTriggersConfigPageViewModel))
                    {
                        configPage.UpdateViewModel(base.EntityAgent, false);
                    }
                    DelegateUtils.WaitCursor = false;
                }
                else
                {
                    return new Error(ErrorCode.OperationCanceled);
                }
            }
            else if(_performDeletionOfNonWhiteListedGenericEventTriggers)
            {
                // Update all Generic Event Trigger Page: this resets the dropdown because the combination in the database is invalid so the database would never return a valid combination!
                DelegateUtils.WaitCursor = true;
                foreach (IConfigPageViewModel configPage in base.ConfigPages.FindAll(p => p is VSGenericEventTriggersConfigPageViewModel))
                {
                    configPage.UpdateViewModel(base.EntityAgent, false);
                }
                DelegateUtils.WaitCursor = false;
            }
            // Returns the page initialization error rather than OK, so a failing page is reported
            // even though the layer has been built.
            return initError;
        }
        
        /// <summary>
        /// Passing false collapses every source node except those of the given entities.
        /// </summary>
        public override void UpdateExpandedState(List<LightweightEntity> entities)
        {
            SetConfigPagesIsExpandedState(entities, false);
        }

        /// <summary>
        /// Child node i + 1 belongs to source configuration i, because node 0 is the video server
        /// node. &amp; binds tighter than |, so the result is (keepIsExpanded and wasExpanded) or
        /// isCurrentCamera. Example: with keepIsExpanded false, only the nodes of the passed
        /// entities are expanded. Each configuration's first source decides whether it is current.
        /// </summary>
        private void SetConfigPagesIsExpandedState(List<LightweightEntity> entitys, bool keepIsExpanded)
        {
            // if we have more than one videostream just expand the first one
            if (this.VideoServerConfiguration.IsMultiConfig || this.VideoSourceConfigurations.Count == 1)
            {
                return;
            }

            List<long> entityIds = entitys.ConvertAll(new Converter<LightweightEntity, long>(entity => { return entity.ID; }));
            for (int i = 0; i < this.VideoSourceConfigurations.Count; i++)
            {
                if (ConfigPagesTreeRoot.ChildNodes.Count > i + 1)
                {
                    var wasExpanded = ConfigPagesTreeRoot.ChildNodes[i + 1].IsExpanded;
                    var isCurrentCamera = entityIds.Contains(this.VideoSourceConfigurations[i].VideoSources[0].ID);
                    ConfigPagesTreeRoot.ChildNodes[i + 1].IsExpanded = keepIsExpanded & wasExpanded | isCurrentCamera;
                }
            }
        }

        /// <summary>
        /// Collects every source whose standard or alarm recording still has TimeBasedRecording set
        /// to false and lists their names under one info dialog; nothing is shown when there are
        /// none.
        /// </summary>
        private void CheckForOldConfiguration()
        {
            var videoSourcesWithTimebasedFlagUntouched = new List<VideoSourceEntity>();
            foreach (IMultiVideoSourceConfiguration multiVideoSourceConfiguration in VideoSourceConfigurations)
            {
                foreach (var videoSourceEntity in multiVideoSourceConfiguration.VideoSources)
                {
                    if (videoSourceEntity.StandardRecording.TimeBasedRecording == false || videoSourceEntity.AlarmRecording.TimeBasedRecording == false)
                    {
                        videoSourcesWithTimebasedFlagUntouched.Add(videoSourceEntity);
                    }
                }
            }

            if (videoSourcesWithTimebasedFlagUntouched.Count > 0)
            {
                var strHeader = Resource1.Configuration_Video_UpdateTimebasedRecordingWarningMessage;
                var stringBuilder = new StringBuilder();
                stringBuilder.AppendLine(Resource1.Configuration_Video_UpdateTimebasedRecordingWarningDescription);
                foreach (var videoSourceEntity in videoSourcesWithTimebasedFlagUntouched)
                {
                    stringBuilder.AppendLine(videoSourceEntity.Name);
                }

                // The wait cursor is reset first so the dialog is not shown under a busy cursor.
                DelegateUtils.ResetWaitCursor();
                VmsDialogs.ShowInfo(strHeader, stringBuilder.ToString());
            }
        }

        /// <summary>
        /// Refreshes the caption and icon after an event about this layer's own entity. The icon is
        /// replaced only when there is exactly one source and its lightweight entity can be found.
        /// An exception from the online definition check is logged, shown and closes the layer;
        /// UpdateRights and the caption update still run afterwards.
        /// </summary>
        protected override void UpdateOnEventWithSourceAsSelf()
        {
            DisplayName = VideoServerConfiguration.Name.Value;
            if (VideoSourceConfigurations.Count == 1 && VideoSourceConfigurations[0].VideoSources.Count == 1)
            {
                LightweightEntity videoSourceLightweigt = EntityAgent.GetLightweightEntity(VideoSourceConfigurations[0].VideoSources[0].ID);
                if (videoSourceLightweigt != null)
                {
                    long mediaID = videoSourceLightweigt.MediaID;
                    // The icon uses the source's media ID with a size of 16, the same size
                    // LoadEntitiesAndDefinitions uses.
                    DisplayImage = new ImageIdentifier(InstallationID, mediaID, 16);
                }
            }

            try
            {
                this.CheckForOutstandingOnlineDefinitions();
            }
            catch (Exception ex)
            {
                Log.Info("UpdateOnEventWithSourceAsSelf", "Exception in CheckForOutstandingOnlineDefinitions: " + ex.GetType().Name + " / " + ex.Message);
                Log.Info("UpdateOnEventWithSourceAsSelf", ex.Source + Environment.NewLine + ex.StackTrace);
                VmsDialogs.ShowError(Resource1.ErrorUpdatingOnlineDefinitions, ex.GetType().Name + ": " + ex.Message, new Error(ErrorCode.Exception));
                this.CloseLayer();
            }
            this.UpdateRights();

            if(ConfigLayersViewModel != null)
            {
                ConfigLayersViewModel.UpdateLayerCaptionText();
            }
        }

        /// <summary>
        /// Renames each source node whose first child is a general source page and that has more
        /// than one child, so the caption follows the current source name.
        /// </summary>
        private void UpdateOnEventWithSourceAsVideoSource()
        {
            foreach(var node in ConfigPagesTreeRoot.ChildNodes)
            {
                if(node.ChildNodes != null && node.ChildNodes.Count > 1 && node.ChildNodes[0].ConfigPageViewModel is SolneDor.ConfigurationUI.ViewModels.Video.VSGeneralConfigPageViewModel)
                {
                    node.Name = Resource1.Configuration_VideoSource + " " + ((node.ChildNodes[0].ConfigPageViewModel as SolneDor.ConfigurationUI.ViewModels.Video.VSGeneralConfigPageViewModel)?.VideoSource.Name.Value);
                }
            }
        }

        /// <summary>
        /// Turns the selected entities into the servers to load. A video source that is not a
        /// virtual analog camera is replaced by its physical parent and its own ID is recorded, and
        /// one without a parent is skipped. Any other entity is loaded as it is, but only when it
        /// is the only one selected. Example: sources A on S1 and B on S2 give servers [S1, S2] and
        /// IDs [A, B] at matching positions, which the overload below relies on.
        /// </summary>
        private Error LoadEntitiesAndDefinitions()
        {
            List<long> videoSourceIDs = new List<long>();
            List<VideoServerEntity> videoServerEntities = new List<VideoServerEntity>();
            foreach (var lightweightEntity in _lightweightEntitys)
            {
                LightweightEntity entity = lightweightEntity;
                if (EntityAgent.IsEqualOrSubtypeOf(EntityType.VideoSource, lightweightEntity.Type) && !this.EntityAgent.IsEqualOrSubtypeOf(EntityType.VirtualAnalogCamera, lightweightEntity.Type))
                {
                    entity = lightweightEntity.GetPhysicalParent();
                    if (entity == null)
                    {
                        continue;
                    }

                    videoSourceIDs.Add(lightweightEntity.ID);
                }
                else if (this._lightweightEntitys.Count > 1)
                {
                    continue;
                }
                
                // Each loaded root is cast to VideoServerEntity below, so every entity that
                // reaches this point has to load as a video server.
                MethodResult<HeavyweightEntity> heavyweightEntityResult = EntityAgent.GetHeavyweightEntitiesAsTree(entity.ID, null, 2);


                if (heavyweightEntityResult.Result != Error.OK)
                {
                    Log.Info("Init", "Entity=" + entity, "Could not load HeavyweightEntity: " + heavyweightEntityResult.Result);
                    // The first entity that fails to load aborts the whole load with the agent's
                    // error.
                    return heavyweightEntityResult.Result;
                }
                videoServerEntities.Add(((VideoServerEntity)heavyweightEntityResult.ReturnValue));
            }
            return this.LoadEntitiesAndDefinitions(videoServerEntities, videoSourceIDs);
        }

        /// <summary>
        /// Fills the configurations from loaded servers. With several servers, each contributes
        /// only the child whose ID is at the same position in videoSourceIDs, and all go into
        /// configuration 0. With one server, each video source gets its own configuration. An empty
        /// server list, or a list emptied because every selected source is disabled by its
        /// capability, returns Error.Unknown.
        /// </summary>
        private Error LoadEntitiesAndDefinitions(List<VideoServerEntity> videoServers, List<long> videoSourceIDs)
        {
            List<long> fullConfigIds = new List<long>();
            if (videoServers.Count == 0)
            {
                return Error.Unknown;
            }

            if (VideoServerConfiguration == null)
            {
                VideoServerConfiguration = new MultiVideoServerConfigurationImpl();
            }
            // The server and definition lists are refilled in the same order, keeping
            // VideoServers[i] paired with DeviceDefinitions[i].
            VideoServerConfiguration.VideoServers.Clear();
            VideoServerConfiguration.VideoServers.AddRange(videoServers);
            VideoServerConfiguration.DeviceDefinitions.Clear();

            bool deleteNoAnalogVideoSources = false;

            // When configurations already exist they are reused by position and only configuration
            // 0's lists are cleared; new configurations are created only when the list is empty.
            if (VideoSourceConfigurations.Count == 0)
            {
                deleteNoAnalogVideoSources = true;
            }
            else
            {
                VideoSourceConfigurations[0].VideoSources.Clear();
                VideoSourceConfigurations[0].DeviceDefinitions.Clear();
                VideoSourceConfigurations[0].VideoCameraDefinitions.Clear();
                VideoSourceConfigurations[0].ServerBasedMotionDetectionChannels.Clear();
            }

            List<VideoServerEntity> virtualCamerasNotCreated = new List<VideoServerEntity>();
            int i = 0;
            foreach (VideoServerEntity videoServer in videoServers)
            {
                DeviceDefinition deviceDefinition;
                // A definition carried by the server entity is preferred over the static
                // definition for its type; without either, the load fails.
                if (videoServer.DeviceDefinition != null)
                {
                    deviceDefinition = videoServer.DeviceDefinition;
                }
                else
                {
                    deviceDefinition = Definitions.GetDeviceDefinition(videoServer.Type);
                    if (deviceDefinition == null)
                    {
                        return new Error(ErrorCode.Exception_NoDeviceDefinition);
                    }
                }

                // The Copy result is what gets stored and changed; special servers have their
                // definition adjusted for entry 1 at server level and for each source's entry
                // number below.
                DeviceDefinition deviceDefinitionCopy = deviceDefinition.Copy();
                if (Definitions.IsSpecialVideoServer(deviceDefinition.Type))
                {
                    string errorMessageDummy = String.Empty;
                    Definitions.ModifySpecialVideoServerDefinition(ref deviceDefinitionCopy, 1, ref errorMessageDummy);
                }
                VideoServerConfiguration.DeviceDefinitions.Add(deviceDefinitionCopy);

                // entryNo is the 1-based position of the child among the server's video sources,
                // counting only video source children.
                int entryNo = 0;
                foreach (HeavyweightEntity child in videoServer.Children)
                {
                    if (EntityAgent.IsEqualOrSubtypeOf(EntityType.VideoSource, child.Type))
                    {
                        entryNo++;

                        VideoCameraDefinition videoCameraDefinition;
                        if (videoServer.VideoCameraDefinition != null)
                        {
                            videoCameraDefinition = videoServer.VideoCameraDefinition;
                        }
                        else
                        {
                            videoCameraDefinition = Definitions.GetVideoCameraDefinition(child.Type);
                        }

                        if (videoServers.Count > 1)
                        {
                            if (VideoSourceConfigurations.Count == 0)
                            {
                                VideoSourceConfigurations.Add(new MultiVideoSourceConfigurationImpl());
                            }

                            // videoSourceIDs[i] is the source selected on this server; other
                            // children of the server are passed over.
                            if (videoSourceIDs[i] == child.ID)
                            {
                                VideoSourceEntity videoSourceEntity = (VideoSourceEntity)child;
                                // ServerEntryNr is 1-based; example: ServerEntryNr 2 with four
                                // capabilities checks VideoSourceCapabilities[1]. A disabled
                                // source drops its whole server from the load.
                                if (deviceDefinition.VideoSourceCapabilities != null && videoSourceEntity.ServerEntryNr > 0 && deviceDefinition.VideoSourceCapabilities.Count >= videoSourceEntity.ServerEntryNr && deviceDefinition.VideoSourceCapabilities[videoSourceEntity.ServerEntryNr - 1].VideoSourceEnabled == false)
                                {
                                    virtualCamerasNotCreated.Add(videoServer);
                                    break;
                                }

                                // fullConfigIds stops the same source from being added twice to
                                // the shared configuration.
                                if (!fullConfigIds.Contains(videoSourceEntity.ID))
                                {
                                    DeviceDefinition videoSourceDeviceDefinitionCopy = deviceDefinition.Copy();
                                    if (Definitions.IsSpecialVideoServer(deviceDefinition.Type))
                                    {
                                        string errorMessageDummy = String.Empty;
                                        Definitions.ModifySpecialVideoServerDefinition(ref videoSourceDeviceDefinitionCopy, entryNo, ref errorMessageDummy);
                                    }

                                    fullConfigIds.Add(videoSourceEntity.ID);
                                    VideoSourceConfigurations[0].VideoSources.Add(videoSourceEntity);
                                    VideoSourceConfigurations[0].DeviceDefinitions.Add(videoSourceDeviceDefinitionCopy);
                                    VideoSourceConfigurations[0].VideoCameraDefinitions.Add(videoCameraDefinition);

                                    HeavyweightEntity motionDetectionChannelAsHeavyweight = child.Children.Find(item => item.Type == SolneDor.Base.EntityType.VideoAnalysis_ReferenceImageAndTamperDetection);
                                    if (motionDetectionChannelAsHeavyweight != null)
                                    {
                                        VideoAnalysisMotionDetectionChannel motionDetectionChannel = motionDetectionChannelAsHeavyweight as VideoAnalysisMotionDetectionChannel;
                                        VideoSourceConfigurations[0].ServerBasedMotionDetectionChannels.Add(motionDetectionChannel);
                                    }
                                }
                            }
                        }
                        else
                        {
                            MultiVideoSourceConfigurationImpl multiVsConfig;
                            if (deleteNoAnalogVideoSources)
                            {
                                multiVsConfig = new MultiVideoSourceConfigurationImpl();
                            }
                            else
                            {
                                // Reuse takes configuration entryNo - 1, so at least entryNo
                                // configurations must already exist on this path.
                                multiVsConfig = (MultiVideoSourceConfigurationImpl)VideoSourceConfigurations[entryNo - 1];
                            }

                            DeviceDefinition videoSourceDeviceDefinitionCopy = deviceDefinition.Copy();
                            if (Definitions.IsSpecialVideoServer(deviceDefinition.Type))
                            {
                                string errorMessageDummy = String.Empty;
                                Definitions.ModifySpecialVideoServerDefinition(ref videoSourceDeviceDefinitionCopy, entryNo, ref errorMessageDummy);
                            }

                            var templist = new List<VideoSourceEntity>() { (VideoSourceEntity)child };
                            multiVsConfig.VideoSources.Clear();
                            multiVsConfig.VideoSources.Add(templist[0]);
                            multiVsConfig.DeviceDefinitions.Clear();
                            multiVsConfig.DeviceDefinitions.Add(videoSourceDeviceDefinitionCopy);
                            multiVsConfig.VideoCameraDefinitions.Clear();
                            multiVsConfig.VideoCameraDefinitions.Add(videoCameraDefinition);

                            HeavyweightEntity motionDetectionChannelAsHeavyweight = child.Children.Find(item => item.Type == SolneDor.Base.EntityType.VideoAnalysis_ReferenceImageAndTamperDetection);
                            if (motionDetectionChannelAsHeavyweight != null)
                            {
                                VideoAnalysisMotionDetectionChannel motionDetectionChannel =
                                    motionDetectionChannelAsHeavyweight as VideoAnalysisMotionDetectionChannel;
                                if (motionDetectionChannel != null)
                                {
                                    multiVsConfig.ServerBasedMotionDetectionChannels.Clear();
                                    multiVsConfig.ServerBasedMotionDetectionChannels.Add(motionDetectionChannel);
                                }
                                else
                                {
                                    Log.Warn("Init(List<Lightway>", "motionDetectionChannel is null");
                                }
                            }
                            else
                            {
                                Log.Warn("init(List<LightWay..)", $"motionDetectionChannelAsHeavyweight == null: Name {child.Name}");
                            }

                            // New configurations are appended only here, in child order, so
                            // configuration entryNo - 1 belongs to the entryNo-th source.
                            if (deleteNoAnalogVideoSources)
                            {
                                VideoSourceConfigurations.Add(multiVsConfig);
                            }
                        }
                    }
                }

                // i moves on once per server, keeping it aligned with videoSourceIDs.
                i++;
            }
            
            // Removed from the caller's list and from the configuration, so both stop counting
            // these servers.
            foreach (var virtualCamera in virtualCamerasNotCreated)
            {
                videoServers.Remove(virtualCamera);
                VideoServerConfiguration.VideoServers.Remove(virtualCamera);
            }

            if (videoServers.Count == 0)
            {
                return Error.Unknown;
            }

            // Every configuration gets the same full server list.
            foreach (var vsc in VideoSourceConfigurations)
            {
                vsc.VideoServers.Clear();
                vsc.VideoServers.AddRange(videoServers);
            }

            // The server configuration refers to the same list instance as
            // VideoSourceConfigurations.
            VideoServerConfiguration.MultiVideoSources = VideoSourceConfigurations;

            long mediaId;
            // A single source shows its own media icon; any other layout uses the server
            // configuration's media ID.
            if (VideoSourceConfigurations.Count == 1 && VideoSourceConfigurations[0].VideoSources.Count == 1)
            {
                mediaId = VideoSourceConfigurations[0].VideoSources[0].MediaID;
            }
            else
            {
                mediaId = VideoServerConfiguration.MediaID.Value;
            }
            DisplayName = VideoServerConfiguration.Name.Value;
            DisplayImage = new ImageIdentifier(InstallationID, mediaId, 16);

            return Error.OK;
        }

        /// <summary>
        /// Loads each server again by ID and rebuilds its definitions at the same index, so open
        /// pages keep working on the same configuration objects. The first load failure or missing
        /// definition stops the reload with that error.
        /// </summary>
        private Error ReLoadDefinitions()
        {
            List<VideoServerEntity> videoServers = new List<VideoServerEntity>();
            foreach (VideoServerEntity videoServer in VideoServerConfiguration.VideoServers)
            {
                MethodResult<VideoServerEntity> heavyweightEntityResult =
                    EntityAgent.GetHeavyweightEntityByID<VideoServerEntity>(videoServer.ID, null);

                if (heavyweightEntityResult.Result != Error.OK)
                {
                    Log.Info("Init", "Entity=" + videoServer, "Could not load HeavyweightEntity: " + heavyweightEntityResult.Result);
                    return heavyweightEntityResult.Result;
                }
                videoServers.Add(heavyweightEntityResult.ReturnValue);
            }

            int index = 0;
            foreach (var video in videoServers)
            {
                DeviceDefinition deviceDefinition;
                VideoCameraDefinition originalVideoCameraDefinition = null;
                // Set when the fresh entity carries its own definition; only then are the
                // definition and camera definition written back onto the server entity as well.
                bool hasVideoDefinitionBeacon = false;

                if (video.DeviceDefinition != null)
                {
                    deviceDefinition = video.DeviceDefinition;
                    originalVideoCameraDefinition = video.VideoCameraDefinition;
                    hasVideoDefinitionBeacon = true;
                }
                else
                {
                    deviceDefinition = Definitions.GetDeviceDefinition(video.Type);
                    if (deviceDefinition == null)
                    {
                        return new Error(ErrorCode.Exception_NoDeviceDefinition);
                    }
                }

                DeviceDefinition deviceDefinitionCopy = deviceDefinition.Copy();
                if (Definitions.IsSpecialVideoServer(deviceDefinition.Type))
                {
                    string errorMessageDummy = String.Empty;
                    Definitions.ModifySpecialVideoServerDefinition(ref deviceDefinitionCopy, 1, ref errorMessageDummy);
                }

                if (hasVideoDefinitionBeacon)
                {
                    VideoServerConfiguration.VideoServers[index].DeviceDefinition = deviceDefinitionCopy;
                    VideoServerConfiguration.VideoServers[index].VideoCameraDefinition = originalVideoCameraDefinition;
                }
                VideoServerConfiguration.DeviceDefinitions[index] = deviceDefinitionCopy;
                ((MultiVideoServerConfigurationImpl)VideoServerConfiguration).MultiDigitalInputItemsProperty = null;
                ((MultiVideoServerConfigurationImpl)VideoServerConfiguration).MultiDigitalOutputItemsProperty = null;

                // In single-server mode index is 0, which is the one source each configuration
                // holds; with several servers, index addresses this server's source inside
                // configuration 0.
                foreach (var multiVideoSourceConfiguration in VideoSourceConfigurations)
                {
                    int videoSourceIndex = 0;
                    // Finds the 1-based position of the configuration's source among the server's
                    // video source children. Example: children [input, VS1, VS2, VS3] with VS2
                    // configured give videoSourceIndex 2; without a match it ends at the number of
                    // video sources.
                    foreach (HeavyweightEntity child in video.Children)
                    {
                        if (EntityAgent.IsEqualOrSubtypeOf(SolneDor.Base.EntityType.VideoSource, child.Type))
                        {
                            videoSourceIndex++;
                            if (child.ID == multiVideoSourceConfiguration.VideoSources[index].ID && child.InstallationID == multiVideoSourceConfiguration.VideoSources[index].InstallationID)
                            {
                                break; //break as soon as the Multiconfig is associated with this videoSource, so we can retrieve the correct VideoSourceIndex
                            }
                        }
                    }

                    VideoCameraDefinition videoCameraDefinition;
                    if (video.VideoCameraDefinition != null)
                    {
                        videoCameraDefinition = video.VideoCameraDefinition;
                    }
                    else
                    {
                        videoCameraDefinition = Definitions.GetVideoCameraDefinition(multiVideoSourceConfiguration.VideoSources[index].Type);
                    }

                    // With several servers every result goes into configuration 0 at this server's
                    // position; otherwise each configuration's own entry is replaced.
                    if (VideoServerConfiguration.VideoServers.Count > 1)
                    {
                        DeviceDefinition videoSourceDeviceDefinitionCopy = deviceDefinition.Copy();
                        if (Definitions.IsSpecialVideoServer(deviceDefinition.Type))
                        {
                            string errorMessageDummy = String.Empty;
                            Definitions.ModifySpecialVideoServerDefinition(ref videoSourceDeviceDefinitionCopy, videoSourceIndex, ref errorMessageDummy);
                        }

                        VideoSourceConfigurations[0].DeviceDefinitions[index] = videoSourceDeviceDefinitionCopy;
                        VideoSourceConfigurations[0].VideoCameraDefinitions[index] = videoCameraDefinition;
                    }
                    else
                    {
                        DeviceDefinition videoSourceDeviceDefinitionCopy = deviceDefinition.Copy();
                        if (Definitions.IsSpecialVideoServer(deviceDefinition.Type))
                        {
                            string errorMessageDummy = String.Empty;
                            Definitions.ModifySpecialVideoServerDefinition(ref videoSourceDeviceDefinitionCopy, videoSourceIndex, ref errorMessageDummy);
                        }

                        multiVideoSourceConfiguration.DeviceDefinitions[index] = videoSourceDeviceDefinitionCopy;
                        multiVideoSourceConfiguration.VideoCameraDefinitions[index] = videoCameraDefinition;
                    }
                }

                index++;
            }

            return Error.OK;
        }

        /// <summary>
        /// Brings the first server's video source count in line with its definition. The target is
        /// NoOfVirtualCameras while the server uses virtual cameras and NoOfCams otherwise. Surplus
        /// sources are deleted from the end, missing ones are created and stored, and in both cases
        /// ReInitOnApply is set so Apply_Callback reloads the layer. Definitions that cannot do
        /// virtual cameras are left alone.
        /// </summary>
        private void AdjustNumberOfVirtualCameras()
        {
            DeviceDefinition dd = this.VideoServerConfiguration.DeviceDefinitions[0];
            if (dd.VirtualCameraDefinition.CanVirtualCamera)
            {
                List<VideoSourceEntity> videoSources = new List<VideoSourceEntity>();
                VideoServerEntity vse = this.VideoServerConfiguration.VideoServers[0];

                foreach (HeavyweightEntity child in vse.Children)
                {
                    if (this.EntityAgent.IsEqualOrSubtypeOf(EntityType.VideoSource, child.Type))
                    {
                        videoSources.Add((VideoSourceEntity)child);
                    }
                }

                int newNumberOfVideoSources = dd.VirtualCameraDefinition.NoOfVirtualCameras;
                if (!vse.UseVirtualCameras)
                {
                    newNumberOfVideoSources = dd.NoOfCams;
                }

                // Example: 4 sources with a target of 1 gives diff 3, so i runs 4, 3, 2 and the
                // sources at positions 3, 2 and 1 are deleted, keeping the first. A target of 4
                // with 1 source gives diff -3.
                int diff = videoSources.Count - newNumberOfVideoSources;
                List<VideoSourceEntity> newVideoSources = new List<VideoSourceEntity>();

                if (diff > 0)
                {
                    //delete some entities
                    for (int i = videoSources.Count; i > (videoSources.Count - diff); i--)
                    {
                        newVideoSources.Add(videoSources[i - 1]);
                    }
                    for (int j = 0; j < newVideoSources.Count; j++)
                    {
                        videoSources.Remove(newVideoSources[j]);
                        EntityRepositoryExtensions.DeleteVideoSourceEntityWithoutParent(this.EntityAgent, newVideoSources[j].ID);
                    }

                    //fix croping of first entry 
                    foreach (VideoSourceEntity videoSource in videoSources)
                    {
                        // The remaining sources have cropping switched off and are stored at once,
                        // outside the normal save comparison.
                        videoSource.Cropping.Enabled = false;
                        this.EntityAgent.SetEntity(videoSource);
                    }
                    this.ReInitOnApply = true;
                }
                if (diff < 0)
                {
                    //add some entities
                    LightweightEntity parent = this.EntityAgent.GetLightweightEntity(videoSources[0].ID).GetLogicalParent();

                    //this is needed for the creation of helper variables here
                    foreach (HeavyweightEntity child in vse.Children)
                    {
                        if (this.EntityAgent.IsEqualOrSubtypeOf(EntityType.VideoSource, child.Type))
                        {
                            VideoSourceEntity vs = (VideoSourceEntity)child;
                            // Only the first video source child is passed to
                            // ModifyVCamVideoSource; it is not stored here.
                            ModifyVCamVideoSource(ref vs, vse, dd);
                            break;
                        }
                    }

                    for (int i = 0; i < (-diff); i++)
                    {
                        // Example: one existing source and diff -3 give entry numbers 2, 3 and 4
                        // and names ending in those numbers, each linked back to the first source.
                        int entryNo = videoSources.Count + 1;
                        List<TreeLocation> cacheLocations = new List<TreeLocation>();
                        AddHardwareHelper helper = new AddHardwareHelper();
                        VideoSourceEntity newVideoSourceEntity = helper.CreateVideoSource(dd, vse, parent.ID, entryNo, ref cacheLocations);
                        newVideoSourceEntity.Name = vse.Name + " " + entryNo;
                        ModifyVCamVideoSource(ref newVideoSourceEntity, vse, dd);
                        newVideoSourceEntity.VCamOriginalEntityID = videoSources[0].ID;
                        if (dd.CountFirstChannelOnly)
                        {
                            newVideoSourceEntity.FirstVideoSourceEntityID = videoSources[0].ID;
                        }
                        videoSources.Add(newVideoSourceEntity);
                        IEnumerable<TreeLocation> locations = cacheLocations;
                        helper.StoreDevice(newVideoSourceEntity, locations);
                        this.ReInitOnApply = true;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the page tree from scratch. The server node comes first, followed by one node
        /// per source configuration with its pages added in display order. Which pages appear
        /// depends on the source capabilities, device group memberships, the edge storage license
        /// and the OEM version flag. The record-on-motion notice is shown once, after every
        /// configuration has been handled.
        /// </summary>
        protected override void CreateConfigPages()
        {
            bool showRecordOnMotionMessage = false;

            // clear vm caches
            base.ConfigPages.FindAll(cp => cp is VSGeneralConfigPageViewModel).Cast<VSGeneralConfigPageViewModel>().ToList().ForEach(cp => cp.Dispose());
            // Old general and database pages are disposed before the tree is cleared, so their
            // caches do not outlive the rebuild.
            base.ConfigPages.FindAll(cp => cp is VSDatabaseConfigPageViewModel).Cast<VSDatabaseConfigPageViewModel>().ToList().ForEach(cp => cp.Dispose());

            // starting to create viewmodels
            _videoServerNodeEntry = new ConfigLayerNodeEntry(Resource1.Configuration_VideoServer);
            this.ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameCamera;
            // Clearing the root's children keeps nodes from an earlier load out of the new tree.
            ConfigPagesTreeRoot.ChildNodes.Clear(); // to avoid displaying anything from previously loaded videosource
            ConfigPagesTreeRoot.AddChild(_videoServerNodeEntry);

            // The viewmodels are added using ConfigLayerViewModel.InsertConfigPage, which adds items to the list in order, so that they appear in the causal order.
            VSrvGeneralConfigPageViewModel vseVideoSrvPage = new VSrvGeneralConfigPageViewModel();
            vseVideoSrvPage.VideoServer = VideoServerConfiguration;
            base.InsertConfigPage(_videoServerNodeEntry, -1, vseVideoSrvPage);

            // Digital input and output pages are added only when the server configuration reports
            // at least one input or output.
            if (VideoServerConfiguration.NumberOfDigitalInputs > 0)
            {
                VSrvDigitalInputConfigPageViewModel inputPage = new VSrvDigitalInputConfigPageViewModel();
                inputPage.VideoServer = VideoServerConfiguration;
                base.InsertConfigPage(_videoServerNodeEntry, -1, inputPage);
            }

            if (VideoServerConfiguration.NumberOfDigitalOutputs > 0)
            {
                VSrvDigitalOutputConfigPageViewModel outputPage = new VSrvDigitalOutputConfigPageViewModel();
                outputPage.VideoServer = VideoServerConfiguration;
                base.InsertConfigPage(_videoServerNodeEntry, -1, outputPage);
            }

            foreach (IMultiVideoSourceConfiguration item in this.VideoSourceConfigurations)
            {
                // A single source whose capability is disabled gets no node at all; configurations
                // with several sources are always shown.
                if(item.VideoSources.Count == 1)
                {
                    DeviceDefinition devDef = item.DeviceDefinitions[0];
                    VideoSourceEntity videoSourceEntity = item.VideoSources[0];
                    if (devDef.VideoSourceCapabilities != null && videoSourceEntity.ServerEntryNr > 0 && devDef.VideoSourceCapabilities.Count >= videoSourceEntity.ServerEntryNr)
                    {
                        if (devDef.VideoSourceCapabilities[videoSourceEntity.ServerEntryNr - 1].VideoSourceEnabled == false)
                        {
                            continue;
                        }
                    }
                }

                string videoSourceTitle = Resource1.Configuration_VideoSource + " " + item.Name.Value;
                // A configuration with several sources uses its own name as the title, without the
                // video source prefix.
                if (item.VideoSources.Count > 1)
                {
                    videoSourceTitle = item.Name.Value;
                }
                ConfigLayerNodeEntry view1 = new ConfigLayerNodeEntry(videoSourceTitle);
                base.ConfigPagesTreeRoot.AddChild(view1);
                VSGeneralConfigPageViewModel vseConfigPage = new VSGeneralConfigPageViewModel(item);
                vseConfigPage.MultiVideoServerConfiguration = this.VideoServerConfiguration;
                base.InsertConfigPage(view1, -1, vseConfigPage);

                // The general page is updated right away, before the layer's initialization loop
                // runs.
                vseConfigPage.UpdateViewModel(EntityAgent, false);

                if (!OemResources.IsOnSSIVersion && item.SupportsCameraPhysics)
                {
                    VSCameraPhysicsConfigPageViewModel vseCamPhysicsPage = new VSCameraPhysicsConfigPageViewModel();
                    vseCamPhysicsPage.VideoSource = item;
                    base.InsertConfigPage(view1, -1, vseCamPhysicsPage);
                }
                
                if (item.CanVCam)
                {
                    VSVCamConfigPageViewModel vseVCamPage = new VSVCamConfigPageViewModel();
                    vseVCamPage.VideoSource = item;
                    vseVCamPage.VideoServer = VideoServerConfiguration;
                    base.InsertConfigPage(view1, -1, vseVCamPage);
                }

                bool enableEdgeStorage = false;
                InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(this.InstallationID);
                if (installation != null)
                {
                    enableEdgeStorage = installation.LicenseAgent.CurrentLicense.EnableEdgeStorage;
                }

                // Edge storage pages need the license flag and every device to belong to the edge
                // storage or the disable-FTP group; in either branch, multicast devices get no
                // database node, and devices in the external-MD-no group get no record-on-motion
                // page.
                if (enableEdgeStorage &&
                    (VideoServerConfiguration.AreAllDevicesMemberOfDeviceGroup(DeviceGroups.DEVICE_DEVICEGROUP_EDGESTORAGE) ||
                     VideoServerConfiguration.AreAllDevicesMemberOfDeviceGroup(DeviceGroups.DEVICE_DEVICEGROUP_DISABLE_FTPACCESS)))
                {
                    if (!VideoServerConfiguration.IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.DEVICE_DEVICEGROUP_MULTICAST))
                    {
                        ConfigLayerNodeEntry view1_1 = new ConfigLayerNodeEntry(Resource1.ConfigurationMenuSec2Con2);
                        view1.AddChild(view1_1);
                        VSDatabaseConfigPageViewModel education = new VSDatabaseConfigPageViewModel();
                        education.VideoSource = item;
                        base.InsertConfigPage(view1_1, -1, education).Name = Resource1.MDB_Service;
                        VSEdgeStorageConfigPageViewModel vseEdgeStoragePage = new VSEdgeStorageConfigPageViewModel();
                        vseEdgeStoragePage.VideoSource = item;
                        base.InsertConfigPage(view1_1, -1, vseEdgeStoragePage);
                        if (!VideoServerConfiguration.IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.DEVICE_DEVICEGROUP_EXTERNAL_MD_NO))
                        {
                            VSRecordOnMotionConfigPageViewModel recordOnMotionConfigPage = new VSRecordOnMotionConfigPageViewModel();
                            recordOnMotionConfigPage.MultiVideoSourceConfiguration = item;
                            base.InsertConfigPage(view1_1, -1, recordOnMotionConfigPage);
                        }
                        // Runs for every configuration each time a qualifying configuration is
                        // reached, not only for the current item.
                        foreach (IMultiVideoSourceConfiguration vsConfig in this.VideoSourceConfigurations)
                        {
                            vsConfig.SetDefaultEdgeStorageImportSpeed();
                        }
                    }
                }
                else
                {
                    if (!VideoServerConfiguration.IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.DEVICE_DEVICEGROUP_MULTICAST))
                    {
                        ConfigLayerNodeEntry view1_1 = new ConfigLayerNodeEntry(Resource1.ConfigurationMenuSec2Con2);
                        view1.AddChild(view1_1);
                        VSDatabaseConfigPageViewModel education = new VSDatabaseConfigPageViewModel();
                        education.VideoSource = item;
                        base.InsertConfigPage(view1_1, -1, education).Name = Resource1.MDB_Service;
                        if (!VideoServerConfiguration.IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.DEVICE_DEVICEGROUP_EXTERNAL_MD_NO))
                        {
                            VSRecordOnMotionConfigPageViewModel recordOnMotionConfigPage = new VSRecordOnMotionConfigPageViewModel();
                            recordOnMotionConfigPage.MultiVideoSourceConfiguration = item;
                            base.InsertConfigPage(view1_1, -1, recordOnMotionConfigPage);
                        }
                    }
                }

                VSVideostreamsConfigPageViewModel vseStreamPage = new VSVideostreamsConfigPageViewModel();
                vseStreamPage.VideoSource = item;
                vseStreamPage.VideoServer = VideoServerConfiguration;
                // The streams page calls ReloadVideoStreamPages when its profile count changes and
                // OnEditVideoProfile when a profile is to be edited.
                vseStreamPage.OnNumberOfVideoProfilesChanged = this.ReloadVideoStreamPages;
                vseStreamPage.OnEditVideoProfile = this.OnEditVideoProfile;
                ConfigLayerNodeEntry view1_2 = base.InsertConfigPage(view1, -1, vseStreamPage);
                VSVideoSettingsConfigPageViewModel vseBaseProfilePage = new VSVideoSettingsConfigPageViewModel();
                vseBaseProfilePage.VideoSource = item;
                vseBaseProfilePage.VideoServer = VideoServerConfiguration;
                vseBaseProfilePage.VideostreamsConfigPageForThisInstance = vseStreamPage;
                vseBaseProfilePage.OnNumberOfVideoProfilesChanged = this.ReloadVideoStreamPages;
                // The base profile page is inserted first under the streams node, which
                // OnEditVideoProfile and ReloadVideoStreamPages rely on when they map a selected
                // index to a child node.
                base.InsertConfigPage(view1_2, -1, vseBaseProfilePage).IsBaseProfile = true;

                // May add a second profile to the sources before the additional profile pages
                // below are created from AdditionalVideoProfiles.
                this.CreateSecondStream(vseStreamPage);

                foreach (MultiVideoProfileConfiguration profile in item.AdditionalVideoProfiles)
                {
                    VSVideoSettingsAdditionalProfileConfigPageViewModel settingsPage = new VSVideoSettingsAdditionalProfileConfigPageViewModel();
                    settingsPage.Videoprofile = profile;
                    settingsPage.VideoSource = item;
                    base.InsertConfigPage(view1_2, -1, settingsPage);
                }

                if (VideoServerConfiguration.AudioCodec.IsAvailable || item.AudioOutEnabled.IsAvailable)
                {
                    VSrvAudioAssignmentConfigViewModel vseAudioAssConfigPage = new VSrvAudioAssignmentConfigViewModel();
                    vseAudioAssConfigPage.MultiVideoServer = this.VideoServerConfiguration;
                    vseAudioAssConfigPage.MultiVideoSources = this.VideoSourceConfigurations;
                    vseAudioAssConfigPage.MultiVideoSource = item;
                    base.InsertConfigPage(view1, -1, vseAudioAssConfigPage);
                }

                // The preset page exists only for a single server outside the disable-PTZ group;
                // with the OEM version flag set, digital preset pages are left out.
                if (VideoServerConfiguration.VideoServers.Count == 1 && !VideoServerConfiguration.IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.DEVICE_DEVICEGROUP_DISABLE_PTZCAP))
                {
                    VSPreSetConfigPageViewModel configNode = new VSPreSetConfigPageViewModel(item.VideoSources[0]);

                    bool isDigitalPreset = false;
                    // Digital presets need PTZ off and a server version of 6.5 or later, which can
                    // only be read when the agent is an EntityAgentImpl.
                    if (item.VideoSources[0].PTZEnabled == false && this.EntityAgent is EntityAgentImpl 
                        && (this.EntityAgent as EntityAgentImpl).ServerVersion >= new Version("6.5"))
                    {
                        //for digital presets (NON PTZ Cams) we only need to check for PTZEnabled == false in the case where there are no presets configured. Otherwise this attribute is true
                        isDigitalPreset = true;
                    }

                    configNode.IsDigitalPresetConfigPage = isDigitalPreset;
                    if (!OemResources.IsOnSSIVersion)
                    {
                        base.InsertConfigPage(view1, -1, configNode);
                    }
                    else
                    {
                        if(!isDigitalPreset)
                        {
                            base.InsertConfigPage(view1, -1, configNode);
                        }
                    }
                }

                VSExportConfigPageViewModel vseExportPage = new VSExportConfigPageViewModel();
                vseExportPage.VideoSource = item;
                base.InsertConfigPage(view1, -1, vseExportPage);
                // Membership in the disable-PTZ group also removes the server-side, camera-side
                // and privacy masking pages.
                if (!VideoServerConfiguration.IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.DEVICE_DEVICEGROUP_DISABLE_PTZCAP))
                {
                    if (item.SupportsServerSidefunctions)
                    {
                        VcaServerSideOperationsConfigPageViewModel serverSideViewModel = new VcaServerSideOperationsConfigPageViewModel(Resource1.Configuration_ServerSide);
                        serverSideViewModel.MultipleVideoSources = item;
                        ConfigLayerNodeEntry serverSide = base.InsertConfigPage(view1, -1, serverSideViewModel);

                        if (serverSideViewModel != null && !VideoServerConfiguration.IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.DEVICE_DEVICEGROUP_DISABLE_VCA_SERVER))
                        {
                            VcaServerBasedMotionDetectionConfigPageViewModel motionDetection = new VcaServerBasedMotionDetectionConfigPageViewModel();
                            motionDetection.MultipleVideoSources = item;
                            motionDetection.ServerSideOperationsConfigPageViewModel = serverSideViewModel;
                            base.InsertConfigPage(serverSide, -1, motionDetection);

                            // The notice is needed when server-based motion detection is on but
                            // not in fast mode.
                            if (item.EnablePerformServerBasedMotionDetection.Value && item.MotionDetectionMode.Value.FastMode == false)
                            {
                                showRecordOnMotionMessage = true;
                            }

                            VcaAutoRefImageCompareConfigPageViewModel autoReferenceImage = new VcaAutoRefImageCompareConfigPageViewModel(_installationIDProperty);
                            autoReferenceImage.MultipleVideoSources = item;
                            autoReferenceImage.ServerSideOperationsConfigPageViewModel = serverSideViewModel;
                            base.InsertConfigPage(serverSide, -1, autoReferenceImage);

                            VcaServerBasedTamperingConfigPageViewModel tampering = new VcaServerBasedTamperingConfigPageViewModel(_installationIDProperty);
                            tampering.MultipleVideoSources = item;
                            tampering.ServerSideOperationsConfigPageViewModel = serverSideViewModel;
                            base.InsertConfigPage(serverSide, -1, tampering);
                        }
                    }

                    if (item.SupportsCameraSidefunctions)
                    {
                        ConfigLayerNodeEntry view1_6 = new ConfigLayerNodeEntry(Resource1.Configuration_CameraSide);
                        view1.AddChild(view1_6);

                        if (!VideoServerConfiguration.IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.DEVICE_DEVICEGROUP_DISABLE_VCA_SERVER))
                        {
                            // Devices in the generic server-based MD group get the generic event
                            // trigger page; the others get the motion detection and manipulation
                            // pages.
                            if (VideoServerConfiguration.IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.DEVICE_DEVICEGROUP_GENERIC_SERVER_BASED_MD))
                            {
                                VSGenericEventTriggersConfigPageViewModel genericEventsTriggersViewModel = new VSGenericEventTriggersConfigPageViewModel();
                                genericEventsTriggersViewModel.MultiVideoSource = item;
                                genericEventsTriggersViewModel.MultiVideoServer = this.VideoServerConfiguration;
                                base.InsertConfigPage(view1_6, -1, genericEventsTriggersViewModel).Name = Resource1.Configuration_EventTrigger;

                                // Enabled non-whitelisted triggers are gathered for the
                                // confirmation dialog; the second call, with false, only decides
                                // whether the silent refresh has to run.
                                List<string> nonWhiteListedGenericEventTriggers = genericEventsTriggersViewModel.GetNonWhitelistedGenericEventTriggers(item, true);
                                if (nonWhiteListedGenericEventTriggers.Count > 0)
                                {
                                    _nonWhiteListedGenericEventTriggers.AddRange(nonWhiteListedGenericEventTriggers);
                                    ShowWarningNonWhiteListedGenericEventTriggersAreEnabled = true;
                                }

                                //we allow to disable a device 'permanently', so we need to enforce the deletion of nonWhiteListedGenericEventTriggers when creating new ViewModels/reloading/saving the config-layer
                                var nonWhiteListedGenericEventTriggersNotEnabled = genericEventsTriggersViewModel.GetNonWhitelistedGenericEventTriggers(item, false);
                                if (nonWhiteListedGenericEventTriggersNotEnabled.Count > 0)
                                {
                                    _performDeletionOfNonWhiteListedGenericEventTriggers = true;
                                }
                            }
                            else
                            {
                                VSHDMotionDetectionViewModel hdmdConfigPage = new VSHDMotionDetectionViewModel();
                                hdmdConfigPage.MultiVideoSource = item;
                                base.InsertConfigPage(view1_6, -1, hdmdConfigPage).Name = Resource1.Configuration_MotionDetection;
                                VSManipulationConfigPageViewModel vseMotionDataConfigPage = new VSManipulationConfigPageViewModel();
                                vseMotionDataConfigPage.VideoSource = item;
                                base.InsertConfigPage(view1_6, -1, vseMotionDataConfigPage);
                            }
                        }
                    }

                    if (!OemResources.IsOnSSIVersion)
                    {
                        VSPrivacyMaskingConfigPageViewModel vsPrivacyMasking = new VSPrivacyMaskingConfigPageViewModel();
                        vsPrivacyMasking.VideoSource = item;
                        item.InitNewestPrivacyMasks();
                        base.InsertConfigPage(view1, -1, vsPrivacyMasking);
                    }
                }
            }

            // Shown once, however many configurations set the flag.
            if (showRecordOnMotionMessage)
            {
                VmsDialogs.ShowInfo(Resource1.MotionDetection_OldVersionWarningHeader, Resource1.MotionDetection_OldVersionWarningMessage);
            }
        }

        /// <summary>
        /// Adds a default second stream profile to each source of a freshly discovered
        /// single-definition device. It proceeds only when that definition is in the group named
        /// DEVICE_DEVICEGROUP_DISABLE_2ND_STREAM, the source is not yet configured with defaults,
        /// the global DefaultSecondStream setting is on, the profile count can change, there is one
        /// server with its own definition, and the first source has no profiles yet. Any failure is
        /// logged and stops the remaining sources; exceptions are logged and swallowed.
        /// </summary>
        private void CreateSecondStream(VSVideostreamsConfigPageViewModel videostreamsConfigPage)
        {
            if (this.VideoServerConfiguration?.DeviceDefinitions == null || this.VideoServerConfiguration.DeviceDefinitions?.Count != 1 || !this.VideoServerConfiguration.DeviceDefinitions.First().DeviceGroupMemberships.Contains(DeviceGroups.DEVICE_DEVICEGROUP_DISABLE_2ND_STREAM))
            {
                return;
            }

            if (videostreamsConfigPage.VideoSource.VideoSources[0].IsConfiguredWithDefaults ||
                !SolneDor.Base.Configuration.ConfigurationManager.Conf.DefaultSecondStream || !videostreamsConfigPage.VideoSource.CanChangeNumberOfVideoProfiles)
            {
                return;
            }

            //TVM-5137: if there are two device definitions also two additional profiles are created
            if (this.VideoServerConfiguration.VideoServers.Count != 1 || this.VideoServerConfiguration.VideoServers[0].DeviceDefinition == null || this.VideoServerConfiguration.MultiVideoSources[0].VideoSources[0].VideoProfiles.Count != 0)
            {
                return;
            }

            try
            {
                for (int i = 0; i < this.VideoServerConfiguration.MultiVideoSources.Count; i++)
                {
                    VideoSourceEntity vsEntity = this.VideoServerConfiguration.MultiVideoSources[i].VideoSources[0];
                    //create a second stream
                    VideoProfile profile2 = new VideoProfile();
                    // Starts at 4096 * 1024 = 4,194,304 and is replaced or clamped below.
                    profile2.BandWidth = 4096 * 1024;
                    profile2.Classifications = new List<int>() { (int)VideoProfileCodeType.Live };
                    CaptureModeDefinition vseCaptureModeDefinition = this.GetVideoSourceCaptureMode(this.VideoServerConfiguration?.VideoServers[0], vsEntity);
                    if (vseCaptureModeDefinition == null)
                    {
                        Log.Warn("CreateSecondStream", "Could not find capture mode on camera. Second stream won't be created");
                        return;
                    }
                    // A capture mode allowing fewer than two streams cannot hold the extra
                    // profile.
                    if (vseCaptureModeDefinition.MaxTotalNumberOfStreams < 2 || !this.VideoServerConfiguration.MultiVideoSources[i].CanChangeNumberOfVideoProfiles)
                    {
                        Log.Warn("CreateSecondStream", $"Can't create a second stream. Max number of streams: {vseCaptureModeDefinition.MaxTotalNumberOfStreams}. Can change number of profiles: {this.VideoServerConfiguration.MultiVideoSources[i].CanChangeNumberOfVideoProfiles}");
                        return;
                    }
                    StreamDefinition streamDefinition = vseCaptureModeDefinition.DefaultStreamDefinition;

                    // A second H.264 definition with a name different from the default is taken
                    // and ends the scan; an H.264 definition with the default's name is only held
                    // as a candidate. Example: [MJPEG, H264 "main" (default), H264 "sub"] picks
                    // "sub", and [H264 "main"] alone picks "main". Without any H.264 entry the
                    // default stays.
                    foreach (StreamDefinition sd in vseCaptureModeDefinition.MultiStreamingDefinitions)
                    {
                        if (sd.StreamingMode == MediaCodec.H264)
                        {

                            if (sd.Name == vseCaptureModeDefinition.DefaultStreamDefinition.Name)
                            {
                                streamDefinition = sd;
                            }
                            else
                            {
                                streamDefinition = sd;
                                break;
                            }
                        }
                    }
                    if (this.VideoServerConfiguration.VideoServers[0].DeviceDefinition.IsMemberOfDeviceGroup(DeviceGroups.DEVICE_DEVICEGROUP_DISABLE_LAYER_API))
                    {
                        //Pelcos must use specific second stream settings
                        streamDefinition = StreamDefinition.Pelco2ndStream;
                    }
                    if (streamDefinition == null)
                    {
                        Log.Warn("CreateSecondStream", "Could not create second stream.");
                        return;
                    }

                    // The caption counts the base stream as 1, so a source with no profiles and a
                    // maximum of 3 gets "2/3" after the stream text.
                    profile2.Name = Resource1.Configuration_Stream + " " + (vsEntity.VideoProfiles.Count + 2) + "/" + vseCaptureModeDefinition.MaxTotalNumberOfStreams;
                    // The largest supported resolution within 800x600 is used; when none fits, the
                    // stream's default resolution is used.
                    CameraResolution camResApplied = CameraResolution.GetMaximumResolution(streamDefinition.SupportedCameraResolutions.Where(r => r.Width <= 800
                                                                 && r.Height <= 600).ToList());
                    if (camResApplied == null)
                    {
                        camResApplied = streamDefinition.DefaultCameraResolution;
                    }
                    profile2.ImageSize = camResApplied;
                    profile2.StreamingMode = streamDefinition.StreamingMode;
                    profile2.Framerate = streamDefinition.DefaultMilliFPS;
                    profile2.Transmission = new Transmission(streamDefinition.DefaultTransmissionType);
                    profile2.RTSPPort = streamDefinition.RtspSettings.DefaultRtspPort;
                    profile2.StreamName = streamDefinition.FilteredStreamName;
                    // A list of supported bitrates wins, taking its last entry; otherwise the
                    // start value is clamped into the min-max range, so a maximum of 2,000,000
                    // gives 2,000,000.
                    if (streamDefinition.BitrateSettings.SupportedBitrates.Count > 0)
                    {
                        int maxBitrateIndex = streamDefinition.BitrateSettings.SupportedBitrates.Count - 1;
                        profile2.BandWidth = streamDefinition.BitrateSettings.SupportedBitrates[maxBitrateIndex];
                    }
                    else
                    {
                        if (profile2.BandWidth > streamDefinition.BitrateSettings.MaxBandwidth)
                        {
                            profile2.BandWidth = streamDefinition.BitrateSettings.MaxBandwidth;
                        }
                        if (profile2.BandWidth < streamDefinition.BitrateSettings.MinBandwidth)
                        {
                            profile2.BandWidth = streamDefinition.BitrateSettings.MinBandwidth;
                        }
                    }

                    // Variable bitrate is preferred, then constant, and variable is also the
                    // fallback.
                    if(streamDefinition.BitrateSettings.CanVBR)
                    {
                        profile2.BandwidthControl = BandwidthControlMode.Variable.Value;
                    }
                    else if(streamDefinition.BitrateSettings.CanCBR)
                    {
                        profile2.BandwidthControl = BandwidthControlMode.Constant.Value;
                    }
                    else
                    {
                        profile2.BandwidthControl = BandwidthControlMode.Variable.Value;
                    }
                    if (streamDefinition.SupportedMPEGProfiles.Count > 0)
                    {
                        profile2.MPEGProfile = (int)streamDefinition.SupportedMPEGProfiles[0];
                    }

                    // The same profile object goes into both the edited source and its snapshot,
                    // so the two agree on it.
                    vsEntity.VideoProfiles.Add(profile2);
                    this.VideoServerConfiguration.MultiVideoSources[i].OriginalVideoSources[0].VideoProfiles.Add(profile2);
                }
            }
            catch (Exception ex)
            {
                Log.Warn("CreateSecondStream", $"Failed to create a second stream with exception: {ex}");
            }
        }

        /// <summary>
        /// Picks the capture mode that applies to one source. Per-source capabilities win when they
        /// cover ServerEntryNr; example: ServerEntryNr 3 with three capabilities reads index 2.
        /// Otherwise the mode matching the server's capture resolution, or the default, is used, a
        /// definition with exactly one supported mode forces that mode, and the first server's
        /// default mode is the last fallback.
        /// </summary>
        private CaptureModeDefinition GetVideoSourceCaptureMode(VideoServerEntity videoServer, VideoSourceEntity videoSourceEntity)
        {
            CaptureModeDefinition vseCaptureModeDefinition;
            if (videoServer.DeviceDefinition?.VideoSourceCapabilities != null && videoSourceEntity.ServerEntryNr > 0 && videoServer.DeviceDefinition.VideoSourceCapabilities.Count > videoSourceEntity.ServerEntryNr - 1)
            {
                vseCaptureModeDefinition = videoServer.DeviceDefinition.VideoSourceCapabilities[videoSourceEntity.ServerEntryNr - 1].CaptureMode;
            }
            else
            {
                if (videoServer.CaptureModeResolution != null)
                {
                    vseCaptureModeDefinition = videoServer.DeviceDefinition?.SupportedCaptureModes.Find(delegate(CaptureModeDefinition t) { return t.Resolution.EqualsWithoutLimits(videoServer.CaptureModeResolution); });
                }
                else
                {
                    vseCaptureModeDefinition = videoServer.DeviceDefinition?.DefaultCaptureMode;
                }

                if (this.VideoServerConfiguration?.VideoServers[0].DeviceDefinition.SupportedCaptureModes.Count == 1)
                {
                    vseCaptureModeDefinition = this.VideoServerConfiguration?.VideoServers[0].DeviceDefinition.SupportedCaptureModes[0];
                }

                if (vseCaptureModeDefinition == null)
                {
                    vseCaptureModeDefinition = this.VideoServerConfiguration?.VideoServers[0].DeviceDefinition.DefaultCaptureMode; //failover if something went wrong (found captureModeResolutions are not reflected properly)
                    Log.Info("GetSelectedCaptureMode", "Could not determine selected CaptureModeDefinition. Selecting first in List as Failover");
                }
            }

            return vseCaptureModeDefinition;
        }

        /// <summary>
        /// Page caches are disposed only on explicit disposal, but the authorization and license
        /// handlers are removed in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // clear vm caches
                base.ConfigPages.FindAll(cp => cp is VSGeneralConfigPageViewModel).Cast<VSGeneralConfigPageViewModel>().ToList().ForEach(cp => cp.Dispose());
                base.ConfigPages.FindAll(cp => cp is VSDatabaseConfigPageViewModel).Cast<VSDatabaseConfigPageViewModel>().ToList().ForEach(cp => cp.Dispose());
            }
            InstallationManager.GetInstance().AuthorizationChanged -= InstallationChanged;
            LicenseChangeNotification.GetInstance().LicenseChanged -= InstallationChanged;
            base.Dispose(disposing);
        }

        #endregion

        #region Rights

        /// <summary>
        /// Item1 is checked for viewing, Item2 for editing and Item3 for deleting in UpdateRights.
        /// </summary>
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.Video_View, RightType.Video_Edit, RightType.Video_Delete);
        }

        /// <summary>
        /// Every server must grant the rights, checked on its own installation and branch: viewing
        /// needs the view or edit right, and editing needs the third right in the tuple. &amp;&amp;
        /// binds tighter than ||, so AllRights grants a right outright, and otherwise the
        /// combination must be valid and held. Example: two servers with the third right only on
        /// the first leave editing off. With no configuration both stay on; an exception is logged
        /// and leaves both properties unchanged.
        /// </summary>
        protected override void UpdateRights()
        {
            try
            {
                if (_conversionInProgress)
                {
                    return;
                }

                bool viewEnabled = true;
                bool editEnabled = true;

                Tuple<RightType, RightType, RightType> rights = GetRightTypes();

                if (VideoServerConfiguration != null)
                {
                    foreach (VideoServerEntity video in VideoServerConfiguration.VideoServers)
                    {
                        InstallationFacade installation =
                            InstallationManager.GetInstance().GetInstallation(video.InstallationID);
                        LightweightEntity entity = installation.EntityAgent.GetLightweightEntity(video.ID);

                        bool canView = rights.Item1.Equals(RightType.AllRights) ||
                                       RightCheck.EntityRightCombinationValid(EntityType.Installation, rights.Item1) &&
                                       RightCheck.CurrentUserHasRight(entity.InstallationID,
                                           entity.GetBranchID(), rights.Item1);


                        bool canEdit = rights.Item2.Equals(RightType.AllRights) ||
                                       RightCheck.EntityRightCombinationValid(EntityType.Installation, rights.Item2) &&
                                       RightCheck.CurrentUserHasRight(entity.InstallationID,
                                           entity.GetBranchID(),
                                           rights.Item2);

                        bool canDelete = rights.Item3.Equals(RightType.AllRights) ||
                                         RightCheck.EntityRightCombinationValid(EntityType.Installation, rights.Item3) &&
                                         RightCheck.CurrentUserHasRight(entity.InstallationID, entity.GetBranchID(),
                                             rights.Item3);

                        viewEnabled &= canView || canEdit;
                        editEnabled &= canDelete;
                    }
                }
                
                IsViewEnabled = viewEnabled;
                IsEditEnabled = editEnabled;
            }
            catch (Exception ex)
            {
                Log.Info("UpdateRights", "Exception in UpdateRights: " + ex);
            }
        }

        /// <summary>
        /// this function sets the virtual stream settings to the maximum settings of the camera. 
        /// !!only used for new discovered cameras!! 
        /// </summary>
        private void TriggerSetDefaultsForVideoSource()
        {
            // Applies only to configurations whose first source is not yet configured with
            // defaults, that are not multi-configurations, and whose layer has a single definition
            // in the DISABLE_2ND_STREAM group. Their standard and alarm base profiles are read and
            // assigned back through the property setters.
            foreach (IMultiVideoSourceConfiguration config in this.VideoSourceConfigurations)
            {
                if (!config.VideoSources[0].IsConfiguredWithDefaults && !config.IsMultiConfig && 
                    this.VideoServerConfiguration != null && 
                    this.VideoServerConfiguration.DeviceDefinitions.Count == 1 && 
                    this.VideoServerConfiguration.DeviceDefinitions.First().DeviceGroupMemberships.Contains(DeviceGroups.DEVICE_DEVICEGROUP_DISABLE_2ND_STREAM))
                {
                    var baseProfileStandardCopy = config.BaseProfileStandard;
                    var videoStreamCopy = baseProfileStandardCopy.VideoStream;
                    baseProfileStandardCopy.VideoStream = videoStreamCopy;
                    config.BaseProfileStandard = baseProfileStandardCopy;

                    var baseProfileAlarmCopy = config.BaseProfileAlarm;
                    var videoStreamCopy2 = baseProfileAlarmCopy.VideoStream;
                    baseProfileAlarmCopy.VideoStream = videoStreamCopy2;
                    config.BaseProfileAlarm = baseProfileAlarmCopy;
                }
            }
        }
        
        /// <summary>
        /// Creates missing sources when a single-server definition's NoOfCams differs from the
        /// number of source configurations. The work runs on a started Task, and true is returned
        /// at once; the task stores each new source and then runs Init again on the dispatcher
        /// thread. While _ignoreEntityChanges is set, the method returns false.
        /// </summary>
        internal bool CheckVideoSourceNumber()
        {
            if(this._ignoreEntityChanges)
            {
                return false;
            }

            DeviceDefinition deviceDefinition = this.VideoServerConfiguration.DeviceDefinitions[0];
            if (!this.VideoServerConfiguration.IsMultiConfig && deviceDefinition.NoOfCams != this.VideoSourceConfigurations.Count)
            {
                Task addVstreamTask = new Task(() =>
                {
                    _ignoreEntityChanges = true;
                    var addHardwareHelper = new AddHardwareHelper();

                    long originalEntityId = this.VideoSourceConfigurations[0].VideoSources[0].ID;
                    LightweightEntity parentEntity = this.EntityAgent.GetLightweightEntity(originalEntityId);
                    // Entry numbers run from 1 to NoOfCams. Example: NoOfCams 4, two
                    // configurations and no capabilities create entries 3 and 4; with capabilities
                    // [on, on, off, on] and entries 1 and 2 present, only entry 4 is created. A
                    // NoOfCams below the configuration count creates nothing but still triggers
                    // Init.
                    for (var i = 1; i <= deviceDefinition.NoOfCams; ++i)
                    {
                        VideoSourceCapabilities cap = null;
                        VideoSourceEntity existingVsEntity = null;
                        if (deviceDefinition.VideoSourceCapabilities != null && deviceDefinition.VideoSourceCapabilities.Count >= i)
                        {
                            cap = deviceDefinition.VideoSourceCapabilities[i - 1];
                            if (cap != null)
                            {
                                int i1 = i;
                                var mvsc =this.VideoSourceConfigurations.FirstOrDefault(c => c.VideoSources[0].ServerEntryNr == i1);
                                if (mvsc != null)
                                {
                                    existingVsEntity = mvsc.VideoSources[0];
                                }
                            }
                        }

                        if ((cap == null && i <= this.VideoSourceConfigurations.Count) || (cap != null && (cap.VideoSourceEnabled != true || existingVsEntity != null)))
                            continue;

                        List<TreeLocation> cacheLocations = new List<TreeLocation>();
                        // New sources are placed under the logical parent of the first configured
                        // source's lightweight entity.
                        var newVsEntity = addHardwareHelper.CreateVideoSource(deviceDefinition, this.VideoServerConfiguration.VideoServers[0], parentEntity.LogicalParentID, i, ref cacheLocations);
                        if (this.VideoServerConfiguration != null && !this.VideoServerConfiguration.IsMultiConfig)
                        {
                            var videoServer = this.VideoServerConfiguration.VideoServers.First();
                            if (videoServer.DeviceDefinition?.DeviceGroupMemberships?.Contains(DeviceGroups.DEVICE_DEVICEGROUP_DISABLE_2ND_STREAM) == true)
                            {
                                // Sources of devices in this group are marked as not configured
                                // with defaults, so they qualify for CreateSecondStream and
                                // TriggerSetDefaultsForVideoSource when the layer is rebuilt.
                                newVsEntity.IsConfiguredWithDefaults = false;
                            }
                        }

                        if (deviceDefinition.VirtualCameraDefinition.NoOfVirtualCameras > 0)
                        {
                            newVsEntity.VCamOriginalEntityID = originalEntityId;
                        }
                        if (deviceDefinition.CountFirstChannelOnly)
                        {
                            newVsEntity.FirstVideoSourceEntityID = originalEntityId;
                        }
                        addHardwareHelper.SetInstallationID(newVsEntity, this.EntityAgent.InstallationID);
                        addHardwareHelper.StoreDevice(newVsEntity, cacheLocations);
                    }

                    // Init builds pages that belong to the UI thread, so from the task it is
                    // invoked through the dispatcher.
                    if (!DispatcherWrapper.CheckAccess())
                    {
                        DispatcherWrapper.Invoke(new Func<List<LightweightEntity>, Error>(Init), _lightweightEntitys);
                    }
                    else
                    {
                        Init(_lightweightEntitys);
                    }

                    _ignoreEntityChanges = false;
                });
                addVstreamTask.Start();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works only for layers with a device in the DISABLE_2ND_STREAM group. The layer is dirty
        /// when such a server entity has no definition, or when a fresh load of it has none or one
        /// that differs. Missing sources are handled before anything else; otherwise a dirty layer
        /// gets its definitions reloaded and its pages rebuilt, and the first leaf page is
        /// selected.
        /// </summary>
        private void CheckForOutstandingOnlineDefinitions()
        {
            if (this.VideoServerConfiguration.IsAnyDeviceMemberOfDeviceGroup(DeviceGroups.DEVICE_DEVICEGROUP_DISABLE_2ND_STREAM))
            {
                bool dirty = false;
                int i = 0;

                foreach (VideoServerEntity videoServer in VideoServerConfiguration.VideoServers)
                {
                    if (VideoServerConfiguration.DeviceDefinitions[i].IsMemberOfDeviceGroup(DeviceGroups.DEVICE_DEVICEGROUP_DISABLE_2ND_STREAM))
                    {
                        if (videoServer.DeviceDefinition == null)
                        {
                            dirty = true;
                            break;
                        }

                        // SEES-7630
                        MethodResult<VideoServerEntity> heavyweightEntityResult =
                                EntityAgent.GetHeavyweightEntityByID<VideoServerEntity>(videoServer.ID, null);

                        if (heavyweightEntityResult.Result != Error.OK)
                        {
                            Log.Info("CheckForOutstandingOnlineDefinitions", "Entity=" + videoServer, "Could not load HeavyweightEntity: " + heavyweightEntityResult.Result);
                            // A failed load ends the check without reloading anything.
                            return;
                        }

                        if (heavyweightEntityResult.ReturnValue.DeviceDefinition == null || !DeviceDefinition.Equals(heavyweightEntityResult.ReturnValue.DeviceDefinition, videoServer.DeviceDefinition))
                        {
                            dirty = true;
                            break;
                        }
                    }

                    i++;
                }

                // When a creation task was started, the defaults are applied now and the rest is
                // left to the Init the task runs.
                if (this.CheckVideoSourceNumber())
                {
                    this.TriggerSetDefaultsForVideoSource();
                    return;
                }

                if (!dirty)
                {
                    return;
                }

                // A failed reload is only logged; the pages are rebuilt anyway.
                Error ret = ReLoadDefinitions();
                if (ret != Error.OK)
                {
                    Log.Error("CheckForOutstandingOnlineDefinitions", "ReLoadDefinitions failed with error: " + ret);
                }
                CreateConfigPages();

                ConfigLayerNodeEntry selectedNode = this.ConfigLayerNodes.First();
                // Walks down the first child at each level, so the selection ends on the first
                // leaf, such as the server's general page.
                while (selectedNode.ChildNodes.Any())
                {
                    selectedNode = selectedNode.ChildNodes.First();
                }
                base.SelectConfigPage(selectedNode.ConfigPageViewModel);

                this.ValidateVideoStreamConfigPages();
            }
        }

        /// <summary>
        /// Called by a streams page when its profile count changes. The profile pages under that
        /// streams node are rebuilt as the base page followed by one page per additional profile,
        /// and each is initialized and updated at once, because they are created after the layer's
        /// own initialization loop. If the base page was selected before, its replacement is
        /// selected.
        /// </summary>
        private void ReloadVideoStreamPages(VSVideostreamsConfigPageViewModel videostreamsConfigPage)
        {
            if (videostreamsConfigPage != null)
            {
                ConfigLayerNodeEntry vseNode = base.FindConfigLayerNode(base.ConfigPagesTreeRoot, videostreamsConfigPage);
                bool vseIsSelected = (vseNode.ChildNodes.Count > 0 && vseNode.ChildNodes[0].IsSelected);
                vseNode.ChildNodes.Clear();
                VSVideoSettingsConfigPageViewModel vsrVideoSettingsConfigPageViewModel = new VSVideoSettingsConfigPageViewModel();
                vsrVideoSettingsConfigPageViewModel.VideoSource = videostreamsConfigPage.VideoSource;
                vsrVideoSettingsConfigPageViewModel.VideoServer = videostreamsConfigPage.VideoServer;
                vsrVideoSettingsConfigPageViewModel.VideostreamsConfigPageForThisInstance = videostreamsConfigPage;
                vsrVideoSettingsConfigPageViewModel.OnNumberOfVideoProfilesChanged = this.ReloadVideoStreamPages;
                Error dummyError;
                vsrVideoSettingsConfigPageViewModel.Init(this.EntityAgent, out dummyError);
                vsrVideoSettingsConfigPageViewModel.UpdateViewModel(this.EntityAgent, false);
                base.InsertConfigPage(vseNode, -1, vsrVideoSettingsConfigPageViewModel).IsBaseProfile = true;

                for(int i = 0; i < videostreamsConfigPage.VideoSource.AdditionalVideoProfiles.Count; i++)
                {
                    VSVideoSettingsAdditionalProfileConfigPageViewModel vsrVideoSettingsAdditionalProfileConfigPageViewModel = new VSVideoSettingsAdditionalProfileConfigPageViewModel();
                    vsrVideoSettingsAdditionalProfileConfigPageViewModel.Videoprofile = videostreamsConfigPage.VideoSource.AdditionalVideoProfiles[i];
                    vsrVideoSettingsAdditionalProfileConfigPageViewModel.VideoSource = videostreamsConfigPage.VideoSource;
                    vsrVideoSettingsAdditionalProfileConfigPageViewModel.Init(this.EntityAgent, out dummyError);
                    vsrVideoSettingsAdditionalProfileConfigPageViewModel.UpdateViewModel(this.EntityAgent, false);
                    base.InsertConfigPage(vseNode, -1, vsrVideoSettingsAdditionalProfileConfigPageViewModel);
                }
                if (vseIsSelected)
                {
                    this.SelectConfigPage(vsrVideoSettingsConfigPageViewModel);
                }
            }
        }

        private void ValidateVideoStreamConfigPages()
        {
            foreach (IConfigPageViewModel singePage in base.ConfigPages)
            {
                if (singePage is VSVideoSettingsConfigPageViewModel ||
                    singePage is VSVideoSettingsAdditionalProfileConfigPageViewModel)
                {
                    singePage.UpdateViewModel(this.EntityAgent, false);
                }
            }
        }

        /// <summary>
        /// Page captions are updated first, so the node names copied from PageCaption below and the
        /// header text show the new stream names.
        /// </summary>
        public void UpdateStreamNames()
        {
            // update names in configNode tree
            foreach (IConfigPageViewModel singePage in base.ConfigPages)
            {
                if (singePage != null && singePage is VSVideoSettingsConfigPageViewModel)
                {
                    ((VSVideoSettingsConfigPageViewModel)singePage).UpdatePageCaption();
                }

                if (singePage != null && singePage is VSVideoSettingsAdditionalProfileConfigPageViewModel)
                {
                    ((VSVideoSettingsAdditionalProfileConfigPageViewModel)singePage).UpdatePageCaption();
                }
            }
            foreach (ConfigLayerNodeEntry node in base.ConfigLayerNodes)
            {
                if (node.ConfigPageViewModel is VSVideostreamsConfigPageViewModel)
                {
                    foreach (ConfigLayerNodeEntry node2 in node.ChildNodes)
                    {
                        node2.Name = node2.ConfigPageViewModel.PageCaption;
                    }
                }
            }
            // update name above config node tree
            if (SelectedConfigPage != null)
            {
                if (SelectedConfigPage.DataContext is VSVideoSettingsConfigPageViewModel ||
                    SelectedConfigPage.DataContext is VSVideoSettingsAdditionalProfileConfigPageViewModel)
                {
                    PageCaptionText = (SelectedConfigPage.DataContext as ConfigPageViewModel)?.PageCaption;
                }
            }
        }

        /// <summary>
        /// For each configuration, surplus motion detection inputs are removed before duplicate or
        /// unused generic event triggers.
        /// </summary>
        internal void DeleteRedundantEntities()
        {
            foreach (IMultiVideoSourceConfiguration multiVideoSourceConfiguration in this.VideoSourceConfigurations)
            {
                this.DeleteRedundantMotionDetectionInputs(multiVideoSourceConfiguration);

                this.DeleteRedundantGenericEventTriggerEntities(multiVideoSourceConfiguration);
            }
        }        

        /// <summary>
        /// this function deletes all motion detection entities which are no longer suppported or duplicate
        /// </summary>
        /// <param name="multiVideoSourceConfiguration"></param>
        internal void DeleteRedundantMotionDetectionInputs(IMultiVideoSourceConfiguration multiVideoSourceConfiguration)
        {
            this.CheckForRedundantMotionDetectionInputsAndExecuteFunction(multiVideoSourceConfiguration, this.DeleteHwmdInputEntities);
        }

        /// <summary>
        /// Compares, per source, the number of motion detection input children with the
        /// NoOfHWMDInputs of the selected stream at the same index in the standard base profile.
        /// When there are more children, methodToCall gets the configuration, the source index and
        /// the first input number to remove. Example: 4 inputs and a stream allowing 2 pass 3.
        /// Sources of devices in the DISABLE_2ND_STREAM group whose server has no definition of its
        /// own are skipped, and the first callback error stops the loop.
        /// </summary>
        internal void CheckForRedundantMotionDetectionInputsAndExecuteFunction(IMultiVideoSourceConfiguration multiVideoSourceConfiguration, Func<IMultiVideoSourceConfiguration, int, int, Error> methodToCall)
        {
            int vsCounter = 0;
            foreach (VideoSourceEntity vs in multiVideoSourceConfiguration.VideoSources)
            {
                //Discover devices aren't relevant yet
                if (multiVideoSourceConfiguration.DeviceDefinitions[vsCounter].IsMemberOfDeviceGroup(DeviceGroups.DEVICE_DEVICEGROUP_DISABLE_2ND_STREAM) && multiVideoSourceConfiguration.VideoServers[vsCounter].DeviceDefinition == null)
                {
                    vsCounter++;
                    continue;
                }

                int hwmdInCounterOriginal = vs.Children.Count(entity => entity.Type == EntityType.HWMotionDetectionInput);
                int hwmdInCounterNew = multiVideoSourceConfiguration.BaseProfileStandard.GetSelectedStreams()[vsCounter].NoOfHWMDInputs;

                //Discover devices aren't relevant yet
                if (multiVideoSourceConfiguration.DeviceDefinitions[vsCounter].IsMemberOfDeviceGroup(DeviceGroups.DEVICE_DEVICEGROUP_DISABLE_2ND_STREAM) && multiVideoSourceConfiguration.VideoServers[vsCounter].DeviceDefinition == null)
                {
                    vsCounter++;
                    continue;
                }

                if (hwmdInCounterOriginal > hwmdInCounterNew)
                {
                    Error dummy = methodToCall(multiVideoSourceConfiguration, vsCounter, hwmdInCounterNew + 1);
                    if (dummy != Error.OK)
                    {
                        Log.Warn("DeleteRedundantMotionDetectionInputs", "DeleteMDEntities failed. " + dummy);
                        return;
                    }
                }

                vsCounter++;
            }
        }

        /// <summary>
        /// Deletes every motion detection input numbered fromNr or higher from the agent and from
        /// the source's children, looping over a copy because the children list shrinks during the
        /// loop. The first delete failure is returned and earlier deletions stay. The same inputs
        /// are removed from the snapshot so the position-based child comparison in
        /// SaveConfiguration stays aligned.
        /// </summary>
        private Error DeleteHwmdInputEntities(IMultiVideoSourceConfiguration multiVideoSourceConfiguration, int sourceIndex, int fromNr)
        {
            VideoSourceEntity vs = multiVideoSourceConfiguration.VideoSources[sourceIndex];
            VideoSourceEntity originalVs = null;
            if (multiVideoSourceConfiguration.OriginalVideoSources.Count > 0)
            {
                originalVs = multiVideoSourceConfiguration.OriginalVideoSources[sourceIndex];
            }

            foreach (var child in new List<HeavyweightEntity>(vs.Children))
            {
                HWMotionDetectionInput input = child as HWMotionDetectionInput;
                if (input != null && input.InputNumber >= fromNr)
                {
                    Error dummy = this.EntityAgent.DeleteEntity(input.ID);
                    if (dummy != Error.OK)
                    {
                        return dummy;
                    }
                    Log.Warn("DeleteHWMDInputEntities", input + " deleted because it is a duplicate or no longer supported by this device");
                    vs.Children.Remove(child);
                }
            }

            if (originalVs != null)
            {
                foreach (var child in new List<HeavyweightEntity>(originalVs.Children))
                {
                    HWMotionDetectionInput input = child as HWMotionDetectionInput;
                    if (input != null && input.InputNumber >= fromNr)
                    {
                        originalVs.Children.Remove(child);
                    }
                }
            }
            return Error.OK;
        }

        /// <summary>
        /// this function deletes all generic event trigger entities which are duplicate or are not referenced in any other config pages
        /// </summary>
        /// <param name="multiVideoSourceConfiguration"></param>
        internal void DeleteRedundantGenericEventTriggerEntities(IMultiVideoSourceConfiguration multiVideoSourceConfiguration)
        {
            for(int vsIterator = 0; vsIterator < multiVideoSourceConfiguration.VideoSources.Count; vsIterator++)
            {
                //for video source triggers
                List<GenericEventTriggerInput> deleteList = new List<GenericEventTriggerInput>();
                deleteList.AddRange(VSGenericEventTriggersConfigPageViewModel.CheckExistingGenericEventTriggerEntities(multiVideoSourceConfiguration, vsIterator, false));

                if (deleteList.Count > 0)
                {
                    Error dummy = DeleteGenericEventTriggerEntities(multiVideoSourceConfiguration, vsIterator, deleteList);
                    if (dummy != Error.OK)
                    {
                        Log.Warn("DeleteRedundantGenericEventTriggerEntities", "DeleteRedundantGenericEventTriggerEntities failed. " + dummy);
                        return;
                    }
                }
            }

            for (int vsIterator = 0; vsIterator < this.VideoServerConfiguration.VideoServers.Count; vsIterator++)
            {
                //for video server triggers
                List<GenericEventTriggerInput> deleteList = new List<GenericEventTriggerInput>();
                deleteList.AddRange(VSGenericEventTriggersConfigPageViewModel.CheckExistingGenericEventTriggerEntities(multiVideoSourceConfiguration, vsIterator, true));

                if (deleteList.Count > 0)
                {
                    Error dummy = DeleteGenericEventTriggerEntities(multiVideoSourceConfiguration, vsIterator, deleteList);
                    if (dummy != Error.OK)
                    {
                        Log.Warn("DeleteRedundantGenericEventTriggerEntities", "DeleteRedundantGenericEventTriggerEntities failed. " + dummy);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the listed triggers from the agent and drops them from the edited entity and its
        /// snapshot, found by ID. Triggers with SourceNumber 0 belong to the server and all others
        /// to the source. Enabled triggers are deleted as well, with a warning logged. A delete
        /// failure returns its error, while an exception is logged and OK is returned.
        /// </summary>
        private Error DeleteGenericEventTriggerEntities(IMultiVideoSourceConfiguration multiVideoSourceConfiguration, int listIndex, List<GenericEventTriggerInput> deleteList)
        {
            try
            {
                VideoSourceEntity vs = multiVideoSourceConfiguration.VideoSources[listIndex];
                VideoSourceEntity originalVs = null;
                if (multiVideoSourceConfiguration.OriginalVideoSources.Count > 0)
                {
                    originalVs = multiVideoSourceConfiguration.OriginalVideoSources[listIndex];
                }

                VideoServerEntity videoServer = this.VideoServerConfiguration.VideoServers[listIndex];
                VideoServerEntity originalVideoServer = null;
                if (this.VideoServerConfiguration.OriginalVideoServers.Count > 0)
                {
                    originalVideoServer = this.VideoServerConfiguration.OriginalVideoServers[listIndex];
                }

                // Reverse reorders the caller's list in place, so the triggers are deleted in
                // reverse of the order they were found.
                deleteList.Reverse();
                foreach (var input in deleteList)
                {
                    if (input != null)
                    {
                        if (input.Enabled)
                        {
                            Log.Warn("DeleteGenericEventTriggerEntities", input.Name + " (" + input.ID + ") is marked for deletion, but is still enabled. " +
                                "Entity will be deleted anyways because user accepted it. ");
                        }
                        Error dummy = this.EntityAgent.DeleteEntity(input.ID);
                        if (dummy != Error.OK)
                        {
                            return dummy;
                        }

                        Log.Warn("DeleteGenericEventTriggerEntities", input.Name + " (" + input.ID + ") deleted because it is a duplicate or no longer supported by this device.");
                        if (input.SourceNumber == 0)
                        {
                            videoServer.Children.Remove(input);
                            if (originalVideoServer != null)
                            {
                                HeavyweightEntity inputInOriginalVs = originalVideoServer.Children.Find(e => e.ID == input.ID);
                                if (inputInOriginalVs != null)
                                {
                                    originalVideoServer.Children.Remove(inputInOriginalVs);
                                }
                            }
                        }
                        else
                        {
                            vs.Children.Remove(input);
                            if (originalVs != null)
                            {
                                HeavyweightEntity inputInOriginalVs = originalVs.Children.Find(e => e.ID == input.ID);
                                if (inputInOriginalVs != null)
                                {
                                    originalVs.Children.Remove(inputInOriginalVs);
                                }
                            }
                        }

                    }
                }
            }
            catch(Exception ex)
            {
                Log.Error("DeleteGenericEventTriggerEntities", ex.Message);
            }

            return Error.OK;
        }

        /// <summary>
        /// SelectedIndex maps straight onto the child nodes of the streams node: 0 is the base
        /// profile page and the additional profiles follow in order; -1 means nothing is selected
        /// and nothing happens.
        /// </summary>
        private void OnEditVideoProfile(VSVideostreamsConfigPageViewModel videostreamsConfigPage)
        {
            ConfigLayerNodeEntry vseNode = base.FindConfigLayerNode(base.ConfigPagesTreeRoot, videostreamsConfigPage);
            if (videostreamsConfigPage.SelectedIndex > -1)
            {
                this.SelectConfigPage(vseNode.ChildNodes[videostreamsConfigPage.SelectedIndex].ConfigPageViewModel);
                this.SelectedConfigPage = ConfigPageFactory.CreateConfigPage(vseNode.ChildNodes[videostreamsConfigPage.SelectedIndex].ConfigPageViewModel);
            }
        }
        #endregion

        #region Load/Save

        /// <summary>
        /// Writes changed entities in a fixed order: servers and their digital and trigger
        /// children, then sources with their children and motion detection channels. Each child is
        /// compared with the snapshot child at the same position, so both lists must keep the same
        /// order. The first failing write returns its error. Virtual camera count changes, deletion
        /// of surplus triggers and external PTZ updates come last.
        /// </summary>
        protected override Error SaveConfiguration()
        {
            Error error = Error.OK;

            // The first-channel licensing check runs before anything is written.
            this.VideoServerConfiguration.CheckFirstChannelLicensing();
            // VSE
            for (int i = 0; i < VideoServerConfiguration.VideoServers.Count; i++)
			{
                if (this._conversionWasInProgress || 
                    !VideoServerConfiguration.VideoServers[i].ToVMSEntity().EqualsWithoutChildren(VideoServerConfiguration.OriginalVideoServers[i].ToVMSEntity()))
                {
                    error = this.EntityAgent.SetEntity(VideoServerConfiguration.VideoServers[i]);

                    if (error != Error.OK)
                    {
                        return error;
                    }

                    // Each server write is followed by the standard pause used after creating
                    // entities.
                    ThreadUtils.SleepAfterCreateNewEntity();
                }

                for (int j = 0; j < VideoServerConfiguration.VideoServers[i].Children.Count; j++)
                {
                    if (VideoServerConfiguration.VideoServers[i].Children[j].Type == EntityType.DigitalInputHigh)
                    {
                        DigitalInputHigh tempDigInHigh = (DigitalInputHigh)VideoServerConfiguration.VideoServers[i].Children[j];
                        DigitalInputHigh tempDigInHighOriginal = (DigitalInputHigh)VideoServerConfiguration.OriginalVideoServers[i].Children[j];
                        if (!tempDigInHigh.ToVMSEntity().EqualsWithoutChildren(tempDigInHighOriginal.ToVMSEntity()))
                        {
                            error = this.EntityAgent.SetEntity(tempDigInHigh);
                            if (error != Error.OK)
                            {
                                return error;
                            }
                        }
                    }
                    else if (VideoServerConfiguration.VideoServers[i].Children[j].Type == EntityType.DigitalInputLow)
                    {
                        DigitalInputLow tempDigInLow = (DigitalInputLow)VideoServerConfiguration.VideoServers[i].Children[j];
                        DigitalInputLow tempDigInLowOriginal = (DigitalInputLow)VideoServerConfiguration.OriginalVideoServers[i].Children[j];
                        if (!tempDigInLow.ToVMSEntity().EqualsWithoutChildren(tempDigInLowOriginal.ToVMSEntity()))
                        {
                            error = this.EntityAgent.SetEntity(tempDigInLow);
                            if (error != Error.OK)
                            {
                                return error;
                            }
                        }
                    }
                    else if (VideoServerConfiguration.VideoServers[i].Children[j].Type == EntityType.DigitalOutputHigh)
                    {
                        DigitalOutputHigh tempDigOutHigh = (DigitalOutputHigh)VideoServerConfiguration.VideoServers[i].Children[j];
                        DigitalOutputHigh tempDigOutHighOriginal = (DigitalOutputHigh)VideoServerConfiguration.OriginalVideoServers[i].Children[j];
                        if (!tempDigOutHigh.ToVMSEntity().EqualsWithoutChildren(tempDigOutHighOriginal.ToVMSEntity()))
                        {
                            error = this.EntityAgent.SetEntity(tempDigOutHigh);
                            if (error != Error.OK)
                            {
                                return error;
                            }
                        }
                    }
                    else if (VideoServerConfiguration.VideoServers[i].Children[j].Type == EntityType.DigitalOutputLow)
                    {
                        DigitalOutputLow tempDigOutHigh = (DigitalOutputLow)VideoServerConfiguration.VideoServers[i].Children[j];
                        DigitalOutputLow tempDigOutHighOriginal = (DigitalOutputLow)VideoServerConfiguration.OriginalVideoServers[i].Children[j];
                        if (!tempDigOutHigh.ToVMSEntity().EqualsWithoutChildren(tempDigOutHighOriginal.ToVMSEntity()))
                        {
                            error = this.EntityAgent.SetEntity(tempDigOutHigh);
                            if (error != Error.OK)
                            {
                                return error;
                            }
                        }
                    }
                    else if (VideoServerConfiguration.VideoServers[i].Children[j].Type == EntityType.GenericEventTriggerInput)
                    {
                        GenericEventTriggerInput tempGenericEventInput = (GenericEventTriggerInput)VideoServerConfiguration.VideoServers[i].Children[j];
                        GenericEventTriggerInput tempGenericEventInputOriginal = (GenericEventTriggerInput)VideoServerConfiguration.OriginalVideoServers[i].Children[j];
                        // A missing snapshot counterpart counts as a change, so the trigger is
                        // written.
                        if (tempGenericEventInputOriginal == null || !tempGenericEventInput.ToVMSEntity().EqualsWithoutChildren(tempGenericEventInputOriginal.ToVMSEntity()))
                        {
                            error = this.EntityAgent.SetEntity(tempGenericEventInput);
                            if (error != Error.OK)
                            {
                                return error;
                            }
                        }
                    }
                }
			}

            //  VideoSource
            var eventAgent = InstallationManager.GetInstance().GetInstallation(InstallationID).EventAgent;
            // i2 is the position of the current configuration in OriginalVideoSources; a
            // configuration past the end of that list is written in full.
            var i2 = 0;

            foreach (var vsc in VideoSourceConfigurations)
            {
                vsc.StorePrivacyMasks();

                for (int j = 0; j < vsc.VideoSources.Count; j++)
                {
                    // The snapshot is found by ID and is only used to detect AllowDisabling
                    // flipping. Example: off before and on now gives CouldNotBeDisabled, on before
                    // and off now gives Ok, and no flip leaves tmpStatus null.
                    var originalValue = GetOriginalVideoSourceEntity(vsc.VideoSources[j]);
                    int? tmpStatus = null;
                    if (originalValue != null)
                    {
                        if (!originalValue.AllowDisabling && vsc.VideoSources[j].AllowDisabling)
                        {
                            tmpStatus = (int)EntityStatus.CouldNotBeDisabled;
                        }
                        else if (originalValue.AllowDisabling && !vsc.VideoSources[j].AllowDisabling)
                        {
                            tmpStatus = (int)EntityStatus.Ok;
                        }
                    }

                    if (this._conversionWasInProgress ||
                        i2 >= OriginalVideoSources.Count || 
                        !vsc.VideoSources[j].ToVMSEntity().EqualsWithoutChildren(OriginalVideoSources[i2][j].ToVMSEntity()))
                    {
                        error = this.EntityAgent.SetEntity(vsc.VideoSources[j]);
                        if (error != Error.OK)
                        {
                            return error;
                        }
                        // An event is announced only when the source was written and
                        // CreateVideoSourceConfiguredEvent returned one.
                        var event_ = vsc.VideoSources[j].CreateVideoSourceConfiguredEvent();
                        if (event_ != null)
                        {
                            eventAgent.Announce(event_);
                        }
                    }

                    for (int k = 0; k < vsc.VideoSources[j].Children.Count; k++)
                    {
                        HeavyweightEntity childEntityOfSource = vsc.VideoSources[j].Children[k];

                        if (childEntityOfSource.Type == EntityType.HWMotionDetectionInput)
                        {
                            HWMotionDetectionInput hwmdInput = (HWMotionDetectionInput)childEntityOfSource;
                            HWMotionDetectionInput original = null;
                            if (vsc.OriginalVideoSources != null && vsc.OriginalVideoSources.Count > 0)
                            {
                                original = (HWMotionDetectionInput)vsc.OriginalVideoSources[j].Children[k];
                            }

                            if (original == null || !hwmdInput.ToVMSEntity().EqualsWithoutChildren(original.ToVMSEntity()))
                            {
                                error = this.EntityAgent.SetEntity(hwmdInput);
                                if (error != Error.OK)
                                {
                                    return error;
                                }
                            }
                        }

                        if (childEntityOfSource.Type == EntityType.GenericEventTriggerInput)
                        {
                            GenericEventTriggerInput genericEventInput = (GenericEventTriggerInput)childEntityOfSource;
                            GenericEventTriggerInput original = null;
                            if (vsc.OriginalVideoSources != null && vsc.OriginalVideoSources.Count > 0)
                            {
                                original = (GenericEventTriggerInput)vsc.OriginalVideoSources[j].Children[k];
                            }

                            if (original == null || !genericEventInput.ToVMSEntity().EqualsWithoutChildren(original.ToVMSEntity()))
                            {
                                error = this.EntityAgent.SetEntity(genericEventInput);
                                if (error != Error.OK)
                                {
                                    return error;
                                }
                            }
                        }

                        if (childEntityOfSource.Type == EntityType.Action_GlobalSoftwareTrigger)
                        {
                            var swTrigger = (ActionEntity)childEntityOfSource;
                            ActionEntity originalSwTrigger = null;
                            if (vsc.OriginalVideoSources != null && vsc.OriginalVideoSources.Count > 0)
                            {
                                originalSwTrigger = (ActionEntity)vsc.OriginalVideoSources[j].Children[k];
                            }

                            if (originalSwTrigger == null || !swTrigger.ToVMSEntity().EqualsWithoutChildren(originalSwTrigger.ToVMSEntity()))
                            {
                                error = this.EntityAgent.SetEntity(swTrigger);
                                if (error != Error.OK)
                                {
                                    return error;
                                }
                            }
                        }

                        if (childEntityOfSource.Type == EntityType.Action_VideoStreamStop || childEntityOfSource.Type == EntityType.Action_VideoStreamStart)
                        {
                            var streamAction = (ActionEntity)childEntityOfSource;
                            ActionEntity originalStreamAction = null;
                            if (vsc.OriginalVideoSources != null && vsc.OriginalVideoSources.Count > 0)
                            {
                                originalStreamAction = (ActionEntity)vsc.OriginalVideoSources[j].Children[k];
                            }

                            if (originalStreamAction == null || !streamAction.ToVMSEntity().EqualsWithoutChildren(originalStreamAction.ToVMSEntity()))
                            {
                                error = this.EntityAgent.SetEntity(streamAction);
                                if (error != Error.OK)
                                {
                                    return error;
                                }
                            }

                            // The status worked out above is applied to the stream start and stop
                            // actions of the source.
                            if (tmpStatus != null)
                            {
                                error = this.EntityAgent.SetStatus(childEntityOfSource.ID, tmpStatus.Value);
                                if (error != Error.OK)
                                {
                                    Log.Info("SaveConfiguration", "Could not set status of stream action of " + vsc.VideoSources[j].Name + ": " + error);
                                    return error;
                                }
                            }
                        }                        
                    }

                    // Index 0 is set on every pass, so each configuration's first source ends up
                    // marked.
                    vsc.VideoSources[0].IsConfiguredWithDefaults = true;
                }

                for (int j = 0; j < vsc.ServerBasedMotionDetectionChannels.Count; j++)
                {
                    // Trigger enablement is written only for channels that changed; -1 IDs mean no
                    // trigger exists, and each trigger follows the matching feature flag.
                    if (!vsc.ServerBasedMotionDetectionChannels[j].ToVMSEntity().EqualsWithoutChildren(vsc.OriginalServerBasedMotionDetectionChannels[j].ToVMSEntity()))
                    {
                        error = this.EntityAgent.SetEntity(vsc.ServerBasedMotionDetectionChannels[j]);
                        if (error != Error.OK)
                        {
                            return error;
                        }
                        if (vsc.ServerBasedMotionDetectionChannels[j].VARefImageCompareProperties.TriggerID != -1)
                        {
                            error = this.EntityAgent.SetEnabled(vsc.ServerBasedMotionDetectionChannels[j].VARefImageCompareProperties.TriggerID, vsc.ServerBasedMotionDetectionChannels[j].PerformAutomaticReferenceImageCheck);
                            if (error != Error.OK)
                            {
                                return error;
                            }
                        }
                        if (vsc.ServerBasedMotionDetectionChannels[j].VARefImageCompareProperties.TriggerRestoredID != -1)
                        {
                            error = this.EntityAgent.SetEnabled(vsc.ServerBasedMotionDetectionChannels[j].VARefImageCompareProperties.TriggerRestoredID, vsc.ServerBasedMotionDetectionChannels[j].PerformAutomaticReferenceImageCheck);
                            if (error != Error.OK)
                            {
                                return error;
                            }
                        }
                        if (vsc.ServerBasedMotionDetectionChannels[j].TriggerTampering != -1)
                        {
                            error = this.EntityAgent.SetEnabled(vsc.ServerBasedMotionDetectionChannels[j].TriggerTampering, vsc.ServerBasedMotionDetectionChannels[j].PerformTampering);
                            if (error != Error.OK)
                            {
                                return error;
                            }
                        }
                    }
                }

                i2++;
            }

            // These run after every write succeeded; AdjustNumberOfVirtualCameras may set
            // ReInitOnApply, so Apply_Callback reloads the layer.
            this.AdjustNumberOfVirtualCameras();
            this.DeleteRedundantEntities();
            this.UpdateExternalPTZDevicesInOpenLayers();
            return error;
        }

        /// <summary>
        /// Searches every snapshot list by ID and returns the first match; null means the source
        /// had no snapshot, as for one added after the last load or save.
        /// </summary>
        private VideoSourceEntity GetOriginalVideoSourceEntity(VideoSourceEntity current)
        {
            foreach (var orgs in OriginalVideoSources)
            {
                foreach (var org in orgs)
                {
                    if (org.ID == current.ID)
                    {
                        return org;
                    }
                }

            }
            return null;
        }

        /// <summary>
        /// Validation always runs on the UI thread, invoking itself through the dispatcher when
        /// called from another thread. Each top-level node is skipped when its server page is
        /// disabled or its source is disabled. The selected page is validated before the first
        /// checked node only, and then each node is checked depth first. Example: an enabled server
        /// with a disabled source that still has server-based motion detection on returns the
        /// motion detection save error.
        /// </summary>
        public override DataValidResult CheckForValidData()
        {
            if (!DispatcherWrapper.CheckAccess())
            {
                return (DataValidResult)DispatcherWrapper.Invoke(new Func<DataValidResult>(this.CheckForValidData));
            }

            ConfigLayerNodeEntry node = ConfigPagesTreeRoot;
            VSrvGeneralConfigPageViewModel mainPage = null;
            ConfigLayerNodeEntry selectedNode = this.ConfigLayerNodes.Find(a => a.IsSelected);
            foreach (ConfigLayerNodeEntry singleNode in node.ChildNodes)
            {
                var serverNode = singleNode.ChildNodes.Find(item => item.ConfigPageViewModel is VSrvGeneralConfigPageViewModel);
                if (serverNode != null)
                {
                    mainPage = serverNode.ConfigPageViewModel as VSrvGeneralConfigPageViewModel;
                    // mainPage keeps the server page found in an earlier node, so later source
                    // nodes are checked against that server's Enabled value.
                    if (mainPage != null && !mainPage.Enabled.Value)
                    {
                        continue;
                    }
                }

                var videoNode = singleNode.ChildNodes.Find(item => item.ConfigPageViewModel is VSGeneralConfigPageViewModel);
                if (videoNode != null)
                {
                    VSGeneralConfigPageViewModel generalPage = videoNode.ConfigPageViewModel as VSGeneralConfigPageViewModel;
                    if (generalPage != null && mainPage != null && generalPage.Enabled != null)
                    {
                        //VSE SEESING-246: Motion Detection is activated although [Camera][General][Enabled] is set to false; this should not happen
                        if (!generalPage.Enabled.Value || !mainPage.Enabled.Value)
                        {
                            if (generalPage.VideoSource.EnablePerformServerBasedMotionDetection.Value)
                            {
                                string message = Resource1.VsMotionDetection_SaveError;
                                return new DataValidResult(false, message);
                            }
                        }
                    }
                    if (generalPage != null && (generalPage.Enabled == null || !generalPage.Enabled.Value))
                    {
                        continue;
                    }
                }

                if (selectedNode != null && selectedNode.ConfigPageViewModel != null)
                {
                    DataValidResult dataValidResult = selectedNode.ConfigPageViewModel.DataValid(base.EntityAgent);
                    if (!dataValidResult.IsValid)
                    {
                        return dataValidResult;
                    }
                }

                // Cleared after the first checked node, so the selected page is validated only
                // once.
                selectedNode = null;
                DataValidResult result = this.CheckForValidDataRecursive(singleNode);
                if (!result.IsValid)
                {
                    return result;
                }
            }
            return new DataValidResult(true);
        }

        /// <summary>
        /// Validates the node's page and then its children depth first, selecting the first invalid
        /// page so the user sees it. A node without a page counts as valid.
        /// </summary>
        private DataValidResult CheckForValidDataRecursive(ConfigLayerNodeEntry currentNode)
        {
            DataValidResult result = new DataValidResult(true);
            if(currentNode != null)
            {
                if (currentNode.ConfigPageViewModel != null)
                {
                    result = currentNode.ConfigPageViewModel.DataValid(base.EntityAgent);
                }
                if (!result.IsValid)
                {
                    base.SelectConfigPage(currentNode.ConfigPageViewModel);
                    return result;
                }

                foreach (ConfigLayerNodeEntry singleNode in currentNode.ChildNodes)
                {
                    result = this.CheckForValidDataRecursive(singleNode);
                    if (!result.IsValid)
                    {
                        return result;
                    }
                }
            }
            return result;
        }

        #endregion

        /// <summary>
        /// A layer holding several servers does not allow other layers alongside it; a
        /// single-server layer does.
        /// </summary>
        public override bool AllowMultipleConfigLayersBesidesMultiConfig
        {
            get
            {
                if(this.VideoServerConfiguration.VideoServers.Count > 1)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Returns the layer's pages of type T in page order; an empty list means there are none.
        /// </summary>
        internal List<T> GetConfigPageViewModelsByType<T>() where T : ConfigPageViewModel
        {
            List<T> result = new List<T>();

            foreach (IConfigPageViewModel page in base.ConfigPages)
            {
                if (page is T)
                {
                    result.Add(page as T);
                }
            }

            return result;
        }
        
        /// <summary>
        /// For each configuration whose external PTZ device changed, the open video layers holding
        /// the new ID, the old ID and the old back reference are told to reload their external PTZ
        /// selection. The change markers are then reset to 0 and false.
        /// </summary>
        private void UpdateExternalPTZDevicesInOpenLayers()
        {
            foreach (var vsc in this.VideoSourceConfigurations)
            {
                if (vsc.ExternalPTZDeviceChanged)
                {
                    foreach (ConfigLayerViewModel otherConfigLayer in this.ConfigLayersViewModel.ConfigLayerViewModels)
                    {
                        if (otherConfigLayer is VideoConfigLayerViewModel)
                        {
                            VideoConfigLayerViewModel newLayer = GetVideoConfigLayer(vsc.VideoSources[0].ExternalPtzId);
                            if (newLayer != null)
                            {
                                newLayer.ExternalPTZTypeChanged(vsc.VideoSources[0].ExternalPtzId);
                            }
                            VideoConfigLayerViewModel oldLayer = GetVideoConfigLayer(vsc.OldExternalPtzID);
                            if (oldLayer != null)
                            {
                                oldLayer.ExternalPTZTypeChanged(vsc.OldExternalPtzID);
                            }
                            oldLayer = GetVideoConfigLayer(vsc.OldExternalPtzBackReference);
                            if (oldLayer != null)
                            {
                                oldLayer.ExternalPTZTypeChanged(vsc.OldExternalPtzBackReference);
                            }
                            vsc.ExternalPTZDeviceChanged = false;
                            vsc.OldExternalPtzID = 0;
                            vsc.OldExternalPtzBackReference = 0;
                        }
                    }
                }
            }
        }

        //This function is only called from other config layers if their external device relation changes or if changes to another layer's entity are saved, 
        //meaning that we have to update the external PTZ Models with info from that saved video source. We only update the External PTZ Cam selections,
        //as the changes would otherwise be interpret as 'unsaved changes'
        internal void ExternalPTZTypeChanged(long videoSourceID)
        {
            foreach (var vsc in this.VideoSourceConfigurations)
            {
                // Only configurations whose EntityID is set and equals the ID reload; a failed
                // load is ignored.
                if (vsc.EntityID.IsAvailable && videoSourceID == vsc.EntityID.Value)
                {
                    MethodResult<VideoSourceEntity> heavyweightEntityResult =
                        EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(videoSourceID, null);

                    if (heavyweightEntityResult.Result == Error.OK)
                    {
                        vsc.UpdateExternalPTZOnly(heavyweightEntityResult.ReturnValue);
                    }
                }
            }
        }

        /// <summary>
        /// The first open video layer whose ID, one of its server IDs or one of its source IDs
        /// equals the ID is returned; null means none was found.
        /// </summary>
        private VideoConfigLayerViewModel GetVideoConfigLayer(long id)
        {
            foreach (ConfigLayerViewModel otherConfigLayer in this.ConfigLayersViewModel.ConfigLayerViewModels)
            {
                if (otherConfigLayer is VideoConfigLayerViewModel)
                {
                    if (id == otherConfigLayer.ID)
                    {
                        return otherConfigLayer as VideoConfigLayerViewModel;
                    }
                    else if((otherConfigLayer as VideoConfigLayerViewModel).VideoServerConfiguration.VideoServers.Find(a => a.ID == id) != null)
                    {
                        return otherConfigLayer as VideoConfigLayerViewModel;
                    }
                    foreach(IMultiVideoSourceConfiguration config in (otherConfigLayer as VideoConfigLayerViewModel).VideoSourceConfigurations)
                    {
                        if(config.VideoSources.Find(a => a.ID == id) != null)
                        {
                            return otherConfigLayer as VideoConfigLayerViewModel;
                        }
                    }
                }
            }
            return null;
        }

        #region Apply Method
        /// <summary>
        /// On failure the error is shown and CameraConverterCancelHandler closes the layer and
        /// reopens the original server if a conversion was started. On success the snapshots are
        /// refreshed so the next save compares against what was just stored, and a pending reload
        /// runs Init with the entities the layer was opened with.
        /// </summary>
        protected override void Apply_Callback(Error error)
        {
            string Tag = "[" + GetName() + ".apply_Callback]";
            Log.Debug(Tag, " " + error);
            EnableButtons();
            if (error != Error.OK)
            {
                DelegateUtils.ResetWaitCursor();
                base.CallShowErrorDelegate(error);
                this.CameraConverterCancelHandler();
            }
            else
            {
                Log.Debug(Tag, " else");
                base.EntityUpdated();
                this.UpdateOriginalCopys();
                DelegateUtils.ResetWaitCursor();
                
                if (base.ReInitOnApply)
                {
                    this.Init(this._lightweightEntitys);
                    base.ReInitOnApply = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds every snapshot from the Copy results of the current entities. Each
        /// configuration's OriginalVideoServers shares the objects in the server configuration's
        /// list. The configuration's OriginalVideoSources and the layer's OriginalVideoSources take
        /// separate Copy results, one outer entry per configuration in configuration order.
        /// </summary>
        private void UpdateOriginalCopys()
        {
            this.VideoServerConfiguration.OriginalVideoServers.Clear();
            foreach (var item in this.VideoServerConfiguration.VideoServers)
            {
                this.VideoServerConfiguration.OriginalVideoServers.Add(item.Copy);
            }
            this.OriginalVideoSources.Clear();
            foreach (var item in this.VideoSourceConfigurations)
            {
                item.OriginalVideoServers.Clear();
                item.OriginalVideoServers.AddRange(this.VideoServerConfiguration.OriginalVideoServers);
                item.OriginalVideoSources.Clear();
                this.OriginalVideoSources.Add(new List<VideoSourceEntity>());

                foreach (var item2 in item.VideoSources)
                {
                    item.OriginalVideoSources.Add(item2.Copy);

                    this.OriginalVideoSources.Last().Add(item2.Copy);
                }

                item.OriginalServerBasedMotionDetectionChannels.Clear();
                foreach (VideoAnalysisMotionDetectionChannel entity in item.ServerBasedMotionDetectionChannels)
                {
                    item.OriginalServerBasedMotionDetectionChannels.Add(entity.Copy);
                }
            }
        }
        #endregion

        /// <summary>
        /// OnClose runs after the base close so its handler sees the layer already closed.
        /// </summary>
        protected override void CloseLayer()
        {
            base.CloseLayer();
            if (this.OnClose != null)
            {
                OnClose();
            }
        }

        #region CamConverter
        /// <summary>
        /// Opens the converter as a non-modal topmost window bound to a view model over this layer,
        /// disables the layer buttons and remembers the first original server for reopening. At
        /// least one original server must exist.
        /// </summary>
        public void OpenCameraConverter()
        {
            this._cameraConverterWindow = new CameraConverterWindow();
            CameraConverterViewModel viewModel = new CameraConverterViewModel(this);
            this._cameraConverterWindow.DataContext = viewModel;
            this._cameraConverterWindow.Topmost = true;
            this._cameraConverterWindow.Show();
            this.DisableButtons();
            this._originalVideoServerIDForCameraConversion = this.VideoServerConfiguration.OriginalVideoServers[0].ID;
        }

        /// <summary>
        /// Closes the window, re-enables the buttons, clears the modified flag and closes the
        /// layer. If a conversion was started, the original server is looked up again and opened in
        /// a new layer, which is added only when its Init succeeds.
        /// </summary>
        public void CameraConverterCancelHandler()
        {
            if (this._cameraConverterWindow != null)
            {
                this._cameraConverterWindow.Close();
                this._cameraConverterWindow = null;
            }

            this.EnableButtons();
            this.IsModified = false;
            this.CloseLayer();
            if (this._originalVideoServerIDForCameraConversion != -1)
            {
                LightweightEntity entityToReopen = this.EntityAgent.GetLightweightEntity(this._originalVideoServerIDForCameraConversion);
                ConfigLayerViewModel openCameraLayer = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(entityToReopen);
                if (openCameraLayer != null)
                {
                    if (openCameraLayer.Init(entityToReopen) == Error.OK)
                    {
                        ApplicationViewModel.ViewModel.AddConfigLayerViewModel(openCameraLayer);
                    }
                }
            }
        }

        /// <summary>
        /// During a conversion the base apply path is bypassed: BeforeSave runs and
        /// StoreConfiguration is called directly, and its result is mapped to OK or
        /// StoreConfigurationFailed.
        /// </summary>
        protected override ErrorCode Apply()
        {
            if (this._conversionWasInProgress)
            {
                this.BeforeSave();
                if (this.StoreConfiguration() == Error.OK)
                {
                    return ErrorCode.OK;
                }

                return ErrorCode.StoreConfigurationFailed;
            }

            return base.Apply();
        }

        /// <summary>
        /// After a failed apply the layer stays open with only the cancel button enabled. After
        /// success, the convert command is shown on the general pages, the layer is closed and the
        /// server of the first snapshot is reopened, unless its ID is -1, with every page
        /// refreshed.
        /// </summary>
        public void CameraConverterApplyHandler()
        {
            if (this._cameraConverterWindow != null)
            {
                this._cameraConverterWindow.Close();
                this._cameraConverterWindow = null;
            }

            if (this.Apply() != ErrorCode.OK)
            {
                this.ShowConverterUnsuccessMessage();
                DelegateUtils.ResetWaitCursor();
                base.EnableCancelButton();
                return;
            }
            ThreadUtils.SleepAfterCreateNewEntity();
            this.ShowConverterSuccessMessage();
            foreach (IConfigPageViewModel configPage in base.ConfigPages)
            {
                if (configPage is VSGeneralConfigPageViewModel)
                {
                    (configPage as VSGeneralConfigPageViewModel).IsConvertCommandVisible = true;
                }
            }
            DelegateUtils.ResetWaitCursor();
            this.EnableButtons();
            this.CloseLayer();
            if (this.VideoServerConfiguration.OriginalVideoServers[0].ID != -1)
            {
                LightweightEntity entityToReopen = this.EntityAgent.GetLightweightEntity(this.VideoServerConfiguration.OriginalVideoServers[0].ID);
                ConfigLayerViewModel openCameraLayer = ApplicationViewModel.ViewModel.GetConfigLayerViewModel(entityToReopen);
                if (openCameraLayer != null)
                {
                    if (openCameraLayer.Init(entityToReopen) == Error.OK)
                    {
                        ApplicationViewModel.ViewModel.AddConfigLayerViewModel(openCameraLayer);
                        foreach (IConfigPageViewModel configPage in openCameraLayer.ConfigPages)
                        {
                            configPage.UpdateViewModel(this.EntityAgent, false);
                        }
                    }
                }
            }
        }

        protected virtual void ShowConverterSuccessMessage()
        {
            VmsDialogs.ShowInfo(Resource1.CameraConversionSuccess, string.Empty);
        }
        protected virtual void ShowConverterUnsuccessMessage()
        {
            VmsDialogs.ShowInfo(Resource1.CameraConversionUnsuccess, string.Empty);
        }
        #endregion

        /// <summary>
        /// For matching devices the info dialog is shown before saving starts, and the wait cursor
        /// covers only the base BeforeSave call.
        /// </summary>
        protected override void BeforeSave()
        {
            if (this.IsSistoreDevice())
            {
                this.ShowSistoreWarning();

                DelegateUtils.WaitCursor = true;
            }

            base.BeforeSave();

            if (this.IsSistoreDevice())
            {
                DelegateUtils.WaitCursor = false;
            }
        }

        private void ShowSistoreWarning()
        {
            VmsDialogs.ShowInfo(Resource1.ConfigurationStoreSistoreMsg, Resource1.ConfigurationStoreSistoreDesc);
        }

        /// <summary>
        /// True as soon as one server's type equals or derives from the
        /// DecoderLayoutDeviceSisotradecoderSD1Camera type.
        /// </summary>
        private bool IsSistoreDevice()
        {
            foreach (VideoServerEntity v in this.VideoServerConfiguration.VideoServers)
            {
                if (EntityTypeHierarchy.Instance.IsEqualOrSubtypeOf(EntityType.DecoderLayoutDeviceSisotradecoderSD1Camera, v.Type))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Selecting the layer restores and activates an open converter window and keeps it on top;
        /// deselecting releases topmost and minimizes it.
        /// </summary>
        public override void LayerSelected()
        {
            base.LayerSelected();
            if (this._cameraConverterWindow != null)
            {
                this._cameraConverterWindow.Topmost = true;
                this._cameraConverterWindow.WindowState = WindowState.Normal;
                this._cameraConverterWindow.Activate();
            }
        }

        public override void LayerDeselected()
        {
            base.LayerDeselected();
            if (this._cameraConverterWindow != null)
            {
                this._cameraConverterWindow.Topmost = false;
                this._cameraConverterWindow.WindowState = WindowState.Minimized;
            }
        }
    }
}
