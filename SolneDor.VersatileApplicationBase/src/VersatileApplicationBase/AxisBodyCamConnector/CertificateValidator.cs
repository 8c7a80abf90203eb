using System;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector
{
    /// <summary>
    /// Checks the validity of the web server's HTTPS certificate (at start and once a day) and tells the users when it
    /// has expired or expires within the warning period.
    /// </summary>
    public class CertificateValidator
    {
        private static readonly TimeSpan WarningPeriod = TimeSpan.FromDays(30);
        private readonly INotificationHandler _notificationHandler;

        public CertificateValidator(INotificationHandler notificationHandler)
        {
            _notificationHandler = notificationHandler;
        }

        public void Validate(DateTime validUntil)
        {
            if (validUntil < DateTime.Now)
            {
                _notificationHandler.SendNotification($"The certificate of the body worn camera web server expired on {validUntil}.",
                    EventType.VaBodyWornCertificateExpiration, ErrorCode.VA_BodyWornCertificateValidation);
            }
            else if (validUntil < DateTime.Now + WarningPeriod)
            {
                _notificationHandler.SendNotification($"The certificate of the body worn camera web server expires on {validUntil}.",
                    EventType.VaBodyWornCertificateExpiration, ErrorCode.VA_BodyWornCertificateValidation);
            }
        }
    }
}
