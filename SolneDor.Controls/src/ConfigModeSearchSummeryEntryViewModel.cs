/*
 * Builds one row of a configuration search overview: the entity's name, a type label and its
 * description, held as dependency properties for binding. The installation ID and entity ID are
 * kept as plain properties, so the row can be traced back to its entity. The type label starts as
 * the enum name and is then replaced by a localized text when the entity matches one of the known
 * types.
 */
using System;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class ConfigModeSearchSummeryEntryViewModel : DependencyObject
    {
        /// <summary>
        /// InstallationID and ID are plain properties and are not bound through WPF change
        /// notification. The parameterless constructor leaves them at Guid.Empty and 0.
        /// </summary>
        public Guid InstallationID { get; private set; }
        public long ID { get; private set; }

        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }

        public string DisplayType
        {
            get { return (string)GetValue(DisplayTypeProperty); }
            set { SetValue(DisplayTypeProperty, value); }
        }
        public string DisplayDescription
        {
            get { return (string)GetValue(DisplayDescriptionProperty); }
            set { SetValue(DisplayDescriptionProperty, value); }
        }

        /// <summary>
        /// These three properties all default to an empty string, which the parameterless
        /// constructor keeps.
        /// </summary>
        public static readonly DependencyProperty DisplayTextProperty = DependencyProperty.Register("DisplayText", typeof(string), typeof(ConfigModeSearchSummeryEntryViewModel), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty DisplayTypeProperty = DependencyProperty.Register("DisplayType", typeof(string), typeof(ConfigModeSearchSummeryEntryViewModel), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty DisplayDescriptionProperty = DependencyProperty.Register("DisplayDescription", typeof(string), typeof(ConfigModeSearchSummeryEntryViewModel), new UIPropertyMetadata(string.Empty));

        public ConfigModeSearchSummeryEntryViewModel() { }

        public ConfigModeSearchSummeryEntryViewModel(LightweightEntity entity)
        {
            this.InstallationID = entity.InstallationID;
            this.ID = entity.ID;

            this.DisplayText = entity.LocalizedName;
            // Used as the label when none of the checks below match.
            this.DisplayType = entity.Type.ToString();
            this.DisplayDescription = entity.Description;

            // The checks run in order and stop at the first match, because IsEqualOrSubtypeOf also
            // accepts subtypes. An entity that is a subtype of two listed types gets the earlier
            // label, so reordering the branches can change what is shown.
            if (entity.IsEqualOrSubtypeOf(EntityType.UserButton))
            {
                this.DisplayType = Resource1.ConfigurationSearchOverviewTypeButton;
            }
            else if (entity.IsEqualOrSubtypeOf(EntityType.User))
            {
                this.DisplayType = Resource1.ConfigurationSearchOverviewTypeUser;
            }
            else if (entity.IsEqualOrSubtypeOf(EntityType.UserProfile))
            {
                this.DisplayType = Resource1.ConfigurationSearchOverviewTypeUserProfile;
            }
            else if (entity.IsEqualOrSubtypeOf(EntityType.UserGroup))
            {
                this.DisplayType = Resource1.ConfigurationSearchOverviewTypeGroup;
            }
            else if (entity.IsEqualOrSubtypeOf(EntityType.UserGroupProfile))
            {
                this.DisplayType = Resource1.ConfigurationSearchOverviewTypeGroupProfile;
            }
            else if (entity.IsEqualOrSubtypeOf(EntityType.VideoWall))
            {
                this.DisplayType = Resource1.ConfigurationSearchOverviewTypeVideowall;
            }
            else if (entity.IsEqualOrSubtypeOf(EntityType.TimeProfile))
            {
                this.DisplayType = Resource1.ConfigurationSearchOverviewTypeTimerange;
            }
            else if (entity.IsEqualOrSubtypeOf(EntityType.DmDeviceType))
            {
                this.DisplayType = Resource1.ConfigurationSearchOverviewTypeDM;
            }
            else if (entity.IsEqualOrSubtypeOf(EntityType.Layout))
            {
                this.DisplayType = Resource1.ConfigurationSearchOverviewTypeMap;
            }
            else if (entity.IsEqualOrSubtypeOf(EntityType.GridLayer))
            {
                this.DisplayType = Resource1.ConfigurationSearchOverviewTypeLayer;
            }
        }
    }
}
