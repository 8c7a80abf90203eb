/*
 * Builds the configuration pages for a group and saves their result. CreateConfigPages always adds
 * the general, right options and user rights pages, and adds the admin rights page only when the
 * installation's current license enables multilevel administration. LoadHeavyweightEntity fetches
 * the group by ID through the installation's AuthAgent. SaveConfiguration runs on the dispatcher
 * thread and calls the base save. It then applies the group name to the group's profile, announces
 * a GroupConfigured event, and announces a UserConfigured event for each user the general page
 * reports as changed. Every installation lookup goes through the InstallationManager singleton.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.HeavyweightEntities;    

    /// <summary>
    /// The configuration pages for groups
    /// </summary>
    public class GroupConfigLayerViewModel : ConfigLayerViewModel
    {
        /// <summary>
        /// Kept as fields so SaveConfiguration can read ChangedUsers from the general page and
        /// Dispose can reach the pages.
        /// </summary>
        private GroupGeneralConfigPageViewModel GeneralConfigPage;
        private GroupRightOptionsConfigPageViewModel RightOptionsConfigPage;
        private GroupUserRightsConfigPageViewModel UserRightsConfigPage;
        /// <summary>
        /// Stays null when the license does not enable multilevel administration.
        /// </summary>
        private GroupAdminRightsConfigPageViewModel AdminRightsConfigPage;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupConfigLayerViewModel"/> class.
        /// </summary>
        public GroupConfigLayerViewModel() : base()
        {
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Auto;
        }

        /// <summary>
        /// Creates the config pages for this viewmodel
        /// </summary>
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameGroup;

            var license = InstallationManager.GetInstance().GetInstallation(InstallationID).LicenseAgent.CurrentLicense;
            // A null license counts as not enabled, so no admin rights page is created.
            var showAdmin = (license != null && license.EnableMultilevelAdministration);

            GeneralConfigPage = new GroupGeneralConfigPageViewModel();
            AddConfigPage(GeneralConfigPage);

            RightOptionsConfigPage = new GroupRightOptionsConfigPageViewModel();
            AddConfigPage(RightOptionsConfigPage);

            UserRightsConfigPage = new GroupUserRightsConfigPageViewModel();
            AddConfigPage(UserRightsConfigPage);

            if (showAdmin)
            {
                AdminRightsConfigPage = new GroupAdminRightsConfigPageViewModel();
                AddConfigPage(AdminRightsConfigPage);
            }

            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Auto;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                GeneralConfigPage.Dispose();
                UserRightsConfigPage.Dispose();
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns a tuple of right types for this entity type
        /// </summary>
        /// <returns></returns>
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.Config, RightType.HandleUsers, RightType.HandleProfiles);
        }

        /// <summary>
        /// Load the <see cref="Group"/> for this layer
        /// </summary>
        /// <returns>The <see cref="Group"/></returns>
        protected override MethodResult<HeavyweightEntity> LoadHeavyweightEntity()
        {
            // A missing group comes back as Error.Unknown instead of null.
            var group = InstallationManager.GetInstance().GetInstallation(InstallationID).AuthAgent.GetGroup(LightweightEntityProperty.ID);
            if (group != null) return new MethodResult<HeavyweightEntity>(group);
            return new MethodResult<HeavyweightEntity>(Error.Unknown);
        }

        /// <summary>
        /// Saves the configuration to the group
        /// </summary>
        /// <returns>OK if success, otherwise an error</returns>
        protected override Error SaveConfiguration()
        {
            // When called from another thread, the whole method runs again synchronously on the
            // dispatcher thread and its result is returned. On that second call CheckAccess is
            // true, so it does not loop.
            if ((Dispatcher != null) && (!Dispatcher.CheckAccess()))
                return (Error)Dispatcher.Invoke(new Func<Error>(SaveConfiguration));

            // If the base save fails, its error is returned before any name is set or any event is
            // sent.
            var r = base.SaveConfiguration();

            if (r != Error.OK)
                return r;

            var installation = InstallationManager.GetInstance().GetInstallation(Entity.InstallationID);

            // The group's name is written to the entity named by its ProfileID. A failure here
            // stops the method before any event is announced.
            r = installation.EntityAgent.SetName((Entity as Group).ProfileID, Entity.Name);
            if (r != Error.OK)
                return r;

            // The event carries the next entity-agent ID, the group's ID, the current user's ID,
            // the value 1 and the local time.
            var eventMSG = new BusinessLogic.HeavyweightEvents.GroupConfigured(EntityAgent.NextId, HeavyweightEntityProperty.ID,
                                               InstallationManager.GetInstance().GetInstallation(InstallationID).AuthAgent.CurrentUserID, 1,
                                               DateTime.Now);
            eventMSG.Groupname = Entity.Name;
            eventMSG.ActiveDirectoryUser = InstallationManager.GetInstance().GetInstallation(InstallationID).AuthAgent.
                                                CurrentUserActiveDirectoryName;
            InstallationManager.GetInstance().GetInstallation(InstallationID).EventAgent.Announce(eventMSG);
            
            // Sends one event per changed user; when none changed, only the group event is sent.
            foreach (User user in GeneralConfigPage.ChangedUsers)
            {
                var eventConfigMSG = new BusinessLogic.HeavyweightEvents.UserConfigured(EntityAgent.NextId, user.ID,
                                               InstallationManager.GetInstance().GetInstallation(InstallationID).AuthAgent.CurrentUserID, 1,
                                               DateTime.Now);

                eventConfigMSG.InstallationID = InstallationID;
                eventConfigMSG.Username = user.Name;
                eventConfigMSG.ActiveDirectoryUser = installation.AuthAgent.CurrentUserActiveDirectoryName;

                InstallationManager.GetInstance().GetInstallation(InstallationID).EventAgent.Announce(eventConfigMSG);
            }

            // Only OK can reach this point, because each failure above has already returned.
            return r;
        }
    }
}
