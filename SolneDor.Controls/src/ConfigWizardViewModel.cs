/*
 * Backs a configuration wizard with three button enable flags and four commands that add a camera,
 * alarm or user, or open a device finder, for the current config-mode installation and branch. The
 * constructor subscribes to authorization, license and application property changes, and Dispose
 * must remove those handlers. Each of these events recomputes the flags from the current user's
 * rights. Adding an alarm or user repeats a modal name dialog until the name is unique or the
 * dialog is cancelled, then creates the entity on a background task. The task's continuation,
 * CreateNewEntityCallback, returns to the UI thread, reads _startAlarmWizard, may run the alarm
 * wizard, and finally opens a config layer view model for the new entity.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System.ComponentModel;
using System.Reflection;
using Configuration = SolneDor.Base.Configuration;
using HeavyweightEntities = SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls
{
    public class ConfigWizardViewModel : DependencyObject, IDisposable
    {
        /// <summary>
        /// Logger for this type, written to only when a newly created alarm cannot be loaded for
        /// the wizard.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Starts true in the constructor; after the first recompute it follows the ViewCamera
        /// right.
        /// </summary>
        public bool EnableNewCameraButton{ get { return (bool)GetValue(EnableNewCameraButtonProperty); } set { SetValue(EnableNewCameraButtonProperty, value); } }
        public static readonly DependencyProperty EnableNewCameraButtonProperty =
            DependencyProperty.Register("EnableNewCameraButton", typeof(bool), typeof(ConfigWizardViewModel));

        /// <summary>
        /// Follows the ViewImportantAlarm right once CheckButtonsVisibility has run.
        /// </summary>
        public bool EnableNewAlarmButton { get { return (bool)GetValue(EnableNewAlarmButtonProperty); } set { SetValue(EnableNewAlarmButtonProperty, value); } }
        public static readonly DependencyProperty EnableNewAlarmButtonProperty =
            DependencyProperty.Register("EnableNewAlarmButton", typeof(bool), typeof(ConfigWizardViewModel));

        /// <summary>
        /// Follows the ViewUser right once CheckButtonsVisibility has run.
        /// </summary>
        public bool EnableNewUserButton { get { return (bool)GetValue(EnableNewUserButtonProperty); } set { SetValue(EnableNewUserButtonProperty, value); } }
        public static readonly DependencyProperty EnableNewUserButtonProperty =
            DependencyProperty.Register("EnableNewUserButton", typeof(bool), typeof(ConfigWizardViewModel));

        /// <summary>
        /// Shared between the add methods and CreateNewEntityCallback: AddAlarm sets it from the
        /// dialog's Wizard flag and AddUser clears it. The callback reads whatever value the field
        /// holds when the task completes.
        /// </summary>
        private bool _startAlarmWizard = false;

        public ICommand AddNewCamera { get; private set; }
        public ICommand AddNewAlarm { get; private set; }
        public ICommand AddNewUser { get; private set; }
        public ICommand FindDevicesCommand { get; private set; }

        /// <summary>
        /// All three flags start true regardless of rights and are only narrowed when a change
        /// event arrives. The singleton subscriptions keep this instance referenced until Dispose
        /// runs.
        /// </summary>
        public ConfigWizardViewModel()
        {
            InstallationManager.GetInstance().AuthorizationChanged += InstallationChanged;
            LicenseChangeNotification.GetInstance().LicenseChanged += InstallationChanged;
            ApplicationViewModel.ViewModel.PropertyChanged += ViewModel_PropertyChanged;

            EnableNewAlarmButton = true;
            EnableNewCameraButton = true;
            EnableNewUserButton = true;

            AddNewCamera = new RelayCommand(AddCamera);
            AddNewAlarm = new RelayCommand(AddAlarm);
            AddNewUser = new RelayCommand(AddUser);
            FindDevicesCommand = new RelayCommand((param) => FindDevicesCommandHandler());
        }

        /// <summary>
        /// Removes exactly the three handlers added in the constructor. Without this call, the
        /// singletons keep invoking this instance.
        /// </summary>
        public void Dispose()
        {
            InstallationManager.GetInstance().AuthorizationChanged -= InstallationChanged;
            LicenseChangeNotification.GetInstance().LicenseChanged -= InstallationChanged;
            ApplicationViewModel.ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        /// <summary>
        /// Only a change of ConfigModeBranchID triggers a recompute; all other property names are
        /// ignored.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("ConfigModeBranchID"))
                CheckButtonsVisibility();
        }

        private void CheckButtonsVisibility()
        {
            // Setting dependency properties needs the dispatcher thread, so a call from another
            // thread re-enters this method synchronously through Dispatcher.Invoke.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(CheckButtonsVisibility));
                return;
            }

            // Each flag mirrors one rights check against the current ConfigModeInstallationID and
            // ConfigModeBranchID.
            if (RightsCheck.CurrentUserHasRight(ApplicationViewModel.ViewModel.ConfigModeInstallationID, ApplicationViewModel.ViewModel.ConfigModeBranchID, RightType.ViewCamera))
                EnableNewCameraButton = true;
            else
                EnableNewCameraButton = false;

            if (RightsCheck.CurrentUserHasRight(ApplicationViewModel.ViewModel.ConfigModeInstallationID, ApplicationViewModel.ViewModel.ConfigModeBranchID, RightType.ViewImportantAlarm))
                EnableNewAlarmButton = true;
            else
                EnableNewAlarmButton = false;

            if (RightsCheck.CurrentUserHasRight(ApplicationViewModel.ViewModel.ConfigModeInstallationID, ApplicationViewModel.ViewModel.ConfigModeBranchID, RightType.ViewUser))
                EnableNewUserButton = true;
            else
                EnableNewUserButton = false;
        }

        /// <summary>
        /// Asks the installation's entity agent whether the name is unused for the type, passing -1
        /// as the third argument. On a clash it shows an info dialog and returns false, which keeps
        /// the add loops asking.
        /// </summary>
        protected bool CheckUniqueNameForType(string proposedNewName, EntityType type)
        {
            bool isUnique = InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID).EntityAgent.CheckNameIsUniqueForEntityType(proposedNewName, type, -1);
            if (!isUnique)
            {
                string message = string.Format(TextResources.Resource1.AddEntityNameNotUniqueDefault, proposedNewName);
                string header = TextResources.Resource1.AddEntityNameNotUniqueDescription;
                VmsDialogs.ShowInfo(message, header);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Hands the branch ID, cast to long, to the application's new-hardware view. It runs no
        /// name dialog or uniqueness check.
        /// </summary>
        private void AddCamera(object state)
        {
            ApplicationViewModel.ViewModel.ShowNewHardwareView.Invoke((long)ApplicationViewModel.ViewModel.ConfigModeBranchID, HardwareCategory.Camera);
        }

        private void AddUser(object state)
        {
            GetNameAndPasswordViewModel viewModel = new GetNameAndPasswordViewModel();
            viewModel.Init(Configuration.ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
            viewModel.Message = TextResources.Resource1.AddEntityMessageUser;
            viewModel.Name = TextResources.Resource1.AddEntityNameUser;

            bool? result;
            // Repeats while the user confirms but the name is taken; cancelling exits with result
            // false and creates nothing. The same view model is reused, so typed values survive
            // into the next round.
            do
            {
                GetNameAndPasswordView dialog = new GetNameAndPasswordView { DataContext = viewModel };

                // Centers on the owner only when the view model has no stored window bounds.
                // UpdateConfiguration then runs after every close, including a cancel.
                if (!viewModel.Initialized)
                {
                    dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }

                result = VmsDialogs.ShowDialog(dialog);
                viewModel.UpdateConfiguration();
            } while ((result != null) && ((bool)result == true) && (!CheckUniqueNameForType(viewModel.Name, EntityType.User)));

            if ((result != null) && ((bool)result == true))
            {
                // Name and password are copied into locals, so the background lambda does not read
                // the view model.
                string name = viewModel.Name;
                string pass = viewModel.Password;
                // Cleared so that CreateNewEntityCallback skips the alarm wizard for a new user.
                _startAlarmWizard = false;

                // The wait cursor is reset in CreateNewEntityCallback on the UI thread.
                DelegateUtils.SetWaitCursor();
                // The task is created cold so that the continuation can be attached before Start.
                // The empty string is passed as CreateUser's fourth argument.
                Task<MethodResult<long>> t = new Task<MethodResult<long>>(() =>
                {
                    return InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID).EntityAgent.CreateUser(
                        ApplicationViewModel.ViewModel.ConfigModeBranchID, name, pass, "");
                });
                t.ContinueWith(CreateNewEntityCallback);
                t.Start();
            }
        }

        private void AddAlarm(object state)
        {
            string message = TextResources.Resource1.AddEntityMessageAlarm;
            string name = TextResources.Resource1.AddEntityNameAlarm;
            EntityType type = EntityType.Alarm;

            GetNameViewModel viewModel = new GetNameViewModel();
            viewModel.Init(Configuration.ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
            viewModel.Message = message;
            viewModel.Name = name;

            bool? result;
            do
            {
                // Reset before each dialog and then taken from dialog.Wizard, so the flag reflects
                // the last dialog close.
                _startAlarmWizard = false;
                GetAlarmNameView dialog = new GetAlarmNameView { DataContext = viewModel };

                if (!viewModel.Initialized)
                {
                    dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }

                result = VmsDialogs.ShowDialog(dialog);
                viewModel.UpdateConfiguration();
                _startAlarmWizard = dialog.Wizard;
            } while ((result != null) && ((bool)result == true) && (!CheckUniqueNameForType(viewModel.Name, EntityType.Alarm)));

            if ((result != null) && ((bool)result == true))
            {
                name = viewModel.Name;
                // The branch ID is read here on the UI thread, while the installation ID is read
                // inside the lambda on the worker thread.
                long branchID = (long)ApplicationViewModel.ViewModel.ConfigModeBranchID;

                DelegateUtils.SetWaitCursor();
                Task<MethodResult<long>> t = new Task<MethodResult<long>>(() =>
                {
                    return InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID).EntityAgent.CreateEntity(
                    branchID, type, name);
                });
                t.ContinueWith(CreateNewEntityCallback);
                t.Start();
            }
        }

        private void FindDevicesCommandHandler()
        {
            // Opens the device finder for the current branch, cast to long.
            ApplicationViewModel.ViewModel.ShowDeviceFinderView.Invoke((long)ApplicationViewModel.ViewModel.ConfigModeBranchID);
        }

        protected void CreateNewEntityCallback(Task<MethodResult<long>> task)
        {
            // Runs as a task continuation on a pool thread, so it re-enters itself on the
            // dispatcher before touching UI or dialogs.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<MethodResult<long>>>(CreateNewEntityCallback), task);
                return;
            }

            DelegateUtils.ResetWaitCursor();

            // If the creation lambda threw, reading Result rethrows the exception here, wrapped in
            // an AggregateException.
            MethodResult<long> result = task.Result;
            if (result.Result != Error.OK)
            {
                VmsDialogs.ShowError(TextResources.Resource1.AddEntityError, string.Empty, result.Result);
                return;
            }

            // Pauses before loading the new entity.
            ThreadUtils.SleepAfterCreateNewEntity();

            if (_startAlarmWizard)
            {
                // It looks like the configuration is not loaded when it was just created. 
                MethodResult<HeavyweightEntities.Alarm> alarmResult = InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntities.Alarm>(result.ReturnValue);
                // Retries load the alarm up to 8 more times, each after another pause, so at most
                // 9 fetches in total. For example, if the 8th retry still fails, counter reaches
                // 8, the error is logged and the loop stops.
                if (alarmResult.Result != Error.OK)
                {
                    int counter = 0;
                    while (alarmResult.Result != Error.OK)
                    {
                        ThreadUtils.SleepAfterCreateNewEntity();
                        alarmResult = InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntities.Alarm>(result.ReturnValue);
                        counter++;
                        if (counter >= 8)
                        {
                            Log.Error($"{nameof(CreateNewEntityCallback)}", "Could not load Alarm after it was created, maybe Sub Core was synchronized to late");
                            break;
                        }
                    }
                }
                if (alarmResult.Result == Error.OK)
                {
                    HeavyweightEntities.Alarm alarm = alarmResult.ReturnValue;

                    // The wizard returns the edited alarm, or null when it is abandoned. On null,
                    // the new alarm is deleted and no config layer view model is opened.
                    alarm = ApplicationViewModel.ViewModel.ShowNewAlarmWizardView.Invoke(alarm);

                    if (alarm == null)
                    {
                        InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID).EntityAgent.DeleteEntity(result.ReturnValue);
                        return;
                    }
                    else
                    {
                        // Storing the SetEntity outcome in result.Result makes the tail check
                        // below depend on it.
                        result.Result = InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID).EntityAgent.SetEntity(alarm);
                        if (result.Result != Error.OK)
                        {
                            VmsDialogs.ShowError(TextResources.Resource1.AddEntityError, string.Empty, result.Result);
                        }
                    }
                }
                else
                {
                    VmsDialogs.ShowError(TextResources.Resource1.AddEntityError, string.Empty, result.Result);
                }
            }

            // Shared tail for alarms and users. If the lightweight entity or its config layer view
            // model comes back null, the method returns without adding anything or showing a
            // message.
            if (result.Result == Error.OK)
            {
                global::SolneDor.BusinessLogic.LightweightEntity lle = InstallationManager.GetLightweightEntity(ApplicationViewModel.ViewModel.ConfigModeInstallationID, result.ReturnValue);
                if (lle != null)
                {
                    global::SolneDor.Controls.ViewModels.Configuration.ConfigLayerViewModel vm = ApplicationViewModel.ViewModel.GetConfigLayerViewModel.Invoke(lle);
                    if (vm != null)
                    {
                        result.Result = vm.Init(lle);
                        if (result.Result == Error.OK)
                        {
                            ApplicationViewModel.ViewModel.AddConfigLayerViewModel(vm);
                            return;
                        }

                        VmsDialogs.ShowError(TextResources.Resource1.AddEntityError, string.Empty, result.Result);
                        return;
                    }
                }
            }
            else
            {
                VmsDialogs.ShowError(TextResources.Resource1.AddEntityError, string.Empty, result.Result);
                return;
            }
        }

        /// <summary>
        /// The installation ID is ignored: buttons are recomputed for the current config-mode
        /// installation whichever installation raised the event.
        /// </summary>
        private void InstallationChanged(Guid installationID)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Guid>(InstallationChanged), installationID);
                return;
            }

            CheckButtonsVisibility();
        }
    }
}
