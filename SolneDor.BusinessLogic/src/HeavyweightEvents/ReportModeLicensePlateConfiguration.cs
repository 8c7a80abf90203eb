/*
 * Serializable snapshot of a plate's report-mode settings: email recipients, ticket data and
 * groups. XML names the ticket element TicketInformation and writes each group as its own
 * GroupInformation element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEvents {
  [Serializable]
  public sealed class ReportModeLicensePlateConfiguration {
    public string EmailRecipients { get; set; }

    [XmlElement("TicketInformation")]
    public LicensePlateTicketInformation Ticket { get; set; }

    [XmlElement("GroupInformation")]
    public List<LicensePlateGroupInformation> Groups { get; set; } = new List<LicensePlateGroupInformation>();
  }
}
