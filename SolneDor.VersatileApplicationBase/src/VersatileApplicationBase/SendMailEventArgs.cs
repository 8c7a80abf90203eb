/*
 * Event data holding address, subject, body and Base64 attachment strings, each defaulting to
 * empty.
 */
using System;

namespace SolneDor.VersatileApplicationBase
{
    public class SendMailEventArgs : EventArgs
    {
        public string Adresses = "";
        public string AttachmentAsBase64 = "";
        public string Body = "";
        public string Subject = "";
    }
}
