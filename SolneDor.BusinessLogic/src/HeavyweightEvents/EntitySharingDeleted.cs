/*
 * Audit event for a deleted sharing; all its data is inherited.
 */
namespace SolneDor.BusinessLogic.HeavyweightEvents {
  sealed public class EntitySharingDeleted : AuditCameraAccessChanged {
    public EntitySharingDeleted() : base(Base.EventType.EntitySharingDeleted) {}
  }
}
