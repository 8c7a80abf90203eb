/*
 * Backs a configuration page for an LPR module entity: UpdateViewModel copies the entity's
 * settings into dependency properties, and UpdateEntity writes the edited values back, trimming
 * the strings. Most editable properties share the OnPagePropertyChanged callback. Expert-mode
 * values live in a dictionary keyed by setting name, and only one key is edited at a time through
 * SelectedExpertSetting and ExpertSettingText. Init must run before UpdateViewModel, because
 * UpdateViewModel reads ExpertModeSettings[0] and looks up the failover among the candidates that
 * Init loads. The server address is resolved on a background task and assigned back on the
 * dispatcher thread.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SolneDor.ConfigurationUI
{
    public class LPRModuleConfigPageViewModel : ConfigPageViewModel
    {
        /// <summary>
        /// Working copy of the expert values, keyed by setting name. UpdateViewModel fills it,
        /// switching the selected key updates it, and UpdateEntity reads it by indexer, so a key
        /// that was never added throws KeyNotFoundException there.
        /// </summary>
        private Dictionary<string, string> _storedExpertModeSettings;
        /// <summary>
        /// Engine names taken from the entity; SelectedEngine is chosen from this list in
        /// UpdateViewModel.
        /// </summary>
        private ObservableCollection<string> _characterSets;
        private ICommand _removeCommand;
        private ICommand _expertModeCommand;

        /// <summary>
        /// Editable page values like this one are registered with OnPagePropertyChanged, so a
        /// change reaches the shared page-change handling.
        /// </summary>
        private static readonly DependencyProperty RecognizeSpacesProperty =
            DependencyProperty.Register("RecognizeSpaces", typeof(bool), typeof(LPRModuleConfigPageViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnPagePropertyChanged)));

        private static readonly DependencyProperty RecognizeSpacesNumbersProperty =
         DependencyProperty.Register("RecognizeSpacesNumbers", typeof(string), typeof(LPRModuleConfigPageViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnPagePropertyChanged)));

        private static readonly DependencyProperty XmlExportWithImagesProperty =
            DependencyProperty.Register("XmlExportWithImages", typeof(bool), typeof(LPRModuleConfigPageViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnPagePropertyChanged)));

        /// <summary>
        /// Registered without a change callback; in this class it is set only by
        /// InitServerInformationCallback, never by editing.
        /// </summary>
        private static readonly DependencyProperty ServerAddressAndPortProperty =
            DependencyProperty.Register("ServerAddressAndPort", typeof(string), typeof(LPRModuleConfigPageViewModel));

        private static readonly DependencyProperty NameProperty =
           DependencyProperty.Register("Name", typeof(string), typeof(LPRModuleConfigPageViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnPagePropertyChanged)));

        private static readonly DependencyProperty XmlExportPathProperty =
          DependencyProperty.Register("XmlExportPath", typeof(string), typeof(LPRModuleConfigPageViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnPagePropertyChanged)));

        private static readonly DependencyProperty SqlUrlProperty =
         DependencyProperty.Register("SqlUrl", typeof(string), typeof(LPRModuleConfigPageViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnPagePropertyChanged)));

        private static readonly DependencyProperty SqlDatabaseProperty =
         DependencyProperty.Register("SqlDatabase", typeof(string), typeof(LPRModuleConfigPageViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnPagePropertyChanged)));

        private static readonly DependencyProperty SqlTableProperty =
            DependencyProperty.Register("SqlTable", typeof(string), typeof(LPRModuleConfigPageViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnPagePropertyChanged)));

        private static readonly DependencyProperty SqlUsernameProperty =
         DependencyProperty.Register("SqlUsername", typeof(string), typeof(LPRModuleConfigPageViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnPagePropertyChanged)));

        private static readonly DependencyProperty SqlPasswordProperty =
         DependencyProperty.Register("SqlPassword", typeof(string), typeof(LPRModuleConfigPageViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnPagePropertyChanged)));

        /// <summary>
        /// Registered without a change callback; it is set by UpdateViewModel from the entity or by
        /// ActivateExpertMode after the user confirms.
        /// </summary>
        private static readonly DependencyProperty UseExpertModeProperty =
           DependencyProperty.Register("UseExpertMode", typeof(bool), typeof(LPRModuleConfigPageViewModel));

        private static readonly DependencyProperty SelectedEngineProperty =
          DependencyProperty.Register("SelectedEngine", typeof(string), typeof(LPRModuleConfigPageViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnPagePropertyChanged)));

        /// <summary>
        /// Uses its own callback, OnExpertSettingChanged, which swaps ExpertSettingText between
        /// dictionary keys instead of going through the page callback.
        /// </summary>
        private static readonly DependencyProperty SelectedExpertSettingProperty =
         DependencyProperty.Register("SelectedExpertSetting", typeof(string), typeof(LPRModuleConfigPageViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnExpertSettingChanged)));

        /// <summary>
        /// Holds the text of the currently selected expert key only; other keys' texts stay in
        /// _storedExpertModeSettings until selected.
        /// </summary>
        private static readonly DependencyProperty ExpertSettingTextProperty =
         DependencyProperty.Register("ExpertSettingText", typeof(string), typeof(LPRModuleConfigPageViewModel), new UIPropertyMetadata(new PropertyChangedCallback(OnPagePropertyChanged)));

        /// <summary>
        /// <see cref="DependencyProperty"/> for <see cref="FailoverAvailable"/>.
        /// </summary>
        public static readonly DependencyProperty FailoverAvailableProperty =
            DependencyProperty.Register(nameof(FailoverAvailable), typeof(bool), typeof(LPRModuleConfigPageViewModel), new UIPropertyMetadata(true));

        /// <summary>
        /// Gets or sets a <see cref="bool"/> indicating if the failover entry can be shown.
        /// </summary>
        public bool FailoverAvailable
        {
            get { return (bool)GetValue(FailoverAvailableProperty); }
            set { SetValue(FailoverAvailableProperty, value); }
        }

        /// <summary>
        /// Failover candidates loaded by InitFailover; its selected item's ID becomes the entity's
        /// FailoverID in UpdateEntity.
        /// </summary>
        public GenericListViewModel<LightweightEntity> AvailableFailoverREs { get; }

        #region Setting the property

        /// <summary>
        /// Store must come before read: the text still shown belongs to the old key, so reading
        /// first would overwrite it and lose the edit. Example: moving from "timeout" to "size"
        /// saves the current text under "timeout", then shows the stored "size" value. A null old
        /// value (the first selection) skips the store, and a null new value leaves the text
        /// unchanged.
        /// </summary>
        private static void OnExpertSettingChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            LPRModuleConfigPageViewModel viewModel = (LPRModuleConfigPageViewModel)source;

            if (args.OldValue != null) viewModel.StoreExpertSetting((string)args.OldValue, viewModel.ExpertSettingText);
            if (args.NewValue != null) viewModel.ReadExpertSetting((string)args.NewValue);

            // Modified is called on every key switch, even when no text was edited.
            viewModel.Modified(viewModel, new System.EventArgs());
        }

        #endregion Setting the property

        #region Properties

        public ObservableCollection<string> CharacterSets
        {
            get { return _characterSets; }
            private set
            {
                // Skips the notification when the same collection is assigned again.
                if (Equals(_characterSets, value)) return;
                _characterSets = value;
                RaisePropertyChanged("CharacterSets");
            }
        }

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
                if (Equals(_removeCommand, value)) return;
                _removeCommand = value;
                RaisePropertyChanged("RemoveCommand");
            }
        }

        public ICommand ExpertModeCommand
        {
            get { return _expertModeCommand; }
            private set
            {
                if (Equals(_expertModeCommand, value)) return;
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
        /// Cast with as, so it is null when the layer entity is not a RuntimeLPR; every method
        /// below that reads it relies on the layer entity being a RuntimeLPR.
        /// </summary>
        private RuntimeLPR LPRModul
        {
            get { return LayerHeavyweightEntity as RuntimeLPR; }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// The collections are created once here and only refilled or reassigned later, so bindings
        /// to ExpertModeSettings and RecognizeSpacesNumbersItems keep the same instances.
        /// </summary>
        public LPRModuleConfigPageViewModel()
        {
            PageCaption = TextResources.Resource1.LPR_ConfigPage_Common;
            CharacterSets = new ObservableCollection<string>();
            ExpertModeSettings = new ObservableCollection<string>();
            // The only two choices offered for RecognizeSpacesNumbers.
            RecognizeSpacesNumbersItems = new ObservableCollection<string>(new List<string> { "1", "2" });
            _storedExpertModeSettings = new Dictionary<string, string>();
            // The first callback raises Modified for the page; the second callback does nothing.
            AvailableFailoverREs = new GenericListViewModel<LightweightEntity>(entity => {
                this.Modified(this, System.EventArgs.Empty);
            }, () => { });
        }

        #endregion Constructor

        #region Init

        /// <summary>
        /// IgnoreModified is raised around command creation, expert-key listing and failover
        /// loading. The task is already complete and error is always OK.
        /// </summary>
        public override Task Init(IEntityAgent entityAgent, out Base.Error error)
        {
            IgnoreModified = true;

            InitCommands();
            InitExpertModeItems();
            InitFailover();

            IgnoreModified = false;

            error = Base.Error.OK;
            return Task.CompletedTask;
        }

        #endregion Init

        #region Update

        /// <summary>
        /// Each Trim below requires the corresponding property to be non-null, which holds when
        /// UpdateViewModel copied non-null strings from the entity.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            LPRModul.Name = Name.Trim();
            // A selected candidate gives its ID; no selection writes -1.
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

            // Expert values are written only in expert mode; otherwise the entity keeps the expert
            // values it already had.
            if (UseExpertMode)
            {
                // The current text is saved under the selected key first, because a value typed
                // into ExpertSettingText reaches the dictionary only on a key switch. A null
                // SelectedExpertSetting would make this indexer throw; UpdateViewModel normally
                // leaves it set to the first key.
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

        #endregion Update

        #region UpdateViewModel

        /// <summary>
        /// Loads every page value from the entity with IgnoreModified raised. The expert dictionary
        /// is rebuilt, the first key is selected, the failover selection is restored, and a
        /// background lookup of the server address starts.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            IgnoreModified = true;

            // A new collection is assigned, so the CharacterSets setter raises PropertyChanged.
            CharacterSets = new ObservableCollection<string>(LPRModul.Engines);

            // Keeps the entity's engine only if it appears among the available engines.
            SelectedEngine = CharacterSets.Find(engine => engine.Equals(LPRModul.SelectedEngine));
            // Falls back to the first engine, so an unknown stored engine shows as the first
            // entry; with no engines at all, SelectedEngine stays null.
            if (SelectedEngine == null && CharacterSets.Count > 0)
            {
                SelectedEngine = CharacterSets[0];
            }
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
            // Clearing the selection here stores the current text under the previous key, and the
            // Clear below then discards it, so stale edits from an earlier load do not survive.
            SelectedExpertSetting = null;

            // Add throws on a duplicate key, so the dictionary must be cleared before it is
            // refilled on every repeated load.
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

            // The selection goes from null to the first key, so OnExpertSettingChanged stores
            // nothing and loads that key's value into ExpertSettingText. This needs
            // ExpertModeSettings to have been filled by Init, or the index throws.
            SelectedExpertSetting = ExpertModeSettings[0];

            //Set failover entry
            var failover = AvailableFailoverREs.Elements.Find(entity => entity.ID == LPRModul.FailoverID);
            // Selects the candidate whose ID equals the entity's FailoverID.
            AvailableFailoverREs.SelectedItem = failover;

            // The call is not awaited, so ServerAddressAndPort is filled in after this method has
            // returned.
            InitServerInformationAsync();

            IgnoreModified = false;
        }

        #endregion UpdateViewModel

        #region Methods

        /// <summary>
        /// Initializes the external renderer service for failover.
        /// </summary>
        private void InitFailover()
        {
            //Get all REs without this one
            var branchid = LayerLightweightEntity.GetBranchID();
            // Candidates are the external applications in this entity's branch.
            var externalRenderers =
                EntityAgent.GetLightweightEntitiesByTypeInBranch(Base.EntityType.EXTERNAL_APPLICATION, branchid);
            // A "no failover" entry is inserted at the front so the user can pick no failover
            // server.
            externalRenderers.Insert(0, new LightweightEntity(LayerLightweightEntity.InstallationID, -1, TextResources.Resource1.Configuration_DeviceManagement_NoFailoverServer, Base.EntityType.logical_device, -1));
            // Removes this entity itself, so it cannot be chosen as its own failover.
            externalRenderers.RemoveAll(entity => entity.ID == LayerLightweightEntity.ID);

            AvailableFailoverREs.Elements.ClearAndAddRange(externalRenderers);

            //Get license information to show ui or not
            var license = InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).LicenseAgent.CurrentLicense;
            // FailoverAvailable is true only when a license exists and enables redundant
            // recording; the property's registered default is true until this line sets it.
            FailoverAvailable = license != null && license.EnableRedundantRecording;
        }

        /// <summary>
        /// Both commands ignore their parameter.
        /// </summary>
        private void InitCommands()
        {
            RemoveCommand = new RelayCommand(param => DoRemove());
            ExpertModeCommand = new RelayCommand(param => ActivateExpertMode());
        }

        /// <summary>
        /// InitServerInformation runs as a task, and its string result goes to
        /// InitServerInformationCallback through the continuation, which may run off the UI thread.
        /// </summary>
        private void InitServerInformationAsync()
        {
            var task = new Task<string>(InitServerInformation);
            task.ContinueWith(InitServerInformationCallback);
            task.Start();
        }

        /// <summary>
        /// Returns "host:port" when the service is located, for example ServiceHost "srv" and
        /// ServicePort 8080 give "srv:8080"; otherwise it returns the localized not-registered
        /// text.
        /// </summary>
        private string InitServerInformation()
        {
            Base.MethodResult<DataAccess.LocateServiceResult> result = EntityAgent.LocateService(LayerLightweightEntity.ID);

            if (result.Result == Base.Error.OK)
            {
                return result.ReturnValue.ServiceHost + ":" + result.ReturnValue.ServicePort;
            }
            else
            {
                return TextResources.Resource1.RE_NotRegistered;
            }
        }

        /// <summary>
        /// The continuation may run on a worker thread, so the method re-enters itself on the
        /// dispatcher thread synchronously and returns, because the dependency property must be set
        /// on that thread. Reading Result rethrows if the lookup task faulted.
        /// </summary>
        private void InitServerInformationCallback(Task<string> result)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new System.Action<Task<string>>(InitServerInformationCallback), result);
                return;
            }
            ServerAddressAndPort = result.Result;
        }

        /// <summary>
        /// Clearing first keeps repeated Init calls from duplicating keys. The order sets the list
        /// the user sees, and UpdateViewModel selects index 0, "timeout".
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

        /// <summary>
        /// Deletes the LPR entity only after the user answers Yes. ConfigPageDeleted is called
        /// after any attempted deletion, including one that reported an error, and the cast
        /// requires the owning layer to be an LPRModuleConfigLayerViewModel.
        /// </summary>
        private void DoRemove()
        {
            string q = string.Format(TextResources.Resource1.RE_DeleteMessage, LayerLightweightEntity.LocalizedName);
            string d = string.Format(TextResources.Resource1.RE_DeleteDescription);
            if (VmsDialogs.ShowQuestion(q, d).Equals(Base.VmsDialogResult.Yes))
            {
                Base.Error error = EntityAgent.DeleteEntity(LPRModul.ID);
                if (error != Base.Error.OK)
                {
                    VmsDialogs.ShowError(TextResources.Resource1.RE_DeleteError, "", error);
                }
                ((LPRModuleConfigLayerViewModel)ConfigLayerViewModel).ConfigPageDeleted(this);
            }
        }

        /// <summary>
        /// Only a Yes answer turns expert mode on; nothing in this class turns it off except
        /// loading the entity's value.
        /// </summary>
        private void ActivateExpertMode()
        {
            if (VmsDialogs.ShowQuestion(TextResources.Resource1.Common_ChangeToComplexMessage, TextResources.Resource1.Common_ChangeToComplexDescription) == Base.VmsDialogResult.Yes)
            {
                UseExpertMode = true;
            }
        }

        private void StoreExpertSetting(string key, string value)
        {
            _storedExpertModeSettings[key] = value;
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for a key not yet loaded into the dictionary,
        /// for example a selection made before UpdateViewModel filled it.
        /// </summary>
        private void ReadExpertSetting(string key)
        {
            ExpertSettingText = _storedExpertModeSettings[key];
        }

        #endregion Methods

        #region DataValid

        /// <summary>
        /// The name is checked first. An invalid result with a null or empty message is replaced by
        /// the default not-unique text formatted with Name; otherwise the base validation decides.
        /// </summary>
        public override DataValidResult DataValid()
        {
            var result = NameValid(Name);
            if (!result.IsValid)
            {
                bool shouldShowDefaultMessage = (result.Message == null || result.Message.Equals(string.Empty));
                string defaultMessage = string.Format(TextResources.Resource1.AddEntityNameNotUniqueDefault, Name);
                string message = shouldShowDefaultMessage ? defaultMessage : result.Message;

                return new DataValidResult(false, message);
            }

            return base.DataValid();
        }

        #endregion DataValid
    }
}
