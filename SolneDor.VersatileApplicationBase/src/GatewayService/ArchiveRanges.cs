using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SolneDor.GatewayService {

    /// <summary>
    /// Represents a result for the query of archive ranges.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ArchiveRanges {

        /// <summary>
        /// Value of the current ErrorCode (=the current error).
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = "errorCode")]
        public Int32 ErrorCode {
            // The stored code is what the last SetError wrote, so reading it back after setting it
            // returns the code that ErrorUtils produced.
            get { return this._error; }
            set {
                this._error = value;
                // Setting the code also rewrites ErrorDescription in the default language, so a
                // description assigned before this setter runs is overwritten.
                this.SetError((ErrorCode)value);
            }
        }

        /// <summary>
        /// Until an error is set, a result reports Unknown rather than success.
        /// </summary>
        private Int32 _error = (int)Error.Unknown.Code;

        /// <summary>
        /// Value of the current ErrorDescription (=the current error description).
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = "errorDescription")]
        public String ErrorDescription = Error.Unknown.ToString();

        /// <summary>
        /// An <see cref="ArchiveRanges"/>.
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = "archiveRanges")]
        public List<ArchiveRange> ArchiveRange = new List<ArchiveRange>();

        /// <summary>
        /// Changes the error code and sets the appropriate description text according to the culture.
        /// </summary>
        /// <param name="error">The <see cref="ErrorCode"/> to set.</param>
        /// <param name="culture">The <see cref="System.Globalization.CultureInfo"/> wich sets the ErrorDescription's language.
        /// Default: English ("en-us")</param>
        public void SetError(ErrorCode error, System.Globalization.CultureInfo culture) {
            // Both fields are written together as out parameters, so the code and the description
            // cannot drift apart.
            ErrorUtils.SetError(out this._error, out this.ErrorDescription, error, culture);
        }

        /// <summary>
        /// Changes the error code and sets the appropriate description text.
        /// </summary>
        /// <param name="error">The <see cref="ErrorCode"/> to set.</param>
        public void SetError(ErrorCode error) {
            // A null culture leaves the language choice to ErrorUtils; the documented default is
            // English.
            this.SetError(error, null);
        }
    }
}
