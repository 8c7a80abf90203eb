/*
 * Audit event for an edited sharing; all its data is inherited.
 */
namespace SolneDor.BusinessLogic.HeavyweightEvents {
  sealed public class EntitySharingEdited : AuditCameraAccessChanged {
    public EntitySharingEdited() : base(Base.EventType.EntitySharingEdited) {}
  }
}
