/*
 * Audit event for an edited restriction; all its data is inherited.
 */
namespace SolneDor.BusinessLogic.HeavyweightEvents {
  sealed public class EntityRestrictionEdited : AuditCameraAccessChanged {
    public EntityRestrictionEdited() : base(Base.EventType.EntityRestrictionEdited) {}
  }
}
