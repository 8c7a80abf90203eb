using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using System;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// This class is used to select an alarm in a dialog window
    /// </summary>
    public class AlarmManagerExtensionAlarmViewModel : DependencyObject
    {

        /// <summary>
        /// Contains the ID of the selected Installation.
        /// </summary>
        private Guid InstallationID;

        /// <summary>
        /// The IEntityAgent of the selected Installation.
        /// </summary>
        public IEntityAgent EntAgent
        {
            // Resolved on every read, so it follows the installation registered under the stored
            // ID at that moment.
            get { return InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent; }
        }

        /// <summary>
        /// Contains the list of currently known alarms.
        /// </summary>
        public ObservableCollection<LightweightEntity> AlarmList { get; protected set; }

        /// <summary>
        /// Gets / Sets the currently selected alarm.
        /// </summary>
        public static readonly DependencyProperty SelectedAlarmProperty =
            DependencyProperty.Register("SelectedAlarm", typeof(LightweightEntity),
                typeof(AlarmManagerExtensionAlarmViewModel), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets / Sets the currently selected alarm.
        /// </summary>
        public LightweightEntity SelectedAlarm
        {
            // Starts as null until the dialog sets a selection.
            get { return (LightweightEntity)GetValue(SelectedAlarmProperty); }
            set { SetValue(SelectedAlarmProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmManagerExtensionAlarmViewModel"/> class.
        /// </summary>
        /// <param name="installationID">The ID of the installation for which the list of alarms should be displayed.</param>
        public AlarmManagerExtensionAlarmViewModel(Guid installationID)
        {
            // Must be set before the alarm list is built, because the entity agent is looked up by
            // this ID.
            InstallationID = installationID;
            // The list is filled once here; alarms added to the installation later do not appear
            // in it.
            AlarmList = new ObservableCollection<LightweightEntity>(EntAgent.GetLightweightEntitiesByType(EntityType.Alarm));
        }
    }
}
