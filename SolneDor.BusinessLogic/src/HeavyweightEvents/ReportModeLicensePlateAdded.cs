/*
 * Report-mode license plate event tagged ReportModeLicensePlateAdded; all its data is inherited.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents {
  public sealed class ReportModeLicensePlateAdded : ReportModeLicensePlateEvent {
    public ReportModeLicensePlateAdded() : base(EventType.ReportModeLicensePlateAdded) { }
  }
}
