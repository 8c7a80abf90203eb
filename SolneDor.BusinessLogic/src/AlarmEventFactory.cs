/*
 * Builds alarm event objects for a given event type and stamps them with the alarm's identifiers,
 * the current user of the alarm's installation and the current time. The constructor fills one
 * list of creators, server event types first and then the local ones. CreateEvent walks that list
 * for the first creator whose type matches exactly. Each creator holds a factory delegate, so
 * every call yields a fresh event instance. A type with no creator is logged as a warning and
 * answered with an Unknown-typed event.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic
{
  internal class AlarmEventFactory
  {
    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(AlarmEventFactory));

    /// <summary>
    /// Searched linearly by CreateEvent. With one creator per type, order only affects speed, but
    /// if a type were registered twice the first entry would win.
    /// </summary>
    private readonly List<EventCreator> _creators;

    private readonly ITimeService _timeService;
    private readonly IInstallationRepository _installationRepository;

    internal AlarmEventFactory(ITimeService timeService, IInstallationRepository installationRepository)
    {
      _timeService = timeService;
      _installationRepository = installationRepository;

      _creators = new List<EventCreator>();
      _creators.AddRange(GetServerEventCreators());
      _creators.AddRange(GetLocalEventCreators());
    }

    private static IEnumerable<EventCreator> GetLocalEventCreators()
    {
      yield return new EventCreator(EventType.ALARM_CONFIRMED_LOCALLY, () => new AlarmConfirmedLocally());
      yield return new EventCreator(EventType.ALARM_REJECTED_LOCALLY, () => new AlarmRejectedLocally());
      yield return new EventCreator(EventType.ALARM_DEFERRED_LOCALLY, () => new AlarmDeferredLocally());
    }

    private static IEnumerable<EventCreator> GetServerEventCreators()
    {
      yield return new EventCreator(EventType.ALARM_ACTIVATED, () => new AlarmActivated());
      yield return new EventCreator(EventType.ALARM_DEACTIVATED, () => new AlarmDeactivated());
      yield return new EventCreator(EventType.ALARM_TRIGGERED, () => new AlarmTriggered());
      yield return new EventCreator(EventType.ALARM_ENDED, () => new AlarmEnded());
      yield return new EventCreator(EventType.ALARM_CONFIRMED, () => new AlarmConfirmed());
      yield return new EventCreator(EventType.ALARM_REJECTED, () => new AlarmRejected());
      yield return new EventCreator(EventType.ALARM_DEFERRED, () => new AlarmDeferred());
      yield return new EventCreator(EventType.ALARM_CLASSIFIED, () => new AlarmClassified());
    }

    /// <summary>
    /// Never returns null. For an unmatched type the fallback event takes only InstallationID from
    /// the alarm; EventID, SourceID, CauseID and Time are not copied.
    /// </summary>
    internal HeavyweightEvent CreateEvent(EventType type, ITriggeredAlarm alarm)
    {
      if (Log.IsDebugEnabled())
      {
        Log.Debug("CreateEvent", " " + type);
      }

      foreach (var creator in _creators)
      {
        if (!creator.CanCreate(type))
        {
          continue;
        }

        var ev = creator.Create();

        ev.InstallationID = alarm.InstallationID;
        ev.EventID = alarm.EventID;
        ev.SourceID = alarm.AlarmID;
        // Becomes -1 when the installation repository does not know the alarm's installation; see
        // GetUserID.
        ev.CauseID = GetUserID(alarm.InstallationID);
        ev.Time = _timeService.Now;

        return ev;
      }

      Log.Warn("CreateEvent", " Unknown type : " + type);
      return new HeavyweightEvent(EventType.Unknown) { InstallationID = alarm.InstallationID };
    }

    /// <summary>
    /// Looks up the installation's facade and returns its authorization agent's current user ID.
    /// Returns -1, with an info log, when no facade exists for the ID.
    /// </summary>
    private long GetUserID(Guid installationID)
    {
      var installationFacade = _installationRepository.GetInstallationFacade(installationID);
      if (installationFacade != null)
      {
        return installationFacade.AuthAgent.CurrentUserID;
      }

      Log.Info("GetUserID", "Unknown installationID: " + installationID);
      return -1;
    }

    /// <summary>
    /// Pairs one event type with a delegate that builds a new event of that type. CanCreate is an
    /// exact equality test, so related or derived types never match.
    /// </summary>
    private class EventCreator
    {
      private readonly EventType _eventType;
      private readonly Func<HeavyweightEvent> _create;

      public EventCreator(EventType eventType, Func<HeavyweightEvent> create)
      {
        _eventType = eventType;
        _create = create;
      }

      public bool CanCreate(EventType t)
      {
        return t == _eventType;
      }

      public HeavyweightEvent Create()
      {
        return _create.Invoke();
      }
    }
  }
}
