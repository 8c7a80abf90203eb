/*
 * Builds the configuration layer for one entity. Init loads a heavyweight entity for a lightweight
 * one and creates a tree of config page nodes, which subclasses fill in CreateConfigPages. It then
 * takes every page through init, view model update, validation, entity update and storing. The
 * Apply, Save, Cancel and Exit commands run validity and reasonableness checks and ask questions
 * through host delegates. StoreConfiguration then runs on a background delegate call, and its
 * result is marshalled back to the dispatcher thread. Rights from GetRightTypes decide
 * IsEditEnabled and IsViewEnabled and are recomputed on authorization or license changes. Entity
 * events can close the layer or refresh its pages, and CloseLayer undoes Init's subscriptions and
 * disposes the pages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.ImageResources;
using JetBrains.Annotations;
using SolneDor.TextResources;

using System.Windows.Controls;

namespace SolneDor.Controls.ViewModels.Configuration
{
    /// <summary>
    /// Pages live only in the ConfigPagesTreeRoot tree. ConfigPages and ConfigLayerNodes rebuild a
    /// new list from that tree on every read, so each access walks the whole tree and never returns
    /// a cached list.
    /// </summary>
    public class ConfigLayerViewModel : IConfigLayerViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Prefix that GetName uses to build the method tags on log lines.
        /// </summary>
        private const string CLASS_NAME = "ConfigLayerViewModel";

        /// <summary>
        /// Holds a ScrollBarVisibility despite its name. SelectConfigPage copies it from the page
        /// being selected, and it starts as the enum's default value until then.
        /// </summary>
        private ScrollBarVisibility _isResizable;

        /// <summary>
        /// Stored value for IsVerticalScrollable; the getter can still report Disabled in its
        /// place.
        /// </summary>
        private ScrollBarVisibility _isVerticalScrollable = ScrollBarVisibility.Auto;

        /// <summary>
        /// Starts true so a layer is editable until UpdateRights has evaluated the rights.
        /// </summary>
        private bool _isEditEnabled = true;

        /// <summary>
        /// Starts true; UpdateRights overwrites it, and turning it false closes the layer.
        /// </summary>
        private bool _isViewEnabled = true;

        /// <summary>
        /// Used by every method that must run on the UI thread: if CheckAccess fails, the method
        /// re-invokes itself through Invoke and returns.
        /// </summary>
        protected readonly IDispatcherWrapper DispatcherWrapper;

        /// <summary>
        /// Stays null unless a caller assigns a checker; the RightCheck getter covers that case.
        /// </summary>
        private IRightsCheck _rightCheck;

        /// <summary>
        /// These four flags are what the command CanExecute predicates return. Changing a flag
        /// alone does not update bound buttons until FireCanExecuteChanged is called on the
        /// matching command.
        /// </summary>
        protected bool ButtonApplyCommandEnabled;

        protected bool ButtonSaveCommandEnabled;

        protected bool ButtonCancelCommandEnabled;

        protected bool ButtonExitCommandEnabled;

        /// <summary>
        /// Filled by Init from LoadHeavyweightEntity and read through both HeavyweightEntity and
        /// Entity.
        /// </summary>
        protected internal HeavyweightEntity HeavyweightEntityProperty;

        /// <summary>
        /// Init replaces this with the entity's localized name.
        /// </summary>
        private string _displayName = "Lorem Ipsum";

        /// <summary>
        /// Host-supplied UI callbacks; they are only invoked through the CallShow... and
        /// CallGetInput... wrappers near the end of the class, which go through DelegateUtils.
        /// </summary>
        public Action<string, Error, string> OnShowError;

        public Func<string, string, bool, VmsDialogResult> OnShowQuestion;

        public Func<string, string, string, InputResult> OnGetInput;

        public Action<string, string> OnShowInfo;

        /// <summary>
        /// When true, a successful Apply_Callback runs Init again for the same lightweight entity
        /// and then clears the flag.
        /// </summary>
        protected bool ReInitOnApply;

        private bool _isModified;

        private string _pageCaptionText;

        private UserControl _selectedConfigPage;

        private ImageIdentifier _displayImage;

        private LightweightEntity _lightweightEntity;

        public ScrollBarVisibility IsResizeable
        {
            get { return _isResizable; }
            set
            {
                // Equal values return early so bindings get no redundant PropertyChanged.
                if (value == _isResizable)
                {
                    return;
                }
                _isResizable = value;
                OnPropertyChanged(nameof(IsResizeable));
            }
        }

        /// <summary>
        /// Plain auto-property that raises no change notification. When true, the
        /// IsVerticalScrollable getter reports Disabled whatever is stored.
        /// </summary>
        public bool IsVerticalScrollableDisabledForLayer { get; set; }


        public ScrollBarVisibility IsVerticalScrollable
        {
            get
            {
                // The stored value is kept under the override. With Auto stored and the flag true,
                // the getter returns Disabled; once the flag is false again it returns Auto.
                return IsVerticalScrollableDisabledForLayer ? ScrollBarVisibility.Disabled : _isVerticalScrollable;
            }
            set
            {
                // Compares against the stored field, not the getter, so a value set while the
                // layer flag is true is still stored and notified.
                if (value == _isVerticalScrollable)
                {
                    return;
                }
                _isVerticalScrollable = value;
                OnPropertyChanged(nameof(IsVerticalScrollable));
            }
        }

        public bool IsEditEnabled
        {
            get { return _isEditEnabled; }
            set
            {
                if (value == _isEditEnabled) return;
                _isEditEnabled = value;
                OnPropertyChanged(nameof(IsEditEnabled));
                // Runs after the notification, so pages and command buttons follow the new edit
                // state only when the value actually changed.
                OnIsEditEnabledChange();
            }
        }

        /// <summary>
        /// Pushes the edit state to every node that has a page view model, skipping section nodes.
        /// It ties the Apply and Save flags to it and refreshes both commands. Cancel and Exit are
        /// left as they are. The commands are cast without a null check, so InitCommands must have
        /// run before IsEditEnabled changes.
        /// </summary>
        protected virtual void OnIsEditEnabledChange()
        {
            foreach (ConfigLayerNodeEntry configLayerNodeEntry in ConfigLayerNodes.Where((ConfigLayerNodeEntry node) => node.ConfigPageViewModel != null))
            {
                configLayerNodeEntry.ConfigPageViewModel.IsEditEnabled = IsEditEnabled;
            }
            ButtonApplyCommandEnabled = IsEditEnabled;
            ButtonSaveCommandEnabled = IsEditEnabled;
            ((RelayCommand)ButtonApplyCommand).FireCanExecuteChanged();
            ((RelayCommand)ButtonSaveCommand).FireCanExecuteChanged();
        }

        /// <summary>
        /// The setter has no equality guard. Every assignment of false calls Cancel, which closes
        /// the layer, so UpdateRights without a view right tears the layer down.
        /// </summary>
        protected bool IsViewEnabled
        {
            get { return _isViewEnabled; }
            set
            {
                _isViewEnabled = value;
                if (!IsViewEnabled)
                {
                    Cancel();
                }
            }
        }

        public IRightsCheck RightCheck
        {
            // With nothing assigned, each read creates a new DefaultRightsCheck, so a lookup is
            // never cached across calls.
            get { return _rightCheck ?? new DefaultRightsCheck(); }
            set { _rightCheck = value; }
        }

        /// <summary>
        /// All four commands are null until InitCommands runs in Init. Only the cancel command can
        /// be replaced from outside.
        /// </summary>
        public ICommand ButtonApplyCommand { get; private set; }
        public ICommand ButtonSaveCommand { get; private set; }
        public ICommand ButtonCancelCommand { get; set; }
        public ICommand ButtonExitCommand { get; private set; }

        /// <summary>
        /// Raised by RaiseClosed during CloseLayer, before Dispose runs.
        /// </summary>
        public event Action<IConfigLayerViewModel> Closed;

        /// <summary>
        /// Owning layer collection, which may be null. CloseLayer uses it to remove this layer, and
        /// UpdateOnEventWithSourceAsSelf uses it to refresh the caption.
        /// </summary>
        public ConfigLayersViewModel ConfigLayersViewModel { get; set; }

        /// <summary>
        /// Same field as Entity, but without the debug log when it is null.
        /// </summary>
        public HeavyweightEntity HeavyweightEntity
        {
            get { return HeavyweightEntityProperty; }
        }

        /// <summary>
        /// This event is raised if the entity was updated on BVI
        /// </summary>
        public event Action<HeavyweightEntity> EntityUpdatedEvent;

        /// <summary>
        /// Gets or sets value indicating if all of this layers siblings should be closed before openning another one 
        /// </summary>
        public virtual bool AllowMultipleConfigLayersBesidesMultiConfig { get { return true; } }

        public bool IsModified
        {
            get { return _isModified; }
            set
            {
                if (value == _isModified) return;
                _isModified = value;
                OnPropertyChanged(nameof(IsModified));
                // Runs after the notification; overrides can react to the new value, which is
                // already stored.
                IsModifiedChanged();
            }
        }

        /// <summary>
        /// Does nothing in this class.
        /// </summary>
        protected virtual void IsModifiedChanged()
        {
        }

        public string PageCaptionText
        {
            get { return _pageCaptionText; }
            set
            {
                if (value == _pageCaptionText) return;
                _pageCaptionText = value;
                OnPropertyChanged(nameof(PageCaptionText));
            }
        }

        /// <summary>
        /// Created by Init with Level 1 only after the heavyweight entity loaded. Before that it is
        /// null, and ConfigPages, ConfigLayerNodes and AddConfigPage would dereference null.
        /// </summary>
        public ConfigLayerNodeEntry ConfigPagesTreeRoot { get; protected set; }

        /// <summary>
        /// Only this setter changes it; SelectConfigPage works on tree nodes and leaves this
        /// property untouched.
        /// </summary>
        public virtual UserControl SelectedConfigPage
        {
            get { return _selectedConfigPage; }
            set
            {
                if (value == _selectedConfigPage)
                {
                    return;
                }
                _selectedConfigPage = value;
                OnPropertyChanged(nameof(SelectedConfigPage));
            }
        }

        public HeavyweightEntity Entity
        {
            get
            {
                // A null entity is only logged; callers still get null back.
                if (HeavyweightEntityProperty == null)
                {

                    Log.Debug(nameof(Entity), "Entity is null");
                }
                return HeavyweightEntityProperty;
            }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (value == _displayName) return;
                _displayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        public ImageIdentifier DisplayImage
        {
            get { return _displayImage; }
            set
            {
                if (value == _displayImage)
                {
                    return;
                }
                _displayImage = value;
                // With no argument, CallerMemberName fills in "DisplayImage" as the property name.
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Builds the log tag. An entity named Door gives "ConfigLayerViewModel&lt;Door&gt;", and
        /// no entity gives just "ConfigLayerViewModel". Reading Entity here logs a debug line when
        /// it is null.
        /// </summary>
        protected virtual string GetName()
        {
            return CLASS_NAME + (Entity == null ? "" : "<" + Entity.Name + ">");
        }

        /// <summary>
        /// Looked up again on every access from InstallationID. It is null when the installation is
        /// not found, and with no lightweight entity the lookup uses Guid.Empty.
        /// </summary>
        protected virtual IEntityAgent EntityAgent
        {
            get { return InstallationManager.GetInstance().GetInstallation(InstallationID)?.EntityAgent; }
        }

        /// <summary>
        /// Unlike the instance property there is no null-conditional, so an unknown installation ID
        /// dereferences null.
        /// </summary>
        protected static IEntityAgent GetEntityAgent(Guid installationID)
        {
            return InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent;
        }

        /// <summary>
        /// Resolved the same way as EntityAgent, per access and null when the installation is
        /// unknown.
        /// </summary>
        protected virtual IEventAgent EventAgent
        {
            get { return InstallationManager.GetInstance().GetInstallation(InstallationID)?.EventAgent; }
        }


        /// <summary>
        /// Returns a list of all ConfigPageViewModels in the MVVM component tree view. To distinguish the order of the entries, 
        /// LayerNodeEntries need to be used instead. Their tree structure also includes non-page sections.
        /// </summary>
        public List<IConfigPageViewModel> ConfigPages
        {
            // Seeds an empty list, so every read returns a new list in the tree's preorder.
            get { return GetConfigPagesFromTree(ConfigPagesTreeRoot, new List<IConfigPageViewModel>()); }
        }

        /// <summary>
        /// Returns a flat list of all ConfigLayerNodeEntries that can be used to uniquely identify config pages, not including
        /// section pages.
        /// </summary>
        protected List<ConfigLayerNodeEntry> ConfigLayerNodes
        {
            // Every descendant of the root is added, including nodes whose ConfigPageViewModel is
            // null, which is why callers filter on that property.
            get { return GetLayerNodeEntriesFromTree(ConfigPagesTreeRoot, new List<ConfigLayerNodeEntry>()); }
        }

        public LightweightEntity LightweightEntity
        {
            get
            {
                // A null entity is logged as a warning but still returned; Init sets the field
                // directly and bypasses this getter.
                if (_lightweightEntity == null)
                {
                    Log.Warn(nameof(LightweightEntity), "Entity is null");
                }
                return _lightweightEntity;
            }
            protected set
            {
                _lightweightEntity = value;
            }
        }

        public virtual Guid InstallationID
        {
            // Returns Guid.Empty when no lightweight entity is set, and EntityAgent and EventAgent
            // resolve through that value.
            get { return LightweightEntity?.InstallationID ?? Guid.Empty; }
        }

        public virtual long ID
        {
            // Returns -1 when no lightweight entity is set.
            get { return LightweightEntity?.ID ?? -1; }
        }

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ConfigLayerViewModel));

        public ConfigLayerViewModel(IDispatcherWrapper wrapper = null)
        {
            // Falls back to a DefaultDispatcherWrapper when the constructor gets none.
            DispatcherWrapper = wrapper ?? new DefaultDispatcherWrapper();
        }


        /// <summary>
        /// The order of steps matters: the entity must be set before anything resolves EntityAgent,
        /// commands must exist before rights change IsEditEnabled, and the tree must exist before
        /// pages are added. It returns the first page init error, or UnknownEntity if a page
        /// throws.
        /// </summary>
        public virtual Error Init(LightweightEntity entity)
        {
            // Set first because InstallationID, and so EntityAgent and EventAgent, are derived
            // from it.
            _lightweightEntity = entity;
            // Creates fresh command instances on every Init, including a rerun from ReInitOnApply.
            InitCommands();
            // A null entity argument throws here, since LocalizedName is read without a null
            // check.
            DisplayName = entity.LocalizedName;
            DisplayImage = new ImageIdentifier(entity.InstallationID, entity.MediaID, 16);

            // Load HeavyweightEntity
            var result = LoadHeavyweightEntity();
            // On a load failure Init returns before the tree root, event subscription and rights
            // exist; only the commands and display data are set.
            if (result.Result != Error.OK)
            {
                Log.Info(nameof(Init), $"Entity={entity}", "Could not load HeavyweightEntity: " + result.Result);
                return result.Result;
            }

            HeavyweightEntityProperty = result.ReturnValue;
            // A new root replaces any previous tree, so a second Init starts from an empty page
            // tree.
            ConfigPagesTreeRoot = new ConfigLayerNodeEntry(_lightweightEntity.LocalizedName)
            {
                Level = 1
            };


            // Subclasses add their pages here, normally through AddConfigPage or InsertConfigPage
            // under the root just created.
            CreateConfigPages();

            if (EventAgent != null)
            {
                // Removing before adding keeps a single subscription when Init runs again on the
                // same instance.
                EventAgent.HeavyweightEventReceived -= OnEntityEvent;
                EventAgent.HeavyweightEventReceived += OnEntityEvent;
            }

            Error ret = Error.OK;

            // After the first page reports a non-OK error, later pages are still initialised but
            // their result is discarded. With pages P1 OK, P2 failing with X and then P3, P3 is
            // still initialised and Init returns X at the end.
            foreach (var page in ConfigPages)
            {
                try
                {
                    if (ret == Error.OK)
                    {
                        // Only set while no error has occurred; pages added through
                        // InsertConfigPage already received this reference there.
                        page.ConfigLayerViewModel = this;
                        page.Init(EntityAgent, out ret);
                    }
                    else
                    {
                        page.Init(EntityAgent, out _);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(nameof(Init), "Exception occurred. " + ex.Message);
                    Log.Error(nameof(Init), ex.StackTrace);
                    // An exception from any page aborts Init at once, so rights, first-page
                    // selection and the authorization and license subscriptions are skipped.
                    return new Error(ErrorCode.UnknownEntity);
                }
            }
            try
            {
                // Passes true for ignoreModified; the time-range refresh in OnEntityEvent passes
                // false.
                UpdateViewModelsInPages(true);
            }
            catch (Exception ex)
            {
                Log.Error(nameof(Init), "Exception occured. " + ex.Message);
                Log.Error(nameof(Init), ex.StackTrace);
                return new Error(ErrorCode.UnknownEntity);
            }

            // Marks the first node in ConfigLayerNodes order, which may be a section node. Setting
            // IsSelected directly does not call PageShow or hook the caption listener the way
            // SelectConfigPage does.
            if (ConfigLayerNodes.Count != 0)
            {
                ConfigLayerNodes[0].IsSelected = true;
            }

            // Runs after all pages exist, so the resulting IsEditEnabled reaches every page
            // through OnIsEditEnabledChange.
            UpdateRights();
            // Both notifications end in InstallationChanged; CloseLayer removes these handlers
            // again.
            InstallationManager.GetInstance().AuthorizationChanged += InstallationChanged;
            LicenseChangeNotification.GetInstance().LicenseChanged += InstallationChanged;

            return ret;
        }

        /// <summary>
        /// Does nothing in this class and always reports OK.
        /// </summary>
        public virtual Error Init(List<LightweightEntity> entity)
        {
            return Error.OK;
        }

        public virtual void UpdateExpandedState(List<LightweightEntity> entities)
        {
        }

        /// <summary>
        /// Reads through EntityAgent without a null check, so the installation of the lightweight
        /// entity must be known.
        /// </summary>
        protected virtual MethodResult<HeavyweightEntity> LoadHeavyweightEntity()
        {
            return EntityAgent.GetHeavyweightEntitiesAsTree(_lightweightEntity.ID, null, 2);
        }

        /// <summary>
        /// Item1 is used as the apply right, Item2 as the setting right and Item3 as the view
        /// right. NoRight for all three means no restriction, so edit and view both stay enabled.
        /// </summary>
        protected virtual Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.NoRight, RightType.NoRight, RightType.NoRight);
        }

        /// <summary>
        /// A right counts as held when it is NoRight. Otherwise it must be a valid combination for
        /// EntityType.Camera and be held by the current user on the entity's installation and
        /// branch. Edit is assigned before view, and a false view result closes the layer.
        /// </summary>
        protected virtual void UpdateRights()
        {
            var rights = GetRightTypes();

            var hasViewRight = rights.Item3.Equals(RightType.NoRight) ||
                               (RightCheck.EntityRightCombinationValid(EntityType.Camera, rights.Item3) &&
                                RightCheck.CurrentUserHasRight(LightweightEntity.InstallationID, LightweightEntity.GetBranchID(), rights.Item3));
            IsEditEnabled = CalculateIsEditEnabled(rights);
            IsViewEnabled = hasViewRight;
        }

        /// <summary>
        /// Either right is enough. With Item1 NoRight, apply is true and editing is enabled even if
        /// the user lacks the Item2 right. A right other than NoRight reads LightweightEntity,
        /// which must then be set.
        /// </summary>
        protected virtual bool CalculateIsEditEnabled(Tuple<RightType, RightType, RightType> rights)
        {
            var apply = rights.Item1.Equals(RightType.NoRight) ||
                        (RightCheck.EntityRightCombinationValid(EntityType.Camera, rights.Item1) &&
                         RightCheck.CurrentUserHasRight(LightweightEntity.InstallationID, LightweightEntity.GetBranchID(), rights.Item1));

            var setting = rights.Item2.Equals(RightType.NoRight) ||
                          (RightCheck.EntityRightCombinationValid(EntityType.Camera, rights.Item2) &&
                           RightCheck.CurrentUserHasRight(LightweightEntity.InstallationID, LightweightEntity.GetBranchID(), rights.Item2));

            return apply || setting;
        }

        /// <summary>
        /// Compares the edit and view states before and after UpdateRights and reports only the
        /// transitions. For example, edit going from false to true sends a Grant for Item2. Item1
        /// is never reported, even though it can change the edit state.
        /// </summary>
        protected void InstallationChanged(Guid installationID)
        {
            if (!DispatcherWrapper.CheckAccess())
            {
                // Re-runs on the dispatcher thread because UpdateRights raises PropertyChanged and
                // may close the layer.
                DispatcherWrapper.Invoke(new Action<Guid>(InstallationChanged), installationID);
                return;
            }

            var editEnabled = IsEditEnabled;
            var viewEnabled = IsViewEnabled;

            UpdateRights();

            var editEnabledNew = IsEditEnabled;
            var viewEnabledNew = IsViewEnabled;
            var rights = GetRightTypes();

            if (!editEnabled && editEnabledNew)
            {
                RightsNotifier.ChangedRight(rights.Item2, RightsNotifierMode.Grant);
            }
            else if (editEnabled && !editEnabledNew)
            {
                RightsNotifier.ChangedRight(rights.Item2, RightsNotifierMode.Prohibit);
            }

            if (!viewEnabled && viewEnabledNew)
            {
                RightsNotifier.ChangedRight(rights.Item3, RightsNotifierMode.Grant);
            }
            else if (viewEnabled && !viewEnabledNew)
            {
                // When the view right is lost, UpdateRights has already closed the layer by the
                // time this notification is sent.
                RightsNotifier.ChangedRight(rights.Item3, RightsNotifierMode.Prohibit);
            }
        }

        /// <summary>
        /// Does nothing in this class. Init calls it right after creating the tree root, so
        /// overrides can add pages.
        /// </summary>
        protected virtual void CreateConfigPages()
        {
        }

        protected void InitCommands()
        {
            // Resets all four flags to enabled before the commands are rebuilt.
            ButtonApplyCommandEnabled = true;
            ButtonSaveCommandEnabled = true;
            ButtonCancelCommandEnabled = true;
            ButtonExitCommandEnabled = true;

            // Apply's ErrorCode result is discarded by the command; callers that need it must call
            // Apply directly.
            ButtonApplyCommand = new RelayCommand((param) => Apply(), (param) => IsButtonApplyCommandEnabled());
            ButtonSaveCommand = new RelayCommand((param) => Save(), (param) => IsButtonSaveCommandEnabled());
            ButtonCancelCommand = new RelayCommand((param) => Cancel(), (param) => IsButtonCancelCommandEnabled());
            ButtonExitCommand = new RelayCommand((param) => Exit(), (param) => IsButtonExitCommandEnabled());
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

        /// <summary>
        /// Logs the entity first, then, only when disposing, unsubscribes entity events and
        /// disposes every page. The configuration tree's CheckedChanged is called in both cases,
        /// and CloseLayer is the caller that passes true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(Entity != null)
            {
                string methodName = "[" + GetName() + ".Dispose]";
                Log.Debug(methodName, " Entity = " + Entity.ID + " / " + Entity.Name);
            }

            if (disposing)
            {
                // Resolved once into a local because EventAgent looks up the installation again on
                // every access.
                IEventAgent eventAgent = EventAgent;
                if (eventAgent != null)
                {
                    eventAgent.HeavyweightEventReceived -= OnEntityEvent;
                }
                ConfigPages.ForEach(p => p.Dispose());
            }
            ApplicationViewModel.ViewModel?.MainWindow?.ConfigurationTree?.CheckedChanged();
        }


        #region ASYNC stuff

        public System.Action<HeavyweightEntity> OpenConfigLayer { get; set; }

        /// <summary>
        /// The store delegate is passed as AsyncState so EndStoreConfiguration can call EndInvoke
        /// on the same delegate instance.
        /// </summary>
        private Func<Error> _storeConfigurationCallback;

        /// <summary>
        /// Callback that EndStoreConfiguration invokes with the store result.
        /// </summary>
        private Action<Error> _onStoreConfigurationCallback;


        /// <summary>
        /// Asynchronous method to call the StoreConfiguration method. It takes the 
        /// callback method as parameter and will call this method with the result
        /// when the StoreConfiguration method is finished.
        /// </summary>
        /// <param name="cb">callback method</param>
        /// <returns>the async call result. The iar.AsyncState holds the function delegate.</returns>
        public virtual IAsyncResult BeginStoreConfiguration(Action<Error> cb)
        {
            string methodName = "[" + GetName() + ".BeginStoreConfiguration]";
            Log.Debug(nameof(BeginStoreConfiguration), methodName);

            _onStoreConfigurationCallback = cb;

            Log.Debug(methodName, " Setting _storeConfiguration callback");
            _storeConfigurationCallback = StoreConfiguration;

            Log.Debug(methodName, " Returning");
            return _storeConfigurationCallback.BeginInvoke(EndStoreConfiguration, _storeConfigurationCallback);
        }

        /// <summary>
        /// Runs on the worker thread when the store finishes. EndInvoke returns the Error and
        /// rethrows any exception StoreConfiguration threw, and the result is then delivered to the
        /// stored callback on the dispatcher thread.
        /// </summary>
        private void EndStoreConfiguration(IAsyncResult iar)
        {
            string methodName = "[" + GetName() + ".EndStoreConfiguration]";
            Log.Debug(methodName, methodName);

            // Without the delegate in AsyncState, EndInvoke cannot be called, so the result is
            // dropped and no callback runs.
            if (!(iar.AsyncState is Func<Error> caller))
            {
                Log.Error(methodName, " Could not get function delegate, returning ...");
                return;
            }

            Log.Debug(methodName, " Before EndInvoke");

            var retVal = caller.EndInvoke(iar);

            Log.Debug(methodName, " " + retVal);

            if (_onStoreConfigurationCallback == null)
            {
                Log.Info(methodName, " No Callback");
                return;
            }

            if (!DispatcherWrapper.CheckAccess())
            {
                // Cast to Delegate so the dispatcher's Invoke takes the callback with retVal as
                // its argument.
                DispatcherWrapper.Invoke((Delegate)_onStoreConfigurationCallback, retVal);
            }
            else
            {
                _onStoreConfigurationCallback.Invoke(retVal);
            }


        }
        #endregion

        /// <summary>
        /// Lets each page prepare its data on the calling thread before Apply and Save run the
        /// validity checks.
        /// </summary>
        protected virtual void BeforeSave()
        {
            foreach (IConfigPageViewModel page in ConfigPages)
            {
                page.BeforeSave();
            }
        }

        /// <summary>
        /// Runs on the worker thread. UpdateEntity marshals to the UI thread to copy page values
        /// into the entity, and the entity is then sent to the agent. Only an OK result clears
        /// IsModified; on failure the layer stays modified.
        /// </summary>
        protected virtual Error StoreConfiguration()
        {
            UpdateEntity();
            var ret = SaveConfiguration();
            if (ret == Error.OK)
            {
                OnEntityStored();
            }
            return ret;
        }

        /// <summary>
        /// Re-invokes itself on the dispatcher thread so the IsModified change and its notification
        /// come from the UI thread.
        /// </summary>
        protected void OnEntityStored()
        {
            if (!DispatcherWrapper.CheckAccess())
            {
                DispatcherWrapper.Invoke(new Action(OnEntityStored));
            }
            else
            {
                IsModified = false;
            }
        }

        /// <summary>
        /// Sends the heavyweight entity to the agent, including the changes UpdateEntity has just
        /// copied in.
        /// </summary>
        protected virtual Error SaveConfiguration()
        {
            return EntityAgent.SetEntity(Entity);
        }

        public virtual DataValidResult TextFieldValid(string text, string fieldName)
        {
            // Null, empty and whitespace-only input are rejected. "  " fails and "a" passes.
            if (text == null || text.Trim().Equals(string.Empty))
            {
                return new DataValidResult(false, CommonStrings.GetInputEmptyMessage(fieldName));
            }

            return new DataValidResult(true);
        }

        /// <summary>
        /// Examples: "" gives the empty message and "abc" the not-a-number message. "70000" and
        /// "-1" give the invalid-port message, and "0" does too only when preventZero is set.
        /// int.TryParse accepts surrounding whitespace, so " 80" passes, while "  " fails the parse
        /// and gets the not-a-number message.
        /// </summary>
        public virtual DataValidResult PortValid(string text, string fieldName, bool preventZero = false)
        {
            if (string.IsNullOrEmpty(text))
            {
                return new DataValidResult(false, CommonStrings.GetInputEmptyMessage(fieldName));
            }

            if (!int.TryParse(text, out int port))
            {
                return new DataValidResult(false, CommonStrings.GetInputNotANumberMessage(fieldName, text));
            }

            if ((port < 0) || (port > 65535) || ((port == 0) && preventZero))
            {
                return new DataValidResult(false, CommonStrings.GetInputNoValidPortMessage(fieldName, text));
            }

            return new DataValidResult(true);
        }

        /// <summary>
        /// Whitespace-only names are rejected. A name equal to the current one under the current
        /// culture passes without asking the agent. Any other name is trimmed and checked for
        /// uniqueness within the entity's type, excluding the entity's own ID. Entity must be set.
        /// </summary>
        public virtual DataValidResult NameValid(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return new DataValidResult(false, Resource1.NameNotEmpty);
            }

            // The comparison uses the untrimmed input, so " Door" against "Door" still goes to the
            // uniqueness check, as the trimmed "Door".
            if (string.Equals(Entity.Name, name, StringComparison.CurrentCulture))
            {
                return new DataValidResult(true);
            }
            var error = EntityAgent.CheckNameIsUniqueForEntityType(name.Trim(), Entity.Type, Entity.ID);
            return new DataValidResult(error);
        }


        public DataValidResult DataValidResult
        {
            // Runs the full check on every read, including the side effect of selecting the first
            // page that fails.
            get { return CheckForValidData(); }
        }

        /// <summary>
        /// Pages are checked in ConfigPages order. The first invalid page is selected and its
        /// result returned, and later pages are not checked. With no pages the result is valid.
        /// </summary>
        public virtual DataValidResult CheckForValidData()
        {
            if (!DispatcherWrapper.CheckAccess())
            {
                // Re-runs on the dispatcher thread because selecting a page changes node selection
                // and page visibility.
                return (DataValidResult)DispatcherWrapper.Invoke(new Func<DataValidResult>(CheckForValidData));
            }
            foreach (IConfigPageViewModel page in ConfigPages)
            {
                var result = page.DataValid();
                if (result.IsValid) continue;

                SelectConfigPage(page);
                return result;
            }
            return new DataValidResult(true);
        }

        /// <summary>
        /// Concatenates the results of all pages in tree order. It never returns null here, and
        /// with no pages it returns an empty array.
        /// </summary>
        protected virtual DataValidResult[] CheckForDataReasonable()
        {
            List<DataValidResult> result = new List<DataValidResult>();
            foreach (IConfigPageViewModel page in ConfigPages)
            {
                result.AddRange(page.DataReasonable());
            }
            
            return result.ToArray();
        }

        public DataValidResult[] DataReasonableResults
        {
            // The fallback applies only when an override returns null.
            get { return CheckForDataReasonable() ?? new[] { new DataValidResult(true) }; }
        }

        /// <summary>
        /// Determines if config layer has time ranges that need to be updated bases on events
        /// </summary>
        public virtual bool HasTimeRanges { get; set; }

        /// <summary>
        /// Asks the agent for the lightweight entity on each call. An ID the agent does not know
        /// counts as no time range.
        /// </summary>
        protected virtual bool IsTimeRange(long id)
        {
            LightweightEntity lw = EntityAgent.GetLightweightEntity(id);
            bool isTimeRange = lw != null && lw.Type == EntityType.TimeRange;
            Log.Debug("[" + GetName() + ".isTimeRange]", " " + id + " " + isTimeRange);
            return isTimeRange;
        }

        /// <summary>
        /// Refreshes each page from the agent in ConfigPages order; ignoreModified is passed to
        /// each page unchanged.
        /// </summary>
        protected virtual void UpdateViewModelsInPages(bool ignoreModified)
        {
            foreach (IConfigPageViewModel page in ConfigPages)
            {
                page.UpdateViewModel(EntityAgent, ignoreModified);
            }
        }

        protected virtual void UpdateGUI()
        {
            foreach (IConfigPageViewModel page in ConfigPages)
            {
                page.UpdateGUI();
            }
        }

        /// <summary>
        /// Copies page values into the entity on the UI thread, re-invoking itself from worker
        /// threads such as StoreConfiguration. A page that throws is logged and skipped, and the
        /// remaining pages still run, so the caller never sees the failure.
        /// </summary>
        protected virtual void UpdateEntity()
        {
            string methodName = "[" + GetName() + ".updateEntity]";
            Log.Debug(methodName, methodName);


            if (!DispatcherWrapper.CheckAccess())
            {
                DispatcherWrapper.Invoke(new Action(UpdateEntity));
            }
            else
            {
                foreach (IConfigPageViewModel page in ConfigPages)
                {
                    try
                    {
                        page.UpdateEntity(EntityAgent);
                    }
                    catch (Exception e)
                    {
                        Log.Warn(methodName, " Page " + page.PageCaption + e);
                    }
                }
            }
        }

        public string ConfigModeType { get; set; }

        /// <summary>
        /// Does nothing in this class; OnEntityEvent calls it for every status-changed event.
        /// </summary>
        protected virtual void OnEntityStatusChangedEvent()
        {

        }

        /// <summary>
        /// The checks run in a fixed order, and the first three end the handling. A deletion of
        /// this entity closes the layer. A status change from any source goes to
        /// OnEntityStatusChangedEvent. Any other event from this entity renames captions. Otherwise
        /// the time-range refresh and the affected-entity update are checked, and both can run for
        /// one event.
        /// </summary>
        protected virtual void OnEntityEvent(HeavyweightEvent heavyweightEvent)
        {
            string methodName = "[" + GetName() + ".onEntityEvent]";

            // Checked on the calling thread before marshalling, so events that arrive before Init
            // or after a failed load are dropped.
            if (Entity == null)
            {
                Log.Warn(methodName, " Entity is null [" + PageCaptionText + "]");
                return;
            }

            if (!DispatcherWrapper.CheckAccess())
            {
                DispatcherWrapper.Invoke(new Action<HeavyweightEvent>(OnEntityEvent), heavyweightEvent);
            }
            else
            {
                // Close config layer if own entity was deleted
                if (heavyweightEvent.Type == EventType.EntityDeleted &&
                    heavyweightEvent.SourceID == Entity.ID)
                {
                    Log.Debug(methodName, " entity deleted");
                    CloseLayer();
                    return;
                }

                // Event if entity status changed
                if (heavyweightEvent.Type == EventType.EntityStatusChanged)
                {
                    if (Log.IsDebugEnabled())
                    {
                        Log.Debug(methodName, " entity status changed [ " + heavyweightEvent.SourceID + " ]");
                    }
                    OnEntityStatusChangedEvent();
                    return;
                }

                if (heavyweightEvent.SourceID == Entity.ID)
                {
                    UpdateOnEventWithSourceAsSelf();
                    return;
                }

                // && binds tighter than ||. The cast is only reached for EntityDeleted events, and
                // a deleted time range short-circuits before IsTimeRange queries the agent.
                if (HasTimeRanges &&
                    (heavyweightEvent.Type == EventType.EntityDeleted &&
                     ((EntityDeleted)heavyweightEvent).EntityType == EntityType.TimeRange ||
                     IsTimeRange(heavyweightEvent.SourceID)))
                {
                    Log.Debug(methodName, " init gui");
                    // The page refresh can mark pages modified, so the user's previous IsModified
                    // state is put back afterwards.
                    bool oldStatus = IsModified;
                    UpdateViewModelsInPages(false);
                    UpdateGUI();
                    IsModified = oldStatus;
                }

                // Independent of the time-range branch: an event can trigger both refreshes in
                // turn.
                if (Entity.IsAffectedBy(heavyweightEvent.SourceID))
                {
                    Log.Debug(methodName, " update gui");
                    UpdateEntity();
                    UpdateGUI();
                }
            }
        }

        /// <summary>
        /// Re-reads captions after an event about this layer's own entity. DisplayName comes from
        /// the LightweightEntity object already held, which is not reloaded here. Each page node is
        /// renamed to its page caption, the selected one also sets PageCaptionText, and the owning
        /// collection refreshes the layer caption.
        /// </summary>
        protected virtual void UpdateOnEventWithSourceAsSelf()
        {
            if ((LightweightEntity != null))
            {
                DisplayName = LightweightEntity.LocalizedName;
            }

            foreach (ConfigLayerNodeEntry configLayerNodeEntry in ConfigLayerNodes.Where(configLayerNodeEntry => configLayerNodeEntry.ConfigPageViewModel != null))
            {
                configLayerNodeEntry.Name = configLayerNodeEntry.ConfigPageViewModel.PageCaption;
                if (configLayerNodeEntry.IsSelected)
                {
                    PageCaptionText = configLayerNodeEntry.ConfigPageViewModel.PageCaption;
                }
            }

            if (ConfigLayersViewModel != null)
            {
                ConfigLayersViewModel.UpdateLayerCaptionText();
            }
        }

        /// <summary>
        /// Only the direct children of parent are checked for a page with the same PageCaption. On
        /// a match the existing node is returned and configPage is neither attached nor given this
        /// layer. A negative index appends through AddChild; any other index inserts straight into
        /// ChildNodes at that position.
        /// </summary>
        public ConfigLayerNodeEntry InsertConfigPage(ConfigLayerNodeEntry parent, int index, IConfigPageViewModel configPage)
        {
            foreach (var childNode in parent.ChildNodes)
            {
                if (childNode.ConfigPageViewModel != null &&
                    childNode.ConfigPageViewModel.PageCaption == configPage.PageCaption)
                {
                    return childNode;
                }
            }
            configPage.ConfigLayerViewModel = this;
            var treeViewEntry = new ConfigLayerNodeEntry(configPage, parent);
            if (index < 0)
            {
                parent.AddChild(treeViewEntry);
            }
            else
            {
                parent.ChildNodes.Insert(index, treeViewEntry);
            }
            return treeViewEntry;
        }

        public void AddConfigPage(IConfigPageViewModel configPage)
        {
            // Appends under the root, so Init must have created ConfigPagesTreeRoot first.
            InsertConfigPage(ConfigPagesTreeRoot, -1, configPage);
        }

        public void AddConfigPageAndSelect(IConfigPageViewModel configPage)
        {
            AddConfigPage(configPage);
            // Selection matches nodes by page reference, so the page must be the one now held in
            // the tree.
            SelectConfigPage(configPage);
        }

        /// <summary>
        /// Set the title for this page
        /// </summary>
        /// <param name="page">The page</param>
        /// <param name="title">the new title of this page</param>
        public void SetConfigPageTitle(ConfigPageViewModel page, string title)
        {
            // Matches by reference; a page not found in the tree leaves every title unchanged.
            ConfigLayerNodeEntry node = FindConfigLayerNode(ConfigPagesTreeRoot, page);
            if (node != null)
            {
                node.Name = title;
            }
        }

        /// <summary>
        /// Depth-first preorder search. Each child is compared, and then its subtree is searched,
        /// before the next sibling is tried. The node passed in is never compared itself, and null
        /// is returned when nothing matches.
        /// </summary>
        protected ConfigLayerNodeEntry FindConfigLayerNode(ConfigLayerNodeEntry node, ConfigPageViewModel page)
        {
            ConfigLayerNodeEntry returnVal = null;
            foreach (ConfigLayerNodeEntry childNode in node.ChildNodes)
            {
                if (childNode.ConfigPageViewModel == page)
                {
                    returnVal = childNode;
                    break;
                }

                returnVal = FindConfigLayerNode(childNode, page);
                if (returnVal != null)
                {
                    break;
                }
            }
            return returnVal;
        }


        /// <summary>
        /// Preorder walk that lists a page before its children and passes through section nodes
        /// without listing them. A root with Section S holding P1 and P2, followed by P3 holding
        /// P4, gives P1, P2, P3, P4.
        /// </summary>
        protected List<IConfigPageViewModel> GetConfigPagesFromTree(ConfigLayerNodeEntry node, List<IConfigPageViewModel> configPages)
        {
            // Iterate through child nodes
            foreach (ConfigLayerNodeEntry childNode in node.ChildNodes)
            {
                if (childNode.ConfigPageViewModel != null)
                {
                    configPages.Add(childNode.ConfigPageViewModel);

                    if (childNode.ChildNodes.Count > 0)
                    {
                        GetConfigPagesFromTree(childNode, configPages);
                    }
                }
                else
                {
                    // Section is not a config page: Dig in deeper
                    GetConfigPagesFromTree(childNode, configPages);
                }
            }

            return configPages;
        }

        /// <summary>
        /// Each node's children are added as a group before any of their subtrees. Root children A
        /// and B, with A1 under A and B1 under B, give A, B, A1, B1.
        /// </summary>
        private List<ConfigLayerNodeEntry> GetLayerNodeEntriesFromTree(ConfigLayerNodeEntry node, List<ConfigLayerNodeEntry> configLayerNodes)
        {
            configLayerNodes.AddRange(node.ChildNodes);

            foreach (var childNode in node.ChildNodes)
            {
                GetLayerNodeEntriesFromTree(childNode, configLayerNodes);
            }

            return configLayerNodes;
        }

        public void RemoveConfigPage(IConfigPageViewModel page)
        {
            RemoveConfigPage(ConfigPagesTreeRoot, page);
        }

        /// <summary>
        /// Removes the child node holding the page by reference, together with that node's subtree.
        /// The page is neither hidden nor disposed. A recursive call does not end the loop at this
        /// level, so later siblings are still scanned.
        /// </summary>
        private void RemoveConfigPage(ConfigLayerNodeEntry node, IConfigPageViewModel page)
        {
            for (var i = 0; i < node.ChildNodes.Count; i++)
            {
                if (node.ChildNodes[i].ConfigPageViewModel == page)
                {
                    node.ChildNodes.RemoveAt(i);
                    return;
                }

                RemoveConfigPage(node.ChildNodes[i], page);
            }
        }

        /// <summary>
        /// Deselects every node not holding configPage, hides those pages and unhooks their caption
        /// listener. It then selects the matching nodes, shows the page, takes its caption and
        /// hooks the listener. Finally the layer copies the page's resize and scroll settings,
        /// unless vertical scrolling is disabled for the layer.
        /// </summary>
        public void SelectConfigPage(IConfigPageViewModel configPage)
        {
            List<ConfigLayerNodeEntry> configLayerNodeEntrys = ConfigLayerNodes;

            // Section nodes also fall in this set, because their null page never equals a real
            // configPage; they are only deselected.
            foreach (ConfigLayerNodeEntry configLayerNodeEntry in configLayerNodeEntrys.Where(entry => entry.ConfigPageViewModel != configPage))
            {
                configLayerNodeEntry.IsSelected = false;
                if (configLayerNodeEntry.ConfigPageViewModel == null) continue;

                configLayerNodeEntry.ConfigPageViewModel.PageHide();
                configLayerNodeEntry.ConfigPageViewModel.PropertyChanged -= OnConfigPagePropertyChanged;
            }

            foreach (ConfigLayerNodeEntry configLayerNodeEntry in configLayerNodeEntrys)
            {
                if (configLayerNodeEntry.ConfigPageViewModel != configPage)
                {
                    continue;
                }

                configLayerNodeEntry.IsSelected = true;
                if (configLayerNodeEntry.ConfigPageViewModel == null) continue;

                configLayerNodeEntry.ConfigPageViewModel.PageShow();
                PageCaptionText = configLayerNodeEntry.ConfigPageViewModel.PageCaption;
                configLayerNodeEntry.ConfigPageViewModel.PropertyChanged += OnConfigPagePropertyChanged;
            }

            IsResizeable = configPage.IsResizeable;
            IsVerticalScrollable = (IsVerticalScrollableDisabledForLayer) ? ScrollBarVisibility.Disabled : configPage.IsVerticalScrollable;
        }

        /// <summary>
        /// Only PageCaption changes matter. The caption of the node currently selected is copied
        /// into PageCaptionText on the UI thread, marshalled through DelegateUtils rather than
        /// DispatcherWrapper.
        /// </summary>
        private void OnConfigPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!string.Equals(nameof(ConfigPageViewModel.PageCaption), e.PropertyName))
            {
                return;
            }
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new PropertyChangedEventHandler(OnConfigPagePropertyChanged), sender, e);
            }
            else
            {
                var selectedNode = ConfigLayerNodes.Find(entry => entry.IsSelected);
                if (selectedNode != null)
                {
                    PageCaptionText = selectedNode.ConfigPageViewModel.PageCaption;
                }
            }
        }

        /// <summary>
        /// Turns off all four commands on the UI thread while a store is running. The null checks
        /// allow calls before InitCommands has created the commands.
        /// </summary>
        protected virtual void DisableButtons()
        {
            if (!DispatcherWrapper.CheckAccess())
            {
                DispatcherWrapper.Invoke(new Action(DisableButtons));
                return;
            }
            ButtonApplyCommandEnabled = false;
            ButtonSaveCommandEnabled = false;
            ButtonCancelCommandEnabled = false;
            ButtonExitCommandEnabled = false;

            if (ButtonApplyCommand != null) ((RelayCommand)ButtonApplyCommand).FireCanExecuteChanged();
            if (ButtonSaveCommand != null) ((RelayCommand)ButtonSaveCommand).FireCanExecuteChanged();
            if (ButtonCancelCommand != null) ((RelayCommand)ButtonCancelCommand).FireCanExecuteChanged();
            if (ButtonExitCommand != null) ((RelayCommand)ButtonExitCommand).FireCanExecuteChanged();
        }

        /// <summary>
        /// Turns all four commands back on, regardless of the current edit rights.
        /// </summary>
        protected virtual void EnableButtons()
        {
            if (!DispatcherWrapper.CheckAccess())
            {
                DispatcherWrapper.Invoke(new Action(EnableButtons));
                return;
            }
            ButtonApplyCommandEnabled = true;
            ButtonSaveCommandEnabled = true;
            ButtonCancelCommandEnabled = true;
            ButtonExitCommandEnabled = true;

            if (ButtonApplyCommand != null) ((RelayCommand)ButtonApplyCommand).FireCanExecuteChanged();
            if (ButtonSaveCommand != null) ((RelayCommand)ButtonSaveCommand).FireCanExecuteChanged();
            if (ButtonCancelCommand != null) ((RelayCommand)ButtonCancelCommand).FireCanExecuteChanged();
            if (ButtonExitCommand != null) ((RelayCommand)ButtonExitCommand).FireCanExecuteChanged();
        }

        /// <summary>
        /// Make sure the cancel button is enabled 
        /// </summary>
        protected void EnableCancelButton()
        {
            // Marshals to the UI thread because IsEditEnabled raises PropertyChanged and updates
            // pages.
            if (!DispatcherWrapper.CheckAccess())
            {
                DispatcherWrapper.Invoke(new Action(EnableCancelButton));
                return;
            }
            ButtonCancelCommandEnabled = true;
            // Let the OK button be disabled because we haven't make any changes thus far
            ButtonExitCommandEnabled = false;
            // When the value changes, OnIsEditEnabledChange also disables Apply and Save and
            // pushes read-only to the pages. If it was already false, nothing else happens.
            IsEditEnabled = false;

            if (ButtonCancelCommand != null) ((RelayCommand)ButtonCancelCommand).FireCanExecuteChanged();
        }

        /// <summary>
        /// Runs on the UI thread and undoes what Init set up. It unsubscribes the rights handlers
        /// and hides the pages. The layer is then removed from its owner, and Closed is raised
        /// while the pages are still alive. Dispose(true) runs last and releases entity events and
        /// the pages.
        /// </summary>
        protected virtual void CloseLayer()
        {
            if (!DispatcherWrapper.CheckAccess())
            {
                DispatcherWrapper.Invoke(new Action(CloseLayer));
            }
            else
            {
                InstallationManager.GetInstance().AuthorizationChanged -= InstallationChanged;
                LicenseChangeNotification.GetInstance().LicenseChanged -= InstallationChanged;
                foreach (IConfigPageViewModel page in ConfigPages)
                {
                    page.PageHide();
                }

                if (ConfigLayersViewModel != null)
                {
                    ConfigLayersViewModel.RemoveConfigLayerViewModel(this);
                }

                RaiseClosed();
                Dispose(true);
            }
        }

        /// <summary>
        /// Does nothing in this class.
        /// </summary>
        protected virtual void OnDataModified(bool modified)
        { }

        /// <summary>
        /// Returns Yes without asking when there are no reasonableness results. IsValid is not
        /// consulted, so any non-empty array leads to a question.
        /// </summary>
        private VmsDialogResult CheckReasonable(bool showCancel)
        {
            Log.Debug(nameof(CheckReasonable), "CheckReasonable() called");

            DataValidResult[] result = DataReasonableResults;
            if ((result != null) && (result.Length > 0))
            {
                string message;
                string description;

                // The runtime array type must equal DataValidResultExtended[]. The base
                // CheckForDataReasonable returns List.ToArray of DataValidResult, so only an
                // override can reach this branch. The first entry with a message shows its own
                // title and message.
                if (result.GetType() == typeof(DataValidResultExtended[]))
                {

                    foreach (DataValidResultExtended entry in result)
                    {
                        if (!string.IsNullOrEmpty(entry.Message))
                        {
                            return CallShowQuestionDelegate(entry.Title, entry.Message, showCancel);
                        }

                    }
                }
                message = Resource1.ConfigLayer_DataNotReasonableMsg;
                description = "";
                // Joins all non-empty messages, each followed by two line breaks, before the
                // shared description. Messages "A" and "B" give "A", two breaks, "B", two breaks,
                // then the description. With no messages only the description is shown.
                foreach (DataValidResult entry in result)
                {
                    if (!string.IsNullOrEmpty(entry.Message))
                    {
                        description += entry.Message + Environment.NewLine + Environment.NewLine;
                    }
                }
                description += Resource1.ConfigLayer_DataNotReasonableDesc;
                return CallShowQuestionDelegate(message, description, showCancel);
            }
            return VmsDialogResult.Yes;
        }

        /// <summary>
        /// Acts only when the layer is modified and editable, and otherwise does nothing. Validity
        /// is checked first and reasonableness second. The store then starts asynchronously, so the
        /// return value never reflects the store result.
        /// </summary>
        protected virtual ErrorCode Apply()
        {
            Log.Debug(nameof(Apply), "Apply() called");

            if (IsModified && IsEditEnabled)
            {
                BeforeSave();
                var result = DataValidResult;
                if (!result.IsValid)
                {
                    var message = Resource1.ConfigLayer_DataInvalidMsg;
                    CallShowInfoDelegate(message, result.Message);
                    // The failing page has already been selected by CheckForValidData, so the user
                    // lands on it.
                    return ErrorCode.ConfigPageError;
                }
                var reasonable = CheckReasonable(false);
                if (reasonable != VmsDialogResult.Yes)
                {
                    // Declining the reasonableness question leaves everything as it was and still
                    // reports OK.
                    return ErrorCode.OK;
                }

                DisableButtons();
                DelegateUtils.SetWaitCursor();
                BeginStoreConfiguration(Apply_Callback);
            }

            return ErrorCode.OK;
        }

        /// <summary>
        /// Receives the store result through EndStoreConfiguration. All buttons come back on in
        /// both cases. ConfigPageChanged errors are not shown to the user. On success,
        /// EntityUpdatedEvent is raised, and Init runs again when ReInitOnApply is set.
        /// </summary>
        protected virtual void Apply_Callback(Error error)
        {
            string methodName = "[" + GetName() + ".apply_Callback]";
            Log.Debug(methodName, " " + error);
            EnableButtons();

            if (error != Error.OK)
            {
                DelegateUtils.ResetWaitCursor();
                if (error.Code != ErrorCode.ConfigPageChanged)
                {
                    CallShowErrorDelegate(error);
                }
            }
            else
            {
                Log.Debug(methodName, " else");
                EntityUpdated();
                DelegateUtils.ResetWaitCursor();
                if (ReInitOnApply)
                {
                    Init(LightweightEntity);
                    // Cleared after Init so the rerun happens once per request. Init itself
                    // rebuilds the tree and commands.
                    ReInitOnApply = false;
                }
            }
        }

        /// <summary>
        /// Returns the pending store result, or null when nothing was stored. An unmodified or
        /// read-only layer closes at once. For invalid data, a Yes answer closes and discards the
        /// edits; any other answer keeps the layer open. The reasonableness answer decides between
        /// staying open (Cancel), closing without storing (No) and storing (Yes).
        /// </summary>
        protected virtual IAsyncResult Save()
        {
            if (IsModified && IsEditEnabled)
            {
                BeforeSave();

                var result = DataValidResult;
                if (!result.IsValid)
                {
                    var message = Resource1.ConfigLayer_DataInvalidMsg;
                    var description = Resource1.ConfigLayer_OKDataInvalidDesc;
                    if (!string.IsNullOrEmpty(result.Message))
                    {
                        description = result.Message + Environment.NewLine + description;
                    }
                    if (CallShowQuestionDelegate(message, description, false) == VmsDialogResult.Yes)
                    {
                        CloseLayer();
                    }
                    return null;
                }

                VmsDialogResult resultReasonable = CheckReasonable(true);
                if (resultReasonable == VmsDialogResult.Cancel)
                {
                    return null;
                }
                if (resultReasonable == VmsDialogResult.No)
                {
                    CloseLayer();
                    return null;
                }

                DisableButtons();
                DelegateUtils.SetWaitCursor();
                return BeginStoreConfiguration(Save_Callback);
            }

            CloseLayer();
            return null;
        }

        /// <summary>
        /// Marshals itself to the UI thread. On success the layer closes. On an error the buttons
        /// come back on and the layer stays open, and ConfigPageChanged errors are not shown to the
        /// user.
        /// </summary>
        protected virtual void Save_Callback(Error error)
        {
            string methodName = "[" + GetName() + ".ok_Callback]";
            Log.Debug(methodName, " " + error);

            if (!DispatcherWrapper.CheckAccess())
            {
                DispatcherWrapper.Invoke(new Action<Error>(Save_Callback), error);
            }
            else
            {
                EnableButtons();

                if (error != Error.OK)
                {
                    DelegateUtils.ResetWaitCursor();
                    if (error.Code != ErrorCode.ConfigPageChanged)
                    {
                        CallShowErrorDelegate(error);
                    }
                }
                else
                {
                    Log.Debug(methodName, " else");

                    DelegateUtils.ResetWaitCursor();
                    CloseLayer();
                }
            }
        }

        /// <summary>
        /// Closes without any question, discarding unsaved changes.
        /// </summary>
        private void Cancel()
        {
            CloseLayer();
        }

        /// <summary>
        /// Item1 is true only when the user answers Cancel, and the layer then stays open. A Yes
        /// answer hands over to Save and returns its store result. A No answer, or no changes,
        /// falls through to Cancel and closes.
        /// </summary>
        public Tuple<bool, IAsyncResult> Exit()
        {
            if (!DispatcherWrapper.CheckAccess())
            {
                return
                    (Tuple<bool, IAsyncResult>)DispatcherWrapper.Invoke(new Func<Tuple<bool, IAsyncResult>>(Exit));
            }
            if (IsModified && IsEditEnabled)
            {
                var message = Resource1.ConfigLayer_DataModifiedMsg;
                var description = Resource1.ConfigLayer_DataModifiedDesc;
                var result = CallShowQuestionDelegate(message, description, true);
                if (result == VmsDialogResult.Cancel)
                {
                    return new Tuple<bool, IAsyncResult>(true, null);
                }
                if (result == VmsDialogResult.Yes)
                {
                    var storeResult = Save();
                    return new Tuple<bool, IAsyncResult>(false, storeResult);
                }
            }
            Cancel();
            return new Tuple<bool, IAsyncResult>(false, null);
        }

        protected void EntityUpdated()
        {
            // Raises EntityUpdatedEvent with the current heavyweight entity through DelegateUtils,
            // tagged with this layer's name.
            DelegateUtils.CallDelegate("[" + GetName() + ".EntityUpdated]", EntityUpdatedEvent, Entity);
        }

        protected void RaiseClosed()
        {
            // Listeners receive this layer as the argument.
            Closed?.Invoke(this);
        }

        public void CallShowErrorDelegate(Error err)
        {
            // Shows the error under the default error title with an empty description.
            CallShowErrorDelegate(Resource1.Error_Default, err, string.Empty);
        }

        public void CallShowErrorDelegate(string msg, Error err, string desc)
        {
            DelegateUtils.CallDelegate("[" + GetName() + ".showError]", OnShowError, msg, err, desc);
        }

        public void CallShowInfoDelegate(string msg, string desc)
        {
            DelegateUtils.CallDelegate("[" + GetName() + ".showInfo]", OnShowInfo, msg, desc);
        }

        public VmsDialogResult CallShowQuestionDelegate(string msg, string desc, bool cancelOption)
        {
            // Casts the delegate's result to VmsDialogResult for the Yes, No and Cancel branches
            // in Apply, Save and Exit.
            return (VmsDialogResult)DelegateUtils.CallDelegateWithResult("[" + GetName() + ".showQuestion]", OnShowQuestion, msg, desc, cancelOption);
        }

        public InputResult CallGetInputDelegate(string msg1, string msg2, string def)
        {
            // The as cast yields null whenever the call does not return an InputResult.
            return DelegateUtils.CallDelegateWithResult("[" + GetName() + ".getInput]", OnGetInput, msg1, msg2, def) as InputResult;
        }

        /// <summary>
        /// Does nothing in this class.
        /// </summary>
        public virtual void LayerSelected()
        {
        }

        /// <summary>
        /// Does nothing in this class.
        /// </summary>
        public virtual void LayerDeselected()
        {
        }

        /// <summary>
        /// Event, der bei PropertyChange geworfen wird
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">propertyName.</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Raises the event only when there are subscribers.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
