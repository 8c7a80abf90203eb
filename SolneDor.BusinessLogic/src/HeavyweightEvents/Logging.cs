using SolneDor.Base;
using System;
using System.Xml.Serialization;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// This event is sent by the logging subsystem to trigger the alarm profile.
    /// </summary>
    public class Logging : HeavyweightEvent
    {
        #region Constructors

        /// <summary>
        /// Parameterless constructor for XML deserialization; the type is fixed to Logging.
        /// </summary>
        public Logging()
            : base(EventType.Logging)
        {
        }

        /// <summary>
        /// The causeID passed here is what CauseEventType later returns.
        /// </summary>
        public Logging(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.Logging, sourceID, causeID, time)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// This property holds the event type of the event that causes logging.
        /// </summary>
        [XmlIgnore]
        public long CauseEventType => CauseID;

        /// <summary>
        /// The error number according to ErrorMessage in LoggingSubsystem.
        /// </summary>
        [XmlElement("EC")]
        public int ErrorNumber { get; set; }

        /// <summary>
        /// Subject this email!
        /// This property is RAW and Base64 encoded. To access the readable email subject use EmailSubject.
        /// </summary>
        [XmlElement("S")]
        public string EmailSubjectBase64 { get; set; }

        /// <summary>
        /// This property holds the Email Subject.  The field uses UTF-8!!!
        /// </summary>
        [XmlIgnore]
        public string EmailSubject
        {
            // Decodes Base64 and then UTF-8, and returns the raw stored string if decoding fails,
            // including when it is null.
            get
            {
                try
                {
                    // Uses the same "S" encoding as HighLevelMail.EmailSubject.
                    return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(EmailSubjectBase64));
                }
                catch (Exception)
                {
                    // Text that is not Base64 is returned as stored.
                    return EmailSubjectBase64;
                }
            }
            // Setting null throws from GetBytes.
            set { EmailSubjectBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value)); }
        }

        /// <summary>
        /// Mailbody of an email
        /// This property is RAW and Base64 encoded. To access the readable email body use EmailBody.
        /// </summary>
        [XmlElement("B")]
        public string EmailBodyBase64 { get; set; }
        /// <summary>
        /// This property holds the Email Body.  The field uses UTF-8!!!
        /// </summary>
        [XmlIgnore]
        public string EmailBody
        {
            // Same decode-or-fallback rule as EmailSubject.
            get
            {
                try
                {
                    // Base64 first, then UTF-8; an invalid byte sequence decodes to replacement
                    // characters rather than failing.
                    return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(EmailBodyBase64));
                }
                catch (Exception)
                {
                    // Returns the raw stored value when it is not valid Base64.
                    return EmailBodyBase64;
                }
            }
            // The body is UTF-8 encoded before Base64; setting null throws.
            set { EmailBodyBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value)); }
        }
        /// <summary>
        /// The source ID prior to SolneDor 5.6.1 .
        /// The source ID wasn't used for email flood protection before, so the client ID is stored here for downward compatibility.
        /// </summary>
        [XmlElement("I")]
        public long SourceIDForFloodProtection { get; set; }
        /// <summary>
        /// The source ID to use, differs between versions.<br/>
        /// For SolneDor older than version 5.6.1, this function will use EventLogEntry.mod_clientId, if this is set, else it will use EventLogEntry.mod_sourceid.<br/>
        /// For all other versions this will always use EventLogEntry.mod_sourceid.
        /// </summary>
        /// <returns>the sourceID that is prior to version 5.6.1</returns>
        public long GetDownwardCompatibleSourceID()
        {
            // A SourceID of exactly 1 selects SourceIDForFloodProtection; any other value is
            // returned as is. For example, SourceID 7 returns 7, while SourceID 1 with a stored 42
            // returns 42.
            return SourceID != 1 ? SourceID : SourceIDForFloodProtection;
        }


        #endregion

    }
}
