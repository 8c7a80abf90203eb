/*
 * Translates access-control door events and zone states into their matching trigger entity types,
 * using two independent stateless switch lookups that each fall back to EntityType.None.
 */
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
        case ACSDoorEvent.DOOR_SABOTAGED:
          entityType = EntityType.GenericAccessControlSabotagedTrigger;
          break;
        // A door state change maps to the config-changed trigger rather than to a separate state
        // trigger.
        case ACSDoorEvent.DOOR_STATE_CHANGED:
          entityType = EntityType.GenericAccessControlConfigChangedTrigger;
          break;
        case ACSDoorEvent.ACCESS_GRANTED:
          entityType = EntityType.GenericAccessControlAccessGrantedTrigger;
          break;
        case ACSDoorEvent.ACCESS_TAKEN:
          entityType = EntityType.GenericAccessControlAccessTakenTrigger;
          break;
        case ACSDoorEvent.ACCESS_NOT_TAKEN:
          entityType = EntityType.GenericAccessControlAccessNotTakenTrigger;
          break;
        case ACSDoorEvent.ACCESS_DENIED:
          entityType = EntityType.GenericAccessControlAccessDeniedTrigger;
          break;
      }

      return entityType;
    }

    public static EntityType GetTriggerTypeForZoneState(ACSZoneState state)
    {
      // The switch has no default branch, so as with door events, any zone state not listed yields
      // None instead of an error.
      EntityType entityType = EntityType.None;
      switch (state)
      {
        case ACSZoneState.CLOSED:
          entityType = EntityType.ACSZoneNormalTrigger;
          break;
        // An opened zone counts as triggered, while a closed zone maps to the normal trigger.
        case ACSZoneState.OPENED:
          entityType = EntityType.ACSZoneTriggeredTrigger;
          break;
        case ACSZoneState.ISOLATED:
          entityType = EntityType.ACSZoneIsolatedTrigger;
          break;
        // Inhibited zones map to the masked trigger type.
        case ACSZoneState.INHIBITED:
          entityType = EntityType.ACSZoneMaskedTrigger;
          break;
      }

      return entityType;
    }
  }
}
