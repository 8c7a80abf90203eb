/*
 * Builds the configuration layer for a user group: it creates the pages, loads the group from the
 * installation's auth agent, saves it, and announces events. The general, right-options and
 * user-rights pages are always added; the admin-rights page is added only when the current license
 * enables multilevel administration. SaveConfiguration moves itself to the thread that passes
 * DelegateUtils.CheckAccess, runs the base save, and sets the group's profile name. It then
 * announces one GroupConfigured event and one UserConfigured event per user in the general page's
 * ChangedUsers list. That list is filled by the general page's UpdateEntity, so the events reflect
 * the most recent entity update.
 */
using System;
using System.Windows.Controls;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.ConfigurationUI.ViewModels.User;
using SolneDor.ConfigurationUI.ViewModels.TreeViewModels;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System.Diagnostics.CodeAnalysis;
using SolneDor.BusinessLogic.License;

namespace SolneDor.ConfigurationUI.ViewModels.Group
{
    using Group = SolneDor.BusinessLogic.HeavyweightEntities.Group;
    using User = SolneDor.BusinessLogic.HeavyweightEntities.User;

    public class GroupConfigLayerViewModel : ConfigLayerViewModel
    {
        /// <summary>
        /// The layer keeps these page references for Dispose and SaveConfiguration;
        /// _adminRightsConfigPage stays null when the license does not enable multilevel
        /// administration.
        /// </summary>
        private GroupGeneralConfigPageViewModel _generalConfigPage;
        private GroupRightOptionsConfigPageViewModel _rightOptionsConfigPage;
        private GroupUserRightsConfigPageViewModel _userRightsConfigPage;
        private GroupAdminRightsConfigPageViewModel _adminRightsConfigPage;

        public GroupConfigLayerViewModel() : base()
        {
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Auto;
        }

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameGroup;
            // A null license is treated as multilevel administration disabled.
            License license = InstallationManager.GetInstance().GetInstallation(InstallationID).LicenseAgent.CurrentLicense;
            bool enableMultilevelAdministration = license != null && license.EnableMultilevelAdministration;

            _generalConfigPage = new GroupGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);
            _rightOptionsConfigPage = new GroupRightOptionsConfigPageViewModel();
            AddConfigPage(_rightOptionsConfigPage);
            _userRightsConfigPage = new GroupUserRightsConfigPageViewModel();
            AddConfigPage(_userRightsConfigPage);
            if (enableMultilevelAdministration)
            {
                _adminRightsConfigPage = new GroupAdminRightsConfigPageViewModel();
                AddConfigPage(_adminRightsConfigPage);
            }
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Auto;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The general and user-rights pages are disposed here, before base.Dispose runs.
                _generalConfigPage.Dispose();
                _userRightsConfigPage.Dispose();
            }

            base.Dispose(disposing);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // The right types for a normal user group, in simple, advanced and expert order.
            return new Tuple<RightType, RightType, RightType>(RightType.NORMALUSERGROUPRIGHTSIMPLE,
                RightType.NORMALUSERGROUPRIGHTADVANCED, RightType.NORMALUSERGROUPRIGHTEXPERT);
        }

        protected override MethodResult<HeavyweightEntity> LoadHeavyweightEntity()
        {
            // A group the auth agent does not return becomes a failed result carrying
            // Error.Unknown.
            Group group = InstallationManager.GetInstance().GetInstallation(InstallationID).AuthAgent.GetGroup(LightweightEntity.ID);
            if (group != null)
            {
                return new MethodResult<HeavyweightEntity>(group);
            }
            return new MethodResult<HeavyweightEntity>(Error.Unknown);
        }

        protected override Error SaveConfiguration()
        {
            // When the access check fails, the same method is re-invoked through DelegateUtils and
            // its result is cast back to Error, so the body below runs only on the thread that
            // passes the check.
            if (!DelegateUtils.CheckAccess())
            {
                return (Error) DelegateUtils.Invoke(SaveConfiguration);
            }
            
            // If the base save fails, the method returns at once: the name is not set and no
            // events are announced.
            Error error = base.SaveConfiguration();
            if (error != Error.OK)
            {
                return error;
            }

            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(Entity.InstallationID);
            // The name is set against the group's ProfileID, not the entity ID; a failure here
            // also returns before any event is announced.
            error = installation.EntityAgent.SetName(((Group) Entity).ProfileID, Entity.Name);
            if (error != Error.OK)
            {
                return error;
            }

            {
                // The group event takes the next event id from EntityAgent, the current user, the
                // local time, the group name and the current user's Active Directory name.
                var eventArgs = new SolneDor.BusinessLogic.HeavyweightEvents.GroupConfigured(EntityAgent.NextId, HeavyweightEntityProperty.ID, InstallationManager.GetInstance().GetInstallation(InstallationID).AuthAgent.CurrentUserID, 1, DateTime.Now) {Groupname = Entity.Name};
                eventArgs.ActiveDirectoryUser = InstallationManager.GetInstance().GetInstallation(InstallationID).AuthAgent.CurrentUserActiveDirectoryName;
                var evt = eventArgs;
                InstallationManager.GetInstance().GetInstallation(InstallationID).EventAgent.Announce(evt);
            }
            // One UserConfigured event goes out for each user who was added to or removed from the
            // group, in the order the general page recorded them.
            foreach (User user in _generalConfigPage.ChangedUsers)
            {
                {
                    var eventArgs = new SolneDor.BusinessLogic.HeavyweightEvents.UserConfigured(EntityAgent.NextId, user.ID, InstallationManager.GetInstance().GetInstallation(InstallationID).AuthAgent.CurrentUserID, 1, DateTime.Now);
                    eventArgs.InstallationID = InstallationID;
                    eventArgs.Username = user.Name;
                    eventArgs.ActiveDirectoryUser = installation.AuthAgent.CurrentUserActiveDirectoryName;
                    var evt = eventArgs;
                    InstallationManager.GetInstance().GetInstallation(InstallationID).EventAgent.Announce(evt);
                }
            }
            // At this point error is always Error.OK, because every failure has already returned.
            return error;
        }
    }
}
