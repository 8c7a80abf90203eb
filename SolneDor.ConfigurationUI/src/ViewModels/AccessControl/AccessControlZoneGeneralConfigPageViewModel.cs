/*
 * Shows an access control zone on a configuration page. UpdateViewModel copies the zone's enabled
 * flag and name, plus the names of the area and device above it in the physical hierarchy, into
 * four WPF dependency properties, and UpdateEntity writes only the enabled flag back to the zone.
 * Each guarded setter stores the value with SetValue and raises PropertyChanged, and the
 * registered metadata sends value changes to OnPagePropertyChanged. Values are loaded while
 * IgnoreModified is true, and the flag is cleared afterwards.
 */
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.AccessControl
{
    public class AccessControlZoneGeneralConfigPageViewModel : ConfigPageViewModel
    {
        #region Private Fields

        private static Base.ILogger Log = Base.LoggerFactory.GetLogger(typeof(AccessControlZoneGeneralConfigPageViewModel));

        #endregion Private Fields

        #region Public Properties

        public bool IsActivated
        {
            get => (bool)GetValue(IsActivatedProperty);
            set
            {
                // Returns before SetValue and the notification when the value is unchanged, so
                // repeated assignments of the same flag notify only once.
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
                // Ordinal comparison treats "Gate" and "gate" as different and stores the new
                // value, while null to null returns early.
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
        public string AreaName
        {
            get => (string)GetValue(AreaNameProperty);
            set
            {
                // Uses the same ordinal guard as the other string properties, so a name differing
                // only in case is stored and notified.
                if (string.Equals(AreaName, value, global::System.StringComparison.Ordinal)) return;

                SetValue(AreaNameProperty, value);
                RaisePropertyChanged("AreaName");
            }
        }

        #endregion Public Properties

        #region Public Constructors

        public AccessControlZoneGeneralConfigPageViewModel()
        {
            PageCaption = Resource1.Common;
        }

        #endregion Public Constructors

        #region Public Methods

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            // The assignments below run with IgnoreModified true, so change callbacks triggered by
            // loading see the flag set, and it is reset to false after AreaName is assigned.
            IgnoreModified = true;

            IsActivated = Zone.Enabled;
            Name = Zone.Name;
            // The device is two levels up the physical hierarchy: the zone's parent is the area,
            // and the area's parent is the device.
            DeviceName = LayerLightweightEntity.GetPhysicalParent().GetPhysicalParent().Name;
            // The area is the zone's direct physical parent, the same node whose parent supplied
            // DeviceName above.
            AreaName = LayerLightweightEntity.GetPhysicalParent().Name;

            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // Only the enabled flag goes back to the entity, and the name, device and area values
            // are not written.
            Zone.Enabled = IsActivated;
        }

        #endregion Public Methods

        #region Private Properties

        /// <summary>
        /// The as cast yields null when the heavyweight entity is not a GenericAccessControlZone,
        /// and then reading Enabled or Name throws.
        /// </summary>
        private GenericAccessControlZone Zone => LayerHeavyweightEntity as GenericAccessControlZone;

        #endregion Private Properties

        #region Property Setups

        /// <summary>
        /// WPF calls OnPagePropertyChanged whenever one of these four registered values changes,
        /// including changes made while loading in UpdateViewModel.
        /// </summary>
        public static readonly DependencyProperty IsActivatedProperty = DependencyProperty.Register("IsActivated", typeof(bool), typeof(AccessControlZoneGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(AccessControlZoneGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public static readonly DependencyProperty DeviceNameProperty = DependencyProperty.Register("DeviceName", typeof(string), typeof(AccessControlZoneGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public static readonly DependencyProperty AreaNameProperty = DependencyProperty.Register("AreaName", typeof(string), typeof(AccessControlZoneGeneralConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

        #endregion
    }
}
