/*
 * Backs the general page of an analytics server module, which edits its name and failover server,
 * shows where its service is registered, and offers deletion. Init fills the failover list from
 * same-type entities in the branch, while UpdateViewModel loads the name and starts a background
 * service lookup. LocateServiceCallback moves the lookup result onto the dispatcher thread and
 * shows host:port, or a not-registered text that also enables deletion. When the found host
 * differs from the stored LastIP, the callback writes the entity back at once through UpdateEntity
 * and SetEntity.
 */
namespace SolneDor.ConfigurationUI
{
    using Base;
    using BusinessLogic;
    using BusinessLogic.HeavyweightEntities;
    using DataAccess;
    using SolneDor.Controls;
    using SolneDor.Controls.ViewModels.Configuration;
    using SolneDor.TextResources;
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    public class AnalyticsServerModuleConfigPageViewModel : ConfigPageViewModel
    {
        /// <summary>
        /// Only Name notifies OnPagePropertyChanged; IpAndPort is display text filled by the lookup
        /// callback.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(AnalyticsServerModuleConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public static readonly DependencyProperty IpAndPortProperty = DependencyProperty.Register("IpAndPort", typeof(string), typeof(AnalyticsServerModuleConfigPageViewModel));
        /// <summary>
        /// Stays false until a lookup finds no service; only then does the callback enable
        /// deletion.
        /// </summary>
        public static readonly DependencyProperty IsDeleteButtonEnabledProperty = DependencyProperty.Register("IsDeleteButtonEnabled", typeof(bool), typeof(AnalyticsServerModuleConfigPageViewModel), new PropertyMetadata(false));
        /// <summary>
        /// Defaults to true, but InitFailover overwrites it from the license.
        /// </summary>
        public static readonly DependencyProperty FailoverAvailableProperty = DependencyProperty.Register("FailoverAvailable", typeof(bool), typeof(AnalyticsServerModuleConfigPageViewModel), new UIPropertyMetadata(true));

        /// <summary>
        /// Host from the last successful lookup; empty until one succeeds.
        /// </summary>
        protected string LastIP = "";

        #region Getter/Setter

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public string IpAndPort
        {
            get { return (string)GetValue(IpAndPortProperty); }
            set { SetValue(IpAndPortProperty, value); }
        }

        public bool IsDeleteButtonEnabled
        {
            get { return (bool)GetValue(IsDeleteButtonEnabledProperty); }
            set { SetValue(IsDeleteButtonEnabledProperty, value); }
        }
		
        public bool FailoverAvailable
        {
            get { return (bool)GetValue(FailoverAvailableProperty); }
            set { SetValue(FailoverAvailableProperty, value); }
        }
        #endregion

        #region DisplayProperties
        /// <summary>
        /// Failover candidates; index 0 is a placeholder with ID -1 meaning no failover server.
        /// </summary>
        public GenericListViewModel<LightweightEntity> AvailableFailoverREs { get; }

        #endregion

        #region Commands
        private ICommand _removeModuleCommand;

        public ICommand RemoveModuleCommand
        {
            get { return _removeModuleCommand; }
            private set
            {
                if (Equals(_removeModuleCommand, value))
                {
                    return;
                }

                _removeModuleCommand = value;

                RaisePropertyChanged(nameof(RemoveModuleCommand));
            }
        }



        #endregion

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            LayerHeavyweightEntity.Name = Name.Trim();
            // A stored LastIP is only overwritten once a host is known; the length test skips the
            // empty initial value.
            if (LastIP.Length > 1)
            {
                RuntimeAnalyticsServerModule.LastIP = LastIP;
            }
            // Choosing the placeholder stores -1 as FailoverID.
            RuntimeAnalyticsServerModule.FailoverID = AvailableFailoverREs.SelectedItem.ID;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            IgnoreModified = true;
            Name = LayerHeavyweightEntity.Name;
            // Deletion is disabled until the lookup result arrives.
            UpdateDeleteButtonEnabled(false);
            var task = new Task<LocateServiceResult>(LocateService);
            // The continuation is attached before Start, so the callback always follows
            // LocateService; it may run off the UI thread, which the callback handles.
            task.ContinueWith((t) => LocateServiceCallback(t.Result));
            task.Start();
            // The failover selection is restored right away, without waiting for the lookup.
            UpdateCurrentFailoverDevice();
            IgnoreModified = false;
        }

