/*
 * Decides which core service an installation should be connected to and asks the caller to switch
 * to it. Under a lock, CheckPreferredCore first finds the preferred core ID from the login info:
 * an explicit ID, a host name turned into an ID, or the core matching the user's or service's
 * branch. It then locates that core and, if it is not the current one, calls the switch callback
 * it was given. The resolved ID and the located address are kept in the public properties, and
 * repeated log messages are throttled or deduplicated.
 */
using SolneDor.Base;
using SolneDor.DataAccess;
using System;
using System.Linq;
using System.Threading;

namespace SolneDor.BusinessLogic
{
    public class PreferredCoreHandler
    {
        //Beim Reconnect im Normalfalls ca. 900 - 1000 ms blockiert
        //auf 30 Sekunden setzen, damit genug Zeit zur Verfügung steht, falls die Verbindung in einem gewissen Loop hängt, damit nicht unnötig ein zweiter versucht wird wodurch das Problem nur noch schlimmer wird.
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(PreferredCoreHandler));

        /// <summary>
        /// Source of all connection state. Its EntityAgent gives the current core, entity lookups
        /// and service location, and LoginInfo or LoginInfoService gives the preferences.
        /// </summary>
        private readonly InstallationFacade _installation;
        /// <summary>
        /// Serializes CheckPreferredCore so that only one resolve-and-switch runs at a time.
        /// </summary>
        private readonly Object _checkCoreLock;
        /// <summary>
        /// The last failure text ChangeCore logged. The same failure text on later checks is not
        /// logged again.
        /// </summary>
        private string _lastLoggedInfo;

        /// <summary>
        /// Set on every check that gets past FindPreferredCoreId, even if locating or switching
        /// fails afterwards.
        /// </summary>
        public long PreferredCoreId { get; private set; }
        /// <summary>
        /// Updated only when LocateService succeeds. After a failed lookup it still holds the
        /// previous location, or null if no lookup has succeeded.
        /// </summary>
        public LocateServiceResult PreferredCoreServiceLocation { get; private set; }
            
        private readonly TimeSpan _logTimeSpan = TimeSpan.FromHours(2);
        /// <summary>
        /// Together with _logTimeSpan, limits the preferred-core info message to once per two
        /// hours. Starting at MinValue makes the first check log.
        /// </summary>
        private DateTime _lastFindCoreForEntityLog = DateTime.MinValue;

        public PreferredCoreHandler(InstallationFacade installation)
        {
            _checkCoreLock = new object();
            _installation = installation;
        }

        public void CheckPreferredCore(Func<LocateServiceResult, Error> trySwitchCore)
        {
            // Offline mode skips the whole check and leaves both properties unchanged.
            if (_installation.IsOfflineMode)
                return;

            // Used only in the timeout message, which therefore reports the thread that gave up
            // waiting, not the one holding the lock.
            var threadId = Thread.CurrentThread.ManagedThreadId;

            // A caller that cannot get the lock within 30 seconds returns instead of queueing
            // another switch attempt behind the one already running.
            var lockAcquired = Monitor.TryEnter(_checkCoreLock, TimeSpan.FromSeconds(30));
            if (lockAcquired)
            {
                try
                {
                    // Read first so the preferred ID can be compared with the core in use.
                    long currentCoreID = _installation.EntityAgent.CoreServiceID;

                    PreferredCoreId = FindPreferredCoreId(currentCoreID);
                    ChangeCore(trySwitchCore, currentCoreID);
                }
                catch (Exception ex)
                {
                    // A failure in resolving, locating or switching ends up here. If
                    // FindPreferredCoreId threw, PreferredCoreId keeps its old value.
                    Log.Error(nameof(CheckPreferredCore),
                        " Exception occurred while trying to reconnect to Core: " + ex.Message + ex.StackTrace);
                }
                finally
                {
                    // The lock is released before the debug output, so another waiting caller can
                    // proceed.
                    Monitor.Exit(_checkCoreLock);
                    if (PreferredCoreServiceLocation != null)
                        Log.Debug(nameof(CheckPreferredCore),
                            "Exit CheckPreferredCore with result: " + PreferredCoreServiceLocation.ServiceHost);
                    else
                        Log.Debug(nameof(CheckPreferredCore),
                            "Exit CheckPreferredCore,  this.PreferredCoreServiceLocation == null");
                }
            }
            else
            {
                Log.Debug(nameof(CheckPreferredCore),
                    $"Exit CheckPreferredCore with Timeout. Blocked threadId :{threadId.ToString()}");
            }
        }

