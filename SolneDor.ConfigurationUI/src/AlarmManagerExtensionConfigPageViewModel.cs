/*
 * View model for the general page of an alarm manager extension. It shows the module name and
 * where its service was found, and offers commands to add a rule, remove the module or restart it.
 * UpdateViewModel loads the name and starts a background lookup. The result comes back through
 * LocateServiceCallback on the UI thread, fills IpAndPort, and saves the entity when the host has
 * changed. AddRuleHandler asks for a rule name, stores the resulting counting templates through
 * the recognition agent, and passes them to the NewRule callback that the layer sets. Init must
 * run first, because it creates the commands the view binds to.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.TextResources;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.Counting;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SolneDor.DataAccess;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// ViewModel for the General screen of an alarm manager extension.
    /// </summary>
    public class AlarmManagerExtensionConfigPageViewModel : ConfigPageViewModel
    {
        #region DependencyProperties Declarations 
        /// <summary>
        /// Only Name registers a change callback (OnPagePropertyChanged). IsDeleteButtonEnabled
        /// defaults to false, so the delete button starts disabled.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(AlarmManagerExtensionConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public static readonly DependencyProperty IpAndPortProperty = DependencyProperty.Register("IpAndPort", typeof(string), typeof(AlarmManagerExtensionConfigPageViewModel));
        public static readonly DependencyProperty IsDeleteButtonEnabledProperty = DependencyProperty.Register("IsDeleteButtonEnabled", typeof(bool), typeof(AlarmManagerExtensionConfigPageViewModel), new PropertyMetadata(false));

        #region Properties
        /// <summary>
        /// Gets and sets the name of the module
        /// </summary>
        public string Name
        {
            get
            {
                return (string)this.GetValue(NameProperty);
            }
            set
            {
                // Returning early skips both SetValue and the extra OnPropertyChanged notification
                // when the value is unchanged; the other setters here follow the same pattern.
                if (this.Name == value)
                    return;

                this.SetValue(NameProperty, value);
                this.OnPropertyChanged("Name");
            }
        }

        /// <summary>
        ///  Gets and sets the hostname and port number of the modul
        /// </summary>
        public string IpAndPort
        {
            get
            {
                return (string)this.GetValue(IpAndPortProperty);
            }
            set
            {
                if (this.IpAndPort == value)
                    return;

                this.SetValue(IpAndPortProperty, value);
                this.OnPropertyChanged("IpAndPort");
            }
        }

        /// <summary>
        /// Gets and sets if theRemove Module Button is Enabled
        /// </summary>
        public bool IsDeleteButtonEnabled
        {
            get
            {
                return (bool)this.GetValue(IsDeleteButtonEnabledProperty);
            }
            set
            {
                if (this.IsDeleteButtonEnabled == value)
                    return;

                this.SetValue(IsDeleteButtonEnabledProperty, value);
                this.OnPropertyChanged("IsDeleteButtonEnabled");
            }
        }
        #endregion
        #endregion

        #region Attributes
        private ICommand restartModuleCommand;
        private ICommand removeModuleCommand;
        private ICommand addRule;

        /// <summary>
        /// EntityAgent for getting additional Entity informations.
        /// </summary>
        protected IEntityAgent EntAgent
        {
            get
            {
                // Resolved on every access from the installation of the layer's lightweight
                // entity. RecAgent below goes through ConfigLayerViewModel.InstallationID instead.
                return InstallationManager.GetInstance().GetInstallation(this.LayerLightweightEntity.InstallationID).EntityAgent;
            }
        }
        public IRecognitionAgent RecAgent
        {
            get
            {
                return InstallationManager.GetInstance().GetInstallation(ConfigLayerViewModel.InstallationID).RecognitionAgent;
            }
        }

        /// <summary>
        /// Commands
        /// </summary>
        public ICommand RestartModuleCommand
        {
            get
            {
                return this.restartModuleCommand;
            }
            private set
            {
                if (object.Equals(this.restartModuleCommand, value))
                    return;

                this.restartModuleCommand = value;
                this.OnPropertyChanged("RestartModuleCommand");
            }
        }

        /// <summary>
        /// Commands
        /// </summary>
        public ICommand RemoveModuleCommand
        {
            get
            {
                return this.removeModuleCommand;
            }
            private set
            {
                if (object.Equals(this.removeModuleCommand, value))
                    return;

                this.removeModuleCommand = value;
                this.OnPropertyChanged("RemoveModuleCommand");
            }
        }

        /// <summary>
        /// Last IP to the Service
        /// </summary>
        protected string LastIp = "";

        /// <summary>
        /// Commands
        /// </summary>
        public ICommand AddRule
        {
            get
            {
                return this.addRule;
            }
            private set
            {
                if (object.Equals(this.addRule, value))
                    return;

                this.addRule = value;
                this.OnPropertyChanged("AddRule");
            }
        }

        /// <summary>
        /// Gets the Alarm Manager Extension Modul.
        /// </summary>
        protected RuntimeAlarmManagerExtension AlarmManagerExtensionModul
        {
            get
            {
                // Null when the layer's heavyweight entity is not a RuntimeAlarmManagerExtension.
                return this.LayerHeavyweightEntity as RuntimeAlarmManagerExtension;
            }
        }
        /// <summary>
        /// Assigned by the layer's CreateConfigPages and called from AddRuleHandler only after the
        /// templates have been stored.
        /// </summary>
        public Action<Collection<CountingTemplates>> NewRule;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor, sets some properties.
        /// </summary>
        public AlarmManagerExtensionConfigPageViewModel()
        {
            // The caption is assigned inside the same IgnoreModified bracket that UpdateViewModel
            // and Init use around their setup-time assignments.
            this.IgnoreModified = true;
            this.PageCaption = Resource1.Common_General;
            this.IgnoreModified = false;
        }
        #endregion

        /// <summary>
        /// Updates the Entity
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // The name is trimmed before it is stored. LastIP is written only when LastIp holds
            // more than one character, so the initial empty string leaves the stored value
            // unchanged.
            this.LayerHeavyweightEntity.Name = this.Name.Trim();
            if (this.LastIp.Length > 1)
            {
                AlarmManagerExtensionModul.LastIP = this.LastIp;
            }
        }

        /// <summary>
        ///  Try to locate the Modul
        /// </summary>
        protected LocateServiceResult LocateService()
        {
            // The located value is returned only when the result is Error.OK. Any other result
            // becomes null, which the callback shows as not registered.
            var result = this.EntAgent.LocateService(this.LayerLightweightEntity.ID);
            if (result.Result == Error.OK)
                return result.ReturnValue;

            return null;
        }

        /// <summary>
        /// Modul Registration was checked.
        /// </summary>
        protected void LocateServiceCallback(LocateServiceResult result)
        {
            // Can be reached from the task continuation off the UI thread. It then calls itself
            // again synchronously on the dispatcher, because it sets dependency properties.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<LocateServiceResult>(LocateServiceCallback), result);
                return;
            }

            if (result != null)
            {
                // For a service found on host H and port P, the text shown is "H:P".
                this.IpAndPort = $"{result.ServiceHost}:{result.ServicePort}";
                this.LastIp = result.ServiceHost;
                // The entity is written back only when the located host differs from the stored
                // LastIP. UpdateEntity copies LastIp (and the trimmed Name) before SetEntity saves
                // it.
                if (!this.LastIp.Equals(this.AlarmManagerExtensionModul.LastIP))
                {
                    this.UpdateEntity(this.EntAgent);
                    this.EntAgent.SetEntity(this.LayerHeavyweightEntity);
                }
            }
            else
            {
                // When no service is found, the delete button is enabled and the not-registered
                // text is shown instead of an address.
                this.UpdateDeleteButtonEnabled(true);
                this.IpAndPort = Resource1.RE_NotRegistered;
            }
        }
        #region Overrides
        /// <summary>
        /// Initialisize the view with a new modul.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            // The delete button stays disabled until the lookup answers. The continuation is
            // attached before the task starts. IgnoreModified is reset right after Start, so the
            // callback's assignments happen outside this bracket.
            this.IgnoreModified = true;
            this.Name = this.LayerHeavyweightEntity.Name;
            this.UpdateDeleteButtonEnabled(false);
            System.Threading.Tasks.Task<LocateServiceResult> locateTask = new System.Threading.Tasks.Task<LocateServiceResult>(() => { return LocateService(); });
            locateTask.ContinueWith(t => { LocateServiceCallback(t.Result); });
            locateTask.Start();
            this.IgnoreModified = false;
        }

        /// <summary>
        /// Initialisize all variables and property of the viewmodel.
        /// </summary>
        protected void InitCommands()
        {
            // Until Init calls this method, all three command properties are null.
            this.RemoveModuleCommand = new RelayCommand(param => this.RemoveModuleHandler());
            this.RestartModuleCommand = new RelayCommand(param => this.RestartModuleHandler());
            this.AddRule = new RelayCommand(param => this.AddRuleHandler());
        }

        /// <summary>
        /// First asks for a rule name. If the name view reports Wizard, it shows a scenario dialog
        /// and then an alarm picker, and stores every template drawn on the scenario canvas.
        /// Otherwise, when the name dialog returns true, it stores a single template with only the
        /// name and zeroed alarm settings. In both paths NewRule receives the stored templates.
        /// </summary>
        private void AddRuleHandler()
        {
            string msg = Resource1.AlarmManagerExtension_AddAlarmMessage;
            string name = Resource1.AlarmManagerExtension_AddAlarmDefaultName;
            GetNameViewModel viewModel = new GetNameViewModel();
            // The dialog is sized from the saved window bounds; if Init leaves the view model
            // uninitialized, the window is centred on its owner.
            viewModel.Init(SolneDor.Base.Configuration.ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
            GetAlarmNameView view = new GetAlarmNameView();

            viewModel.Message = msg;
            viewModel.Name = name;
            view.DataContext = viewModel;

            if (!viewModel.Initialized)
                view.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var dialogResult = VmsDialogs.ShowDialog(view);
            // The dialog's configuration is updated whatever the dialog returned.
            viewModel.UpdateConfiguration();
            // On the wizard path the name dialog's result is not checked; the two dialogs that
            // follow must each return true.
            if (view.Wizard)
            {
                var rule = new AlarmManagerExtensionAddRule();
                var viewModelRule = new ComplexScenarioTabViewModel(this.ConfigLayerViewModel.InstallationID);
                rule.DataContext = viewModelRule;
                rule.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                dialogResult = VmsDialogs.ShowDialog(VmsDialogs.DefaultWindow, rule);
                if (dialogResult == true)
                {
                    var alarmWin = new AlarmManagerExtensionAlarm();
                    var alarmVM = new AlarmManagerExtensionAlarmViewModel(this.ConfigLayerViewModel.InstallationID);
                    alarmWin.DataContext = alarmVM;
                    alarmWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    dialogResult = VmsDialogs.ShowDialog(VmsDialogs.DefaultWindow, alarmWin);
                    if (dialogResult == true)
                    {
                        Collection<CountingTemplates> countingTemplates = ComplexScenarioManager.GetSaveData(viewModelRule.DropViewModel.CanvasCopy);
                        // The task's body only dispatches back synchronously, so template edits,
                        // storage and NewRule all run on the UI thread.
                        System.Threading.Tasks.Task asyncTask = new System.Threading.Tasks.Task(() =>
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                foreach (var templ in countingTemplates)
                                {
                                    templ.Name = viewModel.Name;
                                    templ.IsEnabled = true;
                                    templ.IsReportingOrCounting = 1;
                                    // Only the last template carries the alarm and reset settings,
                                    // which matches where CreateConfigPages and the NewRule
                                    // callback read them. A Value such as "5" gives 5; text that
                                    // is not numeric leaves AlarmValue as it was and writes the
                                    // exception to the console.
                                    if (templ == countingTemplates.Last())
                                    {
                                        templ.Alarm = alarmVM.SelectedAlarm.ID;
                                        templ.ResetTime = viewModelRule.Settings.SelectedTimeValue;
                                        templ.ResetInterval = viewModelRule.Settings.SelectedIntervall;
                                        templ.AlarmCondition = viewModelRule.Settings.SelectedOperation;
                                        try
                                        {
                                            templ.AlarmValue = Convert.ToInt64(viewModelRule.Settings.Value);
                                        }
                                        catch (Exception ex)
                                        {
                                            Console.WriteLine(ex.ToString());
                                        }
                                    }
                                    // Each template is stored on its own, before NewRule receives
                                    // the whole collection.
                                    this.RecAgent.AddTemplateData(templ);
                                }
                                NewRule(countingTemplates);
                            }));
                        });
                        asyncTask.Start();
                    }
                }
            }
            else
            {
                if (dialogResult == true)
                {
                    // A name-only rule: type 1 with a zero reset interval, alarm condition and
                    // alarm value, and no alarm assigned.
                    CountingTemplates countingTemplate = new CountingTemplates();
                    countingTemplate.Name = viewModel.Name;
                    countingTemplate.IsReportingOrCounting = 1;
                    countingTemplate.ResetInterval = 0;
                    countingTemplate.AlarmCondition = 0;
                    countingTemplate.AlarmValue = 0;
                    this.RecAgent.AddTemplateData(countingTemplate);
                    Collection<CountingTemplates> templates = new Collection<CountingTemplates>();
                    templates.Add(countingTemplate);
                    NewRule(templates);
                }
            }
        }

        /// <summary>
        /// Removes the Modul.
        /// </summary>
        protected void RemoveModuleHandler()
        {
            // The entity is deleted only after the user answers Yes. A result other than OK is
            // shown in an error dialog with the returned error.
            if (VmsDialogs.ShowQuestion(string.Format(Resource1.RE_DeleteMessage, this.LayerLightweightEntity.Name), Resource1.RE_DeleteDescription, false) == VmsDialogResult.Yes)
            {
                Error error = this.EntAgent.DeleteEntity(this.LayerLightweightEntity.ID);

                if (error != Error.OK)
                {
                    VmsDialogs.ShowError(Resource1.RE_DeleteError, string.Empty, error);
                }
            }
        }

        /// <summary>
        /// Restart the Connector Modul in an own task.
        /// </summary>
        protected void RestartModuleHandler()
        {
            // The restart runs on a separate task, and the delete button is disabled immediately,
            // without waiting for that task.
            System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() => RestartModuleAsync());
            task.Start();
            this.UpdateDeleteButtonEnabled(false);
        }

        /// <summary>
        /// Async restart the modul.
        /// </summary>
        protected void RestartModuleAsync()
        {
        }

        /// <summary>
        /// Update the property of delete button status.
        /// </summary>
        /// <param name="enabled">If the delete button should be enabled.</param>
        protected void UpdateDeleteButtonEnabled(bool enabled)
        {
            // Marshals to the dispatcher thread, because IsDeleteButtonEnabled is a dependency
            // property.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<bool>(UpdateDeleteButtonEnabled), enabled);
                return;
            }
            this.IsDeleteButtonEnabled = enabled;
        }

        /// <summary>
        /// Give information to the ViewModel if the data is valid to save.
        /// </summary>
        /// <returns>DataValidResult object</returns>
        public override DataValidResult DataValid()
        {

            // When NameValid rejects the name without a message, the fallback text is the
            // not-unique default formatted with the current Name.
            var result = NameValid(Name);
            if (!result.IsValid)
            {
                bool messageNullOrEmpty = result.Message == null || result.Message.Equals(string.Empty);
                string def = string.Format(Resource1.AddEntityNameNotUniqueDefault, this.Name);
                string message = messageNullOrEmpty ? def : result.Message;
                return new DataValidResult(false, message);
            }

            return base.DataValid();
        }

        /// <summary>
        /// Initilize the view model.
        /// </summary>
        /// <returns>Error, which occures during Init</returns>
        public override Task Init(IEntityAgent entityAgent, out Error error)
        {
            // Only creates the commands. The error is always OK and an already completed task is
            // returned, so there is no asynchronous work to await.
            this.IgnoreModified = true;
            this.InitCommands();
            this.IgnoreModified = false;

            error = Error.OK;
            return Task.CompletedTask;
        }

        #endregion
    }
}
