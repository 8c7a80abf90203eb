/*
 * Two serializable data holders used by ReportModeLicensePlateConfiguration. One holds a plate
 * group's ID and name; the other holds a ticket's always-valid flag, its time pattern and its
 * validity bounds stored as longs.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEvents {
  [Serializable]
  public sealed class LicensePlateGroupInformation {
    public long Id { get; set; }
    public string Name { get; set; }
  }

  [Serializable]
  public sealed class LicensePlateTicketInformation {
    public bool AlwaysValid { get; set; }
    public long TimePatternId { get; set; }
    public string TimePatternName { get; set; }
    public long ValidFrom { get; set; }
    public long ValidTill { get; set; }
  }
}
