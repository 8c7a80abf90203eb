/*
 * Abstract base for the report-mode license plate events. Subclasses supply the event type; this
 * class holds the plate text, user, IP address and current configuration.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents {
  public abstract class ReportModeLicensePlateEvent : ClientEvent {
    protected ReportModeLicensePlateEvent(EventType type) : base(type) { }

    public string LicensePlate { get; set; }

    public string User { get; set; }

    public string IpAddress { get; set; }

    public ReportModeLicensePlateConfiguration CurrentConfiguration { get; set; }
  }
}
