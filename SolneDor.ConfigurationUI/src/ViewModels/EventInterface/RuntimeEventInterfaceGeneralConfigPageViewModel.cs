/*
 * Edits the general settings of a runtime event interface: its name, the plugin manufacturer, type
 * and version, its failover server and the address it is registered at. Init creates the remove
 * command and fills the failover list. UpdateViewModel loads the entity's values and then starts a
 * background service lookup. The lookup's callback moves to the UI thread, where it shows host and
 * port, or enables deletion when the service is not registered. UpdateEntity writes the name, last
 * IP and selected failover back, and DataValid checks the name before the base checks run.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.TextResources;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using SolneDor.DataAccess;
using SolneDor.ImageResources;

namespace SolneDor.ConfigurationUI.ViewModels.EventInterface
{
    public class RuntimeEventInterfaceGeneralConfigPageViewModel : HostInfoConfigPageViewModel
    {
        /// <summary>
        /// Host part of the last successful lookup; it starts empty, and UpdateEntity copies it to
        /// the entity only when it is longer than one character.
        /// </summary>
        protected string LastIP = "";
        private string _manufacturer;
        private string _type;
        private string _version;
        private string _name;
        private string _ipAndPort;
        private bool _isDeleteButtonEnabled;
        private ICommand _removeModuleCommand;

        /// <summary>
        /// This setter and the string setters below skip the assignment and the notification when
        /// the value is unchanged.
        /// </summary>
        public string Manufacturer
        {
            get => _manufacturer;
            set
            {
                if (value != _manufacturer)
                {
                    _manufacturer = value;
                    OnPropertyChanged(false, nameof(Manufacturer));
                }
            }
        }

        public string Type
        {
            get => _type;
            set
            {
                if (value != _type)
                {
                    _type = value;
                    OnPropertyChanged(false, nameof(Type));
                }
            }
        }

        public string Version
        {
            get => _version;
            set
            {
                if (value != _version)
                {
                    _version = value;
                    OnPropertyChanged(false, nameof(Version));
                }
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged(false, nameof(Name));
                }
            }
        }

        public string IpAndPort
        {
            get => _ipAndPort;
            set
            {
                if (value != _ipAndPort)
                {
                    _ipAndPort = value;
                    OnPropertyChanged(false, nameof(IpAndPort));
                }
            }
        }

        public bool IsDeleteButtonEnabled
        {
            get => _isDeleteButtonEnabled;
            set
            {
                if (value != _isDeleteButtonEnabled)
                {
                    _isDeleteButtonEnabled = value;
                    OnPropertyChanged(false, nameof(IsDeleteButtonEnabled));
                }
            }
        }

        public GenericListViewModel<LightweightEntity> AvailableFailoverREs { get; private set; }
        /// <summary>
        /// Looks up the agent of the installation that owns the layer entity on each access.
        /// </summary>
        protected IEntityAgent EntAgent => InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent;

        /// <summary>
        /// Created in Init, so it stays null until Init has run.
        /// </summary>
        public ICommand RemoveModuleCommand
        {
            get => _removeModuleCommand;
            private set
            {
                if (object.Equals(_removeModuleCommand, value))
                {
                    return;
                }
                _removeModuleCommand = value;
                RaisePropertyChanged("RemoveModuleCommand");
            }
        }

        /// <summary>
        /// The same layer entity seen as a RuntimeVersatileApplication, whose LastIP holds the last
        /// located host; null if the entity is of another type.
        /// </summary>
        protected RuntimeVersatileApplication VideoAnalysisModul => LayerHeavyweightEntity as RuntimeVersatileApplication;

        public RuntimeEventInterfaceGeneralConfigPageViewModel()
        {
            IgnoreModified = true;

            PageCaption = Resource1.Common;
            AvailableFailoverREs = new GenericListViewModel<LightweightEntity>();
            AvailableFailoverREs.SelectionChanged += AvailableFailoverREs_SelectionChanged;

            IgnoreModified = false;
        }

        /// <summary>
        /// Any change of the failover selection marks the page modified.
        /// </summary>
        private void AvailableFailoverREs_SelectionChanged(LightweightEntity obj)
        {
            Modified(this, new EventArgs());
        }

        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            // Suppresses modification tracking while the commands and the failover list are set
            // up.
            IgnoreModified = true;

            InitCommands();
            InitFailover(EntityType.RuntimeEventInterface);

            IgnoreModified = false;
            error = Error.OK;
            return Task.CompletedTask;
        }
        protected void InitCommands()
        {
            RemoveModuleCommand = new RelayCommand((param) => 
            {
                RemoveModuleHandler();
            });
        }
        protected void InitFailover(EntityType type)
        {
            long branchID = LayerLightweightEntity.GetBranchID();
            var failoverREsLwEntities = EntityAgent.GetLightweightEntitiesByTypeInBranch(type, branchID);
            // A placeholder entity with ID -1 goes to the front, so "no failover server" is the
            // first choice in the list.
            failoverREsLwEntities.Insert(0, new LightweightEntity(LayerLightweightEntity.InstallationID, -1, Resource1.Configuration_DeviceManagement_NoFailoverServer, type, -1, true, 0));
            // The layer's own entity is removed, so a server cannot be chosen as its own failover.
            failoverREsLwEntities.RemoveAll(entity => entity.ID == LayerLightweightEntity.ID);
            AvailableFailoverREs.Elements.ClearAndAddRange(failoverREsLwEntities);
        }
        protected void UpdateCurrentFailoverDevice() 
        {
            // Relies on InitFailover having filled the list; for example, a FailoverID of -1
            // selects the placeholder entry.
            var currentREEntity = AvailableFailoverREs.Elements.Find(entity => entity.ID == ((RuntimeVersatileApplication)LayerHeavyweightEntity).FailoverID);
            AvailableFailoverREs.SelectedItem = currentREEntity;
        }
        protected void RemoveModuleHandler()
        {
            // Deletes only after the user confirms; a failed delete shows the returned error and
            // leaves the page as it is.
            if (VmsDialogs.ShowQuestion(string.Format(Resource1.RE_DeleteMessage, LayerLightweightEntity.Name), Resource1.RE_DeleteDescription) == VmsDialogResult.Yes)
            {
                var ret = EntAgent.DeleteEntity(LayerLightweightEntity.ID);
                if (ret != Error.OK)
                {
                    VmsDialogs.ShowError(Resource1.RE_DeleteError, string.Empty, ret);
                }
            }
        }
        private SolneDor.BusinessLogic.HeavyweightEntities.RuntimeEventInterface RuntimeEntity => LayerHeavyweightEntity as SolneDor.BusinessLogic.HeavyweightEntities.RuntimeEventInterface;

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // IgnoreModified is set after the base update, so loading these values does not mark
            // the page modified.
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;
            Name = LayerHeavyweightEntity.Name;

            Manufacturer = RuntimeEntity.PluginManufacturer;
            Type = RuntimeEntity.PluginType;
            Version = RuntimeEntity.PluginVersion;
            
            // Delete stays disabled until the lookup reports that the service is not registered.
            UpdateDeleteButtonEnabled(false);
            // The lookup runs as a task whose continuation may call LocateServiceCallback off the
            // UI thread; the callback moves itself onto the Dispatcher. UpdateViewModel returns
            // without waiting, so the address appears later.
            var resTask = new Task<SolneDor.DataAccess.LocateServiceResult>(LocateService);
            resTask.ContinueWith(t =>
            {
                LocateServiceCallback(t.Result);
            });
            resTask.Start();
            UpdateCurrentFailoverDevice();
            IgnoreModified = false;
        }

        protected void UpdateDeleteButtonEnabled(bool enabled)
        {
            // When called from another thread, re-invokes itself synchronously on the UI thread,
            // because the bound property must change there.
            if(!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<bool>(UpdateDeleteButtonEnabled), enabled);
            }
                else
            {
                IsDeleteButtonEnabled = enabled;
            }
        }

        protected LocateServiceResult LocateService() 
        {
            // Any error result becomes null, which the callback treats as not registered.
            var locateResult = EntAgent.LocateService(LayerLightweightEntity.ID);
            if (locateResult.Result == Error.OK)
                return locateResult.ReturnValue;
            else
                return null;
        }

        protected void LocateServiceCallback(LocateServiceResult result) 
        {
            // When called off the UI thread, this sets IgnoreModified, re-enters on the UI thread
            // through Dispatcher.Invoke and clears the flag again after that call returns.
            IgnoreModified = true;
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<LocateServiceResult>(LocateServiceCallback), result);
            }
            else
            {
                if (result != null)
                {
                    IpAndPort = result.ServiceHost + ":" + result.ServicePort;
                    LastIP = result.ServiceHost;
                    // A changed host is saved at once: UpdateEntity copies it into the entity and
                    // SetEntity writes the entity through the agent. Example: host "a" and port 80
                    // against an entity LastIP of "b" show "a:80" and save the entity.
                    if (!LastIP.Equals(VideoAnalysisModul.LastIP))
                    {
                        UpdateEntity(null);
                        EntAgent.SetEntity(this.LayerHeavyweightEntity);
                    }
                }
                else
                {
                    // No result means the service is not registered, so removing the module is
                    // allowed.
                    UpdateDeleteButtonEnabled(true);
                    IpAndPort = Resource1.RE_NotRegistered;
                    
                }
            }
            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);
            LayerHeavyweightEntity.Name = Name.Trim();
            // Skips the copy while LastIP is still empty or a single character, for example before
            // any lookup has finished.
            if (LastIP.Length > 1) 
            {
                VideoAnalysisModul.LastIP = LastIP;
            }
            // A null selection keeps the entity's existing FailoverID; choosing the placeholder
            // sets it to -1.
            if (AvailableFailoverREs.SelectedItem != null)
            {
                (LayerHeavyweightEntity as RuntimeEventInterface).FailoverID = AvailableFailoverREs.SelectedItem.ID;
            }
        }
        public override DataValidResult DataValid()
        {
            // Check name
            var nameValid = NameValid(Name);
            if (!nameValid.IsValid)
            {
                string defaultErrorMessage = string.Format(Resource1.AddEntityNameNotUniqueDefault, Name);
                // Falls back to the formatted not-unique message when the validator gives no
                // message of its own.
                var errorMessage = nameValid.Message == null || nameValid.Message.Equals(string.Empty)
                    ? defaultErrorMessage
                    : nameValid.Message;
                return new DataValidResult(false, errorMessage);
            }

            // Base validation runs only once the name is valid.
            return base.DataValid();
        }
    }
}