        public override DataValidResult DataValid()
        {
            var examineNameValid = NameValid(Name);
            if (!examineNameValid.IsValid)
            {
                // A failed name check with a null or empty message falls back to the default
                // not-unique text formatted with Name.
                var emptyObject = examineNameValid.Message == null || examineNameValid.Message.Equals(string.Empty);
                var errorMessage = string.Format(Resource1.AddEntityNameNotUniqueDefault, Name);
                var message = emptyObject ? errorMessage : examineNameValid.Message;
                return new DataValidResult(false, message);
            }
            // Base validation runs only once the name is valid.
            return base.DataValid();
        }

        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            IgnoreModified = true;
            InitCommands();
            // Init does not call a base Init; the failover list is filled from the layer entity's
            // own type.
            InitFailover(LayerHeavyweightEntity.Type);
            IgnoreModified = false;
            error = Error.OK;
            return Task.CompletedTask;
        }

        #region Process-Functions

        protected IEntityAgent EntAgent
        {
            get { return InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent; }
        }

        protected RuntimeAnalyticsServer RuntimeAnalyticsServerModule
        {
            get
            {
                // Yields null when the layer entity is not a RuntimeAnalyticsServer.
                return this.LayerHeavyweightEntity as RuntimeAnalyticsServer;
            }
        }

        protected LocateServiceResult LocateService()
        {
            var result = EntAgent.LocateService(LayerLightweightEntity.ID);
            if (result.Result == Error.OK)
            {
                return result.ReturnValue;
            }
            // Any non-OK lookup gives null, which the callback shows as not registered.
            return null;
        }

        protected void LocateServiceCallback(LocateServiceResult result)
        {
            //call from the main thread
            if (!Dispatcher.CheckAccess())
            {
                // Re-runs itself synchronously on the dispatcher thread and returns.
                Dispatcher.Invoke(new Action<LocateServiceResult>(LocateServiceCallback), result);
                return;
            }

            //update view
            if (result != null)
            {
                IpAndPort = result.ServiceHost + ":" + result.ServicePort;

                LastIP = result.ServiceHost;
                // UpdateEntity also copies the current Name and failover selection, so SetEntity
                // saves those along with the new host.
                if (!LastIP.Equals(RuntimeAnalyticsServerModule.LastIP))
                {
                    this.UpdateEntity(null);
                    EntAgent.SetEntity(this.LayerHeavyweightEntity);
                }
                return;
            }

            //default
            UpdateDeleteButtonEnabled(true);
            IpAndPort = Resource1.RE_NotRegistered;
        }

        protected void InitCommands()
        {
            RemoveModuleCommand = new RelayCommand(param =>
            {
                RemoveModuleHandler();
            });
        }

        protected void UpdateCurrentFailoverDevice()
        {
            // A FailoverID of -1 selects the placeholder.
            LightweightEntity failoverDevice = AvailableFailoverREs.Elements.Find((entity) => entity.ID == RuntimeAnalyticsServerModule.FailoverID);
            AvailableFailoverREs.SelectedItem = failoverDevice;
        }

        protected void RemoveModuleHandler()
        {
            // Deletion happens only on Yes; a failed delete shows its error code.
            if (VmsDialogs.ShowQuestion(String.Format(Resource1.RE_DeleteMessage, LayerLightweightEntity.Name), Resource1.RE_DeleteDescription) == VmsDialogResult.Yes)
            {
                var result = EntAgent.DeleteEntity(LayerLightweightEntity.ID);
                if (result != Error.OK)
                {
                    VmsDialogs.ShowError(Resource1.RE_DeleteError, "", result);
                }
            }
        }
		
        protected void UpdateDeleteButtonEnabled(bool enabled)
        {
            // Can be called from any thread; the value is set on the dispatcher thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<bool>(UpdateDeleteButtonEnabled), enabled);
                return;
            }
            IsDeleteButtonEnabled = enabled;
        }

        protected void InitFailover(EntityType type)
        {
            long branchId = LayerLightweightEntity.GetBranchID();
            var entities = EntityAgent.GetLightweightEntitiesByTypeInBranch(type, branchId);
            // The placeholder goes first, then the module itself is removed so it cannot be its
            // own failover.
            entities.Insert(0, new LightweightEntity(LayerLightweightEntity.InstallationID, -1, TextResources.Resource1.Configuration_DeviceManagement_NoFailoverServer, type));
            entities.RemoveAll(entity => entity.ID == LayerLightweightEntity.ID);
            AvailableFailoverREs.Elements.ClearAndAddRange(entities);
            var license = InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).LicenseAgent.CurrentLicense;
            // A missing license disables failover.
            FailoverAvailable = license?.EnableRedundantRecording ?? false;
        }

        #endregion

        public AnalyticsServerModuleConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Common_General;

            AvailableFailoverREs = new GenericListViewModel<LightweightEntity>();
            AvailableFailoverREs.SelectionChanged += AvailableFailoverREs_SelectionChanged;

            IgnoreModified = false;
        }

        private void AvailableFailoverREs_SelectionChanged(LightweightEntity obj)
        {
            // Every change of the failover selection marks the page as modified.
            Modified(this, new EventArgs());
        }
    }
}
