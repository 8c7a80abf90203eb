/*
 * Edits a VCA module entity: its name, its failover module and the address it is registered at.
 * Init builds the delete command and the failover list. UpdateViewModel fills in the name,
 * disables deletion and starts a background lookup of the service, whose result
 * LocateServiceCallback applies on the UI thread. When the service is found, its host and port are
 * shown and a changed host is written into the entity right away; when it is not found, deletion
 * is enabled. UpdateEntity writes the name, last host and failover back.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using System;
using System.Threading.Tasks;
using SolneDor.TextResources;
using System.Windows.Input;
using System.Windows;
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Page for a single RuntimeVersatileApplication entity, reached through VideoAnalysisModul;
    /// the static OnPagePropertyChanged below is the change callback for Name.
    /// </summary>
    public class VcaModuleConfigPageViewModel : ConfigPageViewModel
    {
        /// <summary>
        /// The last located host. It stays empty until LocateServiceCallback finds the service, and
        /// UpdateEntity copies it to the entity only when it is longer than one character.
        /// </summary>
        protected string LastIP = "";
        #region Public Fields

        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register(
                "Name",
                typeof(string),
                typeof(VcaModuleConfigPageViewModel),
                new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Registered without a change callback, so showing the located address does not call
        /// Modified.
        /// </summary>
        public static readonly DependencyProperty IpAndPortProperty =
            DependencyProperty.Register(
                "IpAndPort",
                typeof(string),
                typeof(VcaModuleConfigPageViewModel));

        /// <summary>
        /// Defaults to false, and UpdateViewModel sets it to false again until the lookup reports
        /// that the service is not registered.
        /// </summary>
        public static readonly DependencyProperty IsDeleteButtonEnabledProperty =
            DependencyProperty.Register(
                "IsDeleteButtonEnabled",
                typeof(bool),
                typeof(VcaModuleConfigPageViewModel),
                new PropertyMetadata(false));

        public static readonly DependencyProperty FailoverAvailableProperty =
            DependencyProperty.Register("FailoverAvailable",
            typeof(bool), typeof(VcaModuleConfigPageViewModel), new UIPropertyMetadata(true));

        #endregion Public Fields

        #region Private Fields

        private ICommand _removeModuleCommand;

        #endregion Private Fields

        public VcaModuleConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Common_General;

            AvailableFailoverREs = new GenericListViewModel<LightweightEntity>();
            AvailableFailoverREs.SelectionChanged += new System.Action<LightweightEntity>(AvailableFailoverREs_SelectionChanged);

            IgnoreModified = false;
        }

        private void AvailableFailoverREs_SelectionChanged(LightweightEntity obj)
        {
            Modified(this, new System.EventArgs());
        }

        #region Public Properties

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
            // Uses the FailoverAvailableProperty declared on this class.
            get { return (bool)GetValue(FailoverAvailableProperty); }
            set { SetValue(FailoverAvailableProperty, value); }
        }

        public GenericListViewModel<LightweightEntity> AvailableFailoverREs { get; }

        /// <summary>
        /// Change callback for Name; it passes the changed dependency property as the sender of
        /// Modified.
        /// </summary>
        public static void OnPagePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var me = source as VcaModuleConfigPageViewModel;
            me.Modified(e.Property, new System.EventArgs());
        }

        #endregion Public Properties

        #region Protected Properties

        /// <summary>
        /// Looked up through InstallationManager from the layer entity's installation on each
        /// access, not taken from the agent passed into Init or UpdateViewModel.
        /// </summary>
        protected IEntityAgent EntAgent
        {
            get { return InstallationManager.GetInstance().GetInstallation(this.LayerLightweightEntity.InstallationID).EntityAgent; }
        }

        public ICommand RemoveModuleCommand
        {
            get { return _removeModuleCommand; }
            private set
            {
                if (Equals(_removeModuleCommand, value))
                    return;
                _removeModuleCommand = value;
                RaisePropertyChanged("RemoveModuleCommand");
            }
        }

        /// <summary>
        /// Null when the layer entity is not a RuntimeVersatileApplication.
        /// </summary>
        protected RuntimeVersatileApplication VideoAnalysisModul
        {
            get { return this.LayerHeavyweightEntity as RuntimeVersatileApplication; }
        }

        #endregion Protected Properties

        #region Public Methods

        /// <summary>
        /// Writes back without calling the base update and never uses entityAgent, which is why
        /// LocateServiceCallback can pass null. The name is trimmed.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            this.LayerHeavyweightEntity.Name = Name.Trim();
            // Skips the initial empty LastIP, so the entity's last host is replaced only after a
            // lookup has found one.
            if (LastIP.Length > 1)
            {
                VideoAnalysisModul.LastIP = LastIP;
            }
            // With no selection the stored FailoverID stays unchanged; choosing the placeholder
            // stores -1.
            if (AvailableFailoverREs.SelectedItem != null)
                ((RuntimeVersatileApplication)this.LayerHeavyweightEntity).FailoverID = AvailableFailoverREs.SelectedItem.ID;
        }

        /// <summary>
        /// Returns the located service on Error.OK and null on any other result, which the callback
        /// treats as not registered.
        /// </summary>
        protected LocateServiceResult LocateService()
        {
            var result = EntAgent.LocateService(this.LayerLightweightEntity.ID);
            if (result.Result == Error.OK)
            {
                return result.ReturnValue;
            }

            return null;
        }

        /// <summary>
        /// Runs from the task continuation, possibly off the UI thread, so it re-invokes itself
        /// through the Dispatcher before touching dependency properties.
        /// </summary>
        protected void LocateServiceCallback(LocateServiceResult result)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<LocateServiceResult>(LocateServiceCallback), result);
                return;
            }

            if (result != null)
            {
                IpAndPort = result.ServiceHost + ":" + result.ServicePort;
                LastIP = result.ServiceHost;
                // When the found host differs from the stored one, the entity is updated from the
                // page and saved at once, outside the page's normal save.
                if (LastIP.Equals(this.VideoAnalysisModul.LastIP) == false)
                {
                    //CM aktuellisieren, wenn er die IP geändert hat!
                    this.UpdateEntity(null);
                    EntAgent.SetEntity(base.LayerHeavyweightEntity);
                }
            }
            else
            {
                // Deletion is offered only when the module could not be located.
                this.UpdateDeleteButtonEnabled(true);
                IpAndPort = Resource1.RE_NotRegistered;
            }
        }

        /// <summary>
        /// Runs the base update first, then fills the page with IgnoreModified set. The lookup task
        /// is created and its continuation attached before it is started. The lookup may finish
        /// after this method returns and IgnoreModified has been cleared.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            Name = this.LayerHeavyweightEntity.Name;
            this.UpdateDeleteButtonEnabled(false);

            var locateTask = new Task<LocateServiceResult>(() => LocateService());
            locateTask.ContinueWith(t =>
            {
                LocateServiceCallback(t.Result);
            });
            locateTask.Start();

            this.UpdateCurrentFailoverDevice();


            IgnoreModified = false;
        }

        protected void InitCommands()
        {
            RemoveModuleCommand = new RelayCommand(param => this.RemoveModuleHandler());
        }

        /// <summary>
        /// Selects the failover entry whose ID equals the entity's FailoverID, using the list
        /// filled by InitFailover; an ID of -1 matches the placeholder.
        /// </summary>
        protected void UpdateCurrentFailoverDevice()
        {
            LightweightEntity item = AvailableFailoverREs.Elements.Find(entity => entity.ID == ((RuntimeVersatileApplication)this.LayerHeavyweightEntity).FailoverID);
            AvailableFailoverREs.SelectedItem = item;
        }

        /// <summary>
        /// Deletes the layer's entity only after the user answers Yes; any result other than
        /// Error.OK is shown as an error.
        /// </summary>
        protected void RemoveModuleHandler()
        {
            if (VmsDialogs.ShowQuestion(string.Format(Resource1.RE_DeleteMessage, this.LayerLightweightEntity.Name), Resource1.RE_DeleteDescription, false) == VmsDialogResult.Yes)
            {
                var result = EntAgent.DeleteEntity(this.LayerLightweightEntity.ID);
                if (result != Error.OK)
                {
                    VmsDialogs.ShowError(Resource1.RE_DeleteError, "", result);
                }
            }
        }

        /// <summary>
        /// Marshals to the UI thread like LocateServiceCallback, since it is called both from
        /// UpdateViewModel and from the background lookup.
        /// </summary>
        protected void UpdateDeleteButtonEnabled(bool enabled)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<bool>(UpdateDeleteButtonEnabled), enabled);
                return;
            }

            IsDeleteButtonEnabled = enabled;
        }

        /// <summary>
        /// When NameValid fails without a message, the not-unique text with the entered name is
        /// shown instead.
        /// </summary>
        public override DataValidResult DataValid()
        {
            var nameValid = NameValid(Name);

            if (!nameValid.IsValid)
            {
                var empty = (nameValid.Message == null || nameValid.Message.Equals(string.Empty));
                string msg = string.Format(Resource1.AddEntityNameNotUniqueDefault, Name);
                string message = empty ? msg : nameValid.Message;
                return new DataValidResult(false, message);
            }

            return base.DataValid();
        }

        /// <summary>
        /// Candidates are the entities of the given type in the layer's branch, headed by a -1
        /// placeholder with the no-failover text. The layer's own entity is removed so it cannot
        /// fail over to itself, and failover is offered only when a license exists and enables
        /// redundant recording.
        /// </summary>
        protected void InitFailover(EntityType type)
        {
            long branchID = this.LayerLightweightEntity.GetBranchID();
            var reEntities = this.EntityAgent.GetLightweightEntitiesByTypeInBranch(type, branchID);
            reEntities.Insert(0, new LightweightEntity(this.LayerLightweightEntity.InstallationID, -1, Resource1.Configuration_DeviceManagement_NoFailoverServer, type, -1, true, 0));
            reEntities.RemoveAll(entity => entity.ID == this.LayerLightweightEntity.ID);
            AvailableFailoverREs.Elements.ClearAndAddRange(reEntities);

            var license = InstallationManager.GetInstance().GetInstallation(this.LayerLightweightEntity.InstallationID).LicenseAgent.CurrentLicense;
            this.FailoverAvailable = license != null && license.EnableRedundantRecording;
        }

        /// <summary>
        /// Passes the layer entity's own type, so only modules of that type are offered; it
        /// finishes synchronously and always reports Error.OK.
        /// </summary>
        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            IgnoreModified = true;
            InitCommands();
            InitFailover(this.LayerHeavyweightEntity.Type);
            IgnoreModified = false;

            error = Error.OK;

            return Task.CompletedTask;
        }

        #endregion Public Methods
    }
}
