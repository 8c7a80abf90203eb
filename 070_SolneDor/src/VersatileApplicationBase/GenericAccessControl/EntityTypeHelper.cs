using SolneDor.ACSPluginAPI;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.GenericAccessControl
{
  public static class EntityTypeHelper
  {
    /// <summary>
    /// Door events without a matching trigger map to EntityType.None, so callers should skip None
    /// instead of raising an alarm.
    /// </summary>
    public static EntityType GetTriggerTypeForDoorEvent(ACSDoorEvent eventType)
    {
      EntityType entityType = EntityType.None;
      switch (eventType)
      {
        case ACSDoorEvent.GTDE_DOOR_CLOSE:
          entityType = EntityType.AccessControl_DoorsDoorClosed;
          break;
        case ACSDoorEvent.GTDE_DOOR_OPEN:
          entityType = EntityType.AccessControl_DoorsDoorOpened;
          break;
        case ACSDoorEvent.GTDE_LOCK:
          entityType = EntityType.AccessControl_DoorsLocked;
          break;
        case ACSDoorEvent.GTDE_UNLOCK:
          entityType = EntityType.AccessControl_DoorsUnlocked;
          break;
        case ACSDoorEvent.GTDE_LOCK_BLOCKED:
          entityType = EntityType.AccessControl_DoorLockDoorBlocked;
          break;
        case ACSDoorEvent.GTDE_UNLOCK_BLOCKED:
          entityType = EntityType.AccessControl_DoorUnlockDoorBlocked;
          break;
      }

      return entityType;
    }
  }
}
