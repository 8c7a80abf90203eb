/*
 * Data-contract result returning a tree of general entities with an overall error code and
 * description. Each GeneralEntityInfo carries an ID, name, type, status and media ID, with its
 * children in SubEntities. It turns its numeric status into localized text once, at construction.
 * The overall error starts as Unknown and is rewritten with its description whenever ErrorCode is
 * assigned or SetError is called.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.GatewayService
{
    [DataContract]
    public class GeneralEntities
    {
        [DataMember]
        [XmlElement(ElementName = "errorCode")]
        public int ErrorCode { get { return _error; } set { _error = value; SetError((ErrorCode)value); } }

        private int _error = (int)Error.Unknown.Code;

        [DataMember]
        [XmlElement(ElementName = "errorDescription")]
        public string ErrorDescription = Error.Unknown.ToString();

        [DataMember]
        [XmlElement(ElementName = "entities")]
        public List<GeneralEntityInfo> Entities = new List<GeneralEntityInfo>();


        // helper methods
        public void SetError(ErrorCode error, System.Globalization.CultureInfo culture)
        {
            ErrorUtils.SetError(out _error, out ErrorDescription, error, culture);
        }

        public void SetError(ErrorCode error)
        {
            SetError(error, null);
        }
    }


    [DataContract]
    public class GeneralEntityInfo
    {
        [DataMember]
        public long EntityID;

        [DataMember]
        public string EntityName;

        [DataMember]
        public int Status;

        [DataMember]
        public string StatusText;

        [DataMember]
        public long MediaID;


        [DataMember]
        public GeneralEntityType EntityType;

        [DataMember]
        public List<GeneralEntityInfo> SubEntities = new List<GeneralEntityInfo>();

        /// <summary>
        /// Lacking DataMember and marked XmlIgnore, the logical parent and index are left out by
        /// both serializers and are used only in-process; both default to -1.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public long LogicalParentID = -1L;
        [System.Xml.Serialization.XmlIgnore]
        public int LogicalIndex = -1;

        public GeneralEntityInfo(string entityName, long entityID, GeneralEntityType entityType, int status, long mediaID, long logicalParentID, int logicalIndex, System.Globalization.CultureInfo culture)
        {
            EntityID = entityID;
            EntityName = entityName;
            EntityType = entityType;
            Status = status;
            MediaID = mediaID;
            LogicalParentID = logicalParentID;
            LogicalIndex = logicalIndex;

            // The status is read as an error code and rendered in the caller's culture; StatusText
            // is not refreshed if Status changes later.
            var error = new Error(Status);
            StatusText = error.ToStringWithCulture(culture);
        }

        public GeneralEntityInfo()
        {
        }
    }
}
