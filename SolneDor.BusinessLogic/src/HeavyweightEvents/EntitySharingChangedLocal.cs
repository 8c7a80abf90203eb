/*
 * Same payload as EntitySharingChanged; only the event type, EntitySharingChangedLocal, differs.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents {
  public sealed class EntitySharingChangedLocal : EntityCameraAccessChanged<SharingEntity> {
    public EntitySharingChangedLocal() : base(EventType.EntitySharingChangedLocal) {}
  }
}
