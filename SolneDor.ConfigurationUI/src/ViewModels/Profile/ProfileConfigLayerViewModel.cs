/*
 * Configuration layer for profile entities. It adds three pages in a fixed order: general, image
 * settings, then video wall module mapping. Like the map layer, it turns off vertical scrolling
 * and resizing both in the constructor and again after the pages are created. It reports the
 * Profiles, ProfilesEdit and ProfilesDelete right types to the base layer.
 */
using System;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.Profile
{
    public class ProfileConfigLayerViewModel : ConfigLayerViewModel
    {
        private ProfileGeneralConfigPageViewModel _generalConfigPage;
        private ProfileImageSettingsConfigPageViewModel _imageSettingsConfigPage;
        private ProfileVideoWallModuleMappingConfigPageViewModel _videoWallModuleMappingConfigPage;

        public ProfileConfigLayerViewModel() : base(null)
        {
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameProfile;

            // General page
            _generalConfigPage = new ProfileGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

            // Image settings page
            _imageSettingsConfigPage = new ProfileImageSettingsConfigPageViewModel();
            AddConfigPage(_imageSettingsConfigPage);

            // VideoWallModuleMapping page
            _videoWallModuleMappingConfigPage = new ProfileVideoWallModuleMappingConfigPageViewModel();
            AddConfigPage(_videoWallModuleMappingConfigPage);

            // Reapplies the constructor's scroll and resize settings after all three pages have
            // been added.
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        /// <summary>
        /// Returns the profile right types in the order plain, edit, delete.
        /// </summary>
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.Profiles, RightType.ProfilesEdit,
                RightType.ProfilesDelete);
        }
    }
}
