/*
 * Holds the list of a mail's attachments in serializable form.
 */
namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class AttachmentList
    {
        /// <summary>
        /// Each string is serialized as a separate A element; the list starts out null.
        /// </summary>
        [XmlElement("A")]
        public List<string> Attachment { get; set; }
    }
}
