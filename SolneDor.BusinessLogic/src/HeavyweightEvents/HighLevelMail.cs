using SolneDor.Base;
using System;
using System.Xml.Serialization;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// This event is sent by the logging subsystem to send an email for the logging purpose. 
    /// </summary>
    public sealed class HighLevelMail : HeavyweightEvent
    {
        #region Constructors

        /// <summary>
        /// Parameterless constructor for XML deserialization; Receivers and Attachments stay null
        /// until set.
        /// </summary>
        public HighLevelMail()
            : base(EventType.HighLevelMail)
        {
        }

        /// <summary>
        /// Builds an identified HighLevelMail event with the type fixed.
        /// </summary>
        public HighLevelMail(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.HighLevelMail, sourceID, causeID, time)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Subject of email
        /// </summary>
        [XmlElement("S")]
        public string EmailSubjectBase64 { get; set; }

        /// <summary>
        /// Always in UTF-8
        /// </summary>
        [XmlIgnore]
        public string EmailSubject
        {
            // Decodes Base64 and then UTF-8. If decoding fails, including when the stored value is
            // null, the raw stored string is returned instead of an error.
            get
            {
                try
                {
                    // For example, "SGk=" decodes to "Hi".
                    return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(EmailSubjectBase64));
                }
                catch (Exception)
                {
                    // Returns the raw value, so text that was never encoded still reads back as
                    // itself.
                    return EmailSubjectBase64;
                }
            }
            // Setting null throws from GetBytes; "Hi" is stored as "SGk=".
            set { EmailSubjectBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value)); }
        }
        /// <summary>
        /// Body of email
        /// </summary>
        [XmlElement("B")]
        public string EmailBodyBase64 { get; set; }
        /// <summary>
        /// Always in UTF-8
        /// </summary>
        [XmlIgnore]
        public string EmailBody
        {
            // Same decode-or-fallback rule as EmailSubject, applied to the body.
            get
            {
                try
                {
                    return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(EmailBodyBase64));
                }
                catch (Exception)
                {
                    // Falls back to the raw stored value when it is not valid Base64.
                    return EmailBodyBase64;
                }
            }
            // The body is UTF-8 encoded before Base64; setting null throws.
            set { EmailBodyBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value)); }
        }

        /// <summary>
        /// The receivers of the mail.
        /// </summary>
        [XmlElement("RS")]
        public ReceiverList Receivers { get; set; }

        /// <summary>
        /// The attachments of the mail.
        /// </summary>
        [XmlElement("AS")]
        public AttachmentList Attachments { get; set; }

        #endregion
    }
}
