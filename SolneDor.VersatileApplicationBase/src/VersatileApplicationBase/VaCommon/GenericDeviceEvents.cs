using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.VaCommon
{
    /// <summary>The event types a generic analytics device announces.</summary>
    public enum GenericDeviceEvents : long
    {
        // A mail is announced with the event type of the LPR module's mails.
        SEND_EMAIL = EventType.EventSeverity1002
    }
}
