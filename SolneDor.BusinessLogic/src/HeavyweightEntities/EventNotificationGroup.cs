/*
 * A named group of event type IDs with a group type; its list starts empty.
 */
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  public class EventNotificationGroup
  {
    public string Name;
    public long EventGroupType;
    public List<long> EventTypes;

    public EventNotificationGroup()
    {
      EventTypes = new List<long>();
    }
  }
}
