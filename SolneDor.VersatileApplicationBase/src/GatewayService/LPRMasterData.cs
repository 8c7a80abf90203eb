/*
 * Converts LprMasterData records into flat, serializable LPRMasterDataInfo entries and wraps a
 * list of them in a reply that also carries an error code and description. The conversion
 * constructor copies the plate, country and validity values, folds the group list into a single ID
 * and spreads the generic fields over Field0 to Field9. The reply class follows the same error
 * pattern as the other reply types and starts at the unknown error.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using SolneDor.Base;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace SolneDor.GatewayService
{
    [DataContract]
    public class LPRMasterDataInfo
    {
        [DataMember]
        public string LicenseplateText { get; set; }
        [DataMember]
        public int CountryCode { get; set; }
        [DataMember]
        public string CountryName { get; set; }
        [DataMember]
        public Int64 GroupID { get; set; }
        [DataMember]
        public bool AlwaysValid { get; set; }
        [DataMember]
        public Int64 ValidFrom { get; set; }
        [DataMember]
        public Int64 ValidTo { get; set; }

        [DataMember]
        public string Field0 { get; set; }
        [DataMember]
        public string Field1 { get; set; }
        [DataMember]
        public string Field2 { get; set; }
        [DataMember]
        public string Field3 { get; set; }
        [DataMember]
        public string Field4 { get; set; }
        [DataMember]
        public string Field5 { get; set; }
        [DataMember]
        public string Field6 { get; set; }
        [DataMember]
        public string Field7 { get; set; }
        [DataMember]
        public string Field8 { get; set; }
        [DataMember]
        public string Field9 { get; set; }

        [DataMember]
        public Int64 TimeRangeID { get; set; }

        /// <summary>
        /// Lets callers build an empty entry and then fill its properties one by one.
        /// </summary>
        public LPRMasterDataInfo()
        {
        }

        /// <summary>
        /// data is dereferenced at once, so it must not be null.
        /// </summary>
        public LPRMasterDataInfo(LprMasterData data)
        {
            LicenseplateText = data.LicensePlateText;
            CountryCode = data.CountryCode;
            CountryName = data.CountryName;
            // The group list is collapsed to one number; GetGroupId explains the -1 and -2
            // markers.
            GroupID = GetGroupId(data);

            AlwaysValid = data.AlwaysValid;
            ValidFrom = data.ValidFromAsLong;
            ValidTo = data.ValidTillAsLong;
            TimeRangeID = data.TimeID;
            
            // Generic fields are copied only when exactly ten are present; with any other count,
            // for example nine, Field0 through Field9 all stay null.
            if (data.GenericFields.Count == 10)
            {
                Field0 = data.GenericFields[0];
                Field1 = data.GenericFields[1];
                Field2 = data.GenericFields[2];
                Field3 = data.GenericFields[3];
                Field4 = data.GenericFields[4];
                Field5 = data.GenericFields[5];
                Field6 = data.GenericFields[6];
                Field7 = data.GenericFields[7];
                Field8 = data.GenericFields[8];
                Field9 = data.GenericFields[9];
            }
        }

        /// <summary>
        /// Maps the group count to one ID. No groups gives -1, one group gives that group's ID (for
        /// example [42] gives 42), and two or more give -2, so a reader can tell no group apart
        /// from several groups.
        /// </summary>
        private static long GetGroupId(LprMasterData data)
        {
            switch (data.GroupIDs.Count)
            {
                case 0:
                    return -1;
                case 1:
                    return data.GroupIDs.First();
                default:
                    return -2;
            }
        }
    }

    [DataContract]
    public class LPRMasterData
    {
        /// <summary>
        /// Starts at the unknown error code, matching the ErrorDescription default, until SetError
        /// runs.
        /// </summary>
        private int _error = (int)Error.Unknown.Code;
        [DataMember]
        [XmlElement(ElementName = "errorCode")]
        public int ErrorCode
        {
            get { return _error; }
            set
            {
                _error = value;
                SetError((ErrorCode)value);
            }
        }

        public void SetError(ErrorCode error, CultureInfo culture)
        {
            ErrorUtils.SetError(out _error, out ErrorDescription, error, culture);
        }

        public void SetError(ErrorCode error)
        {
            SetError(error, null);
        }

        [DataMember]
        public string ErrorDescription = Error.Unknown.ToString();

        [DataMember]
        public List<LPRMasterDataInfo> MasterData = new List<LPRMasterDataInfo>();
    }
}
