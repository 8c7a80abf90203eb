/*
 * Report-mode license plate event tagged ReportModeLicensePlateDeleted, with no data beyond the
 * base.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents {
  public sealed class ReportModeLicensePlateDeleted : ReportModeLicensePlateEvent {
    public ReportModeLicensePlateDeleted() : base(EventType.ReportModeLicensePlateDeleted) { }
  }
}
