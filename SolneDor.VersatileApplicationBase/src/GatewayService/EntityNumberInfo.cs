/*
 * Data-contract types returning numbers assigned to entities. Each EntityNumberInfo ties an entity
 * ID to a number and an EntityNumberType. EntityNumbersInfo wraps a list of them with an error
 * code and description. The error starts as Unknown, and assigning ErrorCode or calling SetError
 * rewrites both the code and its description.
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
    public class EntityNumberInfo
    {
        [DataMember]
        public long EntityID;

        [DataMember]
        public int EntityNumber;

        [DataMember]
        public EntityNumberType EntityNumberType;

        public EntityNumberInfo(long entityID, int entityNumber, EntityNumberType entityNumberType)
        {
            EntityID = entityID;
            EntityNumber = entityNumber;
            EntityNumberType = entityNumberType;
        }

        /// <summary>
        /// Leaves all fields at their defaults, so an instance can be created empty and filled in
        /// afterwards.
        /// </summary>
        public EntityNumberInfo()
        {
        }
    }

    [DataContract]
    public class EntityNumbersInfo
    {
        [DataMember]
        [XmlElement(ElementName = "errorCode")]
        public int ErrorCode { get { return _error; } set { _error = value; SetError((ErrorCode)value); } }

        private int _error = (int)Error.Unknown.Code;

        [DataMember]
        public string ErrorDescription = Error.Unknown.ToString();

        [DataMember]
        public List<EntityNumberInfo> EntityNumbers = new List<EntityNumberInfo>();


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
}
