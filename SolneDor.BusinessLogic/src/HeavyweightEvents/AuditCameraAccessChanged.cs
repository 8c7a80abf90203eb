/*
 * Abstract base for the sharing and restriction audit events. Each sealed subclass passes only its
 * event type, and this class holds the access, user, entity, receiver and start/stop fields they
 * all share.
 */
namespace SolneDor.BusinessLogic.HeavyweightEvents {
  //ReSharper disable once RedundantAbstractModifier
  public abstract class AuditCameraAccessChanged : HeavyweightEvent {
    protected AuditCameraAccessChanged(SolneDor.Base.EventType eventType) : base(eventType) {}

    public long AccessId { get; set; }

    public string AccessByUserName { get; set; }

    public string AccessedEntityName { get; set; }

    public long Start { get; set; }

    public long Stop { get; set; }

    public long ReceiverId { get; set; }

    public string ReceiverName { get; set; }
  }
}
