/*
 * Turns an EMail into a HighLevelMail event and announces it through the installation's event
 * agent instead of sending mail directly. The event gets a fresh id from the entity agent, the
 * sender entity id given at construction, the SEND_EMAIL event type and the local time.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using AttachmentList = SolneDor.BusinessLogic.HeavyweightEvents.AttachmentList;
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.VersatileApplicationBase.VaCommon
{
    public class EMail
    {
        public EMail(string subject, string body, List<string> recipients)
        {
            Subject = subject;
            Body = body;
            // The recipients list is stored by reference, so later changes to the caller's list
            // show up here.
            Recipients = recipients;
        }
        public string Subject { get; private set; }
        public string Body { get; private set; }
        public List<string> Recipients { get; private set; }
        public List<string> CcRecipients { get; set; }
        public List<string> BccRecipients { get; set; }
        public List<byte[]> Attachments { get; set; }
    }

    public class GenericEmailHandler : IGenericEmailHandler
    {
        private readonly IInstallationFacade _installationFacade;
        private readonly long _senderEntityId;
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(GenericEmailHandler));

        public GenericEmailHandler(IInstallationFacade installationFacade, long senderEntityId)
        {
            _installationFacade = installationFacade;
            _senderEntityId = senderEntityId;
        }

        public void SendMail(EMail email)
        {
            // Each attachment byte array becomes one Base64 string; a null Attachments list gives
            // a null attachment list in the event.
            var mailEvent = new HighLevelMail(_installationFacade.EntityAgent.NextId, _senderEntityId, (long)GenericDeviceEvents.SEND_EMAIL, DateTime.Now)
            {
                EmailBody = email.Body,
                EmailSubject = email.Subject,
                Receivers = new ReceiverList { Receivers = email.Recipients },
                Attachments = new AttachmentList { Attachment = email.Attachments?.ConvertAll(Convert.ToBase64String) },
            };
            _log.Info("SendMail", $"Email {email.Subject} will be sent to {string.Join(", ", email.Recipients)}");
            _installationFacade.EventAgent.Announce(mailEvent);
        }
    }
}
