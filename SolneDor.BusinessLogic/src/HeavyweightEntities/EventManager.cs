/*
 * Plain data classes for event handling settings. An EventManager entity holds a notification
 * prefix, a SomeClass deletion object and an EventNotification, which in turn lists per-event-type
 * detail records and notification groups. Each constructor or initializer creates its sub-objects
 * and lists up front, so freshly built instances have no null collections to guard against.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
public class EventManager : HeavyweightEntity
{ 
  public string NotificationPrefix;
  public SomeClass EventDeletion;
  public EventNotification EventNotification;
  public EventManager()
    {
     this.EventDeletion=new SomeClass();
     this.EventNotification = new EventNotification();
    }
}

public class EventNotification
{  
     public long EmailTime = 57600000;
     public long TimeOfLastReport = -1;
     public List<EventNotificationDetail> EventNotifications;
     public List<EventNotificationGroup> EventNotificationGroups;
     public EventNotification()
     {
         
         EventNotifications= new List<EventNotificationDetail>();
         EventNotificationGroups = new List<EventNotificationGroup>();
     }
}

public class EventNotificationDetail
{
     public long EventType { get; set; }
     public List<long> EmailListIDs { get; set; } = new List<long>();
     public long DeadTime{ get; set; }
     public bool EmailAccumulation{ get; set; }
     public long SoundId { get; set; } = -1;
     public bool SNMP{ get; set; }
     public bool PlaySound{ get; set; }
     public bool LoopSound{ get; set; }
     public List<long> UserIDsForClientNotificationPanel { get; set; } = new List<long>();
     public string NotificationLevel { get; set; } = "Error";
     public ServiceAction Action { get; set; } = new ServiceAction(-1, -1);

     public List<long> AffectedEntityTypes{ get; set; } = new List<long>();

     public override string ToString()
     {
        // The lookup's return value is ignored, so the text uses whatever the helper placed in the
        // out variable. GetType().Name gives the runtime type, for example
        // "EventNotificationDetail, 5, ..." for EventType 5.
        TextResourceHelper.TryGetValueForPrefixWithNumber("SystemNotification_EventType_", EventType, out var eventTypeDescription);

        return $"{GetType().Name}, {EventType}, {eventTypeDescription}";
     }
  }
}
