/*
 * Configured plate event that adds PreviousConfiguration beside the inherited
 * CurrentConfiguration, so it carries both the earlier and the current settings.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents {
  public sealed class ReportModeLicensePlateConfigured : ReportModeLicensePlateEvent {
    public ReportModeLicensePlateConfigured() : base(EventType.ReportModeLicensePlateConfigured) { }
    public ReportModeLicensePlateConfiguration PreviousConfiguration { get; set; }
  }
}