        private void ChangeCore(Func<LocateServiceResult, Error> trySwitchCore, long currentCoreID)
        {
            // The preferred core is located even when it is already the current one, so
            // PreferredCoreServiceLocation is refreshed on every successful lookup.
            var serviceLocateResult = _installation.EntityAgent.LocateService(PreferredCoreId);

            if (serviceLocateResult.Result == Error.OK)
            {
                PreferredCoreServiceLocation = serviceLocateResult.ReturnValue;

                // Example: connected to core 5 with core 7 preferred, the callback gets core 7's
                // location. When both are 7, only a debug line is written.
                if (currentCoreID != PreferredCoreId)
                {
                    var retVal = trySwitchCore(serviceLocateResult.ReturnValue);

                    // The callback's result only decides which message is logged; the properties
                    // are already set either way.
                    if (retVal == Error.OK)
                    {
                        var text = "Switched to core " + _installation.EntityAgent.CoreServiceAddress.Host + " / " +
                                   PreferredCoreId.FormatAsIDWithOriginalValue();
                        Log.Info(nameof(ChangeCore), text);
                    }
                    else
                    {
                        var text = string.Format("Could not switch to PreferredCore core {0}: {1}",
                            PreferredCoreId.FormatAsIDWithOriginalValue(), retVal.ToString());
                        Log.Info(nameof(ChangeCore), text);
                    }
                }
                else
                {
                    Log.Debug(nameof(ChangeCore), "Preferred Core is currently connected");
                }
            }
            else
            {
                string text = string.Format("Switch to PreferredCore ID: {0} is not possible: {1}",
                    PreferredCoreId.FormatAsIDWithOriginalValue(), serviceLocateResult.Result.ToString());

                // The message holds the ID and the error code, so a repeated identical failure is
                // logged once until the text changes.
                if (text != _lastLoggedInfo)
                {
                    Log.Info(nameof(ChangeCore), text);
                    _lastLoggedInfo = text;
                }
            }
        }

