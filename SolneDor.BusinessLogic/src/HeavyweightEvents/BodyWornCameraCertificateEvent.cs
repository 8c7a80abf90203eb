using System;

namespace SolneDor.BusinessLogic.HeavyweightEvents {
  /// <summary>
  /// Event definition to hold the certificate validity and expiration of the BWC
  /// </summary>
  public sealed class BodyWornCameraCertificateEvent : HeavyweightEvent {
    public BodyWornCameraCertificateEvent() : base(Base.EventType.BodyWornCameraCertificateEvent) {
      // CauseID -1 marks an event with no causing event; Time is local time, not UTC.
      CauseID = -1;
      Time = DateTime.Now;
    }
    /// <summary>
    /// Tells if certificate is valid
    /// </summary>
    public bool IsCertificateValid { get; set; }

    /// <summary>
    /// Tells dayes till certificate expires
    /// </summary>
    public int DaysTillExperation { get; set; }
  }
}
