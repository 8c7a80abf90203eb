/*
 * Maps ACS zone states and door events to their matching trigger EntityType values. Any value
 * without a case, such as ACSZoneState.UNKNOWN, falls through to InvalidEntityType.
 */
using SolneDor.ACSPluginAPI;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase
{
  public static class EntityTypeHelper
  {
    public static EntityType GetTriggerTypeForZoneState(ACSZoneState state)
    {
      // This is the default for unmatched states, so callers need to check for InvalidEntityType
      // before using the result.
      EntityType type = EntityType.InvalidEntityType;
      switch (state)
      {
        case ACSZoneState.Normal:
          type = EntityType.ACSZoneNormalTrigger;
          break;
        case ACSZoneState.Triggered:
          type = EntityType.ACSZoneTriggeredTrigger;
          break;
        case ACSZoneState.Isolated:
          type = EntityType.ACSZoneIsolatedTrigger;
          break;
        case ACSZoneState.Masked:
          type = EntityType.ACSZoneMaskedTrigger;
          break;
        case ACSZoneState.Failure:
          type = EntityType.ACSZoneFailureTrigger;
          break;
      }

      return type;
    }

    public static EntityType GetTriggerTypeForDoorEvent(ACSDoorEvent eventType)
    {
      // Door events other than the six listed below give InvalidEntityType.
      EntityType type = EntityType.InvalidEntityType;
      switch (eventType)
      {
        case ACSDoorEvent.Click:
          type = EntityType.ACSDoorClickTrigger;
          break;
        case ACSDoorEvent.AccessDenied:
          type = EntityType.ACSDoorAccessDeniedTrigger;
          break;
        case ACSDoorEvent.AccessGranted:
          type = EntityType.ACSDoorAccessGrantedTrigger;
          break;
        case ACSDoorEvent.Forced:
          type = EntityType.ACSDoorForcedTrigger;
          break;
        case ACSDoorEvent.Held:
          type = EntityType.ACSDoorHeldTrigger;
          break;
        case ACSDoorEvent.Propped:
          type = EntityType.ACSDoorProppedTrigger;
          break;
      }

      return type;
    }
  }
}
