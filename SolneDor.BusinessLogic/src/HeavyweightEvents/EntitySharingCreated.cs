/*
 * Audit event for a created sharing; all its data is inherited.
 */
namespace SolneDor.BusinessLogic.HeavyweightEvents {
  sealed public class EntitySharingCreated : AuditCameraAccessChanged {
    public EntitySharingCreated() : base(Base.EventType.EntitySharingCreated) {}
  }
}
