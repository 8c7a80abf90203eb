/*
 * View model for a page that edits one RuntimeLPR entity: its name, SQL and XML export settings,
 * engine choice, space recognition, failover target and a set of expert key/value settings. Init
 * builds the commands, the expert keys and the failover list while IgnoreModified is set.
 * UpdateViewModel copies entity values into dependency properties and an expert dictionary, and
 * UpdateEntity writes them back with strings trimmed. The expert editor shows one key at a time:
 * changing SelectedExpertSetting stores the edited text under the old key and loads the text of
 * the new one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.DataAccess;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.LPR
{
    public class LPRModuleConfigPageViewModel : ConfigPageViewModel
    {
        #region DependencyProperties

        private static readonly DependencyProperty RecognizeSpacesProperty = DependencyProperty.Register(
        "RecognizeSpaces", typeof(bool),
        typeof(LPRModuleConfigPageViewModel),
        new UIPropertyMetadata(OnPagePropertyChanged));

        private static readonly DependencyProperty RecognizeSpacesNumbersProperty = DependencyProperty.Register(
        "RecognizeSpacesNumbers", typeof(string),
        typeof(LPRModuleConfigPageViewModel),
        new UIPropertyMetadata(OnPagePropertyChanged));

        private static readonly DependencyProperty XmlExportWithImagesProperty =
        DependencyProperty.Register(
        "XmlExportWithImages", typeof(bool),
        typeof(LPRModuleConfigPageViewModel),
        new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Registered without a change callback, unlike most page properties; its value is set by
        /// the background server lookup.
        /// </summary>
        private static readonly DependencyProperty ServerAddressAndPortProperty = DependencyProperty.Register(
        "ServerAddressAndPort", typeof(string),
        typeof(LPRModuleConfigPageViewModel));

        private static readonly DependencyProperty NameProperty =
            DependencyProperty.Register(
            "Name", typeof(string),
            typeof(LPRModuleConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        private static readonly DependencyProperty XmlExportPathProperty =
            DependencyProperty.Register(
            "XmlExportPath", typeof(string),
            typeof(LPRModuleConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        private static readonly DependencyProperty SqlUrlProperty =
              DependencyProperty.Register(
              "SqlUrl", typeof(string),
              typeof(LPRModuleConfigPageViewModel),
              new UIPropertyMetadata(OnPagePropertyChanged));

        private static readonly DependencyProperty SqlDatabaseProperty =
              DependencyProperty.Register(
              "SqlDatabase", typeof(string),
              typeof(LPRModuleConfigPageViewModel),
              new UIPropertyMetadata(OnPagePropertyChanged));

        private static readonly DependencyProperty SqlTableProperty =
              DependencyProperty.Register(
              "SqlTable", typeof(string),
              typeof(LPRModuleConfigPageViewModel),
              new UIPropertyMetadata(OnPagePropertyChanged));

        private static readonly DependencyProperty SqlUsernameProperty =
              DependencyProperty.Register(
              "SqlUsername", typeof(string),
              typeof(LPRModuleConfigPageViewModel),
              new UIPropertyMetadata(OnPagePropertyChanged));


        private static readonly DependencyProperty SqlPasswordProperty =
              DependencyProperty.Register(
              "SqlPassword", typeof(string),
              typeof(LPRModuleConfigPageViewModel),
              new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Also has no change callback; it is set from the entity in UpdateViewModel or turned on
        /// by ExpertModeCommand.
        /// </summary>
        private static readonly DependencyProperty UseExpertModeProperty =
              DependencyProperty.Register(
              "UseExpertMode", typeof(bool),
              typeof(LPRModuleConfigPageViewModel));

        /// <summary>
        /// Defaults to true until InitFailover sets it from the installation's current license.
        /// </summary>
        public static readonly DependencyProperty FailoverAvailableProperty =
            DependencyProperty.Register("FailoverAvailable", typeof(bool), typeof(LPRModuleConfigPageViewModel), new UIPropertyMetadata(true));

        public bool FailoverAvailable
        {
            get { return (bool)GetValue(FailoverAvailableProperty); }
            set { SetValue(FailoverAvailableProperty, value); }
        }

        private static readonly DependencyProperty SelectedEngineProperty =
              DependencyProperty.Register(
              "SelectedEngine", typeof(string),
              typeof(LPRModuleConfigPageViewModel),
              new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Uses OnExpertSettingChanged rather than OnPagePropertyChanged, so that changing the
        /// selected key moves text between ExpertSettingText and _storedExpertModeSettings.
        /// </summary>
        private static readonly DependencyProperty SelectedExpertSettingProperty =
              DependencyProperty.Register(
              "SelectedExpertSetting", typeof(string),
              typeof(LPRModuleConfigPageViewModel),
              new UIPropertyMetadata(OnExpertSettingChanged));

        private static readonly DependencyProperty ExpertSettingTextProperty =
              DependencyProperty.Register(
              "ExpertSettingText", typeof(string),
              typeof(LPRModuleConfigPageViewModel),
              new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Failover candidates; after InitFailover the first entry is a placeholder with ID -1 that
        /// stands for no failover.
        /// </summary>
        public GenericListViewModel<LightweightEntity> AvailableFailoverREs { get; }

        #endregion DependencyProperties

        private ObservableCollection<string> _characterSets;

        private ICommand _removeCommand;
        private ICommand _expertModeCommand;

        /// <summary>
        /// Text for each expert key, rebuilt in UpdateViewModel. The value of the currently
        /// selected key lives in ExpertSettingText until the key changes or UpdateEntity stores it.
        /// </summary>
        private readonly Dictionary<string, string> _storedExpertModeSettings;

        /// <summary>
        /// The collections are created here so bindings have targets before Init runs.
        /// RecognizeSpacesNumbersItems offers only the two fixed choices "1" and "2".
        /// </summary>
        public LPRModuleConfigPageViewModel()
        {
            PageCaption = Resource1.LPR_ConfigPage_Common;

            CharacterSets = new ObservableCollection<string>();
            ExpertModeSettings = new ObservableCollection<string>();
            RecognizeSpacesNumbersItems = new ObservableCollection<string>(new List<string> { "1", "2" });
            _storedExpertModeSettings = new Dictionary<string, string>();

            // The first callback raises Modified with the page as sender; the second does nothing.
            AvailableFailoverREs = new GenericListViewModel<LightweightEntity>(entity =>
            {
                Modified(this, EventArgs.Empty);
            }, () => { });
        }

        /// <summary>
        /// Example: switching from "size" to "slope" stores the current ExpertSettingText under
        /// "size", then loads the stored "slope" text into the editor. A null old value skips the
        /// store, and a null new value leaves the editor text as it is. Modified is raised on every
        /// switch.
        /// </summary>
        private static void OnExpertSettingChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var page = (LPRModuleConfigPageViewModel)source;
            if (null != args.OldValue)
                page.StoreExpertSetting((string)args.OldValue, page.ExpertSettingText);
            if (null != args.NewValue)
                page.ReadExpertSetting((string)args.NewValue);
            page.Modified(page, new EventArgs());
        }

        /// <summary>
        /// UpdateViewModel replaces this collection as a whole; the setter raises notification only
        /// when a different instance is assigned.
        /// </summary>
        public ObservableCollection<string> CharacterSets
        {
            get { return _characterSets; }
            private set
            {
                if (object.Equals(_characterSets, value))
                    return;

                _characterSets = value;
                RaisePropertyChanged("CharacterSets");
            }
        }

        /// <summary>
        /// Keys offered for selection, in display order. Filled by InitExpertModeItems;
        /// UpdateViewModel selects its first entry.
        /// </summary>
        public ObservableCollection<string> ExpertModeSettings { get; }

        public ObservableCollection<string> RecognizeSpacesNumbersItems { get; }

        public string SelectedEngine
        {
            get { return (string)GetValue(SelectedEngineProperty); }
            set { SetValue(SelectedEngineProperty, value); }
        }

        public ICommand RemoveCommand
        {
            get { return _removeCommand; }
            private set
            {
                if (object.Equals(_removeCommand, value))
                    return;

                _removeCommand = value;
                RaisePropertyChanged("RemoveCommand");
            }
        }

        public ICommand ExpertModeCommand
        {
            get { return _expertModeCommand; }
            private set
            {
                if (object.Equals(_expertModeCommand, value))
                    return;

                _expertModeCommand = value;
                RaisePropertyChanged("ExpertModeCommand");
            }
        }

        public bool RecognizeSpaces
        {
            get { return (bool)GetValue(RecognizeSpacesProperty); }
            set { SetValue(RecognizeSpacesProperty, value); }
        }

        public string RecognizeSpacesNumbers
        {
            get { return (string)GetValue(RecognizeSpacesNumbersProperty); }
            set { SetValue(RecognizeSpacesNumbersProperty, value); }
        }

        public bool XmlExportWithImages
        {
            get { return (bool)GetValue(XmlExportWithImagesProperty); }
            set { SetValue(XmlExportWithImagesProperty, value); }
        }

        public string ServerAddressAndPort
        {
            get { return (string)GetValue(ServerAddressAndPortProperty); }
            set { SetValue(ServerAddressAndPortProperty, value); }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public string XmlExportPath
        {
            get { return (string)GetValue(XmlExportPathProperty); }
            set { SetValue(XmlExportPathProperty, value); }
        }

        public string SqlUrl
        {
            get { return (string)GetValue(SqlUrlProperty); }
            set { SetValue(SqlUrlProperty, value); }
        }

        public string SqlDatabase
        {
            get { return (string)GetValue(SqlDatabaseProperty); }
            set { SetValue(SqlDatabaseProperty, value); }
        }

        public string SqlTable
        {
            get { return (string)GetValue(SqlTableProperty); }
            set { SetValue(SqlTableProperty, value); }
        }

        public string SqlUsername
        {
            get { return (string)GetValue(SqlUsernameProperty); }
            set { SetValue(SqlUsernameProperty, value); }
        }

        public string SqlPassword
        {
            get { return (string)GetValue(SqlPasswordProperty); }
            set { SetValue(SqlPasswordProperty, value); }
        }

        public string SelectedExpertSetting
        {
            get { return (string)GetValue(SelectedExpertSettingProperty); }
            set { SetValue(SelectedExpertSettingProperty, value); }
        }

        public string ExpertSettingText
        {
            get { return (string)GetValue(ExpertSettingTextProperty); }
            set { SetValue(ExpertSettingTextProperty, value); }
        }

        public bool UseExpertMode
        {
            get { return (bool)GetValue(UseExpertModeProperty); }
            set { SetValue(UseExpertModeProperty, value); }
        }

        /// <summary>
        /// Null when the layer entity is not a RuntimeLPR. The update methods and DoRemove assume
        /// it is one.
        /// </summary>
        private RuntimeLPR LPRModul
        {
            get { return LayerHeavyweightEntity as RuntimeLPR; }
        }

        /// <summary>
        /// IgnoreModified stays set during setup so that building commands, keys and the failover
        /// list does not mark the page modified. Completes synchronously and always reports
        /// Error.OK.
        /// </summary>
        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            IgnoreModified = true;

            InitCommands();

            InitExpertModeItems();

            InitFailover();

            IgnoreModified = false;

            error = Error.OK;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Strings are trimmed, so Name, the SQL fields and XmlExportPath must be non-null here.
        /// With no failover selection FailoverID becomes -1, the same ID the placeholder entry
        /// carries.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            LPRModul.Name = Name.Trim();

            if (AvailableFailoverREs.SelectedItem != null)
            {
                LPRModul.FailoverID = AvailableFailoverREs.SelectedItem.ID;
            }
            else
            {
                LPRModul.FailoverID = -1;
            }

            LPRModul.SqlUrl = SqlUrl.Trim();
            LPRModul.SqlDatabase = SqlDatabase.Trim();
            LPRModul.SqlTable = SqlTable.Trim();
            LPRModul.SqlUser = SqlUsername.Trim();
            LPRModul.SqlPass = SqlPassword.Trim();
            LPRModul.XmlExportPath = XmlExportPath.Trim();
            LPRModul.XmlExportWithImages = XmlExportWithImages;

            LPRModul.GapToSpace = RecognizeSpaces;
            LPRModul.GapToSpaceNumber = RecognizeSpacesNumbers;

            LPRModul.SelectedEngine = SelectedEngine;

            LPRModul.UseExpertMode = UseExpertMode;

            // The selected key's latest edit exists only in ExpertSettingText, so it is stored
            // first; without this it would not reach the entity. SelectedExpertSetting must be
            // non-null for the dictionary indexer, and every key read below must exist, which
            // UpdateViewModel ensures.
            if (UseExpertMode)
            {
                _storedExpertModeSettings[SelectedExpertSetting] = ExpertSettingText;

                LPRModul.Timeout = _storedExpertModeSettings["timeout"];
                LPRModul.ContrastMin = _storedExpertModeSettings["contrast_min"];
                LPRModul.Size = _storedExpertModeSettings["size"];
                LPRModul.NcharMin = _storedExpertModeSettings["nchar_min"];
                LPRModul.NcharMax = _storedExpertModeSettings["nchar_max"];
                LPRModul.SizeMin = _storedExpertModeSettings["size_min"];
                LPRModul.SizeMax = _storedExpertModeSettings["size_max"];
                LPRModul.Slope = _storedExpertModeSettings["slope"];
                LPRModul.SlopeMin = _storedExpertModeSettings["slope_min"];
                LPRModul.SlopeMax = _storedExpertModeSettings["slope_max"];
                LPRModul.Slant = _storedExpertModeSettings["slant"];
                LPRModul.SlantMin = _storedExpertModeSettings["slant_min"];
                LPRModul.SlantMax = _storedExpertModeSettings["slant_max"];
                LPRModul.XtoYres = _storedExpertModeSettings["xtoyres"];
                LPRModul.Colortype = _storedExpertModeSettings["colortype"];
                LPRModul.UnicodeInText = _storedExpertModeSettings["unicode_in_text"];
                LPRModul.GapToSpaceNumber = RecognizeSpacesNumbers;
            }
        }

        /// <summary>
        /// Reloads every field from the entity while IgnoreModified is set. The base update runs
        /// first, before any of this page's values are copied.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            // If the stored engine is not in the entity's list, the first engine is chosen
            // instead; with an empty list SelectedEngine stays null.
            CharacterSets = new ObservableCollection<string>(LPRModul.Engines);
            SelectedEngine = CharacterSets.Find(engine => engine.Equals(LPRModul.SelectedEngine));
            if (SelectedEngine == null && CharacterSets.Count > 0)
                SelectedEngine = CharacterSets[0];

            Name = LPRModul.Name;

            RecognizeSpaces = LPRModul.GapToSpace;
            RecognizeSpacesNumbers = LPRModul.GapToSpaceNumber;

            SqlUrl = LPRModul.SqlUrl;
            SqlDatabase = LPRModul.SqlDatabase;
            SqlTable = LPRModul.SqlTable;
            SqlUsername = LPRModul.SqlUser;
            SqlPassword = LPRModul.SqlPass;
            XmlExportPath = LPRModul.XmlExportPath;
            XmlExportWithImages = LPRModul.XmlExportWithImages;
            UseExpertMode = LPRModul.UseExpertMode;

            // Set to null before the dictionary is rebuilt. This guarantees that assigning the
            // first key afterwards is a real change, so its callback loads the fresh text even
            // when that key was already selected. The store into the old dictionary that the null
            // step triggers is discarded by Clear.
            SelectedExpertSetting = null;
            _storedExpertModeSettings.Clear();
            _storedExpertModeSettings.Add("timeout", LPRModul.Timeout);
            _storedExpertModeSettings.Add("contrast_min", LPRModul.ContrastMin);
            _storedExpertModeSettings.Add("size", LPRModul.Size);
            _storedExpertModeSettings.Add("nchar_min", LPRModul.NcharMin);
            _storedExpertModeSettings.Add("nchar_max", LPRModul.NcharMax);
            _storedExpertModeSettings.Add("size_min", LPRModul.SizeMin);
            _storedExpertModeSettings.Add("size_max", LPRModul.SizeMax);
            _storedExpertModeSettings.Add("slope", LPRModul.Slope);
            _storedExpertModeSettings.Add("slope_min", LPRModul.SlopeMin);
            _storedExpertModeSettings.Add("slope_max", LPRModul.SlopeMax);
            _storedExpertModeSettings.Add("slant", LPRModul.Slant);
            _storedExpertModeSettings.Add("slant_min", LPRModul.SlantMin);
            _storedExpertModeSettings.Add("slant_max", LPRModul.SlantMax);
            _storedExpertModeSettings.Add("xtoyres", LPRModul.XtoYres);
            _storedExpertModeSettings.Add("colortype", LPRModul.Colortype);
            _storedExpertModeSettings.Add("unicode_in_text", LPRModul.UnicodeInText);
            _storedExpertModeSettings.Add("gaptospace", LPRModul.GapToSpaceNumber);
            SelectedExpertSetting = ExpertModeSettings[0];

            // Matched by ID: a FailoverID of -1 selects the placeholder, and an ID not in the list
            // leaves whatever Find returns for no match.
            var selected = AvailableFailoverREs.Elements.Find(entity => entity.ID == LPRModul.FailoverID);
            AvailableFailoverREs.SelectedItem = selected;

            // Starts a background lookup that sets ServerAddressAndPort later, after this method
            // has returned and IgnoreModified is false again.
            InitServerInformationAsync();

            IgnoreModified = false;
        }

        #region Init

        /// <summary>
        /// Candidates are all CT_RUNTIME_EVENT_VERSATILE entities in this entity's branch, minus
        /// the entity itself, with a placeholder of ID -1 at the front. FailoverAvailable is true
        /// only when a current license exists and its EnableRedundantRecording is set.
        /// </summary>
        private void InitFailover()
        {
            var branchID = LayerLightweightEntity.GetBranchID();

            //Get all RuntimeEventVersatiles in the branch
            var runtimeEventVersatiles = EntityAgent.GetLightweightEntitiesByTypeInBranch(EntityType.CT_RUNTIME_EVENT_VERSATILE, branchID);

            //Insert dummy at top layer
            runtimeEventVersatiles.Insert(0, new LightweightEntity(LayerLightweightEntity.InstallationID, -1, Resource1.Configuration_DeviceManagement_NoFailoverServer, EntityType.CT_RUNTIME_EVENT_VERSATILE_WEBBRIDGE, -1, true, 0));

            //Remove Self
            runtimeEventVersatiles.RemoveAll(entity => entity.ID == LayerLightweightEntity.ID);

            AvailableFailoverREs.Elements.ClearAndAddRange(runtimeEventVersatiles);

            var license = InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).LicenseAgent.CurrentLicense;
            FailoverAvailable = license != null && license.EnableRedundantRecording;

        }

        private void InitCommands()
        {
            RemoveCommand = new RelayCommand(param => DoRemove());
            ExpertModeCommand = new RelayCommand(param => ActivateExpertMode());
        }

        /// <summary>
        /// The task is created cold, given its continuation and then started. The continuation may
        /// run off the UI thread, which is why the callback switches to the dispatcher.
        /// </summary>
        private void InitServerInformationAsync()
        {
            Task<string> task = new Task<string>(InitServerInformation);
            task.ContinueWith(InitServerInformationCallback);
            task.Start();
        }

        /// <summary>
        /// Builds "host:port" from the lookup, for example host "srv" and port 8080 give
        /// "srv:8080". Any result other than Error.OK yields the not-registered text instead.
        /// </summary>
        private string InitServerInformation()
        {
            var locateServiceResult = EntityAgent.LocateService(LayerLightweightEntity.ID);
            if (locateServiceResult.Result == Error.OK)
            {
                return locateServiceResult.ReturnValue.ServiceHost + ":" + locateServiceResult.ReturnValue.ServicePort;
            }
            return Resource1.RE_NotRegistered;

        }
        /// <summary>
        /// Dependency properties can only be set on the owner's dispatcher thread, so the callback
        /// re-invokes itself there synchronously before setting the text. result.Result rethrows if
        /// the lookup task faulted.
        /// </summary>
        private void InitServerInformationCallback(Task<string> result)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<string>>(InitServerInformationCallback), result);
                return;
            }

            ServerAddressAndPort = result.Result;

        }

        /// <summary>
        /// Every key added here must also be one that UpdateViewModel puts into the dictionary;
        /// otherwise selecting it makes ReadExpertSetting throw.
        /// </summary>
        private void InitExpertModeItems()
        {
            ExpertModeSettings.Clear();
            ExpertModeSettings.Add("timeout");
            ExpertModeSettings.Add("contrast_min");
            ExpertModeSettings.Add("size");
            ExpertModeSettings.Add("nchar_min");
            ExpertModeSettings.Add("nchar_max");
            ExpertModeSettings.Add("size_min");
            ExpertModeSettings.Add("size_max");
            ExpertModeSettings.Add("slope");
            ExpertModeSettings.Add("slope_min");
            ExpertModeSettings.Add("slope_max");
            ExpertModeSettings.Add("slant");
            ExpertModeSettings.Add("slant_min");
            ExpertModeSettings.Add("slant_max");
            ExpertModeSettings.Add("xtoyres");
            ExpertModeSettings.Add("colortype");
            ExpertModeSettings.Add("unicode_in_text");
        }

        #endregion Init

        /// <summary>
        /// Runs only after the user answers Yes. If deletion fails an error is shown, but the layer
        /// is told through ConfigPageDeleted in both cases. That call requires ConfigLayerViewModel
        /// to be an LPRModuleConfigLayerViewModel.
        /// </summary>
        private void DoRemove()
        {
            var question = string.Format(Resource1.RE_DeleteMessage, LayerLightweightEntity.LocalizedName);
            var description = string.Format(Resource1.RE_DeleteDescription);

            if (VmsDialogs.ShowQuestion(question, description, false) != VmsDialogResult.Yes)
                return;

            var result = EntityAgent.DeleteEntity(LPRModul.ID);

            if (result != Error.OK)
            {
                VmsDialogs.ShowError(Resource1.RE_DeleteError, "", result);
            }

            ((LPRModuleConfigLayerViewModel)ConfigLayerViewModel).ConfigPageDeleted(this);
        }

        /// <summary>
        /// This command only turns expert mode on. Within this class it is turned off only by
        /// reloading the entity's value in UpdateViewModel.
        /// </summary>
        private void ActivateExpertMode()
        {
            if (VmsDialogs.ShowQuestion(Resource1.Common_ChangeToComplexMessage, Resource1.Common_ChangeToComplexDescription, false) == VmsDialogResult.Yes)
            {
                UseExpertMode = true;
            }
        }

        private void StoreExpertSetting(string key, string value)
        {
            _storedExpertModeSettings[key] = value;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a key that is not in the dictionary.
        /// </summary>
        private void ReadExpertSetting(string key)
        {
            ExpertSettingText = _storedExpertModeSettings[key];
        }

        /// <summary>
        /// A failed name check returns that check's own message; if the message is null or empty, a
        /// formatted default naming Name is used instead. Otherwise the base checks decide.
        /// </summary>
        public override DataValidResult DataValid()
        {
            var nameResult = NameValid(Name);
            if (!nameResult.IsValid)
            {
                var useDefaultMessage = nameResult.Message == null || nameResult.Message.Equals(string.Empty);
                var defaultMessage = string.Format(Resource1.AddEntityNameNotUniqueDefault, Name);
                var message = useDefaultMessage ? defaultMessage : nameResult.Message;
                return new DataValidResult(false, message);
            }

            return base.DataValid();
        }
    }
}
