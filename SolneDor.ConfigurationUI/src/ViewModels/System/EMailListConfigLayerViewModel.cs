/*
 * Edits an e-mail list together with the separate user e-mail list and alarm e-mail entities of
 * its installation. Init loads both kinds of entity before base initialisation. CreateConfigPages
 * gives each EMailListWrapper its own address-list page, tracked in _listConfigPages.
 * LoadHeavyweightEntity rebuilds the alert addresses from the loaded alarm e-mails.
 * SaveConfiguration runs on the UI thread, saves the base entity, then adds, updates and deletes
 * user lists and alarm e-mails to match the pages, stopping at the first error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.System
{
    public class EMailListConfigLayerViewModel : ConfigLayerViewModel
    {
        private EMailListGeneralConfigPageViewModel _generalConfigPage;

        /// <summary>
        /// Direct cast, so an entity of any other type throws InvalidCastException.
        /// </summary>
        private EMailList EMailList { get { return (EMailList) (Entity); } }

        /// <summary>
        /// Replaced by Init with the installation's stored user e-mail lists, which
        /// CreateConfigPages passes to the wrapper conversion.
        /// </summary>
        private List<UserEMailList> _userEMailLists = new List<UserEMailList>();
        /// <summary>
        /// Set by Init; LoadHeavyweightEntity copies their recipients into the alert addresses.
        /// </summary>
        private List<Email> _alarmEMails = new List<Email>();
        /// <summary>
        /// One address-list page per wrapper; the keys also feed CheckName and the conversion at
        /// save time.
        /// </summary>
        private readonly Dictionary<EMailListWrapper, EMailListAddressListConfigPageViewModel> _listConfigPages =
            new Dictionary<EMailListWrapper, EMailListAddressListConfigPageViewModel>();

        public EMailListConfigLayerViewModel()
            : base(null)
        {
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameSystem;

            _generalConfigPage = new EMailListGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

            #region use list wrapper
            {
                // CheckName, RenameListConfigPage and a lambda that sets IsModified are handed to
                // the conversion as callbacks.
                List<EMailListWrapper> eMailListWrappers = EMailListWrapper.Convert(EMailList,
                    _userEMailLists,
                    CheckName,
                    RenameListConfigPage,
                    () => { IsModified = true; });
                foreach (EMailListWrapper list in eMailListWrappers)
                {
                    // Every wrapper gets a page; only User-type wrappers are also listed in the
                    // general page's Entries.
                    AddListConfigPage(list);

                    if (list.Type.Equals(EMailListType.User))
                    {
                        _generalConfigPage.SetIgnoreModified(true);
                        _generalConfigPage.Entries.Add(list);
                        _generalConfigPage.SetIgnoreModified(false);
                    }
                }
            }
            #endregion

            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        public override Error Init(LightweightEntity entity)
        {
            // A failing lookup returns its error at once and base.Init is not called; if the
            // second lookup fails, _userEMailLists has already been replaced.
            Tuple<Error, List<UserEMailList>> result = GetExistingUserEmails(entity);
            if (result.Item1 != Error.OK)
            {
                return result.Item1;
            }

            _userEMailLists = result.Item2;

            Tuple<Error, List<Email>> result2 = GetExistingAlarmEMails(entity);
            if (result2.Item1 != Error.OK)
            {
                return result2.Item1;
            }

            _alarmEMails = result2.Item2;

            return base.Init(entity);
        }

        /// <summary>
        /// True when no paged wrapper has exactly this name; the comparison is ordinal and
        /// case-sensitive, so with "Night" present, "night" still passes.
        /// </summary>
        private bool CheckName(string name)
        {
            return !_listConfigPages.Keys.ToList().Exists(e => e.Name.Equals(name));
        }

        /// <summary>
        /// A wrapper already in the map gets no second page.
        /// </summary>
        public void AddListConfigPage(EMailListWrapper list)
        {
            EMailListAddressListConfigPageViewModel page;
            if (_listConfigPages.TryGetValue(list, out page) == false)
            {
                page = new EMailListAddressListConfigPageViewModel(list);
                AddConfigPage(page);
                _listConfigPages.Add(list, page);
            }
        }

        /// <summary>
        /// Removes the page from the layer and from the map; a wrapper without a page is ignored.
        /// </summary>
        public void RemoveListConfigPage(EMailListWrapper list)
        {
            EMailListAddressListConfigPageViewModel page;
            if (_listConfigPages.TryGetValue(list, out page))
            {
                RemoveConfigPage(page);
                _listConfigPages.Remove(list);
            }
        }

        /// <summary>
        /// Sets both the page title and the caption to the wrapper's current name; unknown wrappers
        /// are ignored.
        /// </summary>
        public void RenameListConfigPage(EMailListWrapper list)
        {
            EMailListAddressListConfigPageViewModel page;
            if (_listConfigPages.TryGetValue(list, out page))
            {
                SetConfigPageTitle(page, list.Name);
                page.PageCaption = list.Name;
            }
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(
                RightType.CONFIG_System_AlertManagerSettings_IntegrateUserFolder,
                RightType.CONFIG_System_AlertManagerSettings_ErrorAvoidance,
                RightType.CONFIG_System_AlertManagerSettings_SndMemAndPersAlertAlarm);
        }

        /// <summary>
        /// Reads every USER_EMAIL_LIST entity of the entity's installation; on failure the error
        /// comes with an empty list, never null.
        /// </summary>
        private Tuple<Error, List<UserEMailList>> GetExistingUserEmails(LightweightEntity entity)
        {
            MethodResult<List<UserEMailList>> result =
                InstallationManager.GetInstance().GetInstallation(entity.InstallationID).EntityAgent.GetHeavyweightEntitiesByType
                    <UserEMailList>(EntityType.USER_EMAIL_LIST);

            if (result.Result != Error.OK)
            {
                return new Tuple<Error, List<UserEMailList>>(result.Result, new List<UserEMailList>());
            }
            return new Tuple<Error, List<UserEMailList>>(Error.OK, result.ReturnValue);
        }

        /// <summary>
        /// Same pattern for EMAIL_CONFIGURATION entities, which are matched by their Recipients
        /// string.
        /// </summary>
        private Tuple<Error, List<Email>> GetExistingAlarmEMails(LightweightEntity entity)
        {
            MethodResult<List<Email>> result =
                InstallationManager.GetInstance().GetInstallation(entity.InstallationID).EntityAgent.GetHeavyweightEntitiesByType
                    <Email>(EntityType.EMAIL_CONFIGURATION);

            if (result.Result != Error.OK)
            {
                return new Tuple<Error, List<Email>>(result.Result, new List<Email>());
            }
            return new Tuple<Error, List<Email>>(Error.OK, result.ReturnValue);
        }

        protected override MethodResult<HeavyweightEntity> LoadHeavyweightEntity()
        {
            // After a successful load, the stored alert addresses are replaced by the Recipients
            // of each alarm e-mail read in Init; for example, e-mails to "a" and "b" give exactly
            // "a","b".
            MethodResult<HeavyweightEntity> result = base.LoadHeavyweightEntity();
            if (result.Result == Error.OK)
            {
                ((EMailList) result.ReturnValue).AlertAddresses.Clear();
                foreach (Email mail in _alarmEMails)
                {
                    ((EMailList)result.ReturnValue).AlertAddresses.Add(mail.Recipients);
                }
            }
            return result;
        }

        protected override Error SaveConfiguration()
        {
            // Off the UI thread, the method re-runs itself synchronously through the dispatcher
            // and returns that call's result.
            if (Application.Current.Dispatcher != null && !Application.Current.Dispatcher.CheckAccess())
            {
                // Create a delegate
                Func<Error> saveConfigFunc = SaveConfiguration;

                // Invoke it
                return Application.Current.Dispatcher.Invoke(saveConfigFunc);
            }

            // Converted before the base save; Item1 supplies the alert addresses and Item2 the
            // user lists.
            Tuple<EMailList, List<UserEMailList>> converted = EMailListWrapper.Convert(
                _listConfigPages.Keys.ToList(),
                false);

            Error error = base.SaveConfiguration();
            if (error != Error.OK)
            {
                return error;
            }

            // Existing entities are read again after the base save rather than taken from Init;
            // earlier writes are not undone when a later step fails.
            Tuple<Error, List<UserEMailList>> existingUserEMails = GetExistingUserEmails(LightweightEntity);
            if (existingUserEMails.Item1 != Error.OK)
            {
                return existingUserEMails.Item1;
            }

            error = ProcessUserEmails(converted.Item2, existingUserEMails.Item2);
            if (error != Error.OK)
            {
                return error;
            }

            Tuple<Error, List<Email>> existingAlarmEmails = GetExistingAlarmEMails(LightweightEntity);
            if (existingAlarmEmails.Item1 != Error.OK)
            {
                return existingAlarmEmails.Item1;
            }

            error = ProcessAlarmEmails(converted.Item1, existingAlarmEmails.Item2);
            return error;
        }

        private Error ProcessAlarmEmails(EMailList eMailList, List<Email> existingAlarmEmails)
        {
            // Matched by recipient string: stored "a","b" against configured "b","c" adds new
            // Email(-1,"c"), deletes "a" and leaves "b" alone. The cast throws on a non-string
            // address.
            List<string> alarmemails = eMailList.AlertAddresses.Cast<string>().ToList();

            List<Email> addList = alarmemails.FindAll(e => !existingAlarmEmails.Exists(a => a.Recipients.Equals(e)))
                .ConvertAll(e => new Email(-1, e));
            List<Email> deleteList = existingAlarmEmails.FindAll(a => !alarmemails.Exists(e => e.Equals(a.Recipients)));

            // Additions run first, and a failed addition skips every deletion.
            Error result = AddEmails(addList);
            if (result != Error.OK)
            {
                return result;
            }
            result = DeleteEmails(deleteList);
            return result;
        }

        private Error ProcessUserEmails(List<UserEMailList> eMailLists,
            List<UserEMailList> existingUserEMailLists)
        {
            // Matched by ID: stored IDs 4 and 7 against configured 7 and a new -1 list update 7,
            // add the new list and delete 4.
            List<UserEMailList> deleteList = existingUserEMailLists.FindAll(
                eD => !eMailLists.Exists(e => e.ID == eD.ID));

            Error result = AddEmails(eMailLists);
            if (result != Error.OK)
            {
                return result;
            }

            result = DeleteEmails(deleteList);
            return result;
        }

        /// <summary>
        /// Accepts both Email and UserEMailList lists through covariance. ID -1 marks an entity not
        /// yet stored: it takes EntityAgent.NextId before AddEntity and keeps that ID even if the
        /// add fails. Entities with any other ID go to SetEntity.
        /// </summary>
        private Error AddEmails(IEnumerable<HeavyweightEntity> eMails)
        {
            foreach (HeavyweightEntity entity in eMails)
            {
                if (entity.ID == -1)
                {
                    entity.ID = EntityAgent.NextId;
                    Error errorU = EntityAgent.AddEntity(entity, -1, -1, Entity.ID, -1);
                    if (errorU != Error.OK)
                    {
                        return errorU;
                    }
                }
                else
                {
                    Error errorU = EntityAgent.SetEntity(entity);
                    if (errorU != Error.OK)
                    {
                        return errorU;
                    }
                }
            }
            return Error.OK;
        }

        private Error DeleteEmails(IEnumerable<HeavyweightEntity> entities)
        {
            foreach (HeavyweightEntity entity in entities)
            {
                // Returns the first failing error and leaves the entities after it undeleted.
                Error error = EntityAgent.DeleteEntity(entity.ID);
                if (error != Error.OK)
                {
                    return error;
                }
            }
            return Error.OK;
        }
    }
}
