/*
 * Audit event for a created restriction; all its data is inherited.
 */
namespace SolneDor.BusinessLogic.HeavyweightEvents {
  sealed public class EntityRestrictionCreated : AuditCameraAccessChanged {
    public EntityRestrictionCreated() : base(Base.EventType.EntityRestrictionCreated) {}
  }
}
