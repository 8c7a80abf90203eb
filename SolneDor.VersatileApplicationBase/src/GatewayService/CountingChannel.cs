/*
 * Data-contract result describing counting configuration as a two-level tree. The top object holds
 * an error code and description plus a list of channels. Each channel holds its ID, its name and a
 * list of counting rules, each identified by ID and name. The error starts as Unknown and is
 * rewritten with its description whenever ErrorCode is assigned or SetError is called.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.GatewayService
{
    [DataContract]
    public class CountingRules
    {
        [DataMember]
        [XmlElement(ElementName = "errorCode")]
        public int ErrorCode { get { return _error; } set { _error = value; SetError((ErrorCode)value); } }

        private int _error = (int)Error.Unknown.Code;

        [DataMember]
        public string ErrorDescription = Error.Unknown.ToString();

        [DataMember]
        public List<CountingChannelsInfo> Channels = new List<CountingChannelsInfo>();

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
    public class CountingChannelsInfo
    {
        [DataMember]
        public long ChannelID;

        [DataMember]
        public string ChannelName;

        [DataMember]
        public List<CountingRuleInfo> Rules = new List<CountingRuleInfo>();
    }

    [DataContract]
    public class CountingRuleInfo
    {
        [DataMember]
        public long RuleID;

        [DataMember]
        public string RuleName;
    }
}
