/*
 * Shows an access control area on a configuration page. UpdateViewModel copies the area's enabled
 * flag, its name and its physical parent's name into three WPF dependency properties, and
 * UpdateEntity writes only the enabled flag back to the area. Each property has a guarded setter
 * that stores the value with SetValue and raises PropertyChanged, and the registered metadata
 * sends value changes to OnPagePropertyChanged.
 */
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.AccessControl
{
    public class AccessControlAreaGeneralConfigPageViewModel : ConfigPageViewModel
    {
        #region Private Fields

        private static Base.ILogger Log = Base.LoggerFactory.GetLogger(typeof(AccessControlAreaGeneralConfigPageViewModel));

        #endregion Private Fields
        #region Public Properties

        public bool IsActivated
        {
            get => (bool)GetValue(IsActivatedProperty);
            set
            {
                // Returns before SetValue and the notification when the value is unchanged, so
                // setting true twice in a row notifies only once.
                if (IsActivated == value) return;

                SetValue(IsActivatedProperty, value);
                RaisePropertyChanged("IsActivated");
            }
        }
        public string Name
        {
            get => (string)GetValue(NameProperty);
            set
            {
                // Ordinal comparison counts case differences as changes, so going from "Door" to
                // "door" is stored and notified, while null to null returns early.
                if (string.Equals(Name, value, global::System.StringComparison.Ordinal)) return;

                SetValue(NameProperty, value);
                RaisePropertyChanged("Name");
            }
        }
        public string DeviceName
        {
            get => (string)GetValue(DeviceNameProperty);
            set
            {
                if (string.Equals(DeviceName, value, global::System.StringComparison.Ordinal)) return;

                SetValue(DeviceNameProperty, value);
                RaisePropertyChanged("DeviceName");
            }
        }

        #endregion Public Properties
        #region Public Constructors

        public AccessControlAreaGeneralConfigPageViewModel()
        {
            PageCaption = Resource1.Common;
        }

        #endregion Public Constructors
        #region Public Methods

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            // The three assignments below run while IgnoreModified is true, so any change
            // callbacks they trigger see the flag set, and it is set back to false after the last
            // one.
            IgnoreModified = true;

            IsActivated = Area.Enabled;
            Name = Area.Name;
            // The device name comes from the area's direct physical parent in the lightweight
            // entity tree.
            DeviceName = LayerLightweightEntity.GetPhysicalParent().Name;

            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // Only the enabled flag is written back, and Name and DeviceName are not copied to the
            // entity.
            Area.Enabled = IsActivated;
        }

        #endregion Public Methods
        #region Private Properties

        /// <summary>
        /// The as cast yields null when the heavyweight entity is not a GenericAccessControlArea,
        /// and then reading Enabled or Name throws.
        /// </summary>
        private GenericAccessControlArea Area => LayerHeavyweightEntity as GenericAccessControlArea;

        #endregion Private Properties

        #region Property Setups

        /// <summary>
        /// WPF calls OnPagePropertyChanged whenever one of these registered values changes,
        /// including the changes made in UpdateViewModel.
        /// </summary>
        public static readonly DependencyProperty IsActivatedProperty = DependencyProperty.Register("IsActivated", typeof(bool), typeof(AccessControlAreaGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(AccessControlAreaGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public static readonly DependencyProperty DeviceNameProperty = DependencyProperty.Register("DeviceName", typeof(string), typeof(AccessControlAreaGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        #endregion
    }
}
