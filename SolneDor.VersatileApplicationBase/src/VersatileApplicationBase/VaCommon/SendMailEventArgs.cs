/*
 * Event arguments that carry one mail's addresses, body, subject and Base64 attachment as strings,
 * each empty rather than null by default.
 */
using System;

namespace SolneDor.VersatileApplicationBase.VaCommon
{
    public class SendMailEventArgs: EventArgs 
    {
        public string Adresses = "";
        public string Body = "";
        public string Subject = "";
        public string AttachmentAsBase64 = "";
    }
}
