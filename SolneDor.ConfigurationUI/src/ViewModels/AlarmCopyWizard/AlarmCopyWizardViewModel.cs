/*
 * Holds the state of a wizard that copies an existing alarm under a new name to a chosen set of
 * cameras and users or groups. The constructor builds two selection lists from the source alarm's
 * installation. Cameras come only from the alarm's own branch, and profiles come from all
 * branches. Profiles the source alarm already has are preselected. Each list calls back on
 * selection changes to keep its selected count current, and the camera count decides whether the
 * camera step may move on. UpdateEntities copies the choices into ConfiguredAlarms and has to be
 * called before that object holds anything.
 */
using System.Windows;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;
using SolneDor.Controls;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.ConfigurationUI.ViewModels.AlarmCopyWizard
{
    public class AlarmCopyWizardViewModel : DependencyObject
    {
        /// <summary>
        /// Created empty in the constructor and filled only by UpdateEntities.
        /// </summary>
        public CopyAlarmInfo ConfiguredAlarms;
        public Alarm SourceAlarm;

        public static readonly DependencyProperty ExampleAlarmNameProperty =
            DependencyProperty.Register("ExampleAlarmName", typeof(string), typeof(AlarmCopyWizardViewModel));

        public string ExampleAlarmName
        {
            get { return (string)GetValue(ExampleAlarmNameProperty); }
            set { SetValue(ExampleAlarmNameProperty, value); }
        }

        public static readonly DependencyProperty NewAlarmNameProperty =
            DependencyProperty.Register("NewAlarmName", typeof(string), typeof(AlarmCopyWizardViewModel),
            new PropertyMetadata(OnNewAlarmNameChanged));

        public string NewAlarmName
        {
            get { return (string)GetValue(NewAlarmNameProperty); }
            set { SetValue(NewAlarmNameProperty, value); }
        }

        /// <summary>
        /// Keeps the preview text in step with the name: every change of NewAlarmName rebuilds
        /// ExampleAlarmName by formatting Resource1.AlarmName_Example with the new value.
        /// </summary>
        public static void OnNewAlarmNameChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var p = (AlarmCopyWizardViewModel)source;

            p.ExampleAlarmName = string.Format(Resource1.AlarmName_Example, p.NewAlarmName);
        }

        public static readonly DependencyProperty NumberOfSelectedCamerasProperty =
            DependencyProperty.Register("NumberOfSelectedCameras", typeof(int), typeof(AlarmCopyWizardViewModel));

        public int NumberOfSelectedCameras
        {
            get { return (int)GetValue(NumberOfSelectedCamerasProperty); }
            set { SetValue(NumberOfSelectedCamerasProperty, value); }
        }

        public static readonly DependencyProperty CameraSelectionCanNextProperty =
            DependencyProperty.Register("CameraSelectionCanNext", typeof(bool), typeof(AlarmCopyWizardViewModel));

        public static readonly DependencyProperty NumberOfSelectedUsersProperty =
            DependencyProperty.Register("NumberOfSelectedUsers", typeof(int), typeof(AlarmCopyWizardViewModel));

        public int NumberOfSelectedUsers
        {
            get { return (int)GetValue(NumberOfSelectedUsersProperty); }
            set { SetValue(NumberOfSelectedUsersProperty, value); }
        }

        public bool CameraSelectionCanNext
        {
            get { return (bool)GetValue(CameraSelectionCanNextProperty); }
            set { SetValue(CameraSelectionCanNextProperty, value); }
        }

        public EntitySelectionListViewModel Cameras { get; private set; }

        /// <summary>
        /// Recounts from scratch on every change rather than adjusting the count, so the result
        /// always matches the list. For example, 2 of 5 cameras selected gives 2 and sets
        /// CameraSelectionCanNext to true; none selected gives 0 and sets it to false.
        /// </summary>
        private void OnCameraSelectionChanged()
        {
            NumberOfSelectedCameras = 0;

            foreach (EntitySelectionViewModel v in Cameras.Elements)
            {
                if (v.IsSelected)
                {
                    NumberOfSelectedCameras++;
                }
            }

            if (NumberOfSelectedCameras > 0)
            {
                CameraSelectionCanNext = true;
                return;
            }

            CameraSelectionCanNext = false;
        }

        public EntitySelectionListViewModel Users { get; private set; }

        /// <summary>
        /// Recounts the selected users and groups the same way; unlike the camera count, this count
        /// gates no step.
        /// </summary>
        private void OnUsersSelectionChanged()
        {
            NumberOfSelectedUsers = 0;

            foreach (EntitySelectionViewModel v in Users.Elements)
            {
                if (v.IsSelected)
                {
                    NumberOfSelectedUsers++;
                }
            }

        }

        public AlarmCopyWizardViewModel(Alarm alarm)
        {
            // The source alarm's branch, read through its lightweight entity, limits the camera
            // list below to that one branch.
            var branch = InstallationManager.GetInstance().GetInstallation(alarm.InstallationID).EntityAgent.GetLightweightEntity(alarm.ID).GetBranchID();

            Cameras = new EntitySelectionListViewModel(
                InstallationManager.GetInstance().GetInstallation(alarm.InstallationID).EntityAgent,
                branch,
                EntitySelectionBranches.SINGLE_BRANCH,
                new global::System.Collections.Generic.List<SolneDor.Base.EntityType>() { Base.EntityType.Camera },
                p => false,
                p => true,
                false,
                OnCameraSelectionChanged);

            Users = new EntitySelectionListViewModel(
                InstallationManager.GetInstance().GetInstallation(alarm.InstallationID).EntityAgent,
                branch,
                EntitySelectionBranches.ALL_BRANCHES,
                new global::System.Collections.Generic.List<SolneDor.Base.EntityType>(EntityTypeLists.Profile),
                p => false,
                p => true,
                false,
                OnUsersSelectionChanged);

            CameraSelectionCanNext = false;
            NewAlarmName = alarm.Name;
            // Setting NewAlarmName runs OnNewAlarmNameChanged only when the value differs from the
            // current one. When alarm.Name is null it equals the default and no callback runs, so
            // the example text is also set here directly.
            ExampleAlarmName = string.Format(Resource1.AlarmName_Example, NewAlarmName);
            SourceAlarm = alarm;
            ConfiguredAlarms = new SolneDor.BusinessLogic.CopyAlarmInfo();

            // Preselects each listed profile whose ID is already in the source alarm's ProfileIDs,
            // so the copy starts with the same users or groups.
            foreach (EntitySelectionViewModel v in Users.Elements)
            {
                if (SourceAlarm.ProfileIDs.Contains(v.ID))
                {
                    v.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Appends the selected users or groups and cameras to the lists of ConfiguredAlarms
        /// without clearing them first, so entries from an earlier call remain. The chosen name is
        /// stored as Prefix.
        /// </summary>
        public void UpdateEntities()
        {

            foreach (EntitySelectionViewModel v in Users.Elements)
            {
                if (v.IsSelected)
                {
                    ConfiguredAlarms.AffectedUsersOrGroups.Add(v.Entity);
                }
            }

            foreach (EntitySelectionViewModel v in Cameras.Elements)
            {
                if (v.IsSelected)
                {
                    ConfiguredAlarms.AffectedCameras.Add(v.Entity);
                }
            }


            ConfiguredAlarms.AlarmToCopy = SourceAlarm;
            ConfiguredAlarms.Prefix = NewAlarmName;
        }
    }
}
