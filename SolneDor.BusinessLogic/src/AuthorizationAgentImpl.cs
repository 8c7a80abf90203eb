/*
 * Tracks who the current user is (a core user, a Windows Active Directory login, or the service
 * itself) and keeps that user's computed rights in step with entity, sharing and restriction
 * events from the core. Init wires in the proxy, entity agent, repositories and token provider,
 * then builds four per-type entity caches plus sharing and restriction caches; all later lookups
 * read from these. SetCurrentUser or SetCurrentUserWithActiveDirectory fills CurrentUserID and
 * GroupIDsOfCurrentUser, recomputes rights from entity roots 0 and 1, and arms a timer for the
 * next time-range boundary. Heavyweight events pass through PreviewHeavyweightEventReceived and
 * then OnHeavyweightEventReceived, which decide between no update, a partial subtree update or a
 * full one. Any resulting change reaches AuthorizationChanged through a two-second one-shot timer,
 * so a burst of changes raises it once.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base.Statistics;
using System.Linq;
using System.ServiceModel;
using System.Timers;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.BusinessLogic.RightsManagement;
using SolneDor.DataAccess;
using ThreadUtils = SolneDor.Base.ThreadUtils;
using Timer = System.Timers.Timer;

namespace SolneDor.BusinessLogic
{
  public class AuthorizationAgentImpl : IAuthorizationAgent, IDisposable, IServiceAgent
  {
    private ICoreServiceProxy _proxy;
    private IEntityAgent _entityAgent;
    private ILicenseAgent _licenseAgent;
    private IEventAgent _eventAgent;
    private ICameraAccessEntityRepository<SharingEntity> _sharedEntityRepository;
    private SharingEntitiesCache _sharedEntitiesCache;
    private ICameraAccessEntityRepository<RestrictedEntity> _restrictedEntityRepository;
    private RestrictedEntitiesCache _restrictedEntitiesCache;
    private BranchRightsFilter _branchRightsFilter;
    /// <summary>
    /// Built in the constructor from entity lookup and per-user rights delegates, so the shared
    /// authorization checks below read this agent's caches.
    /// </summary>
    private readonly IsAuthorizedProvider _isAuthorizedProvider;

    private static readonly ILogger Log =
      LoggerFactory.GetLogger(typeof(AuthorizationAgentImpl));

    /// <summary>
    /// These four caches are created in Init and fed by InformCaches; every GetAll method makes a
    /// new list from them on each call.
    /// </summary>
    protected EntityCacheForType<User> UserCache;
    protected EntityCacheForType<Group> GroupCache;
    protected EntityCacheForType<WeeklyTimeRange> TimeRangeCache;
    protected EntityCacheForType<Calendar> CalendarCache;
    /// <summary>
    /// Re-armed by UpdateChangeTimer to fire just after the next weekly time range or calendar
    /// boundary that affects the current user's groups.
    /// </summary>
    private readonly Timer _changeTimer;
    /// <summary>
    /// One-shot debounce timer for AuthorizationChanged, configured in the constructor.
    /// </summary>
    private readonly Timer _fireEventTimer;
    private ITokenProvider _tokenProvider;

    private readonly ActiveDirectoryUtils _activeDirectoryUtils = new ActiveDirectoryUtils();

    /// <summary>
    /// Same test as CurrentUserIsAdmin: membership of group ID 1022 in the current group list. It
    /// decides whether rights dictionaries grant everything.
    /// </summary>
    private bool IsCurrentUserAdministrator
    {
      get { return GroupIDsOfCurrentUser.Contains(1022); }
    }



    public bool IsService { get; set; }

    /// <summary>
    /// Stays -1 until a user is set, and SetCurrentUserWithActiveDirectory resets it to -1 when the
    /// AD group lookup fails.
    /// </summary>
    public long CurrentUserID { get; private set; } = -1;

    public bool CurrentUserIsAdmin
    {
      get
      {
        return GroupIDsOfCurrentUser.Any( groupId => groupId == 1022 );
      }
    }

    public string CurrentUserActiveDirectoryName { get; private set; }

    public string CurrentUserActiveDirectoryDomain { get; private set; }

    public IToken CurrentUserToken { get { return _tokenProvider.Token; } }

    public List<long> GroupIDsOfCurrentUser { get; private set; }

    public Guid InstallationID { get; private set; }

    /// <summary>
    /// Called from the debounce timer's thread-pool callback with InstallationID, not on the thread
    /// that detected the change.
    /// </summary>
    public Action<Guid> AuthorizationChanged { get; set; }

    public AuthorizationAgentImpl()
    {
      // Starts as an empty list so the membership checks in events and properties work before any
      // user is set.
      GroupIDsOfCurrentUser = new List<long>();

      _changeTimer = new System.Timers.Timer();
      _changeTimer.Elapsed += OnChangeTimerElapsed;

      _fireEventTimer = new System.Timers.Timer();
      // Elapsed runs on a thread-pool thread; the null-conditional call skips raising when nobody
      // has subscribed.
      _fireEventTimer.Elapsed += ( sender, args ) => AuthorizationChanged?.Invoke( InstallationID );
      _fireEventTimer.Interval = 2000.0;
      // With AutoReset false the timer fires once per Start. RaiseAuthorizationChanged only starts
      // it when it is not already running, so changes within the two seconds fold into one
      // notification.
      _fireEventTimer.AutoReset = false;
      _fireEventTimer.Stop();

      // The first delegate uses the overridable GetLightweightEntity rather than the entity agent
      // directly, so subclasses can supply entities.
      _isAuthorizedProvider = new IsAuthorizedProvider( id => GetLightweightEntity( id ), GetAllValidRightsForUser );
    }

    /// <summary>
    /// Runs when the time-based timer of either camera access cache reports a change. It recomputes
    /// all rights and reports any change both as AuthorizationChanged and as a local sharing event,
    /// then re-arms both cache timers with the current token.
    /// </summary>
    private void CameraAccessTimeChanged()
    {
      bool authorizationChanged;
      UpdateAllRightsForCurrentUser( out authorizationChanged );
      RaiseAuthorizationChanged( authorizationChanged );
      EnqueueEntitySharingChangedLocalEvent( authorizationChanged );

      _restrictedEntitiesCache.SetTimer( _tokenProvider.Token );
      _sharedEntitiesCache.SetTimer( _tokenProvider.Token );
    }

    /// <summary>
    /// The local event names only the current user as affected and is queued only when the rights
    /// actually changed.
    /// </summary>
    private void EnqueueEntitySharingChangedLocalEvent( bool authorizationChanged )
    {
      if ( authorizationChanged )
        _eventAgent.EnqueueEvent( new EntitySharingChangedLocal { InstallationID = InstallationID, AffectedUsersOrGroups = new List<long> { CurrentUserID } } );
    }

    /// <summary>
    /// Must run before any other member is used, since it assigns every collaborator field. On the
    /// first cache whose SetEntityType returns a non-OK error it logs and returns that error,
    /// leaving the remaining caches null; Dispose tolerates that with null-conditional calls.
    /// </summary>
    public Error Init(ICoreServiceProxy proxy, IEntityAgent entityAgent, ICameraAccessEntityRepository<SharingEntity> sharedEntityRepository, ICameraAccessEntityRepository<RestrictedEntity> restrictedEntityRepository, ITokenProvider tokenProvider, ILicenseAgent licenseAgent, IEventAgent eventAgent)
    {
      _proxy = proxy;
      _entityAgent = entityAgent;
      _sharedEntityRepository = sharedEntityRepository;
      _restrictedEntityRepository = restrictedEntityRepository;
      _tokenProvider = tokenProvider;
      _licenseAgent = licenseAgent;
      _eventAgent = eventAgent;
      // Copied once here; events and local sharing events are stamped with this installation ID.
      InstallationID = entityAgent.InstallationID;

      _branchRightsFilter = new BranchRightsFilter( _entityAgent.GetLightweightEntity );

      _restrictedEntitiesCache = new RestrictedEntitiesCache(proxy);
      // Both camera access caches report their time changes to the same handler, so a boundary in
      // either one triggers a full recompute.
      _restrictedEntitiesCache.CameraAccessEntitiesTimer.TimeChanged += CameraAccessTimeChanged;

      _sharedEntitiesCache = new SharingEntitiesCache(proxy);
      _sharedEntitiesCache.CameraAccessEntitiesTimer.TimeChanged += CameraAccessTimeChanged;

      // set the cache
      UserCache = new EntityCacheForType<User>( entityAgent );
      Error error = UserCache.SetEntityType( EntityType.User );
      // A null error is treated like OK here; only a non-null value other than OK stops Init.
      if ( error != null && error != Error.OK )
      {
        Log.Info( nameof( Init ), $"UserCache.SetEntityType returned {error}" );
        return error;
      }
      GroupCache = new EntityCacheForType<Group>( entityAgent );
      error = GroupCache.SetEntityType( EntityType.Group );
      if ( error != null && error != Error.OK )
      {
        Log.Info( nameof( Init ), $"GroupCache.SetEntityType returned {error}" );
        return error;
      }
      TimeRangeCache = new EntityCacheForType<WeeklyTimeRange>( entityAgent );
      error = TimeRangeCache.SetEntityType( EntityType.WeeklyTimeRange );
      if ( error != null && error != Error.OK )
      {
        Log.Info( nameof( Init ), $"TimeRangeCache.SetEntityType returned {error}" );
        return error;
      }
      CalendarCache = new EntityCacheForType<Calendar>( entityAgent );
      error = CalendarCache.SetEntityType( EntityType.Calendar );
      if ( error != null && error != Error.OK )
      {
        Log.Info( nameof( Init ), $"CalendarCache.SetEntityType returned {error}" );
        return error;
      }

      return Error.OK;
    }

    /// <summary>
    /// Only the restriction cache's result is returned; the sharing cache switch result is not
    /// checked.
    /// </summary>
    public Error SwitchToNewProxy( ICoreServiceProxy proxy )
    {
      _proxy = proxy;
      _sharedEntitiesCache.SwitchToNewProxy( proxy );
      return _restrictedEntitiesCache.SwitchToNewProxy( proxy );
    }

    public void Dispose()
    {
      _changeTimer?.Dispose();
      UserCache?.Dispose();
      GroupCache?.Dispose();
      TimeRangeCache?.Dispose();
      CalendarCache?.Dispose();
      _restrictedEntitiesCache?.Dispose();
      _sharedEntitiesCache?.Dispose();
      _fireEventTimer.Dispose();
    }

    /// <summary>
    /// Does nothing when nothing changed. If the debounce timer is already counting down, the
    /// pending notification covers this change as well.
    /// </summary>
    protected virtual void RaiseAuthorizationChanged(bool authorizationChanged)
    {
      if ( !authorizationChanged )
        return;

      if ( !_fireEventTimer.Enabled )
        _fireEventTimer.Start();
    }

    /// <summary>
    /// Fires at a time-range or calendar boundary. Recomputing rights before re-arming means the
    /// next boundary is calculated from the state that is now current.
    /// </summary>
    void OnChangeTimerElapsed(object sender, ElapsedEventArgs args)
    {
      bool authorizationChanged;
      UpdateAllRightsForCurrentUser(out authorizationChanged);

      // update the timer AFTER the time based part of the rights have been updated
      UpdateChangeTimer();

      // Update subscriptions after timer update, to give logon process a chance to stop during callback
      RaiseAuthorizationChanged(authorizationChanged);
    }

    /// <summary>
    /// Stopping first discards any pending elapse before the interval is replaced.
    /// </summary>
    void UpdateChangeTimer()
    {
      _changeTimer.Stop();
      
      var timeCalculator = new TimeChangeCalculator( 
        new DefaultRepository<long, WeeklyTimeRange>(GetAllWeeklyTimeRanges, GetWeeklyTimeRange), 
        new DefaultRepository<long, Calendar>(GetAllCalendars, GetCalendar));

      // The calculator looks at the weekly time ranges and calendars reachable from the current
      // user's groups, through repository delegates over this agent's caches.
      DateTime nextTimeChange = timeCalculator.GetNextTimeChange(DateTime.Now, this.GetGroupsOfCurrentUser() );

      double spanMilliseconds = ( nextTimeChange - DateTime.Now ).TotalMilliseconds;
      // Two seconds are added to the raw span. Example: next change at 10:00:00 with now 09:59:30
      // gives 30000 + 2000 = 32000 ms, so the recompute runs after the boundary has passed.
      _changeTimer.Interval = spanMilliseconds + TimeSpan.FromSeconds( 2 ).TotalMilliseconds;

      _changeTimer.Start();
    }

    /// <summary>
    /// Called on every heavyweight event to update reverse dependencies,
    /// has to happen BEFORE all subclasses got the event, so if event A on sub core triggers event B
    /// and on sub core this agent received A before some plugin, the plugin will also get B before A
    /// </summary>
    /// <returns>A state object, which can contain stuff that is only available before the actual event, can be null</returns>
    public object PreviewHeavyweightEventReceived(HeavyweightEvent heavyEvent)
    {
      // Only EntityChanged gets a snapshot; every other event type returns null, which
      // EntityChanged later reads as "no partial update".
      if (heavyEvent.Type == EventType.EntityChanged )
      {
        var entity = GetLightweightEntity(heavyEvent.SourceID);
        if ( entity != null )
          // remember state before the change has been applied
          return PreEventState.CreateFromEntity( entity );
      }

      return null;
    }

    /// <summary>
    /// The caches are updated first so that the lookups in the handlers below see the post-event
    /// data.
    /// </summary>
    public void OnHeavyweightEventReceived(HeavyweightEvent heavyEvent, object state)
    {
      InformCaches(heavyEvent);
    
      // A created entity already missing from the entity agent is ignored.
      if (heavyEvent.Type == EventType.EntityCreated)
      {
        LightweightEntity entity = GetLightweightEntity(heavyEvent.SourceID);
        if (entity != null)
          EntityAdded(entity);

      } else if (heavyEvent.Type == EventType.EntityChanged)
      {
        EntityChanged(heavyEvent.SourceID, state);

      } else if (heavyEvent.Type == EventType.EntityDeleted)
      {
        EntityDeleted(heavyEvent.SourceID);

      } else if (heavyEvent.Type == EventType.InputStateChanged)
      {
        EntityStatusChanged(heavyEvent.SourceID);

      } else if ( (long) heavyEvent.Type == (long) EventType.EntitySharingChanged )
        EntitySharingChanged( ( (EntitySharingChanged) heavyEvent ) );
      else if ( (long) heavyEvent.Type == (long) EventType.EntityRestrictingChanged )
        EntityRestrictingChanged(((EntityRestrictingChanged) heavyEvent));
    }
    

    /// <summary>
    /// An unknown ID is rejected before any state is touched. On success the AD name and domain are
    /// cleared, so IsCurrentUserWindowsAdUser becomes false and EntityChanged will again track
    /// group membership from the cache.
    /// </summary>
    public Error SetCurrentUser(long id)
    {
      if ( !IsUserValid( id ) )
        return new Error(ErrorCode.E_BL_USER_NOT_VALID);

      CurrentUserID = id;
      // Membership comes from the groups whose Users list holds the ID, not from the user entity.
      GroupIDsOfCurrentUser = this.GetGroupsOfUser( id ).ConvertAll( g => g.ID );
      CurrentUserActiveDirectoryName = string.Empty;
      CurrentUserActiveDirectoryDomain = string.Empty;
      bool authorizationChanged;
      UpdateAllRightsForCurrentUser(out authorizationChanged);

      UpdateChangeTimer();

      RaiseAuthorizationChanged(authorizationChanged);
      return Error.OK;
    }


    /// <summary>
    /// The SID is looked up before the license check, and the license is read through the
    /// InstallationManager singleton for this InstallationID rather than through _licenseAgent.
    /// </summary>
    public Error SetCurrentUserWithActiveDirectory(string samName, string domainName)
    {
      string sid = _activeDirectoryUtils.GetPrincipalForUser(samName, domainName).Sid.Value;
      if (!InstallationManager.GetInstance().GetInstallation(InstallationID).LicenseAgent.CurrentLicense.EnableActiveDirectoryLogin)
      {
        return new Error(ErrorCode.E_BL_ACTIVE_DIRECTORY_LICENSE);
      }

      MethodResult<List<string>> resultOfGetGroupsOfUser = _activeDirectoryUtils.GetGroupSidsOfUser(samName, domainName, ConfigurationManager.Conf.ExcludedDomains);
      // A failed group lookup resets CurrentUserID to -1 but leaves the previous groups and AD
      // name in place.
      if (resultOfGetGroupsOfUser.Result != Error.OK)
      {
        CurrentUserID = -1;
        return resultOfGetGroupsOfUser.Result;
      }
      Log.Info(nameof(SetCurrentUserWithActiveDirectory), $"User {samName} is in {resultOfGetGroupsOfUser.ReturnValue.Count} AD groups");

      // AD sid is saved as secure Id for user in core, groups too, but there they can be empty
      var dbUserFromSid = UserCache.FirstOrDefault( x => x.SecureId == sid );
      // A core user whose SecureId equals the AD SID becomes the current user; any other AD login
      // runs as user 1001.
      if (dbUserFromSid != null)
      {
        CurrentUserID = dbUserFromSid.ID;
      } else
      {
        CurrentUserID = 1001; // user AD
      }

      CurrentUserActiveDirectoryName = samName;
      CurrentUserActiveDirectoryDomain = domainName;

      Version serverVersion = VersionHelper.FromCayugaVersionString( _entityAgent.ServerVersionAsString );
      // The server version picks the matching scheme. The older path matches core groups by Name
      // against the returned list; the newer path matches by SecureId. Either way only groups with
      // UseActiveDirectorySupport count.
      if ( _activeDirectoryUtils.IsLegacyActiveDirectory( serverVersion ) )
      {
        // AD how it was in Cayuga 5 - 7.2
        GroupIDsOfCurrentUser = GetAllGroups().FindAll(g => 
          resultOfGetGroupsOfUser.ReturnValue.Contains( g.Name ) 
          && g.UseActiveDirectorySupport).ConvertAll( g => g.ID );

        // Only the older scheme fails when no group matches; the newer one can continue with an
        // empty list.
        if (GroupIDsOfCurrentUser.Count == 0)
        {
          return new Error(ErrorCode.E_BL_ACTIVE_DIRECTORY_AUTH);
        }
      } else
      {
        // new AD group feature
        GroupIDsOfCurrentUser = GetAllGroups().FindAll(g => 
          resultOfGetGroupsOfUser.ReturnValue.Contains( g.SecureId ) 
          && g.UseActiveDirectorySupport).ConvertAll( g => g.ID );

        // add groups of "Cayuga" user, since groups are saved with a sid of the user it is in
        // activating AD for a Cayuga user without moving him to a AD only group would lead to
        // empty users group list in authorization agent
        if ( CurrentUserID != 1001 )
          this.GetGroupsOfUser( CurrentUserID ).ForEach( group =>
          {
            // Merging skips IDs already present, so a group found both through AD and through core
            // membership appears once.
            if ( !GroupIDsOfCurrentUser.Contains( group.ID ) )
              GroupIDsOfCurrentUser.Add( group.ID ); 
          } );
      }

      Log.Info( nameof(SetCurrentUserWithActiveDirectory), string.Format("User {0} is in {1} corresponding Cayuga AD groups", CurrentUserActiveDirectoryName, GroupIDsOfCurrentUser.Count));
      // Always a full update, since the user and group set may have changed completely.
      ExecuteUpdate();
      return Error.OK;
    }

    /// <summary>
    /// Decides between no update, a subtree update rooted at the changed entity, and a full update.
    /// </summary>
    private void EntityChanged(long sourceID, object state)
    {
      bool updateAll = false, onlyPartialUpdate = false;

      // maybe only partial update required only if state is present
      if ( state is PreEventState preState )
      {
        var currentState = GetLightweightEntity( sourceID );
        // A partial update is needed when the entity's snapshot from before the event differs from
        // its state now.
        onlyPartialUpdate = !preState.Equals( currentState );
      }

      // A full update is needed when the change touches the user itself, one of its groups, or a
      // time range or calendar those groups depend on.
      if ( sourceID == CurrentUserID || GroupIDsOfCurrentUser.Contains( sourceID )
        || IsWeeklyTimeRangeEffected( sourceID ) || IsCalendarEffected( sourceID ) )
      {
        updateAll = true;
      }

      // Only for non-AD users: their membership is rebuilt from the group cache, because AD group
      // lists come from the directory and are not stored in the groups' Users lists.
      if ( string.IsNullOrWhiteSpace( CurrentUserActiveDirectoryName ) )
      {
        // active directory group assigned would directly have the same effect as if changed group would execute "SetCurrentUser"
        List<long> currentGroupsOfUser = this.GetGroupsOfUser( CurrentUserID ).ConvertAll( x => x.ID );
        List<long> removedGroups = GroupIDsOfCurrentUser.Where( x => !currentGroupsOfUser.Contains( x ) ).ToList();
        List<long> addedGroups = currentGroupsOfUser.Where( x => !GroupIDsOfCurrentUser.Contains( x ) ).ToList();
        // Example: current {5, 7}, cache now says {7, 9}; removed is {5} and added is {9}, so the
        // list becomes {7, 9} and a full update runs.
        if ( removedGroups.Count > 0 || addedGroups.Count > 0 )
        {
          GroupIDsOfCurrentUser.RemoveAll( x => removedGroups.Contains( x ) );
          GroupIDsOfCurrentUser.AddRange( addedGroups );

          updateAll = true;
        }
      }

      // A full update wins over a partial one when both apply, because the full update already
      // covers the partial subtree.
      if (updateAll || onlyPartialUpdate)
        ExecuteUpdate(sourceID, onlyPartialUpdate && !updateAll);
    }

    /// <summary>
    /// Executes a rights update for the user a change was made to.
    /// </summary>
    /// <param name="sourceID">The entity ID that changed.</param>
    /// <param name="onlyPartialUpdate">Determines whether a full rights update will be executed.</param>
    void ExecuteUpdate(long sourceID = 0, bool onlyPartialUpdate = false)
    {
      bool authorizationChanged;
      if (onlyPartialUpdate)
        UpdateRightsForCurrentUser(GetLightweightEntity(sourceID), out authorizationChanged);
      else
        UpdateAllRightsForCurrentUser(out authorizationChanged);

      UpdateChangeTimer();

      RaiseAuthorizationChanged(authorizationChanged);
      EnqueueEntitySharingChangedLocalEvent( authorizationChanged );
    }

    /// <summary>
    /// True only when the ID belongs to a weekly time range and at least one group of the current
    /// user uses it as TimeID.
    /// </summary>
    private bool IsWeeklyTimeRangeEffected(long sourceID)
    {
      return GetAllWeeklyTimeRanges().Any(a => a.ID == sourceID)
        && this.GetGroupsOfCurrentUser().Any(a => a.TimeID == sourceID);

    }

    /// <summary>
    /// Collects the calendars referenced by the time ranges of the current user's groups and checks
    /// whether the changed ID is one of them.
    /// </summary>
    private bool IsCalendarEffected(long sourceID)
    {
      List<long> timeRangeIds = this.GetGroupsOfCurrentUser().ConvertAll(g => g.TimeID);
      List<WeeklyTimeRange> timeRangesFromCurrentUsersGroups = GetAllWeeklyTimeRanges().FindAll(a => timeRangeIds.Contains(a.ID));
      List<Calendar> calendarsForCurrentUser = new List<Calendar>();
      foreach (WeeklyTimeRange timeRangeFromUsersGroup in timeRangesFromCurrentUsersGroups)
        calendarsForCurrentUser.AddRange(GetAllCalendars().FindAll(a => timeRangeFromUsersGroup.CalendarIds.Contains(a.ID)));

      return calendarsForCurrentUser.Any(a => a.ID == sourceID);
    }

    private void EntityDeleted(long sourceId)
    {
      // Only the deletion of one of the current user's groups matters here. Both camera access
      // repositories are reloaded from the server before recomputing, because group-based sharing
      // or restriction may have changed.
      if ( GroupIDsOfCurrentUser.Contains( sourceId ) )
      {
        // Camera Access could change, because group was deleted
        _sharedEntityRepository.GetEntitiesFromServer();
        _restrictedEntityRepository.GetEntitiesFromServer();

        ExecuteUpdate();
      }
    }

    private void EntityStatusChanged(long entityID)
    {
      //Get Group for the Input where the State is changed
      bool updateStepFour = GroupIDsOfCurrentUser.Select(GetGroup).Any(g => g != null && g.DigitalInputID == entityID);
      if (updateStepFour)
        ExecuteUpdate();
    }

    private void EntitySharingChanged(EntitySharingChanged entitySharingChanged)
    {
      EntityAffectedUsersOrGroupsChanged( entitySharingChanged, _sharedEntityRepository.GetEntitiesFromServer,
        "Could not get new sharing information from server: " );
    }

    private void EntityRestrictingChanged(EntityRestrictingChanged entityRestrictingChanged)
    {
      EntityAffectedUsersOrGroupsChanged(entityRestrictingChanged, _restrictedEntityRepository.GetEntitiesFromServer,
        "Could not get new restricting information from server: ");
    }

    /// <summary>
    /// An empty affected list is treated as affecting everyone. The repository is reloaded, and
    /// rights are recomputed only when that reload returns OK; otherwise a warning is logged and
    /// the old data stays.
    /// </summary>
    private void EntityAffectedUsersOrGroupsChanged( IAffectedUsersOrGroups affectedUsersOrGroups,
      Func<Error> getFromServer, string errorMessage)
    {
      if ( IsUserAffectedUsersOrGroupsChanged( affectedUsersOrGroups ) || affectedUsersOrGroups.AffectedUsersOrGroups.IsEmpty() )
      {
        var err = getFromServer();
        if ( err == Error.OK )
          ExecuteUpdate();
        else
          Log.Warn(nameof(EntityAffectedUsersOrGroupsChanged), $"{errorMessage}{err}");
      }
    }

    /// <summary>
    /// For an AD login the user ID (1001) is not matched, so only the current group IDs count;
    /// other users match by user ID or by group.
    /// </summary>
    private bool IsUserAffectedUsersOrGroupsChanged( IAffectedUsersOrGroups entityChanged )
    {
      bool isUserAffect = false;
      if (!IsCurrentUserWindowsAdUser)
      {
        isUserAffect = entityChanged.AffectedUsersOrGroups.Contains(CurrentUserID);
      }

      return isUserAffect 
        || entityChanged.AffectedUsersOrGroups.Any(groupID => GroupIDsOfCurrentUser.Contains(groupID));
    }

    /// <summary>
    /// Called when a new Entites was added.
    /// </summary>
    private void EntityAdded(LightweightEntity entity)
    {
      // The adapter wraps only the new entity, so rights are set on that subtree alone, from a
      // dictionary built with an empty rights list: grant-all for admins and services, no rights
      // otherwise.
      var rightsDictionary = CreateEntityRightDictionary( new List<Right>() );
      new EntityRightUpdater().UpdateRightsForCurrentUser(
        new AuthorizationLightweightEntityAdapter( entity ), rightsDictionary, _restrictedEntitiesCache, _tokenProvider.Token, out bool authorizationChanged );
      RaiseAuthorizationChanged(authorizationChanged);
    }


    /// <summary>
    /// Builds the dictionary from the current user's valid rights, including shared camera
    /// ViewVideo rights, and applies it under rootEntity, using the restriction cache and the
    /// current token.
    /// </summary>
    private void UpdateRightsForCurrentUser(LightweightEntity rootEntity, out bool authorizationChanged)
    {
      IEntityRightDictionary rightsDictionary = CreateEntityRightDictionary(GetAllValidRightsForCurrentUser());
      new EntityRightUpdater().UpdateRightsForCurrentUser(
        new AuthorizationLightweightEntityAdapter(rootEntity), rightsDictionary,
        _restrictedEntitiesCache, _tokenProvider.Token, out authorizationChanged );
    }

    private IEntityRightDictionary CreateEntityRightDictionary( List<Right> rights )
    {
      // Admin group members and the service bypass individual rights entirely.
      if ( IsCurrentUserAdministrator || IsService )
        return new GrantAllEntityRightDictionary();
      return new EntityRightDictionary(rights);
    }

    /// <summary>
    /// Entities 0 and 1 are processed as two separate roots. The change flags are OR-ed, so a
    /// change under either root reports true.
    /// </summary>
    private void UpdateAllRightsForCurrentUser(out bool authorizationChanged)
    {
      StaticStopwatch.Start( StaticStopwatch.CategoryStartup, nameof( UpdateRightsForCurrentUser ) + StaticStopwatch.Instance );
      
      bool authorizationChangedTemp;
      UpdateRightsForCurrentUser(GetLightweightEntity(0), out authorizationChangedTemp);
      authorizationChanged = authorizationChangedTemp;
      UpdateRightsForCurrentUser(GetLightweightEntity(1), out authorizationChangedTemp);
      authorizationChanged = authorizationChanged | authorizationChangedTemp;

      StaticStopwatch.Stop( StaticStopwatch.CategoryStartup, nameof( UpdateRightsForCurrentUser ) + StaticStopwatch.Instance );
    }

    public MethodResult<string> GetUserName( long id )
    {
      var user = GetUser( id );
      if ( user == null )
        return new MethodResult<string>( new Error( ErrorCode.E_BL_USER_NOT_VALID ) );
      return new MethodResult<string>( user.Name );
    }

    public User GetUser( long id )
    {
      return GetAllUsers().Find( u => u.ID == id );
    }

    public Group GetGroup(long id)
    {
      return GetAllGroups().Find(u => u.ID == id);
    }

    private WeeklyTimeRange GetWeeklyTimeRange( long id )
    {
      return GetAllWeeklyTimeRanges().Find( u => u.ID == id );
    }

    /// <summary>
    /// Hands the credentials and timeout to the proxy unchanged; the result is the proxy's.
    /// </summary>
    public MethodResult<Tuple<long, byte[]>> IsAuthenticatedWithHashedPass(
      string userName, string hashedPassword, string hashedPassword2, VmsTimeout timeOut)
    {
      return _proxy.IsAuthorized(userName, hashedPassword, hashedPassword2, timeOut);
    }

    public MethodResult<byte[]> GetTokenForUser( long userId, VmsTimeout timeout )
    {
      return _proxy.GetTokenForUser( userId, timeout );
    }

    public Error SetPasswordWithHashedPass(long userID, string hashedPassword, string hashedPassword2,
      bool updateUserEntity, byte[] token, VmsTimeout timeout)
    {
      // A service acts as the target user itself; otherwise the current user is the one performing
      // the change.
      var result =
        _proxy.SetPassword(IsService ? userID : CurrentUserID, userID, hashedPassword, hashedPassword2, token, timeout);
      CheckUpdateUserEntity( userID, updateUserEntity, result );
      return result;
    }

    /// <summary>
    /// The local user entity is updated only after a successful call, when requested, and when the
    /// server is older than 6.14; from that version on the core updates the entity itself.
    /// </summary>
    void CheckUpdateUserEntity( long userID, bool updateUserEntity, Error result )
    {
      const int versionWhenCoreUpdateUserEntity = 14;
      bool coreIsUpdatingUserEntity = _entityAgent.ServerVersion >= new Version( 6, versionWhenCoreUpdateUserEntity );

      if ( result == Error.OK && updateUserEntity && !coreIsUpdatingUserEntity )
        UpdateUserEntity( userID );
    }

    /// <summary>
    ///   Called internally to update the entity of the user whose password
    ///   has been changed.
    /// </summary>
    /// <param name="userID">The userID.</param>
    private void UpdateUserEntity( long userID )
    {
      // The user may not be in the cache yet. The loop sleeps and retries, giving up with an error
      // log after 8 retries.
      User user = GetUser( userID );

      int tries = 0;
      while ( user == null ) // maybe the event hasn't received yet..
      {
        ThreadUtils.SleepAfterCreateNewEntity();
        user = GetUser( userID );
        tries++;
        if ( user == null && tries >= 8 )
        {
          Log.Error( nameof (UpdateUserEntity), "Could not load User after it was created, maybe Sub Core was synchronized to late" );
          return;
        }
      }

      user.UpdateLastPassChange();

      _entityAgent.SetEntity( user );
    }


    /// <summary>
    /// True when any valid right of the user, whatever entity it is for, has one of the listed
    /// types.
    /// </summary>
    public bool IsUserAuthorizedForAny(long userID, List<RightType> rightsToCheck)
    {
      List<Right> userRights = GetAllValidRightsForUser(userID);
      return userRights.Any( right => rightsToCheck.Contains( right.Type ) );
    }

    /// <summary>
    /// Checks run in a fixed order: an expired token fails, a failed restriction lookup fails, and
    /// an active restriction denies any request that includes ViewVideo. An active share then
    /// allows such a request. Only after that are rights consulted, from the token's AD groups or
    /// else from the token's user ID.
    /// </summary>
    public bool IsUserAuthorizedForAny( IToken token, long entityId, params RightType[] types)
    {
      if ( token.IsExpired )
        return false;

      // Check if entity is restricted
      MethodResult<RestrictedEntity> restrictionMethodResult = _restrictedEntitiesCache.GetCameraAccessForEntity(token, entityId);
      if (restrictionMethodResult.Result != Error.OK)
      {
        Log.Warn( nameof(IsUserAuthorizedForAny),
          $"Error getting restrictions for {entityId.FormatAsIDWithOriginalValue()}, treat entity as restricted" );
        return false; 
      }
      RestrictedEntity restrictedEntity = restrictionMethodResult.ReturnValue;
      
      // A restriction blocks only requests whose types include ViewVideo; requests for other
      // rights fall through to sharing and the rights check.
      if (restrictedEntity !=  null && restrictedEntity.IsCurrentlyActive() && types.Contains(RightType.ViewVideo))
        return false;

      // Check if entity is shared
      MethodResult<SharingEntity> sharingMethodResult = _sharedEntitiesCache.GetCameraAccessForEntity(token, entityId);

      if (sharingMethodResult.Result == Error.OK 
        && sharingMethodResult.ReturnValue != null 
        && sharingMethodResult.ReturnValue.IsCurrentlyActive()
        && types.Contains(RightType.ViewVideo))
      {
        return true;
      }

      // check rights
      if ( token.Payload.ActiveDirectoryGroupIds.Any() )
      {
        // Group 1022 is the same ID CurrentUserIsAdmin tests.
        if (token.Payload.ActiveDirectoryGroupIds.Contains(1022))
        {
          return true;// Admin group, no further checking required.
        }

        return IsAuthorizedForAny(entityId, types, GetAllValidRightsForActiveDirectoryUserViaToken(token));
      }

      return IsUserAuthorizedForAny( token.Payload.UserId, entityId, types );
    }

    /// <summary>
    /// Passes a fresh user list and the live group cache to the shared provider.
    /// </summary>
    public bool IsUserAuthorizedForAny(long userID, long entityID, params RightType[] types)
    {
      return _isAuthorizedProvider.IsUserAuthorizedForAny(userID, entityID, GetAllUsers(), GroupCache, types);
    }

    private bool IsAuthorizedForAny(long entityId, RightType[] types, List<Right> allRightsForUser)
    {
      return _isAuthorizedProvider.IsAuthorizedForAny(entityId, types, allRightsForUser);
    }

    internal bool IsAuthorizedForAnyOnOneEntity(long entityID, Dictionary<long, IRightHandler> rights, params RightType[] types)
    {
      return _isAuthorizedProvider.IsAuthorizedForAnyOnOneEntity(entityID, rights, types);
    }

    /// <summary>
    /// AD users get rights from their current group list alone; other users get their own rights
    /// plus those of valid groups. A successful sharing cache lookup then adds a ViewVideo right
    /// for each shared entity.
    /// </summary>
    public List<Right> GetAllValidRightsForCurrentUser()
    {
      List<Right> listOfRights;
      if ( IsCurrentUserWindowsAdUser )
      {
        listOfRights = GetAllValidRightsForActiveDirectoryUser();
      }
      else
      {
        listOfRights = GetAllValidRightsForUser( CurrentUserID );
      }

      MethodResult<List<SharingEntity>> result = _sharedEntitiesCache.GetCameraAccessEntities(_tokenProvider.Token);
      if (result.Result == Error.OK)
        listOfRights.AddRange(result.ReturnValue.Select(sharedEntity => new Right(RightType.ViewVideo, sharedEntity.EntityId)));
      return listOfRights;
    }

    public List<RightType> GetAllValidRightTypesForCurrentUser()
    {
      List<Right> rightsForUser = GetAllValidRightsForCurrentUser();
      // The null-conditional call never changes the result here, because
      // GetAllValidRightsForCurrentUser always returns a list.
      return rightsForUser?.Select( right => right.Type ).ToList();
    }

    /// <summary>
    /// The configuration rights are the blocks of three from 100 to 372: create, configure and see the configuration of
    /// one kind of entity.
    /// </summary>
    public bool HasCurrentUserAnyConfigurationRights()
    {
      // The last digit must be 0, 1 or 2. Example: 101 and 372 count, while 105 and 373 do not.
      return CurrentUserIsAdmin || (GetAllValidRightTypesForCurrentUser()?.Any(type => (long)type >= 100 && (long)type <= 372 && (long)type % 10 <= 2) ?? false);
    }

    /// <summary>
    /// A missing, disabled or password-expired user yields an empty list. Otherwise the user's own
    /// rights and those of its valid groups are combined after branch filtering, and duplicates are
    /// kept.
    /// </summary>
    internal List<Right> GetAllValidRightsForUser(long userID)
    {
      var combinedRights = new List<Right>();
      var currentUser = GetUser(userID);
      if ((currentUser != null) && (currentUser.Enabled) && (!currentUser.IsPasswordExpired()))
      {
        combinedRights.AddRange( FilterRights( currentUser, currentUser.Rights ) );
        List<Group> groups  = this.GetGroupsOfUser( userID );
        foreach (Group g in groups.Where(IsGroupValid))
          combinedRights.AddRange( FilterRights( currentUser, g.Rights ) );
      }
      return combinedRights;
    }

    protected virtual IEnumerable<Right> FilterRights( User user, IEnumerable<Right> rights )
    {
      return _branchRightsFilter.FilterRights( user, rights );
    }

    protected virtual IEnumerable<Right> FilterRights( Group group, IEnumerable<Right> rights )
    {
      return _branchRightsFilter.FilterRights( group, rights );
    }

    private List<Right> GetAllValidRightsForActiveDirectoryUser()
    {
      List<Group> allGroups = GetAllGroups().FindAll(g => GroupIDsOfCurrentUser.Contains(g.ID));
      return GetValidRightsForGroups(allGroups);
    }

    private List<Right> GetAllValidRightsForActiveDirectoryUserViaToken(IToken token)
    {
      var allGroups = GetAllGroups().FindAll(g => token.Payload.ActiveDirectoryGroupIds.Contains(g.ID));
      return GetValidRightsForGroups(allGroups);
    }

    /// <summary>
    /// Invalid groups, such as those outside their time range, contribute nothing.
    /// </summary>
    private List<Right> GetValidRightsForGroups(List<Group> groups)
    {
      return groups.Where(IsGroupValid).SelectMany(group => FilterRights(group, group.Rights)).ToList();
    }

    protected virtual bool IsGroupValid(Group group)
    {
      // A new validator is built on every call, so time ranges, input states, license and token
      // are read fresh each time.
      return new GroupValidator( IsTimeRangeValid, IsInputValid, _licenseAgent ).IsValid( group, _tokenProvider.Token );
    }

    public bool IsTimeRangeValid( long timerangeID )
    {
      return new TimeRangeValidator( new DefaultTimeService() ).IsValid( timerangeID, GetAllWeeklyTimeRanges(), GetAllCalendars() );
    }

    private bool IsInputValid( long inputID )
    {
      // The input entity and its state are looked up through the entity agent at call time.
      return new InputValidator().IsValid( GetLightweightEntity( inputID ), new EventInterfaceValidInputState( _entityAgent ) );
    }

    public virtual List<User> GetAllUsers()
    {
      // Each call enumerates the cache into a new list, so callers can filter or modify the list
      // without changing the cache.
      return new List<User>(UserCache);
    }

    public virtual List<Group> GetAllGroups()
    {
      return new List<Group>(GroupCache);
    }


    public virtual List<WeeklyTimeRange> GetAllWeeklyTimeRanges()
    {
      return new List<WeeklyTimeRange>(TimeRangeCache);
    }

    public virtual List<Calendar> GetAllCalendars()
    {
      return new List<Calendar>(CalendarCache);
    }

    public virtual List<Group> GetAllValidGroups()
    {
      return GetAllGroups().FindAll(IsGroupValid);
    }

    /// <summary>
    /// All six caches must see each event before the handlers in OnHeavyweightEventReceived query
    /// them.
    /// </summary>
    protected virtual void InformCaches(HeavyweightEvent heavyEvent)
    {
      UserCache.OnHeavyweightEvent(heavyEvent);
      GroupCache.OnHeavyweightEvent(heavyEvent);
      TimeRangeCache.OnHeavyweightEvent(heavyEvent);
      CalendarCache.OnHeavyweightEvent(heavyEvent);
      _restrictedEntitiesCache.OnHeavyweightEventReceived( heavyEvent );
      _sharedEntitiesCache.OnHeavyweightEventReceived( heavyEvent );
    }


    protected virtual LightweightEntity GetLightweightEntity(long entityID)
    {
      return _entityAgent.GetLightweightEntity(entityID);
    }


    protected virtual bool IsUserValid( long userID )
    {
      return UserCache.Contains( userID );
    }

    protected virtual Calendar GetCalendar( long calendarID )
    {
      return GetAllCalendars().Find( u => u.ID == calendarID );
    }

    /// <summary>
    /// User 1002 is answered as user 1001. For an AD token only the token's AD groups give profile
    /// IDs; otherwise the user's own profile and its groups' profiles are used, plus any AD groups
    /// the token carries.
    /// </summary>
    public MethodResult<List<Profile>> GetAllValidProfilesForUser(long userID, IToken token)
    {
      if (userID == 1002)
        return GetAllValidProfilesForUser(1001, token);

      var profileIDs = new List<long>();
      string name;

      if (token != null && IsUserWindowsAdUser(token))
      {
        name = token.Payload.UserName;
      }
      else
      {

        User user = GetUser(userID);
        profileIDs.Add(user.ProfileID);
        name = user.Name;
        profileIDs.AddRange( this.GetGroupsOfUser( userID ).ConvertAll( g => g.ProfileID ) );
      }

      if (token?.Payload?.ActiveDirectoryGroupIds != null)
      {
        var adGroups = GetAllGroups()
          .FindAll(g => token.Payload.ActiveDirectoryGroupIds.Contains(g.ID));
        profileIDs.AddRange(adGroups.ConvertAll(g => g.ProfileID));
      }

      // do not preload default profile which has the id 0
      profileIDs.Remove(0);
      MethodResult<List<HeavyweightEntity>> profileResult = _entityAgent.GetHeavyweightEntitiesByID(profileIDs);
      if (profileResult.Result != Error.OK)
      {
        Log.Info( nameof(GetAllValidProfilesForUser),
          $"Cannot get profiles for user [ {name} ]: {profileResult.Result}" );
        return new MethodResult<List<Profile>>(profileResult.Result);
      }

      // Disabled profiles are dropped, and an empty result becomes an E_BL_NO_GROUP_ASSIGNED error
      // rather than an empty list.
      var allValidProfiles = profileResult.ReturnValue.Cast<Profile>().Where(p => p.Enabled).ToList();

      if (allValidProfiles.Count == 0)
      {
        Log.Info( nameof(GetAllValidProfilesForUser), $"No valid profile found  for user [ {name} ]" );
        return new MethodResult<List<Profile>>( new Error( ErrorCode.E_BL_NO_GROUP_ASSIGNED ) );
      }
      return new MethodResult<List<Profile>>(allValidProfiles);
    }

    public List<Group> GetGroupsOfUser(long userID)
    {
      // Groups with a null Users list are skipped rather than failing.
      return GetAllGroups().FindAll(group => group.Users != null && group.Users.Contains(userID));
    }

    public List<Group> GetGroupsOfCurrentUser()
    {
      var groupIDs = GroupIDsOfCurrentUser ?? new List<long>();
      return GetAllGroups().FindAll(group => groupIDs.Contains(group.ID));
    }

    public string GetCurrentUserName()
    {
      // For AD logins the directory account name is returned instead of the core user's name; an
      // unknown core user yields an empty string.
      if (!string.IsNullOrWhiteSpace(CurrentUserActiveDirectoryName))
      {
        return CurrentUserActiveDirectoryName;
      }
      var name = GetUserName(CurrentUserID);
      return name.Result == Error.OK ? name.ReturnValue : string.Empty;
    }

    /// <summary>
    /// How far back (in ms) the token's user may look into the archive; 0 for no limit.
    /// </summary>
    public long GetArchiveRestriction(IToken token)
    {
      // Tokens carrying AD groups are judged only by those groups, with no user-level limit.
      if (token.Payload.ActiveDirectoryGroupIds.Any())
      {
        return GetArchiveRestriction(null, GetAllGroups().FindAll(group => token.Payload.ActiveDirectoryGroupIds.Contains(group.ID)));
      }
      return GetArchiveRestriction(GetUser(token.Payload.UserId), GetGroupsOfUser(token.Payload.UserId));
    }

    public long GetCurrentUserArchiveRestriction()
    {
      return GetArchiveRestriction(GetUser(CurrentUserID), GetGroupsOfCurrentUser());
    }

    public bool CurrentUserUseSecureExportPassword()
    {
      // True when either the user or any of the current user's groups demands the secure export
      // password.
      return GetUser(CurrentUserID)?.ForceSecureExportPassword == true || GetGroupsOfCurrentUser().Any(group => group.ForceSecureExportPassword);
    }

    /// <summary>
    /// The user's own limit when it has one; else the groups': none when a group has none, else the widest.
    /// </summary>
    private static long GetArchiveRestriction(User user, List<Group> groups)
    {
      // Example: a user with 0 and groups with 3600000 and 7200000 gives 7200000; if one of those
      // groups had 0, the result would be 0.
      if (user != null && user.RestrictArchiveTime > 0)
      {
        return user.RestrictArchiveTime;
      }
      if (groups.Count == 0 || groups.Any(group => group.RestrictArchiveTime <= 0))
      {
        return 0;
      }
      return groups.Max(group => group.RestrictArchiveTime);
    }

    public RestrictedEntity GetRestrictedEntity(IToken token, long entityId)
    {
      // Unlike IsUserAuthorizedForAny, a lookup failure does not return false; it builds a
      // restriction covering the whole range from 0 to TimeConversion.MaxAsLong.
      MethodResult<RestrictedEntity> restrictionMethodResult = _restrictedEntitiesCache.GetCameraAccessForEntity(token, entityId);
      if (restrictionMethodResult.Result != Error.OK)
      {
        Log.Warn(nameof(GetRestrictedEntity), $"Error getting restrictions for {entityId.FormatAsIDWithOriginalValue()}, treat entity as restricted");
        // if error just create a restricted entity for the entity
        return new RestrictedEntity( entityId, new[] { new Tuple<long, long>( 0, TimeConversion.MaxAsLong ) }, null );
      }
      return restrictionMethodResult.ReturnValue;
    }
    
    public bool IsCurrentUserWindowsAdUser
    {
      get
      {
        // True only for logins that fell back to user 1001 with an AD name set; an AD login mapped
        // to a core user by SID is not counted here.
        return !string.IsNullOrEmpty( CurrentUserActiveDirectoryName ) && CurrentUserID == 1001;
      }
    }

    bool IsUserWindowsAdUser(IToken userToken)
    {
      // Decides by the token alone: any non-blank SecureId in the payload marks it as an AD login.
      return !string.IsNullOrWhiteSpace( userToken.Payload.SecureId );
    }
  }
}
