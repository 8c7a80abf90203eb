/*
 * Backs one configuration layer of a WPF UI. It is a DependencyObject view model that loads an
 * entity and holds a tree of ConfigLayerNodeEntry nodes, each wrapping a ConfigPageViewModel, and
 * it drives Apply, Save, Cancel and Exit for all pages together. Init must run first: it records
 * the lightweight entity, builds the commands, loads the heavyweight entity, lets
 * CreateConfigPages fill the tree, initializes each page, and subscribes to entity, authorization
 * and license events. Storing runs StoreConfiguration on a worker thread through an asynchronous
 * delegate call, and the result returns to the UI thread through the Dispatcher before
 * Apply_Callback or Save_Callback reacts. Because dependency properties belong to the owning
 * thread, many methods reachable from events or workers first re-invoke themselves on the
 * Dispatcher. CloseLayer ends the lifecycle by unsubscribing, hiding pages, raising Closed and
 * disposing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.ImageResources;

using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class ConfigLayerViewModel : DependencyObject, IConfigLayerViewModel
    {
        /// <summary>
        /// Prefix for the tag that GetName builds for logs and delegate calls. It is a fixed
        /// string, so derived layers report this same name unless they override GetName.
        /// </summary>
        private const string CLASS_NAME = "ConfigLayerViewModel";

        /// <summary>
        /// A single logger shared by all instances. It is keyed by the declaring type, which
        /// reflection finds when the type is initialized.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Property for setting the scrollbarvisibility in the Configlayerwindow
        /// if layer is disabled, vertical scrollbar should not append, even if scrollstyle in sub configpage is auto
        /// </summary>
        public bool IsVerticalScrollableDisabledForLayer;

        // Flag for setting the scrollbarvisibility in the Configlayerwindow
        public static readonly DependencyProperty IsResizeableProperty =
          DependencyProperty.Register("IsResizeable", typeof(ScrollBarVisibility), typeof(ConfigLayerViewModel),
          new UIPropertyMetadata(ScrollBarVisibility.Disabled));

        // Flag for setting the scrollbarvisibility in the Configlayerwindow
        public static readonly DependencyProperty IsVerticalScrollableProperty =
          DependencyProperty.Register("IsVerticalScrollable", typeof(ScrollBarVisibility), typeof(ConfigLayerViewModel),
          new UIPropertyMetadata(ScrollBarVisibility.Auto));

        /// <summary>
        /// Defaults to true. Its change callback pushes the new value to every page and gates the
        /// Apply and Save commands. UpdateRights sets it from the edit and change rights, and
        /// EnableCancelButton sets it to false.
        /// </summary>
        public static readonly DependencyProperty IsEditEnabledProperty =
          DependencyProperty.Register("IsEditEnabled", typeof(bool), typeof(ConfigLayerViewModel),
          new UIPropertyMetadata(true, OnIsEditEnabledChange));

        /// <summary>
        /// Backing field for RightCheck. It stays null until the first read or an explicit
        /// assignment.
        /// </summary>
        private IRightsCheck _rightCheck;

        /// <summary>
        /// These four flags are what the relay commands' CanExecute delegates return. They are
        /// plain fields, so the UI sees a change only after the matching command raises
        /// FireCanExecuteChanged or InitCommands recreates it.
        /// </summary>
        protected bool ButtonApplyCommandEnabled;
        protected bool ButtonSaveCommandEnabled;
        protected bool ButtonCancelCommandEnabled;
        protected bool ButtonExitCommandEnabled;

        // property for heavyweight entity
        protected internal HeavyweightEntity HeavyweightEntityProperty;

        /// <summary>
        /// Backing field of OpenConfigLayer. CallOpenConfigLayerDelegate passes it to
        /// DelegateUtils.CallDelegate.
        /// </summary>
        private Action<HeavyweightEntity> _onOpenConfigLayer;

        /// <summary>
        /// Callbacks supplied by the host UI. They are not invoked directly but through
        /// DelegateUtils, from the CallShow... and CallGetInputDelegate wrappers, which add a tag
        /// built from GetName.
        /// </summary>
        public Action<string, Error, string> OnShowError;
        public Func<string, string, bool, VmsDialogResult> OnShowQuestion;
        public Func<string, string, string, InputResult> OnGetInput;
        public Action<string, string> OnShowInfo;

        /// <summary>
        /// When set, a successful Apply re-runs Init with the current lightweight entity and then
        /// clears the flag, so it covers only one apply.
        /// </summary>
        protected bool ReInitOnApply;

        /// <summary>
        /// Optional supplier of all open layers. GetAllConfigLayers turns a missing supplier or a
        /// null result into an empty list.
        /// </summary>
        public Func<IEnumerable<ConfigLayerViewModel>> EnumerateLayers;

        // flag if class instance is initialized
        private bool _isInitializedProperty = false;

        /// <summary>
        /// Set by Init through the protected LightweightEntity setter. It is read through a getter
        /// that logs a warning while it is null.
        /// </summary>
        private LightweightEntity _lightweightEntity = null;

        /// <summary>
        /// Backing field of IsViewEnabled. It starts true, so a layer stays open until UpdateRights
        /// finds no view right.
        /// </summary>
        private bool _isViewEnabled = true;


        //=====SELECTED CONFIG PAGE PROPERTIES SECTION=====
        public static readonly DependencyProperty SelectedConfigPageProperty =
        DependencyProperty.Register("SelectedConfigPage", typeof(UserControl), typeof(ConfigLayerViewModel),
        new PropertyMetadata(OnConfigPageSelectionChanged));
        //=====SELECTED CONFIG PAGE PROPERTIES SECTION END=====

        //=====DATA MODIFIED PROPERTIES SECTION=====
        public static readonly DependencyProperty IsModifiedProperty = DependencyProperty.Register("IsModified", typeof(bool), typeof(ConfigLayerViewModel),
           new PropertyMetadata(OnIsModifiedPropertyChanged));

        #region Asynchronous Methods Section

        /// <summary>
        /// Holds the caller's completion callback between BeginStoreConfiguration and
        /// EndStoreConfiguration. There is one field per instance, so a second
        /// BeginStoreConfiguration before the first completes replaces the callback that the first
        /// one will call.
        /// </summary>
        private Action<Error> _onStoreConfigurationCallback;
        /// <summary>
        /// The Func&lt;Error&gt; whose BeginInvoke runs StoreConfiguration. It is also passed as
        /// the async state, so EndStoreConfiguration can call EndInvoke on it.
        /// </summary>
        private Func<Error> _storeConfigurationCallback;

        #endregion

        // this property is true if any time range exists
        private bool _hasTimeRanges = false;

        //=====PAGE CAPTION TEXT PROPERTY SECTION=====
        public static readonly DependencyProperty PageCaptionTextProperty =
          DependencyProperty.Register("PageCaptionText", typeof(string), typeof(ConfigLayerViewModel));
        //=====PAGE CAPTION TEXT PROPERTY SECTION END=====

        public string ConfigModeType;

        /// <summary>
        /// Change callback of IsModifiedProperty. It forwards to the virtual IsModifiedChanged
        /// hook, and the as-cast makes it ignore an owner that is not a ConfigLayerViewModel.
        /// </summary>
        private static void OnIsModifiedPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // try to cast reference to vm
            var parent = d as ConfigLayerViewModel;
            if (parent != null)
            {
                parent.IsModifiedChanged();
            }
        }

        /// <summary>
        /// Change callback registered for SelectedConfigPageProperty. Its body is empty, so setting
        /// SelectedConfigPage has no effect beyond the property system's own change notification.
        /// </summary>
        private static void OnConfigPageSelectionChanged(
          DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        // Flag for setting the scrollbarvisibility in the Configlayerwindow
        public ScrollBarVisibility IsResizeable
        {
            // Typed wrapper over the dependency property. SelectConfigPage copies the selected
            // page's IsResizeable value here.
            get { return (ScrollBarVisibility)GetValue(IsResizeableProperty); }
            set { SetValue(IsResizeableProperty, value); }
        }

        /// <summary>
        /// While IsVerticalScrollableDisabledForLayer is set, this CLR getter returns Disabled
        /// whatever value is stored. WPF bindings read the dependency property directly and skip
        /// this getter, which is why SelectConfigPage also stores Disabled into the property in
        /// that case.
        /// </summary>
        public ScrollBarVisibility IsVerticalScrollable
        {
            get
            {
                if (IsVerticalScrollableDisabledForLayer)
                {
                    return ScrollBarVisibility.Disabled;
                }

                return (ScrollBarVisibility)GetValue(IsVerticalScrollableProperty);
            }
            set { SetValue(IsVerticalScrollableProperty, value); }
        }

        //Flag for allowing save and apply - set false if all pages are disabled
        public bool IsEditEnabled
        {
            // The property system runs OnIsEditEnabledChange only when the effective value
            // actually changes. Assigning the current value again does not push anything to the
            // pages.
            get { return (bool)GetValue(IsEditEnabledProperty); }
            set { SetValue(IsEditEnabledProperty, value); }
        }

        /// <summary>
        /// Static bridge required by the dependency property metadata. It forwards to the virtual
        /// instance method when the owner is a ConfigLayerViewModel.
        /// </summary>
        private static void OnIsEditEnabledChange(
          DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var configLayerViewModel = source as ConfigLayerViewModel;
            if (configLayerViewModel != null)
                configLayerViewModel.OnIsEditEnabledChange();
        }

        /// <summary>
        /// Pushes IsEditEnabled to every node's page, including nested nodes, because
        /// ConfigLayerNodes walks the whole tree. It then sets the Apply and Save flags to the same
        /// value and raises CanExecuteChanged, leaving Cancel and Exit alone. Precondition: the
        /// tree root and the commands must already exist, which Init ensures before UpdateRights,
        /// because neither is null-checked here.
        /// </summary>
        protected virtual void OnIsEditEnabledChange()
        {
            foreach (var nodeEntry in this.ConfigLayerNodes)
            {
                if (nodeEntry.ConfigPageViewModel != null)
                {
                    nodeEntry.ConfigPageViewModel.IsEditEnabled = this.IsEditEnabled;
                }
            }
            this.ButtonApplyCommandEnabled = this.IsEditEnabled;
            this.ButtonSaveCommandEnabled = this.IsEditEnabled;
            ((RelayCommand)this.ButtonApplyCommand).FireCanExecuteChanged();
            ((RelayCommand)this.ButtonSaveCommand).FireCanExecuteChanged();
        }

        /// <summary>
        /// Setting false closes the layer at once through Cancel and CloseLayer. This happens on
        /// every false assignment, not only on a change from true. Setting true just stores the
        /// flag.
        /// </summary>
        protected bool IsViewEnabled
        {
            get { return this._isViewEnabled; }
            set
            {
                this._isViewEnabled = value;
                if (!this.IsViewEnabled)
                {
                    this.Cancel();
                }
            }
        }

        //Property which is true if entity is modified  
        public static void OnLayerPropertyChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            ((ConfigLayerViewModel)source).OnDataModified(true);
        }

        /// <summary>
        /// Creates a DefaultRightsCheck on the first read when none was assigned. Assigning null
        /// makes the next read create a new default.
        /// </summary>
        public IRightsCheck RightCheck
        {
            get { return _rightCheck ?? (_rightCheck = new DefaultRightsCheck()); }
            set { _rightCheck = value; }
        }

        /// <summary>
        /// The four commands are null until Init runs InitCommands. A re-init after Apply replaces
        /// them with new instances.
        /// </summary>
        public ICommand ButtonApplyCommand { get; private set; } // "Apply" command
        public ICommand ButtonSaveCommand { get; private set; } // "Save" command
        /// <summary>
        /// This command can be replaced from outside, but DisableButtons, EnableButtons and
        /// EnableCancelButton cast it to RelayCommand, so any replacement must be a RelayCommand.
        /// </summary>
        public ICommand ButtonCancelCommand { get; set; } // "Cancel" command
        public ICommand ButtonExitCommand { get; private set; } // "Exit" command

        // config layers
        public ConfigLayersViewModel ConfigLayersViewModel { get; set; }

        #region IConfigLayerViewModel members

        /// <summary>
        /// Interface view of the same heavyweight entity that Entity returns, without Entity's null
        /// logging.
        /// </summary>
        public HeavyweightEntity HeavyweightEntity
        {
            get { return HeavyweightEntityProperty; }
        }

        /// <summary>
        /// Raised through DelegateUtils by EntityUpdated after a successful Apply, and it carries
        /// Entity.
        /// </summary>
        public event Action<HeavyweightEntity> EntityUpdatedEvent;

        /// <summary>
        /// Raised by RaiseClosed inside CloseLayer before Dispose, so handlers still see the pages
        /// undisposed.
        /// </summary>
        public event Action<ConfigLayerViewModel> Closed;

        
        #endregion

        /// <summary>
        /// Only if this returns true then multiple configlayers of the same entity can be opened.
        /// Multiple opening configlayers of:
        /// Site ... are NOT allowed; Only if MultiConfig option is activated then,
        /// Site Camera ... could be opened multiple
        /// </summary>
        public virtual bool AllowMultipleConfigLayersBesidesMultiConfig
        {
            // By default several layers for the same entity may be open at once. A derived layer
            // returns false to forbid this.
            get { return true; }
        }

        /// <summary>
        /// Flag for unsaved changes. Apply, Save and Exit act on edits only while both this and
        /// IsEditEnabled are true. OnEntityStored clears it after a successful store, and each
        /// change of value runs IsModifiedChanged.
        /// </summary>
        public bool IsModified
        {
            get { return (bool)GetValue(IsModifiedProperty); }
            set { SetValue(IsModifiedProperty, value); }
        }

        /// <summary>
        /// Hook called whenever IsModified changes value. It does nothing in the base class.
        /// </summary>
        protected virtual void IsModifiedChanged()
        {
            // do nothing here
        }


        //Caption text on top of config layer
        public string PageCaptionText
        {
            // Caption of the selected page. SelectConfigPage, UpdateOnEventWithSourceAsSelf and
            // OnConfigPagePropertyChanged write it. It must be read on the UI thread, which
            // GetPageCaptionTextThreadSafe arranges.
            get { return (string)GetValue(PageCaptionTextProperty); }
            set { SetValue(PageCaptionTextProperty, value); }
        }


        // config page tree root
        public ConfigLayerNodeEntry ConfigPagesTreeRoot { get; protected set; }

        // currently selected config page
        public virtual UserControl SelectedConfigPage
        {
            // Virtual and separate from the node tree: SelectConfigPage does not set this
            // property.
            get { return (UserControl)GetValue(SelectedConfigPageProperty); }
            set { SetValue(SelectedConfigPageProperty, value); }
        }

        // returns if class instance is initialized
        public bool IsInitialized { get { return _isInitializedProperty; } }

        // Entity data (HeavyWeightEntity if possible). Can be null.
        public HeavyweightEntity Entity
        {
            // Returns the heavyweight entity loaded in Init. A null value is logged at debug level
            // but still returned, so callers must check for it.
            get
            {
                if (HeavyweightEntityProperty == null)
                {
                    Log.Debug("Entity", "Entity is null");
                }
                return HeavyweightEntityProperty;
            }
        }


        /// <summary>
        /// Holds the registered default until Init sets the entity's localized name.
        /// UpdateOnEventWithSourceAsSelf refreshes it later.
        /// </summary>
        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        public static readonly DependencyProperty DisplayNameProperty =
        DependencyProperty.Register("DisplayName", typeof(string), typeof(ConfigLayerViewModel),
        new UIPropertyMetadata("Lorem Ipsum"));

        /// <summary>
        /// Init sets this from the entity's installation and media IDs. It stays null before that.
        /// </summary>
        public ImageIdentifier DisplayImage
        {
            get { return (ImageIdentifier)GetValue(DisplayImageProperty); }
            set { SetValue(DisplayImageProperty, value); }
        }

        public static readonly DependencyProperty DisplayImageProperty =
            DependencyProperty.Register("DisplayImage", typeof(ImageIdentifier), typeof(ConfigLayerViewModel),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Builds the tag used in logs and delegate calls. For example, it gives
        /// "ConfigLayerViewModel&lt;Gate&gt;" when Entity.Name is "Gate", and just the class name
        /// while Entity is null.
        /// </summary>
        protected virtual string GetName()
        {
            return CLASS_NAME + (Entity == null ? "" : "<" + Entity.Name + ">");
        }

        #region Text Property Access

        /// <summary>
        /// Reads PageCaptionText from any thread. Off the UI thread it re-invokes itself
        /// synchronously through the Dispatcher, because dependency property values may only be
        /// read on the owning thread. OnEntityEvent uses it before marshalling.
        /// </summary>
        protected string GetPageCaptionTextThreadSafe()
        {
            if (!Dispatcher.CheckAccess())
            {
                return Dispatcher.Invoke(new Func<string>(GetPageCaptionTextThreadSafe));
            }
            return PageCaptionText;
        }

        /// <summary>
        /// Identifies the layer by installation and entity ID. Before Init these fall back to
        /// Guid.Empty and -1, so a layer without an entity matches exactly the pair (Guid.Empty,
        /// -1).
        /// </summary>
        public bool Equals(Guid installationID, long id)
        {
            return InstallationID.Equals(installationID) && ID == id;
        }

        /// <summary>
        /// Resolves the installation anew on every read and yields null when it is not found.
        /// LoadHeavyweightEntity, SaveConfiguration, NameValid and IsTimeRange use the result
        /// directly, so they need a resolvable installation.
        /// </summary>
        protected virtual IEntityAgent EntityAgent
        {
            get { var installation = InstallationManager.GetInstance().GetInstallation(InstallationID); return installation == null ? null : installation.EntityAgent; }
        }

        /// <summary>
        /// Static variant for callers that have only an installation ID. It uses the result of
        /// GetInstallation directly, so it expects the installation to exist.
        /// </summary>
        protected static IEntityAgent GetEntityAgent(Guid installationID)
        {
            return InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent;
        }

        /// <summary>
        /// Like EntityAgent, this is resolved on every read and is null when the installation is
        /// unknown. Init and Dispose check for null before subscribing or unsubscribing.
        /// </summary>
        protected virtual EventAgent EventAgent
        {
            get 
            { 
                EventAgent agent = null;
                InstallationFacade installation = InstallationManager.GetInstance().
                    GetInstallation(InstallationID);
                if (installation != null)
                {
                    agent = installation.EventAgent;
                }

                return agent;
            }
        }

        /// <summary>
        /// Each read walks the tree again into a new list, with each parent page before its
        /// children. Example: root children A and B, with A holding A1 and B holding B1, gives A,
        /// A1, B, B1. Nodes without a page are skipped, but their children are still collected.
        /// Changing the returned list does not change the tree.
        /// </summary>
        public List<ConfigPageViewModel> ConfigPages
        {
            get { return GetConfigPagesFromTree(ConfigPagesTreeRoot, new List<ConfigPageViewModel>()); }
        }

        /// <summary>
        /// Each read builds a new list that takes all children of a node before descending into
        /// them. The tree above gives A, B, A1, B1, so index 0 is the first top-level node. Nodes
        /// without a page are included. It needs ConfigPagesTreeRoot, which exists only after Init
        /// builds it.
        /// </summary>
        protected List<ConfigLayerNodeEntry> ConfigLayerNodes
        {
            get { return GetLayerNodeEntrysFromTree(ConfigPagesTreeRoot, new List<ConfigLayerNodeEntry>()); }
        }        

        #endregion

        #region IConfigLayerViewModel interface section
        /// <summary>
        /// Init flow in the vm......
        /// Vm is created and added to the ConfigurationVM, view is created
        /// Entity from tree is loaded....this means with the history of the src module 
        /// like "site->site->audio" to reach current audio
        /// 
        /// The paths are created in the config pages here - means each configpage 
        /// knows the path to his entity
        /// 
        /// Init of the config pages itself is triggered....
        /// </summary>
        public LightweightEntity LightweightEntity
        {
            // Logs a warning on every read while no entity is set. InstallationID and ID read it
            // too, so they log as well.
            get
            {
                if (_lightweightEntity == null)
                {
                    Log.Warn("LightweightEntity", "Entity is null");
                }
                return _lightweightEntity;
            }
            protected set
            {
                _lightweightEntity = value;
            }
        }
        /// <summary>
        /// Guid.Empty before Init. EntityAgent and EventAgent use this value to resolve the
        /// installation.
        /// </summary>
        public virtual Guid InstallationID { get { return LightweightEntity == null ? Guid.Empty : LightweightEntity.InstallationID; } }
        /// <summary>
        /// Returns -1 before Init.
        /// </summary>
        public virtual long ID { get { return LightweightEntity == null ? -1 : LightweightEntity.ID; } }

        /// <summary>
        /// The order of steps matters. The entity is stored first because EntityAgent and
        /// LoadHeavyweightEntity depend on InstallationID and ID. The commands must exist before
        /// UpdateRights changes IsEditEnabled. The argument must not be null, since its names and
        /// IDs are read directly. If the heavyweight entity fails to load, that error is returned
        /// before any page, event or rights work.
        /// </summary>
        public virtual Error Init(LightweightEntity entity)
        {
            LightweightEntity = entity;

            InitCommands();

            DisplayName = entity.LocalizedName;
            DisplayImage = new ImageIdentifier(entity.InstallationID, entity.MediaID, 16);
            // defaults

            var heavyweightResult = LoadHeavyweightEntity();
            if (heavyweightResult.Result != Error.OK)
            {
                Log.Info("Init", "Entity=" + entity, "Could not load HeavyweightEntity: " + heavyweightResult.Result);
                return heavyweightResult.Result;            // stop
            }
            HeavyweightEntityProperty = heavyweightResult.ReturnValue;

            // The root node carries only the entity's name. CreateConfigPages is the hook that
            // attaches pages, and AddConfigPage and InsertConfigPage add them below this root.
            ConfigPagesTreeRoot = new ConfigLayerNodeEntry(LightweightEntity.LocalizedName);
            ConfigPagesTreeRoot.Level = 1;// for visibility
            CreateConfigPages();

            // Removing the handler before adding it keeps exactly one subscription when Init runs
            // again on the same instance, as happens after Apply with ReInitOnApply.
            if (EventAgent != null)
            {
                EventAgent.HeavyweightEventReceived -= OnEntityEvent;
                EventAgent.HeavyweightEventReceived += OnEntityEvent;
            }

            // Tracks the first page error. Once one page fails, later pages are still initialized,
            // but their errors are dropped and their ConfigLayerViewModel is not assigned here. An
            // exception from any page aborts Init at once with ErrorCode.Exception, which skips
            // the remaining pages, the rights check and the authorization and license
            // subscriptions.
            Error returnError = Error.OK;

            // now init all config pages
            foreach (ConfigPageViewModel configPage in ConfigPages)
            {
                try
                {
                    if (returnError == Error.OK)
                    {
                        configPage.ConfigLayerViewModel = this;
                        configPage.Init(EntityAgent, out returnError);
                    }
                    else
                    {
                        Error error;

                        configPage.Init(EntityAgent, out error);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Init", "Exception occurred. " + ex.Message);
                    Log.Error("Init", ex.StackTrace);

                    return new Error(ErrorCode.Exception);
                }
            }

            // An exception while the pages load their view models also ends Init with
            // ErrorCode.Exception, before the first node is selected.
            try
            {
                UpdateViewModelsInPages(true);
            }
            catch (Exception ex)
            {
                Log.Error("Init", "Exception occured. " + ex.Message);
                Log.Error("Init", ex.StackTrace);

                return new Error(ErrorCode.Exception);
            }
            // first entry is selected
            if (ConfigLayerNodes.Count != 0)
                ConfigLayerNodes[0].IsSelected = true;

            //RightsCheck
            this.UpdateRights();
            // Rights are computed once here and recomputed by InstallationChanged on each
            // authorization or license change. CloseLayer removes both subscriptions.
            InstallationManager.GetInstance().AuthorizationChanged += InstallationChanged;
            
            //licensing
            LicenseChangeNotification.GetInstance().LicenseChanged += InstallationChanged;

            // Returns OK or the first page error. Even with a non-OK value, the layer has been
            // fully set up.
            return returnError;
            
        }

        /// <summary>
        /// User can select multiple entities -> configLayer for multiple entities ....
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public virtual Error Init(List<LightweightEntity> entity)
        {
            // The multi-entity variant does nothing in the base class and reports success.
            return Error.OK;            // default ok
        }

        // empty implemention so no other config layer has to care
        public virtual void UpdateExpandedState(List<LightweightEntity> entitys)
        { }

        /// <summary>
        /// Override point for how the entity is loaded. Init continues only if the result's Result
        /// equals Error.OK.
        /// </summary>
        protected virtual MethodResult<HeavyweightEntity> LoadHeavyweightEntity()
        {
            return EntityAgent.GetHeavyweightEntitiesAsTree(LightweightEntity.ID, null, 2);
        }

        //mapping of rights displayed by one configlayer
        protected virtual Tuple<RightType, RightType, RightType> GetRightTypes()
        {
			// The tuple order is edit, change, view, matching how UpdateRights reads Item1 to
			// Item3. The base class returns UNDEFINED for all three, and UpdateRights treats that
			// as granted, so a layer that does not override this is editable and viewable.
			return new Tuple<RightType, RightType, RightType>(Right.UNDEFINED,
				Right.UNDEFINED,
				Right.UNDEFINED);
			// if right is undefined => is not taken into account
			// 1.) edit right 2.)change right 3.) view rights 
		}

        /// <summary>
        /// Checks the rights for the view and edit flag
        /// </summary>
        protected virtual void UpdateRights()
        {
            // A right counts as granted when it is UNDEFINED. Otherwise it needs a valid
            // combination with EntityType.Site and the current user must hold it on the entity's
            // installation and branch; && binds tighter than ||. Either the edit or the change
            // right allows editing. IsEditEnabled is assigned before IsViewEnabled, and a false
            // view value closes the layer.
            Tuple<RightType, RightType, RightType> rights = GetRightTypes();
            bool editRight = (rights.Item1.Equals(Right.UNDEFINED)) || RightCheck.EntityRightCombinationValid(EntityType.Site, rights.Item1) && RightCheck.CurrentUserHasRight(this.LightweightEntity.InstallationID, this.LightweightEntity.GetBranchID(), rights.Item1);
            bool changeRight = (rights.Item2.Equals(Right.UNDEFINED)) || RightCheck.EntityRightCombinationValid(EntityType.Site, rights.Item2) && RightCheck.CurrentUserHasRight(this.LightweightEntity.InstallationID, this.LightweightEntity.GetBranchID(), rights.Item2);
            bool viewRight = (rights.Item3.Equals(Right.UNDEFINED)) || RightCheck.EntityRightCombinationValid(EntityType.Site, rights.Item3) && RightCheck.CurrentUserHasRight(this.LightweightEntity.InstallationID, this.LightweightEntity.GetBranchID(), rights.Item3);
            
            this.IsEditEnabled = (editRight || changeRight);
            this.IsViewEnabled = (viewRight);
        }

        /// <summary>
        /// Authorization and license changes may arrive on any thread, so this handler re-invokes
        /// itself on the Dispatcher. It compares the flags before and after UpdateRights and
        /// reports only real transitions to RightsNotifier, using Item2 for edit transitions and
        /// Item3 for view transitions. Example: edit false before and true after sends a Grant for
        /// Item2, while an unchanged flag sends nothing.
        /// </summary>
        protected void InstallationChanged(Guid installationID)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Guid>(this.InstallationChanged), new object[] {installationID});
                return;
            }

            var isEditEnabled = this.IsEditEnabled;
            var isViewEnabled = this.IsViewEnabled;
            this.UpdateRights();
            var newIsEditEnabled = this.IsEditEnabled;
            var newIsViewEnabled = this.IsViewEnabled;

            var rights = GetRightTypes();
			if (!isEditEnabled && newIsEditEnabled)
			{
				RightsNotifier.ChangedRight(rights.Item2, RightsNotifierMode.Grant);
			}
			else if (isEditEnabled && !newIsEditEnabled)
			{
				RightsNotifier.ChangedRight(rights.Item2, RightsNotifierMode.Prohibit);
			}

			if (!isViewEnabled && newIsViewEnabled)
			{
				RightsNotifier.ChangedRight(rights.Item3, RightsNotifierMode.Grant);
			}
			else if (isViewEnabled && !newIsViewEnabled)
			{
				RightsNotifier.ChangedRight(rights.Item3, RightsNotifierMode.Prohibit);
			}
            
        }

        /// <summary>
        /// Hook for derived layers to build the page tree under ConfigPagesTreeRoot. Init calls it
        /// after creating the root and before initializing the pages.
        /// </summary>
        protected virtual void CreateConfigPages()
        {

        }

        /// <summary>
        /// Then init Vm with all roperties of entity
        /// </summary>
        protected void InitCommands()
        {
            // All four flags start enabled. UpdateRights later narrows Apply and Save through
            // IsEditEnabled.
            this.ButtonApplyCommandEnabled = true;
            this.ButtonSaveCommandEnabled = true;
            this.ButtonCancelCommandEnabled = true;
            this.ButtonExitCommandEnabled = true;

            // Method for basks that must be performed one after another must be called here!
            ButtonApplyCommand = new RelayCommand(param =>
            {
                Apply();
            }, param =>
            {
                return IsButtonApplyCommandEnabled();
            });

            // Method for basks that must be performed one after another must be called here!
            ButtonSaveCommand = new RelayCommand(param =>
            {
                Save();
            }, param =>
            {
                return IsButtonSaveCommandEnabled();
            });

            // Cancel closes the layer without saving and without asking.
            ButtonCancelCommand = new RelayCommand(param =>
            {
                Cancel();
            }, param =>
            {
                return IsButtonCancelCommandEnabled();
            });

            // The Tuple that Exit returns is dropped here; when the command fires from the UI,
            // only Exit's side effects matter.
            ButtonExitCommand = new RelayCommand(param =>
            {
                Exit();
            }, param =>
            {
                return IsButtonExitCommandEnabled();
            });
        }

        private bool IsButtonApplyCommandEnabled()
        {
            return ButtonApplyCommandEnabled;
        }
        private bool IsButtonSaveCommandEnabled()
        {
            return ButtonSaveCommandEnabled;
        }
        private bool IsButtonCancelCommandEnabled()
        {
            return ButtonCancelCommandEnabled;
        }
        private bool IsButtonExitCommandEnabled()
        {
            return ButtonExitCommandEnabled;
        }

        #endregion

        #region Dispose asynchronous

        /// <summary>
        /// Logs the entity, and when disposing is true, drops the entity event subscription and
        /// disposes every page. The configuration tree refresh runs in both cases, guarded against
        /// a missing application view model, main window or tree. CloseLayer calls this with true
        /// after raising Closed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (Entity != null)
            {
                String info = "[" + GetName() + ".Dispose]";
                Log.Debug(info, " Entity = " + Entity.ID + " / " + Entity.Name);
            }
            // deleted management and unmanaged ressources if disposing
            if (disposing)
            {
                EventAgent agent = EventAgent;
                if (agent != null)
                    agent.HeavyweightEventReceived -= OnEntityEvent;
                // dispose of pages
                ConfigPages.ForEach(p => p.Dispose());
            }

            if (ApplicationViewModel.ViewModel != null 
                && ApplicationViewModel.ViewModel.MainWindow != null
                && ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree != null)
            {
                ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.CheckedChanged();
            }
        }
        #endregion

        #region get entities to navigate

        /// <summary>returns a list of all entityIDs which are configured by this configlayer
        /// </summary>
        public static IList<EntityID> GetEntityIDsToConfigure()
        {
            // Returns a new empty list on each call. Being static, it cannot be overridden.
            return new List<EntityID>();
        }

        /// <summary>returns a list of all entityTypes which are configured by this configlayer
        /// </summary>
        public static IList<EntityType> GetEntityTypesToConfigure()
        {
            return new List<EntityType>();
        }
        

        #endregion

        #region Other Methods

        /// <summary>
        /// Never returns null.
        /// </summary>
        protected IEnumerable<ConfigLayerViewModel> GetAllConfigLayers()
        {
            IEnumerable<ConfigLayerViewModel> layers = null;
            if (EnumerateLayers != null) layers = EnumerateLayers();
            return layers ?? new List<ConfigLayerViewModel>();
        }

        #region Open Config Layer

        /// <summary>
        /// Settable callback for opening another layer. CallOpenConfigLayerDelegate routes it
        /// through DelegateUtils.
        /// </summary>
        public Action<HeavyweightEntity> OpenConfigLayer
        {
            get { return _onOpenConfigLayer; }
            set { _onOpenConfigLayer = value; }
        }

        #endregion

        #region Apply Configuration
        
        /// <summary>
        /// Runs StoreConfiguration on a thread-pool thread through the delegate's BeginInvoke and
        /// returns at once. When the store finishes, EndStoreConfiguration runs on that worker and
        /// hands the Error to cb on the UI thread.
        /// </summary>
        public virtual IAsyncResult BeginStoreConfiguration(Action<Error> cb)
        {
            String info = "[" + GetName() + ".BeginStoreConfiguration]";
            Log.Debug("BeginStoreConfiguration", info);
            _onStoreConfigurationCallback = cb;
            Log.Debug(info, " Setting _storeConfiguration callback");
            _storeConfigurationCallback = StoreConfiguration;
            IAsyncResult newDelegate = _storeConfigurationCallback.BeginInvoke(EndStoreConfiguration, _storeConfigurationCallback);
            Log.Debug(info, " Returning");
            return newDelegate;
        }

        /// <summary>
        /// Completion callback, running on the worker thread. It recovers the delegate from
        /// AsyncState, and EndInvoke returns StoreConfiguration's Error or rethrows its exception.
        /// The stored callback is then invoked synchronously on the Dispatcher. If the delegate or
        /// the callback is missing, it logs and returns, so the caller never hears the result.
        /// </summary>
        private void EndStoreConfiguration(IAsyncResult iar)
        {
            String info = "[" + GetName() + ".EndStoreConfiguration]";
            Log.Debug(info, info);
            var func = iar.AsyncState as Func<Error>;
            if (func == null)
            {
                Log.Error(info, " Could not get function delegate, returning ...");
                return;
            }
            Log.Debug(info, " Before EndInvoke");
            Error newError = func.EndInvoke(iar);
            Log.Debug(info, " " + newError);
            if (_onStoreConfigurationCallback == null)
            {
                Log.Info(info, " No Callback");
                return;
            }
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(_onStoreConfigurationCallback, new object[] { newError });
              
            }
            else
            {
                _onStoreConfigurationCallback.Invoke(newError);
            }
        }

        /// <summary>
        /// Lets every page push pending values into its view model. Apply and Save call this before
        /// validating.
        /// </summary>
        protected virtual void BeforeSave()
        {
            // loop thru all configpages to:
            // apply values in vms
            foreach (ConfigPageViewModel page in ConfigPages)
            {
                page.BeforeSave();
            }
        }

        /// <summary>
        /// Runs on the worker thread started by BeginStoreConfiguration. UpdateEntity marshals
        /// itself to the UI thread to copy page values into the entity, then SaveConfiguration
        /// writes the entity on the worker. IsModified is cleared through OnEntityStored only when
        /// the result is Error.OK.
        /// </summary>
        protected virtual Error StoreConfiguration()
        {
            UpdateEntity();
            Error error = SaveConfiguration();
            if (error == Error.OK)
            {
                OnEntityStored();
            }
            return error;
        }

        /// <summary>
        /// Marshals to the UI thread because IsModified is a dependency property. Clearing it there
        /// also runs IsModifiedChanged.
        /// </summary>
        protected void OnEntityStored()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(OnEntityStored));
            }
            else
            {
                IsModified = false;
            }
        }

        /// <summary>
        /// Writes the whole entity through the entity agent. Derived layers override this to store
        /// differently.
        /// </summary>
        protected virtual Error SaveConfiguration()
        {
            return this.EntityAgent.SetEntity(Entity);
        }

        /// <summary>
        /// Rejects null, empty or whitespace-only text with the empty-input message for fieldName.
        /// Anything else passes.
        /// </summary>
        public virtual DataValidResult TextFieldValid(String text, String fieldName)
        {
            if (text == null || text.Trim().Equals(String.Empty))
            {
                return new DataValidResult(false, CommonStrings.GetInputEmptyMessage(fieldName));
            }
            return new DataValidResult(true);
        }

        /// <summary>
        /// Checks the port for validness
        /// </summary>
        /// <param name="text">port to check</param>
        /// <param name="fieldName">property name of port</param>
        /// <param name="preventZero">even zero is not alowed, e.g. if systems start to work with port 0 then conflictchecker could be confused</param>
        public virtual DataValidResult PortValid(String text, String fieldName, bool preventZero=false)
        {
            // The checks run in order: empty string, then parsing, then range. Null is not caught
            // by the first test but fails TryParse and gets the not-a-number message. For example,
            // "8080" passes, "70000" and "-1" fail the 0 to 65535 range, "0" passes unless
            // preventZero is true, and "abc" is not a number.
            if ( String.Empty.Equals(text))
            {
                return new DataValidResult(false, CommonStrings.GetInputEmptyMessage(fieldName));
            }

            int texpo;
            if (!Int32.TryParse(text, out texpo))
            {
                return new DataValidResult(false, CommonStrings.GetInputNotANumberMessage(fieldName, text));
            }

            if (texpo < 0 || texpo > 65535 || (texpo == 0 && preventZero))
            {
                return new DataValidResult(false, CommonStrings.GetInputNoValidPortMessage(fieldName, text));
            }
            return new DataValidResult(true);

        }

        /// <summary>
        /// Check if entity name is not empty and unique in database for this type of entity.
        /// Returns a DataValidResults whether the name is valid or not.
        /// </summary>
        /// <param name="name"></param>
        /// <returns>true if name is valid</returns>
        public virtual DataValidResult NameValid(String name)
        {
            // Null or whitespace names fail. A name equal to the entity's current name, compared
            // culture-sensitively and case-sensitively, passes without any lookup. Any other name
            // is trimmed and checked for uniqueness within the entity's type, with the entity's ID
            // passed along. Entity must not be null.
            if (String.IsNullOrWhiteSpace(name))
            {
                return new DataValidResult(false, Resource1.NameNotEmpty);
            }
            if (String.Equals(Entity.Name, name, StringComparison.CurrentCulture))
            {
                return new DataValidResult(true);
            } 
            return new DataValidResult(EntityAgent.CheckNameIsUniqueForEntityType(name.Trim(), Entity.Type, Entity.ID));
        }

        /// <summary>
        /// Marshals to the UI thread, then asks each page in ConfigPages order. It stops at the
        /// first invalid page, selects it so the user sees it, and returns its result. With no
        /// pages, or all pages valid, it returns a valid result. The DataValidResult property calls
        /// this on every read.
        /// </summary>
        public virtual DataValidResult CheckForValidData()
        {
            if (!Dispatcher.CheckAccess())
            {
                return Dispatcher.Invoke(new Func<DataValidResult>(CheckForValidData));
            }

            List<ConfigPageViewModel> pages = this.ConfigPages;

            // validity and reasonability checks for every config page
            for (int i = 0; i < pages.Count; i++)
            {
                ConfigPageViewModel page = pages[i];
                DataValidResult dataValidResult = page.DataValid();
                if (!dataValidResult.IsValid)
                {
                    SelectConfigPage(page);

                    return dataValidResult;
                }
            }

            return new DataValidResult(true);
        }

        /// <summary>
        /// Collects every page's reasonableness results into one array without stopping early. An
        /// empty array means there is nothing to warn about. Unlike CheckForValidData, it does not
        /// marshal to the UI thread.
        /// </summary>
        protected virtual DataValidResult[] CheckForDataReasonable()
        {
            List<ConfigPageViewModel> pages = this.ConfigPages;
            List<DataValidResult> listDataReasonableResults = new List<DataValidResult>();

            // validity and reasonability checks for every config page
            for (int i = 0; i < pages.Count; i++)
            {
                ConfigPageViewModel page = pages[i];
                listDataReasonableResults.AddRange(page.DataReasonable());
            }

            return listDataReasonableResults.ToArray();
        }

        /// <summary>
        /// Plain flag, false by default. Setting it to true lets OnEntityEvent refresh the pages
        /// when a time-range event arrives.
        /// </summary>
        public virtual bool HasTimeRanges
        {
            get { return _hasTimeRanges; }
            set { _hasTimeRanges = value; }
        }

        // Check if given id is a Time Range
        protected virtual bool IsTimeRange(long id)
        {
            // Asks the entity agent for the lightweight entity, and an unknown ID gives null and
            // so false. Each call is a lookup, which OnEntityEvent reaches only after its cheaper
            // tests fail.
            String info = "[" + GetName() + ".isTimeRange]";
            LightweightEntity entity = EntityAgent.GetLightweightEntity(id);

            bool result = entity != null && entity.Type == EntityType.TimeRange;

            Log.Debug(info, " " + id + " " + result);

            return result;
        }

        /// <summary>
        /// Reloads each page's view model from the current entity agent and passes the flag through
        /// unchanged. Init passes true, and the time-range refresh in OnEntityEvent passes false.
        /// </summary>
        protected virtual void UpdateViewModelsInPages(bool ignoreModified)
        {
            foreach (var page in this.ConfigPages)
            {
                page.UpdateViewModel(this.EntityAgent, ignoreModified);
            }

        }


        /// <summary>
        /// Asks each page to refresh its display. OnEntityEvent pairs this with
        /// UpdateViewModelsInPages or UpdateEntity.
        /// </summary>
        protected virtual void UpdateGUI()
        {
            foreach (var page in this.ConfigPages)
            {
                page.UpdateGUI();
            }
        }

        // Update current entity
        protected virtual void UpdateEntity()
        {
            // Runs on the UI thread, re-invoking itself synchronously when called from the store
            // worker. Each page copies its values with a null argument. A page that throws is
            // logged and skipped, so the remaining pages still write and the store still proceeds.
            String info = "[" + GetName() + ".updateEntity]";
            Log.Debug(info, info);
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(UpdateEntity));
                return;
            }
            foreach (ConfigPageViewModel page in this.ConfigPages)
            {
                try
                {
                    page.UpdateEntity(null);
                }
                catch (Exception e)
                {
                    Log.Warn(info, " Page " + page.PageCaption + e);
                }

            }
        }

        /// <summary>
        /// Not cached: every read validates all pages again and may change the selected page.
        /// </summary>
        public DataValidResult DataValidResult
        {
            get { return CheckForValidData(); }
        }

        /// <summary>
        /// Recomputed on every read. A null from an overriding CheckForDataReasonable is replaced
        /// by a single valid result.
        /// </summary>
        public DataValidResult[] DataReasonableResults
        {
            get 
            {
                DataValidResult[] results = CheckForDataReasonable();
                return results ?? new DataValidResult[]{new DataValidResult(true)};
            }
        }

        private bool _mustReloadEntity = true;

        public bool MustReloadEntity
        {
            get { return _mustReloadEntity; }
            set { _mustReloadEntity = value; }
        }

        #endregion

        #endregion OtherMethods

        #region Update Data On Event

        /// <summary>
        /// event occurrred on entity....this event is NOT for: site rename
        /// - rename after the commandbutton is pressed works in vs
        /// - rename before config layer (which name shows in treeview) works not?!?
        /// </summary>
        /// <param name="heavyweightEvent"></param>
        protected virtual void OnEntityStatusChangedEvent(HeavyweightEvents.EntityStatusChanged args)
        { }
        /// <summary>
        /// Entity events come from the event agent subscribed in Init and may arrive on another
        /// thread, so after the null check this handler re-invokes itself on the Dispatcher. The
        /// cases are tested in order and the first match wins. Deletion of this entity closes the
        /// layer. Any status change goes to OnEntityStatusChangedEvent, whatever its source.
        /// Another event from this entity refreshes the captions. Events from other entities may
        /// refresh time ranges and the entity.
        /// </summary>
        protected virtual void OnEntityEvent(HeavyweightEvent heavyweightEvent)
        {
            String info = "[" + GetName() + ".onEntityEvent]";
            
            // Before Init has loaded an entity, or after loading failed, events are logged and
            // dropped. The caption is read in a thread-safe way because this test runs before
            // marshalling.
            if (Entity == null)
            {
                Log.Warn(info, " Entity is null [" + GetPageCaptionTextThreadSafe() + "]");
                return;
            }

            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<HeavyweightEvent>(OnEntityEvent), heavyweightEvent);
            }
            else
            {
	            bool ownDeleted = heavyweightEvent.Type == EventType.EntityDeleted &&
	                              heavyweightEvent.SourceID == Entity.ID;
	            if (ownDeleted)
	            {
		            Log.Debug(info, " entity deleted");
		            CloseLayer();
	            }
	            else if (heavyweightEvent.Type == EventType.EntityStatusChanged)
	            {
		            if (Log.IsDebugEnabled())
				        Log.Debug(info, " entity status changed [ " + heavyweightEvent.SourceID + " ]");
				    OnEntityStatusChangedEvent((HeavyweightEvents.EntityStatusChanged)heavyweightEvent);
	            }
	            else if (heavyweightEvent.SourceID == Entity.ID)
	            {
		            UpdateOnEventWithSourceAsSelf();
	            }
	            else
	            {
		            // The time-range refresh needs HasTimeRanges plus one of two conditions.
		            // Either the event is a deletion naming a TimeRange, which needs no lookup of
		            // the deleted entity, or IsTimeRange resolves the source as one. Because &&
		            // binds tighter than ||, a deletion of another type still falls through to
		            // IsTimeRange.
		            if (HasTimeRanges &&
		                (heavyweightEvent.Type == EventType.EntityDeleted &&
		                 ((HeavyweightEvents.EntityDeleted) heavyweightEvent).EntityType == EntityType.TimeRange ||
		                 IsTimeRange(heavyweightEvent.SourceID)))
		            {
			            Log.Debug(info, " init gui");
			            bool oldModified = IsModified;
			            UpdateViewModelsInPages(false);
			            UpdateGUI();
			            // to ignore init of gui !
			            // but not with Entity.RestoreModified ... no time ranges and so on
			            IsModified = oldModified;
		            }

		            // Runs independently of the time-range block, so one event can trigger both.
		            // Here page values are copied into the entity first, and then the display is
		            // refreshed.
		            if (Entity.IsAffectedBy(heavyweightEvent.SourceID))
		            {
			            Log.Debug(info, " update gui");
			            UpdateEntity();
			            UpdateGUI();
		            }
	            }
            }
        }
        /// <summary>
        /// Called when an event's source is this layer's own entity. It refreshes the display name,
        /// renames every node that has a page to that page's caption, copies the selected page's
        /// caption to PageCaptionText, and lets the owning ConfigLayersViewModel rebuild its
        /// caption.
        /// </summary>
        protected virtual void UpdateOnEventWithSourceAsSelf()
        {
            if (LightweightEntity != null)
            {
                DisplayName = LightweightEntity.LocalizedName;
            }
            foreach (var page in ConfigLayerNodes)
            {
                if (page.ConfigPageViewModel != null)
                {
                    page.Name = page.ConfigPageViewModel.PageCaption;
                    if (page.IsSelected)
                    {
                        PageCaptionText = page.ConfigPageViewModel.PageCaption;
                    }
                }
            }
            // update caption if necessary
            if (ConfigLayersViewModel != null)
            {
                ConfigLayersViewModel.UpdateLayerCaptionText();
            }
        }

        #endregion Update Data On Event

        #region ConfigLayerNode functions

        /// <summary>
        /// Add single ConfigPageViewModel to config layer 
        /// </summary>
        /// <param name="parent">parent config layer node</param>
        /// <param name="index">node index. Use -1 for last position</param>
        /// <param name="configPage">config layer page to insert</param>
        /// <returns>config layer node entry of added page</returns>
        public ConfigLayerNodeEntry InsertConfigPage(ConfigLayerNodeEntry parent, int index, ConfigPageViewModel configPage)
        {
            // Only direct children of parent are checked, and two pages count as duplicates when
            // their PageCaption strings are equal. A duplicate is not added: the existing node is
            // returned and configPage is left untouched. A negative index appends through
            // AddChild, and any other index inserts into ChildNodes at that position.
            bool isDuplicate = false;

            ConfigLayerNodeEntry nodeEntry = null;
            for (int i = 0; i < parent.ChildNodes.Count; i++)
            {
                nodeEntry = parent.ChildNodes[i];
                if (nodeEntry.ConfigPageViewModel != null
                    && nodeEntry.ConfigPageViewModel.PageCaption == configPage.PageCaption)
                {
                    isDuplicate = true;
                    break;
                }
            }

            if (!isDuplicate)
            {
                // Links the page back to this layer before it joins the tree.
                configPage.ConfigLayerViewModel = this;

                var newEntry = new ConfigLayerNodeEntry(configPage, parent);
                if (index < 0)
                {
                    parent.AddChild(newEntry);
                }
                else
                {
                    parent.ChildNodes.Insert(index, newEntry);
                }
                return newEntry;
            }

            return nodeEntry;
        }

        /// <summary>
        /// Add single ConfigPageViewModel to config layer root
        /// </summary>
        /// <param name="configPage">config layer page to add</param>
        public void AddConfigPage(ConfigPageViewModel configPage)
        {
            // Appends to the root, so Init must already have created ConfigPagesTreeRoot.
            InsertConfigPage(ConfigPagesTreeRoot, -1, configPage);
        }

        /// <summary>
        /// Add single ConfigPageViewModel to config layer root and select it
        /// </summary>
        /// <param name="configPage">config layer page to add</param>
        public void AddConfigPageAndSelect(ConfigPageViewModel configPage)
        {
            // If a page with the same caption already exists, the new one is not added. Selecting
            // it then finds no node, so every node ends up deselected and hidden.
            AddConfigPage(configPage);
            SelectConfigPage(configPage);
        }

        /// <summary>
        /// Set config layer page title (tree node display text) forView
        /// </summary>
        /// <param name="page">config layer page</param>
        /// <param name="title">title to set</param>
        public void SetConfigPageTitle(ConfigPageViewModel page, string title)
        {
            // Renames only the tree node, and a page not found in the tree is ignored.
            // UpdateOnEventWithSourceAsSelf later resets node names to the page captions.
            var nodeEntry = FindConfigLayerNode(ConfigPagesTreeRoot, page);
            if (nodeEntry != null)
            {
                nodeEntry.Name = title;
            }
        }

        /// <summary>
        /// Depth-first search below node, not including node itself. It returns the first node
        /// whose page is the same instance, or null.
        /// </summary>
        protected ConfigLayerNodeEntry FindConfigLayerNode(ConfigLayerNodeEntry node, ConfigPageViewModel page)
        {
            ConfigLayerNodeEntry nodeEntry = null;

            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                if (node.ChildNodes[i].ConfigPageViewModel == page)
                {
                    nodeEntry = node.ChildNodes[i];
                    break;
                }
                else
                {
                    nodeEntry = FindConfigLayerNode(node.ChildNodes[i], page);
                    if (nodeEntry != null)
                    {
                        break;
                    }
                }
            }

            return nodeEntry;
        }

        /// <summary>
        /// Pre-order walk that appends into the supplied list and returns that list. It recurses
        /// into a child whether or not the child has a page; the example at ConfigPages shows the
        /// order.
        /// </summary>
        protected List<ConfigPageViewModel> GetConfigPagesFromTree(ConfigLayerNodeEntry node, List<ConfigPageViewModel> configPages)
        {

            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                if (node.ChildNodes[i].ConfigPageViewModel != null)
                {
                    configPages.Add(node.ChildNodes[i].ConfigPageViewModel);
                    if (node.ChildNodes[i].ChildNodes.Count > 0)
                    {
                        GetConfigPagesFromTree(node.ChildNodes[i], configPages);
                    }
                }
                else
                {
                    GetConfigPagesFromTree(node.ChildNodes[i], configPages);
                }
            }

            return configPages;
        }

        /// <summary>
        /// Appends all of a node's children before descending into any of them; the example at
        /// ConfigLayerNodes shows the resulting order.
        /// </summary>
        private List<ConfigLayerNodeEntry> GetLayerNodeEntrysFromTree(ConfigLayerNodeEntry node, List<ConfigLayerNodeEntry> configLayerNodes)
        {
            configLayerNodes.AddRange(node.ChildNodes);

            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                GetLayerNodeEntrysFromTree(node.ChildNodes[i], configLayerNodes);
            }

            return configLayerNodes;
        }


        /// <summary>
        /// Remove single ConfigPageViewModel from config layer
        /// </summary>
        /// <param name="page">config layer page</param>
        public void RemoveConfigPage(ConfigPageViewModel page)
        {
            // Searches the whole tree below the root by reference.
            RemoveConfigPage(ConfigPagesTreeRoot, page);
        }

        /// <summary>
        /// Remove single ConfigPageViewModel from config layer
        /// </summary>
        /// <param name="node">current sub tree root</param>
        /// <param name="page">config layer page</param>
        private void RemoveConfigPage(ConfigLayerNodeEntry node, ConfigPageViewModel page)
        {
            // At each level, the first direct child holding the page is removed and the scan of
            // that level ends. The subtrees of earlier children are searched first, and a removal
            // inside a subtree does not end the scan. The removed node's children leave the tree
            // with it. The page itself is neither hidden nor disposed here.
            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                if (node.ChildNodes[i].ConfigPageViewModel == page)
                {
                    node.ChildNodes.RemoveAt(i);
                    // done
                    return;
                }
                else
                {
                    RemoveConfigPage(node.ChildNodes[i], page);
                }
            }
        }

        /// <summary>
        /// Select config layer node containing specified config page view model
        /// </summary>
        /// <param name="configPage">config layer page</param>
        public void SelectConfigPage(ConfigPageViewModel configPage)
        {
            //loop through all ConfigLayerNodes
            var nodeList = ConfigLayerNodes;
            // The first pass deselects, hides and unsubscribes every other node. The second pass
            // selects and shows the matching node, subscribes to it and copies its caption. Hiding
            // before showing means PageShow runs with the other pages already hidden. Example:
            // with nodes A, B and C and configPage B, A and C get PageHide, then B gets PageShow
            // and its caption. Nodes without a page are only deselected.
            for (int i = 0; i < nodeList.Count; i++)
            {
                if (nodeList[i].ConfigPageViewModel != configPage)
                {
                    nodeList[i].IsSelected = false;
                    if (nodeList[i].ConfigPageViewModel != null)
                    {
                        nodeList[i].ConfigPageViewModel.PageHide();
                        nodeList[i].ConfigPageViewModel.PropertyChanged -= OnConfigPagePropertyChanged;
                    }
                }
            }

            for (int i = 0; i < nodeList.Count; i++)
            {
                if (nodeList[i].ConfigPageViewModel == configPage)
                {
                    nodeList[i].IsSelected = true;

                    if (nodeList[i].ConfigPageViewModel != null)
                    {
                        nodeList[i].ConfigPageViewModel.PageShow();
                        this.PageCaptionText = nodeList[i].ConfigPageViewModel.PageCaption;
                        nodeList[i].ConfigPageViewModel.PropertyChanged += OnConfigPagePropertyChanged;
                    }
                }
            }

            // configPage must not be null, since its scroll settings are read here. Scrolling
            // follows the selected page unless the layer-wide disable flag forces Disabled.
            IsResizeable = configPage.IsResizeable;

            if (this.IsVerticalScrollableDisabledForLayer)
            {
                IsVerticalScrollable = ScrollBarVisibility.Disabled;
            }
            else
            {
                IsVerticalScrollable = configPage.IsVerticalScrollable;
            }
        }
        /// <summary>
        /// Keeps PageCaptionText in step when a subscribed page renames itself. Other property
        /// names are ignored before any thread switch. Off the UI thread it re-invokes itself
        /// through DelegateUtils, then copies the caption of the first selected node.
        /// </summary>
        private void OnConfigPagePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!String.Equals("PageCaption", e.PropertyName))
            {
                return;
            }
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new System.ComponentModel.PropertyChangedEventHandler(this.OnConfigPagePropertyChanged), sender, e);
                return;
            }
            ConfigLayerNodeEntry selecteNode = ConfigLayerNodes.Find(entry => entry.IsSelected);
            if (selecteNode != null)
            {
                PageCaptionText = selecteNode.ConfigPageViewModel.PageCaption;
            }
        }
        #endregion

        #region private methods apply, cancel, save, ...

        #region Buttons Availability Methods

        /// <summary>
        /// Marshals to the UI thread, then clears all four flags and raises CanExecuteChanged on
        /// each command that exists, so the buttons grey out while a store runs. Apply and Save
        /// call this before BeginStoreConfiguration.
        /// </summary>
        protected virtual void DisableButtons()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(DisableButtons));
            }
            else
            {
                this.ButtonApplyCommandEnabled = false;
                this.ButtonSaveCommandEnabled = false;
                this.ButtonCancelCommandEnabled = false;

                this.ButtonExitCommandEnabled = false;

                if (ButtonApplyCommand != null)
                    ((RelayCommand)this.ButtonApplyCommand).FireCanExecuteChanged();
                if (ButtonSaveCommand != null)
                    ((RelayCommand)this.ButtonSaveCommand).FireCanExecuteChanged();
                if (ButtonCancelCommand != null)
                    ((RelayCommand)this.ButtonCancelCommand).FireCanExecuteChanged();

                if (ButtonExitCommand != null)
                    ((RelayCommand)this.ButtonExitCommand).FireCanExecuteChanged();
            }
        }

        /// <summary>
        /// Counterpart of DisableButtons, called from both store callbacks. It sets all four flags
        /// back to true and notifies each command that exists.
        /// </summary>
        protected virtual void EnableButtons()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(EnableButtons));
            }
            else
            {
                this.ButtonApplyCommandEnabled = true;
                this.ButtonSaveCommandEnabled = true;
                this.ButtonCancelCommandEnabled = true;
                this.ButtonExitCommandEnabled = true;

                if (ButtonApplyCommand != null)
                    ((RelayCommand)this.ButtonApplyCommand).FireCanExecuteChanged();
                if (ButtonSaveCommand != null)
                    ((RelayCommand)this.ButtonSaveCommand).FireCanExecuteChanged();
                if (ButtonCancelCommand != null)
                    ((RelayCommand)this.ButtonCancelCommand).FireCanExecuteChanged();
                if (ButtonExitCommand != null)
                    ((RelayCommand)this.ButtonExitCommand).FireCanExecuteChanged();
            }
        }

        /// <summary>
        /// Leaves only Cancel usable: Exit is turned off, and setting IsEditEnabled to false
        /// disables Apply and Save and locks the pages through OnIsEditEnabledChange.
        /// </summary>
        protected void EnableCancelButton()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(EnableCancelButton));
            }
            else
            {
                this.ButtonCancelCommandEnabled = true;
                this.ButtonExitCommandEnabled = false;

                //prevent editing
                this.IsEditEnabled = false;

                if (ButtonCancelCommand != null)
                    ((RelayCommand)this.ButtonCancelCommand).FireCanExecuteChanged();
            }
        }

        #endregion
        /// <summary>
        /// Ends the layer on the UI thread. It unsubscribes from authorization and license changes,
        /// hides each page, removes the layer from its owning ConfigLayersViewModel, raises Closed
        /// and finally disposes, which drops the entity event subscription and disposes the pages.
        /// It is reached from Cancel, from the Save paths, from deletion of the entity and from a
        /// lost view right.
        /// </summary>
        protected virtual void CloseLayer()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(CloseLayer));
            }
            else
            {
                InstallationManager.GetInstance().AuthorizationChanged -= InstallationChanged;
                // unregistering from licensing
                LicenseChangeNotification.GetInstance().LicenseChanged -= InstallationChanged;

                // Get all config pages
                foreach (var configPage in this.ConfigPages)
                {
                    configPage.PageHide();
                }

                if (ConfigLayersViewModel != null)
                {
                    ConfigLayersViewModel.RemoveConfigLayerViewModel(this);
                }

                RaiseClosed();

                // call dispose
                this.Dispose(true);
            }
        }

        /// <summary>
        /// Passes the entity, together with a tag built from GetName, to the OpenConfigLayer
        /// callback through DelegateUtils.
        /// </summary>
        protected void CallOpenConfigLayerDelegate(LightweightEntity entity)
        {
            DelegateUtils.CallDelegate("[" + GetName() + ".CallOpenConfigLayerDelegate]", OpenConfigLayer, entity);
        }

        /// <summary>
        /// Hook that the static OnLayerPropertyChanged callback calls with true. It is empty in the
        /// base class.
        /// </summary>
        protected virtual void OnDataModified(bool modified)
        {
        }

        /// <summary>
        /// Asks the user whether to continue when any page reported a reasonableness result. The
        /// question appears whenever the array is non-empty; it lists the non-empty messages, each
        /// followed by two line breaks, then the fixed description. showCancel adds a Cancel
        /// option. With no results, it answers Yes without asking.
        /// </summary>
        private VmsDialogResult CheckReasonable(bool showCancel)
        {
            Log.Debug("CheckReasonable", "CheckReasonable() called");
            var reasonableResults = this.DataReasonableResults;
            if (reasonableResults != null && reasonableResults.Length != 0)
            {
                String info = Resource1.ConfigLayer_DataNotReasonableMsg;
                String desc = "";
                for (int i = 0; i < reasonableResults.Length; i++)
                {
                    if (reasonableResults[i].Message != null && reasonableResults[i].Message != String.Empty)
                    {
                        desc += reasonableResults[i].Message + Environment.NewLine + Environment.NewLine;
                    }
                }
                desc += Resource1.ConfigLayer_DataNotReasonableDesc;
                return CallShowQuestionDelegate(info, desc, showCancel);
            }

            return VmsDialogResult.Yes;
        }

        /// <summary>
        /// Apply configuration for all config pages asynchronously
        /// </summary>
        /// <returns>ErrorCode.OK or ErrorCode.DataNotValid</returns>
        protected virtual ErrorCode Apply()
        {
            // Does nothing and returns OK unless the layer is both modified and editable. Invalid
            // data shows an info message and returns ConfigLayer_DataNotValid. Any answer other
            // than Yes to the reasonableness question stops without storing but still returns OK.
            // Otherwise the buttons are disabled, the wait cursor is set and the store starts. The
            // return value never reflects the store result, which Apply_Callback handles.
            Log.Debug("Apply", "Apply() called");
            if (IsModified && IsEditEnabled)
            {
                BeforeSave();

                var result = this.DataValidResult;
                if (!result.IsValid)
                {
                    String info = Resource1.ConfigLayer_DataInvalidMsg;
                    CallShowInfoDelegate(info, result.Message);
                    return ErrorCode.ConfigLayer_DataNotValid;
                }
                else if (CheckReasonable(false) != VmsDialogResult.Yes)
                {
                    return ErrorCode.OK;
                }

                DisableButtons();
                DelegateUtils.SetWaitCursor();

                //Start the asynchronous operation
                BeginStoreConfiguration(Apply_Callback);
            }

            return ErrorCode.OK;
        }

        /// <summary>
        /// Runs on the UI thread because EndStoreConfiguration invokes it through the Dispatcher.
        /// The buttons come back first, and the wait cursor is reset on both paths. A UserAbort
        /// error stays silent, and other errors are shown. On success, EntityUpdatedEvent is raised
        /// before any re-init.
        /// </summary>
        protected virtual void Apply_Callback(Error error)
        {
            // called from BeginStoreConfiguration async thread....
            String info = "[" + GetName() + ".apply_Callback]";
            Log.Debug(info, " " + error);
            EnableButtons();
            if (error != Error.OK)
            {
                DelegateUtils.ResetWaitCursor();

                // Cancel is not an error.
                if (error.Code != ErrorCode.UserAbort)
                {
                    CallShowErrorDelegate(error);
                }
            }
            else
            {
                Log.Debug(info, " else");
                EntityUpdated();
                DelegateUtils.ResetWaitCursor();

                // must reload entity from database - e.g signale repeater, repeater functions
                // configpages must not handle a complete reinit - because a complete reinit of a configpage leads to confusing behaviour
                if (ReInitOnApply)
                {
                    // Re-init reloads the heavyweight entity and rebuilds the page tree and the
                    // commands on this same instance. The flag is cleared only after Init returns,
                    // and Init's error result is not examined.
                    Init(LightweightEntity);
                    ReInitOnApply = false;
                }
            }
        }

        /// <summary>
        /// Save configuration for all config pages asynchronously
        /// </summary>
        /// <returns>ErrorCode.OK or ErrorCode.DataNotValid or ErrorCode.AsyncInProgress</returns>
        protected virtual IAsyncResult Save()
        {
            // Unlike Apply, Save ends by closing the layer. With nothing to save, because the
            // layer is unmodified or not editable, it closes at once and returns null. It returns
            // an IAsyncResult only when a store actually starts.
            if (IsModified && IsEditEnabled)
            {
                this.BeforeSave();

                var result = this.DataValidResult;
                if (!result.IsValid)
                {
                    String info = Resource1.ConfigLayer_DataInvalidMsg;
                    String desc = Resource1.ConfigLayer_OKDataInvalidDesc;
                    if (result.Message != null && result.Message.Length > 0)
                    {
                        desc = result.Message + Environment.NewLine + desc;
                    }
                    // For invalid data, the question is built from the invalid-data texts with the
                    // page's message prepended. A Yes answer closes the layer without storing, and
                    // any other answer keeps it open.
                    if (CallShowQuestionDelegate(info, desc, false) == VmsDialogResult.Yes)
                    {
                        CloseLayer();
                    }

                    return null;
                }

                // Three-way answer: Cancel keeps the layer open, No closes it without storing, and
                // Yes goes on to store.
                VmsDialogResult answ = CheckReasonable(true);
                if (answ == VmsDialogResult.Cancel)
                {
                    return null;
                }
                if (answ == VmsDialogResult.No)
                {
                    /* DataReasonable = false, BUT user has answered with NO, close the layer! */
                    CloseLayer();
                    return null;
                }

                DisableButtons();
                DelegateUtils.SetWaitCursor();

                //Start the asynchronous operation
                return BeginStoreConfiguration(Save_Callback);
            }
            else
            {
                CloseLayer();
            }
            return null;
        }

        /// <summary>
        /// Re-invokes itself on the Dispatcher when needed, then re-enables the buttons. On an
        /// error it resets the cursor and, unless the error is UserAbort, shows it while the layer
        /// stays open. On success it closes the layer, which also disposes it.
        /// </summary>
        protected virtual void Save_Callback(Error error)
        {
            //called from BeginStoreConfiguration async thread....
            String info = "[" + GetName() + ".ok_Callback]";
            Log.Debug(info, " " + error);

            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Error>(Save_Callback), error);
                return;
            }
            EnableButtons(); // A little bit redundant, but lets make sure!
            if (error != Error.OK)
            {
                DelegateUtils.ResetWaitCursor();
                // Cancel is not an error.
                if (error.Code != ErrorCode.UserAbort)
                {
                    CallShowErrorDelegate(error);
                }
            }
            else // No Error has occured. Close the ConfigLayer!
            {
                Log.Debug(info, " else");
                DelegateUtils.ResetWaitCursor();
                CloseLayer();
            }
        }

        /// <summary>
        /// Closing never stores and never asks, so any unsaved change is dropped.
        /// </summary>
        private void Cancel()
        {
            CloseLayer();
        }

        /// <summary>
        /// Runs on the UI thread. Item1 is true only when the user cancels the modified-data
        /// question, meaning the layer stays open. Yes hands over to Save and returns its
        /// IAsyncResult, which is null when Save did not start a store. No, or a layer that is
        /// unmodified or not editable, closes immediately and returns (false, null).
        /// </summary>
        public Tuple<bool, IAsyncResult> Exit()
        {
            if (!Dispatcher.CheckAccess())
            {
                return Dispatcher.Invoke(new Func<Tuple<bool, IAsyncResult>>(this.Exit));
            }

            if (IsModified && IsEditEnabled)
            {
                String info = Resource1.ConfigLayer_DataModifiedMsg;
                String desc = Resource1.ConfigLayer_DataModifiedDesc;
                VmsDialogResult answ = CallShowQuestionDelegate(info, desc, true);

                if (answ == VmsDialogResult.Cancel)
                {
                    return new Tuple<bool, IAsyncResult>(true, null);
                }
                if (answ == VmsDialogResult.Yes)
                {
                    var result = Save();
                    return new Tuple<bool, IAsyncResult>(false, result);
                }
            }

            Cancel();
            return new Tuple<bool, IAsyncResult>(false, null);
        }
        /// <summary>
        /// Raises EntityUpdatedEvent through DelegateUtils with the current Entity; Apply_Callback
        /// calls this after a successful store.
        /// </summary>
        protected void EntityUpdated()
        {
            DelegateUtils.CallDelegate("[" + GetName() + ".EntityUpdated]", EntityUpdatedEvent, Entity);
        }

        /// <summary>
        /// Plain null-checked invoke on the calling thread. CloseLayer calls it on the UI thread.
        /// </summary>
        protected void RaiseClosed()
        {
            if (Closed != null)
            {
                Closed(this);
            }
        }

        /// <summary>
        /// Shows err under the default error title with an empty description.
        /// </summary>
        public void CallShowErrorDelegate(Error err)
        {
            CallShowErrorDelegate(Resource1.Error_Default, err, "");
        }

        public void CallShowErrorDelegate(String msg, Error err, String desc)
        {
            DelegateUtils.CallDelegate("[" + GetName() + ".showError]", OnShowError, msg, err, desc);
        }

        public void CallShowInfoDelegate(String msg, String desc)
        {
            DelegateUtils.CallDelegate("[" + GetName() + ".showInfo]", OnShowInfo, msg, desc);
        }

        /// <summary>
        /// Casts the delegate's result to VmsDialogResult; callers compare it with Yes, No and
        /// Cancel.
        /// </summary>
        public VmsDialogResult CallShowQuestionDelegate(String msg, String desc, bool cancelOption)
        {
            return (VmsDialogResult)DelegateUtils.CallDelegateWithResult("[" + GetName() + ".showQuestion]", OnShowQuestion, msg, desc, cancelOption);
        }

        /// <summary>
        /// Uses an as-cast, so a result that is not an InputResult comes back as null.
        /// </summary>
        public InputResult CallGetInputDelegate(String msg1, String msg2, String def)
        {
            return DelegateUtils.CallDelegateWithResult("[" + GetName() + ".getInput]", OnGetInput, msg1, msg2, def) as InputResult;
        }

        #endregion

        /// <summary>
        /// for overridable stuff
        /// </summary>
        public virtual void LayerSelected()
        {}
        /// <summary>
        /// LayerSelected and LayerDeselected are empty hooks for derived layers to react when the
        /// layer gains or loses selection.
        /// </summary>
        public virtual void LayerDeselected()
        { }
    }
}
