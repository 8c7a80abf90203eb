using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// This class is used to describe a VMSEvent as an object in combination with special 
    /// info for the reason for the data change
    /// </summary>
    public class HeavyweightEvent
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HeavyweightEvent(long eventID, EventType eventType, long sourceID, long causeID, DateTime time)
        {
            this.EventID = eventID;
            this.Type = eventType;
            this.SourceID = sourceID;
            this.CauseID = causeID;
            this.Time = time;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public HeavyweightEvent() : this(EventType.NoType) { }

        /// <summary>
        /// Constructor
        /// </summary>
        public HeavyweightEvent(EventType eventType)
        {
            this.Type = eventType;
            // Time is stored through TimeAsLong, so this default goes through the same conversion
            // as any other assigned time.
            this.Time = DateTime.Now;
        }

        /// <summary>
        ///	InstallationID reflects the origin InstallationID, normally VmsEvents are exclusively sent between VMSs with the same origin.
        /// </summary>
        [XmlIgnore]
        public Guid InstallationID {get; set;}

        /// <summary>
        /// 	EventID is the unique ID assigned by the database
        /// </summary>
        [XmlIgnore]
        public long EventID { get; set; }

        /// <summary>
        /// 	Type of an Event, defines the class of event
        /// </summary>
        [XmlIgnore]
        public EventType Type { get; set; }

        /// <summary>
        /// 	SourceID of the entity that changed, only unique within one installation
        /// </summary>
        [XmlIgnore]
        public long SourceID { get; set; }

        /// <summary>
        ///	Property: CauseID
        ///
        ///	Purpose: Serves as an identification within systems that sync such events, 
        ///	for example with different heavyweight entities that have the same B+ID 
        ///	but might originate from different VMS instances.
        /// </summary>
        [XmlIgnore]
        public long CauseID { get; set; }

        /// <summary>
        ///	Purpose: we need some serializable value, see also Time
        /// </summary>
        [XmlIgnore]
        public long TimeAsLong { get; set; }
        /// <summary>
        /// 	The Time that the change to the heavyweight entity happened
        /// </summary>
        [XmlIgnore]
        public DateTime Time
        {
            get
            {
                // Time has no field of its own; getter and setter both convert through TimeAsLong,
                // so setting either one changes both.
                return TimeConversion.LongToDateTime(TimeAsLong);
            }
            set
            {
                TimeAsLong = TimeConversion.DateTimeToLong(value);
            }
        }

        /// <summary>
        /// Transforms heavyweight event to a suitable database event.
        /// </summary>
        /// <returns>Returns the cloned VMSEvent</returns>
        public VMSEvent ToVMSEvent()
        {
            VMSEvent result = new VMSEvent();
            result.EventID = this.EventID;
            result.Type = this.Type;
            result.SourceID = this.SourceID;
            result.CauseID = this.CauseID;
            result.TimeAsLong = this.TimeAsLong;

            // Uses the runtime type, so derived events serialize their own public properties.
            // Everything declared on this base class is XmlIgnore, so only subclass data ends up
            // in the payload.
            XmlSerializer serializer = new XmlSerializer(this.GetType());
            using (MemoryStream serializationMemoryStream = new MemoryStream())
            {
                serializer.Serialize(serializationMemoryStream, this);
                // The identifying fields are copied onto the record directly; only the subclass
                // payload goes into Configuration, with the outer element removed.
                result.Configuration = GetUndecoratedSerializationData(serializationMemoryStream.ToArray());
            }

            return result;
        }

        /// <summary>
        /// The serializer creates namespace declarations for this configuration element. 
        /// </summary>
        private byte[] GetUndecoratedSerializationData(byte[] data)
        {
            string serializedXML= Encoding.UTF8.GetString(data);

            // HeavyweightEntities are serialized with a namespace declaration.
            // The first occurence of '<' is the root element and the second one declares the namespaces.
            // If more than one '<' is present, we have namespace declarations and strip them.
            int secondOpeningTag = serializedXML.IndexOf('<', 25);
            // The last '<' is the root's closing tag, so the substring between the two keeps only
            // the inner child elements.
            int lastClosingTag = serializedXML.LastIndexOf('<');
            // The two indexes match when nothing lies between the root's opening and closing tags,
            // for example a self-closing root or one with no children. A negative index means no
            // '<' was found. Either way the result is an empty array, not a null.
            if (secondOpeningTag == lastClosingTag || secondOpeningTag<0||lastClosingTag<0)
            {
                // There is no namespace decoration and we return just empty data since there is no actually content present
                return Array.Empty<byte>();
            }

            // The length runs up to but not including the closing tag. For example, with the first
            // child at 120 and the closing tag at 200, 80 characters are kept.
            serializedXML = serializedXML.Substring(secondOpeningTag, lastClosingTag - secondOpeningTag );
            return Encoding.UTF8.GetBytes(serializedXML);

        }

        /// <summary>
        /// Used to append additional infos on the ToString call
        /// </summary>
        /// <returns>Returns the appended string</returns>
        virtual protected string GetAppendTextForToString()
        {
            return String.Empty;
        }

        /// <summary>
        /// Overwrites ToString for comfort reasons
        /// </summary>
        /// <returns>Returns info string about this object</returns>
        public override string ToString()
        {
            // Subclasses override GetAppendTextForToString to add detail; a null or empty result
            // gives the short form with no trailing separator.
            string appendString= this.GetAppendTextForToString();

            if (String.IsNullOrEmpty(appendString))
            {
                return GetType().Name +
                    " EventID=" + EventID.FormatAsIDWithOriginalValue() +
                    ", SourceID=" + SourceID.FormatAsIDWithOriginalValue();
            }
            else
            {
                return GetType().Name +
                    " EventID=" + EventID.FormatAsIDWithOriginalValue() +
                    ", SourceID=" + SourceID.FormatAsIDWithOriginalValue() +
                    ", " + appendString;
            }
        }
    }
}
