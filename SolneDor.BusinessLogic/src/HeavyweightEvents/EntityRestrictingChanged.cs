/*
 * Camera-access change event for RestrictedEntity, raised with type EntityRestrictingChanged.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents {
  public sealed class EntityRestrictingChanged : EntityCameraAccessChanged<RestrictedEntity> {
    public EntityRestrictingChanged() : base(EventType.EntityRestrictingChanged) {}
  }
}
