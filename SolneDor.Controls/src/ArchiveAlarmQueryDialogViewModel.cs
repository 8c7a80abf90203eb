/*
 * Backs the archive alarm query dialog. It builds three checkable lists (cameras, alarm scenarios
 * and alarm classifications) from every installation that InstallationManager reports, and
 * pre-checks entries from each installation's stored archive settings. It also holds the From/Till
 * time range for the query. The constructor sets a one-hour range and calls ApplyConfig to fill
 * the lists, and the commands then change the range, toggle checks or set DialogResult. Callers
 * read the Selected* properties, FromAsLong and ToAsLong, while UpdateConfig writes the checked
 * items back into the per-installation settings so the next ApplyConfig restores them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.GridControl;
using SolneDor.Controls.ViewModels;

namespace SolneDor.Controls
{
    public class ArchiveAlarmQueryDialogViewModel : ViewModels.WindowPositioningViewModel
    {
        private bool _isAdditionalInfoSelected;
        private string _additionalInfo;
        private string _userComment;
        private bool? _dialogResult;
        /// <summary>
        /// Read from configuration on every get, so it reflects the current configuration value
        /// rather than a copy taken at construction.
        /// </summary>
        public bool ShowFilteredSearchResultsOnly => ConfigurationManager.Conf.ShowFilteredSearchResultsOnly;
        public bool IsAdditionalInfoSelected { get { return _isAdditionalInfoSelected; } set { Set<bool>(ref _isAdditionalInfoSelected, value); } }
        public string AdditionalInfo { get { return _additionalInfo; } set { Set<string>(ref _additionalInfo, value); } }
        public string UserComment { get { return _userComment; } set { Set<string>(ref _userComment, value); } }
        /// <summary>
        /// Stays null until OkPressed or CancelPressed assigns true or false.
        /// </summary>
        public bool? DialogResult { get { return _dialogResult; } set { Set<bool?>(ref _dialogResult, value); } }

        /// <summary>
        /// Each list is filled by its Init* method, and the items' IsChecked flags are the
        /// selection state that the Selected* properties and UpdateConfig read back.
        /// </summary>
        public ObservableCollection<QueryPanelItemViewModel> AlarmScenariosBinding { get; private set; }
        public ObservableCollection<QueryPanelItemViewModel> AlarmClassificationsBinding { get; private set; }
        public ObservableCollection<QueryPanelItemViewModel> VideoSourcesBinding { get; private set; }

        public ICommand OneHourCommand { get; set; }
        public ICommand OneWeekCommand { get; private set; }
        public ICommand OneDayCommand { get; private set; }
        public ICommand TodayCommand { get; private set; }
        public ICommand OkayCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand SelectAllCommand { get; private set; }
        public ICommand DeselectAllCommand { get; private set; }

        public ICommand SelectAllCamsCommand { get; private set; }
        public ICommand DeselectAllCamsCommand { get; private set; }

        /// <summary>
        /// The array has one slot per listed camera and keeps list positions, so unchecked items
        /// leave 0 in their slot. For example, three cameras with only the second checked (ID 42)
        /// give [0, 42, 0].
        /// </summary>
        public long[] SelectedVideoSources
        {
            get
            {
                var result = new long[VideoSourcesBinding.Count];
                for (var i = 0; i < VideoSourcesBinding.Count; i++)
                {
                    if (VideoSourcesBinding[i].IsChecked)
                    {
                        result[i] = VideoSourcesBinding[i].ID;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Returns the entities of the checked cameras in list order. Each entity carries its
        /// InstallationID, which is what allows selections to be split per installation.
        /// </summary>
        public List<LightweightEntity> SelectedVideoSourceEntities
        {
            get { return VideoSourcesBinding.Where(t => t.IsChecked).Select(t => t.Entity).ToList(); }
        }

        public List<LightweightEntity> SelectedAlarmScenarioEntities
        {
            get { return AlarmScenariosBinding.Where(t => t.IsChecked).Select(t => t.Entity).ToList(); }
        }

        public List<long> SelectedAlarmClassifications
        {
            get
            {
                return AlarmClassificationsBinding.Where(t => t.IsChecked).Select(t => t.ID).ToList();
            }
        }

        /// <summary>
        /// Works like SelectedVideoSources: it is positional and gives 0 for unchecked scenarios.
        /// </summary>
        public long[] SelectedAlarmScenarios
        {
            get
            {
                var result = new long[AlarmScenariosBinding.Count];
                for (var i = 0; i < AlarmScenariosBinding.Count; i++)
                {
                    if (AlarmScenariosBinding[i].IsChecked)
                    {
                        result[i] = AlarmScenariosBinding[i].ID;
                    }
                }

                return result;
            }
        }

        public TimeFromTillViewModel TimeFromTillViewModel { get; }

        public ArchiveAlarmQueryDialogViewModel()
        {
            // The range must exist before SetTimeToOneHour writes into it at the end of the
            // constructor.
            TimeFromTillViewModel = new TimeFromTillViewModel();

            OneHourCommand = new RelayCommand(param => { SetTimeToOneHour(); });
            OneWeekCommand = new RelayCommand(param => { SetTimeToOneWeek(); });
            OneDayCommand = new RelayCommand(param => { SetTimeToOneDay(); });
            TodayCommand = new RelayCommand(param => { SetTimeToToday(); });
            CancelCommand = new RelayCommand(param => { CancelPressed(); });
            OkayCommand = new RelayCommand(param => { OkPressed(); });
            // These two pass the command parameter through, which must be the SimpleGridControl
            // showing the list; only the rows that grid currently shows are changed. The camera
            // commands below ignore their parameter and change every camera.
            SelectAllCommand = new RelayCommand(SelectAll);
            DeselectAllCommand = new RelayCommand(DeselectAll);
            SelectAllCamsCommand = new RelayCommand(param => { SelectAllCams(); });
            DeselectAllCamsCommand = new RelayCommand(param => { DeselectAllCams(); });

            VideoSourcesBinding = new ObservableCollection<QueryPanelItemViewModel>();
            AlarmScenariosBinding = new ObservableCollection<QueryPanelItemViewModel>();
            AlarmClassificationsBinding = new ObservableCollection<QueryPanelItemViewModel>();

            // The collections must already exist here because ApplyConfig clears and refills them.
            SetTimeToOneHour();
            ApplyConfig();
        }

        private void SelectAll(object param)
        {
            SelectDeselectAllItems(true, param);
        }

        private void DeselectAll(object param)
        {
            SelectDeselectAllItems(false, param);
        }

        /// <summary>
        /// If the parameter is not a SimpleGridControl, nothing happens.
        /// </summary>
        private void SelectDeselectAllItems(bool isChecked, object param)
        {
            var gridControl = param as SimpleGridControl;
            if (gridControl == null) return;
            SelectDeselectAllItems(isChecked, gridControl);
        }

        private void SelectDeselectAllItems(bool isChecked, SimpleGridControl gridControl)
        {
            // VisibleItems limits the change to rows the grid currently displays, and rows of any
            // other item type are skipped.
            foreach (var item in gridControl.VisibleItems)
            {
                var queryPanelcItemViewModel = item as QueryPanelItemViewModel;
                if (queryPanelcItemViewModel == null) continue;
                // Only items whose state differs are assigned, so items already in the target
                // state are left untouched.
                if (queryPanelcItemViewModel.IsChecked == !isChecked)
                {
                    queryPanelcItemViewModel.IsChecked = isChecked;
                }
            }
        }

        /// <summary>
        /// Rebuilds all three lists from the current installations and settings, the same steps as
        /// ApplyConfig.
        /// </summary>
        public void Init(Guid installationID)
        {
            InitVideoSourcesCollection();
            InitAlarmScenariosCollection();
            InitAlarmClassificationsCollection();
        }

        /// <summary>
        /// Builds one block of items per installation, each block sorted on its own and then
        /// appended. The result is therefore ordered within each installation, not across all of
        /// them.
        /// </summary>
        private void InitAlarmClassificationsCollection()
        {
            AlarmClassificationsBinding.Clear();

            foreach (var installationID in InstallationManager.GetInstance().GetInstallationIDs())
            {
                var installation = InstallationManager.GetInstance().GetInstallation(installationID);

                if (installation != null)
                {
                    var entityAgent = installation.EntityAgent;
                    var settings = ConfigurationManager.Conf.GetInstallationSettings(installationID);

                    var tempAlarmClassificationPanelItemList = new List<QueryPanelItemViewModel>();
                    var multiAlarmClassificationsRr = entityAgent.GetHeavyweightEntityByID<AlarmClassifications>(116);

                    // When the lookup does not report Error.OK, this installation adds no entries,
                    // but the loop still continues with the next installation.
                    if (multiAlarmClassificationsRr.Result == Error.OK)
                    {
                        foreach (var classification in multiAlarmClassificationsRr.ReturnValue.Classifications)
                        {
                            // An item starts checked when its ID is in this installation's stored
                            // classification selection.
                            var isChecked = settings.ArchiveSelectedAlarmClassificationIDs.Contains(classification.ID);
                            tempAlarmClassificationPanelItemList.Add(new QueryPanelItemViewModel(classification.Name, isChecked, classification.ID));
                        }
                    }
                    // Sorting relies on QueryPanelItemViewModel's own ordering.
                    tempAlarmClassificationPanelItemList.Sort();
                    AlarmClassificationsBinding.AddRange(tempAlarmClassificationPanelItemList);
                }
            }
        }

        /// <summary>
        /// Converts the range ends with TimeConversion.DateTimeToLong so that callers get them as
        /// query bounds.
        /// </summary>
        public long FromAsLong => Base.TimeConversion.DateTimeToLong(TimeFromTillViewModel.From.Value);
        public long ToAsLong => Base.TimeConversion.DateTimeToLong(TimeFromTillViewModel.Till.Value);

        private void SetTimeToOneHour()
        {
            // Each preset reads DateTime.Now separately for From and Till, so the span can exceed
            // the nominal length by the time between the two reads.
            TimeFromTillViewModel.From.Value = DateTime.Now.AddHours(-1);
            TimeFromTillViewModel.Till.Value = DateTime.Now;
        }

        private void SetTimeToOneWeek()
        {
            TimeFromTillViewModel.From.Value = DateTime.Now.AddDays(-7);
            TimeFromTillViewModel.Till.Value = DateTime.Now;
        }

        private void SetTimeToOneDay()
        {
            TimeFromTillViewModel.From.Value = DateTime.Now.AddDays(-1);
            TimeFromTillViewModel.Till.Value = DateTime.Now;
        }

        private void SetTimeToToday()
        {
            // Covers the whole calendar day. For example, at 14:30 From becomes 00:00 today and
            // Till becomes 00:00 tomorrow.
            TimeFromTillViewModel.From.Value = DateTime.Now.Date;
            TimeFromTillViewModel.Till.Value = DateTime.Now.Date.AddDays(1);
        }

        private void CancelPressed()
        {
            DialogResult = false;
        }

        private void OkPressed()
        {
            DialogResult = true;
        }

        private void SelectAllCams()
        {
            // Changes every camera in the list, including rows a grid filter may currently hide.
            foreach (var video in VideoSourcesBinding)
            {
                video.IsChecked = true;
            }
        }

        private void DeselectAllCams()
        {
            foreach (var video in VideoSourcesBinding)
            {
                video.IsChecked = false;
            }
        }

        #region private methods
        /// <summary>
        /// Cameras are appended in the order the entity agent returns them, installation by
        /// installation, and unlike the other two lists they are not sorted.
        /// </summary>
        private void InitVideoSourcesCollection()
        {
            VideoSourcesBinding.Clear();
            foreach (var currentInstallationID in InstallationManager.GetInstance().GetInstallationIDs())
            {
                // Installations that GetInstallation cannot return are skipped, as in the other
                // Init methods.
                var installation = InstallationManager.GetInstance().GetInstallation(currentInstallationID);
                if (installation == null) continue;
                var entAgent = installation.EntityAgent;
                var authAgent = installation.AuthAgent;
                var allCameras = entAgent.GetLightweightEntitiesByType(EntityType.CAMERA);
                // Drops any camera whose own entity or any parent is disabled, before rights are
                // considered.
                allCameras = allCameras.FindAll(entity => entAgent.IsEntityAndAllParentsEnabled(entity.ID));
                // Administrators see every enabled camera. Other users see only cameras on which
                // they hold USE_SEE_VIEWS.
                if (!authAgent.CurrentUserIsAdmin)
                {
                    allCameras = allCameras.FindAll(entity => entity.CurrentUserHasRight(RightType.USE_SEE_VIEWS));
                }
                var installationSettings = ConfigurationManager.Conf.GetInstallationSettings(currentInstallationID);
                foreach (var cam in allCameras)
                {
                    var isChecked = false;
                    // A camera starts checked when its ID is in this installation's stored
                    // video-source selection.
                    if (installationSettings.ArchiveSelectedVideoSourceIDs.Contains(cam.ID))
                    {
                        isChecked = true;
                    }
                    VideoSourcesBinding.Add(new QueryPanelItemViewModel(cam, isChecked));
                }
            }
        }

        private void InitAlarmScenariosCollection()
        {
            // A single AlarmInformation instance converts every alarm's priority into the
            // localized number that is passed as the item's third constructor argument.
            var alarmInformation = new AlarmInformation();

            AlarmScenariosBinding.Clear();
            foreach (var installationID in InstallationManager.GetInstance().GetInstallationIDs())
            {
                var installation = InstallationManager.GetInstance().GetInstallation(installationID);

                if (installation != null)
                {
                    var entityAgent = installation.EntityAgent;

                    // Only this installation's alarms are fetched. Each alarm is resolved through
                    // this installation's entity agent, and only those with an entity there are added.
                    var userAuthorizedAlarms = GetAlarmsForCurrentUser(installationID);
                    var settings = ConfigurationManager.Conf.GetInstallationSettings(installationID);
                    
                    var tempAlarmInformationList = new List<QueryPanelItemViewModel>();
                    foreach (var alarm in userAuthorizedAlarms)
                    {
                        var isChecked = false;
                        // A scenario starts checked when its ID is in this installation's stored
                        // alarm selection.
                        if (settings.ArchiveSelectedAlarmIDs.Contains(alarm.ID))
                        {
                            isChecked = true;
                        }
                        var lightweigtEntity = entityAgent.GetLightweightEntity(alarm.ID);
                        if (lightweigtEntity != null)
                        {
                            tempAlarmInformationList.Add(new QueryPanelItemViewModel(lightweigtEntity, isChecked, alarmInformation.GetLocalizedPriorityNumberAsInt(alarm.Priority)));
                        }
                    }
                    tempAlarmInformationList.Sort();
                    AlarmScenariosBinding.AddRange(tempAlarmInformationList);
                }
            }
        }

        /// <summary>
        /// Concatenates the per-installation results in installation order.
        /// </summary>
        internal List<Alarm> GetAlarmsForCurrentUser()
        {
            var alarmList = new List<Alarm>();
            foreach (var installationID in InstallationManager.GetInstance().GetInstallationIDs())
            {
                alarmList.AddRange(GetAlarmsForCurrentUser(installationID));
            }
            return alarmList;
        }
        /// <summary>
        /// Returns an empty list for an unknown installation. Administrators get every alarm
        /// scenario, and other users only those whose ProfileIDs contain their current profile ID.
        /// </summary>
        internal List<Alarm> GetAlarmsForCurrentUser(Guid installationID)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(installationID);
            if (installation == null) return new List<Alarm>();
            var alarmAgent = installation.AlarmAgent;
            var eventAgent = installation.EventAgent;
            var authAgent = installation.AuthAgent;
            var profileID = eventAgent.GetCurrentUserProfile().ID;
            var userAuthorizedAlarms = alarmAgent.GetAllAlarmScenarios();
            if (!authAgent.CurrentUserIsAdmin)
            {
                // Scenarios with null ProfileIDs are excluded for non-administrators instead of
                // causing an exception.
                userAuthorizedAlarms = userAuthorizedAlarms.FindAll(alarm => alarm.ProfileIDs != null && alarm.ProfileIDs.Contains(profileID));
            }
            return userAuthorizedAlarms;
        }

        /// <summary>
        /// Alarm and camera selections are split by each entity's InstallationID, so an
        /// installation with nothing checked receives an empty list, which clears its earlier
        /// selection. Classification IDs are not split, and every installation is assigned the same
        /// list instance.
        /// </summary>
        internal void UpdateConfig()
        {
            var selectedAlarms = GetSelectedAlarmScenarioIDs();
            var selectedLightweightCams = GetSelectedCamIDs();
            var selectedClassificationIds = GetSelectedAlarmClassificationIDs();
            foreach (var installaionId in InstallationManager.GetInstance().GetInstallationIDs())
            {
                var settings = ConfigurationManager.Conf.GetInstallationSettings(installaionId);
                settings.ArchiveSelectedAlarmIDs = selectedAlarms.FindAll(e => installaionId.Equals(e.InstallationID)).ConvertAll(e => e.ID);
                settings.ArchiveSelectedVideoSourceIDs = selectedLightweightCams.FindAll(e => installaionId.Equals(e.InstallationID)).ConvertAll(e => e.ID);
                settings.ArchiveSelectedAlarmClassificationIDs = selectedClassificationIds;
            }
        }

        /// <summary>
        /// Rebuilds the lists from the stored settings, so checks made since the last UpdateConfig
        /// are discarded.
        /// </summary>
        internal void ApplyConfig()
        {
            InitVideoSourcesCollection();
            InitAlarmScenariosCollection();
            InitAlarmClassificationsCollection();
        }

        /// <summary>
        /// Despite its name, it returns the checked camera entities rather than IDs, so that
        /// UpdateConfig can group them by InstallationID.
        /// </summary>
        private List<LightweightEntity> GetSelectedCamIDs()
        {
            var result = new List<LightweightEntity>();

            foreach (var videoControl in VideoSourcesBinding)
            {
                if (videoControl.IsChecked)
                {
                    result.Add(videoControl.Entity);
                }
            }

            return result;
        }

        private List<long> GetSelectedAlarmClassificationIDs()
        {
            var result = new List<long>();

            foreach (var alarmClassification in AlarmClassificationsBinding)
            {
                if (alarmClassification.IsChecked)
                {
                    result.Add(alarmClassification.ID);
                }
            }

            return result;
        }

        private List<LightweightEntity> GetSelectedAlarmScenarioIDs()
        {
            var result = new List<LightweightEntity>();

            foreach (var item in AlarmScenariosBinding)
            {
                if (item.IsChecked)
                {
                    result.Add(item.Entity);
                }
            }

            return result;
        }

        /// <summary>
        /// A bounds object that was never initialized gets a 700 × 633 size at the origin. The
        /// position is then recomputed to centre the dialog, so a stored Left/Top survives only
        /// when neither a screen nor the main window is found.
        /// </summary>
        public override void Init(WindowBounds conf)
        {
            if (!conf.Initialized)
            {
                conf.Left = 0;
                conf.Top = 0;
                conf.Width = 700;
                conf.Height = 633;
                conf.Initialized = true;
            }

            var mainWindowModel = ApplicationViewModel.ViewModel.MainWindow;
            // Prefers the screen that holds the main window model, and falls back to
            // GetCurrentScreenOfMainWindow when that model is null.
            var mainWindowCurrentScreen = mainWindowModel != null ? ApplicationViewModel.ViewModel.GetCurrentScreenOfWindow(mainWindowModel) : ApplicationViewModel.ViewModel.GetCurrentScreenOfMainWindow();
            if (mainWindowCurrentScreen != null)
            {
                // Centres within the working area. For example, a working area at Left 0 and 1920
                // wide with Width 700 gives Left = 0 + (1920 − 700) / 2 = 610.
                conf.Left = mainWindowCurrentScreen.WorkingArea.Left +
                            (mainWindowCurrentScreen.WorkingArea.Width - conf.Width) / 2;
                conf.Top = mainWindowCurrentScreen.WorkingArea.Top +
                           (mainWindowCurrentScreen.WorkingArea.Height - conf.Height) / 2;
            }
            else if (mainWindowModel != null)
            {
                // With no screen found, it centres over the main window's own bounds, and the int
                // cast truncates any fractional result.
                conf.Left = (int)(mainWindowModel.Left +
                            (mainWindowModel.Width - conf.Width) / 2);
                conf.Top = (int)(mainWindowModel.Top +
                           (mainWindowModel.Height - conf.Height) / 2);
            }

            // The base class receives the bounds only after size and position are final.
            base.Init(conf);
        }
    }
        #endregion
}
