/*
 * Camera-access change event for SharingEntity, raised with type EntitySharingChanged.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents {
  public sealed class EntitySharingChanged : EntityCameraAccessChanged<SharingEntity> {
    public EntitySharingChanged() : base(EventType.EntitySharingChanged) {}
  }
}