        private long FindPreferredCoreId(long currentCoreID)
        {
            long preferredCoreId;
            string logText;

            if (_installation.LoginInfo != null)
            {
                // A host name without an ID is resolved and written back into LoginInfo, so later
                // checks use the stored ID. If no core matches, the ID stays empty and the search
                // runs again on the next check.
                if (!_installation.LoginInfo.PreferredCoreID.HasValue
                    && !string.IsNullOrWhiteSpace(_installation.LoginInfo.PreferredCoreHost))
                {
                    // when PreferedCoreIds are set by host only try to find PreferedCoreId (once)
                    _installation.LoginInfo.PreferredCoreID = this.FindCoreOnHost(_installation.LoginInfo.PreferredCoreHost);
                }

                if (_installation.LoginInfo.PreferredCoreID.HasValue)
                {
                    // Client is started with specific PrefferedCore
                    preferredCoreId = _installation.LoginInfo.PreferredCoreID.Value;
                    logText = $"Preferred Core should be used is {preferredCoreId.FormatAsIDWithOriginalValue()}, actually client is connected to {currentCoreID.FormatAsIDWithOriginalValue()}";
                }
                else
                {
                    // With no explicit preference, the core is chosen from the current user's
                    // branch through FindCoreForEntity.
                    preferredCoreId = FindCoreForEntity(_installation.AuthAgent.CurrentUserID).ID;
                    // The log text uses the Active Directory name if there is one and otherwise
                    // the user entity's name.
                    var userName = string.IsNullOrWhiteSpace(this._installation.AuthAgent.CurrentUserActiveDirectoryName) ?
                        this._installation.EntityAgent.GetLightweightEntity(this._installation.AuthAgent.CurrentUserID).Name :
                        this._installation.AuthAgent.CurrentUserActiveDirectoryName;
                    logText = $"Preferred Core should be used for user {userName} is {preferredCoreId.FormatAsIDWithOriginalValue()}, actually client is connected to {currentCoreID.FormatAsIDWithOriginalValue()}";
                }
            }
            else
            {
                // Without LoginInfo the same steps use LoginInfoService, and the branch search
                // starts from its ServiceID.
                Log.Debug(nameof(FindPreferredCoreId), "Try to find preferredCoreId");

                if (!_installation.LoginInfoService.PreferredCoreID.HasValue
                    && !string.IsNullOrWhiteSpace(_installation.LoginInfoService.PreferredCoreHost))
                {
                    // when PreferedCoreIds are set by host only try to find PreferedCoreId (once)
                    _installation.LoginInfoService.PreferredCoreID =
                        this.FindCoreOnHost(_installation.LoginInfoService.PreferredCoreHost);
                }

                if (_installation.LoginInfoService.PreferredCoreID.HasValue)
                {
                    // Client is started with specific PrefferedCore
                    preferredCoreId = _installation.LoginInfoService.PreferredCoreID.Value;
                    logText = $"Preferred Core should be used is {preferredCoreId.FormatAsIDWithOriginalValue()}, actually client is connected to {currentCoreID.FormatAsIDWithOriginalValue()}";
                }
                else
                {
                    preferredCoreId =  FindCoreForEntity(_installation.LoginInfoService.ServiceID).ID;
                    logText = $"Preferred Core should be used for service {_installation.LoginInfoService.ServiceID.FormatAsIDWithOriginalValue()} is {preferredCoreId.FormatAsIDWithOriginalValue()}, actually service is connected to {currentCoreID.FormatAsIDWithOriginalValue()}";
                }
            }

            // Only the info message is throttled; the returned ID is computed on every call.
            if (DateTime.Now - _lastFindCoreForEntityLog > _logTimeSpan)
            {
                _lastFindCoreForEntityLog = DateTime.Now;
                Log.Info(nameof(FindPreferredCoreId), logText);
            }

            return preferredCoreId;
        }

        /// <summary>
        /// Returns the first CoreSystemService in the entity's branch, then the first one with
        /// branch 0, then the fixed CoreService entity. Example: a user in branch 3 gets a branch-3
        /// core if one exists, otherwise a branch-0 core, otherwise the default.
        /// </summary>
        private LightweightEntity FindCoreForEntity(long id)
        {
            var lightweightEntity = this._installation.EntityAgent.GetLightweightEntity(id);

            var lightweightEntities = this._installation.EntityAgent.GetLightweightEntitiesByType(EntityType.CoreSystemService);
            LightweightEntity searchEntity;
            // First try to find Core matching exact branchID
            if (lightweightEntity != null)
            {
                long branchID = lightweightEntity.GetBranchID();
                // Find returns the first match in list order, so when one branch has several
                // cores, the first one listed wins.
                searchEntity = lightweightEntities.Find(css => css.GetBranchID() == branchID);
                if (searchEntity != null)
                    return searchEntity;
            }

            // Try to find Core without specifying BranchID at all
            searchEntity = lightweightEntities.Find(css => css.GetBranchID() == 0L);
            if (searchEntity != null)
                return searchEntity;

            // Fall back to unclassified Core
            return this._installation.EntityAgent.GetLightweightEntity((long)EntityID.CoreService);
        }

        /// <summary>
        /// Checks CoreSystemService entities and then CoreService entities, calling LocateService
        /// on each until one's ServiceHost equals host exactly (case-sensitive). Returns null when
        /// nothing matches or every lookup fails.
        /// </summary>
        private long? FindCoreOnHost(string host)
        {
            var entities = this._installation.EntityAgent.GetLightweightEntitiesByType(EntityType.CoreSystemService).Concat(this._installation.EntityAgent.GetLightweightEntitiesByType(EntityType.CoreService));

            foreach (var lightweightEntity in entities)
            {
                var locateServiceResult = this._installation.EntityAgent.LocateService(lightweightEntity.ID);

                if (locateServiceResult.Result == Error.OK
                    && locateServiceResult.ReturnValue.ServiceHost == host)
                {
                    return lightweightEntity.ID;
                }
            }

            return null;
        }
    }
}
