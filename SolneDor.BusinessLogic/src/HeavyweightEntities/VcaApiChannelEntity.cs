using SolneDor.Base;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{

    /// <summary>
    /// Describes a single channel
    /// </summary>
    public class VcaApiChannelEntity : AnalyticsDevice
    {

        /// <summary>
        /// If the configuration should be used to determine, if authentication should be enabled
        /// </summary>
        public bool UseAuthentication;

        /// <summary>
        /// If an external service is to be used
        /// </summary>
        public bool UseExternalService;

        /// <summary>
        /// The port of the external service
        /// </summary>
        public int ExternalServicePort;

        /// <summary>
        /// The list of generic parameters
        /// </summary>
        public List<GenericParameterSet> GenericParameters = new List<GenericParameterSet>();

        /// <summary>
        /// If the channels use the authentication info of the VCA module.
        /// 
        /// Usually set to true by default.
        /// </summary>
        public bool UseAuthenticationParametersFromModule = true;

        /// <summary>
        /// The username to use to authenticate at a external provider
        /// </summary>
        public string Username = "";

        /// <summary>
        /// The password to use to authenticate at a external provider
        /// </summary>
        public string Password = "";

        /// <summary>
        /// The rules accepted by this channel
        /// </summary>
        public List<VideoAnalysisRuleGeneric> Rules = new List<VideoAnalysisRuleGeneric>();

        /// <summary>
        /// Which rules are unavailable for the specific channel.
        /// </summary>
        public List<VcaUnavailableRule> UnavailableRules = new List<VcaUnavailableRule>();

        /// <summary>
        /// The hostname or IP of the external service
        /// </summary>
        public string ExternalServiceHostnameOrIP = "";

        /// <summary>
        /// The api configuration path (e.g. rest/api/system/v1.0/info)
        /// </summary>
        public string ConfigurationUrl = "";

        /// <summary>
        /// Setting true also disables the entity; setting false leaves Enabled as it is.
        /// Deserializing a true value runs this setter as well.
        /// </summary>
        public bool ExternallyDeleted
        {
            get { return _externallyDeletedProperty; }
            set
            {
                _externallyDeletedProperty = value;
                if (value)
                {
                    this.Enabled = false;
                }
            }
        }
        /// <summary>
        /// Only the public property is written to XML; the backing field is not.
        /// </summary>
        [XmlIgnore]
        private bool _externallyDeletedProperty = false;

        /// <summary>
        /// Both flags start false.
        /// </summary>
        public bool ChannelCreatedInSolneDor;
        public bool AlreadyPromptedUserForDeletion;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public VcaApiChannelEntity() : base()
        {
            Type = EntityType.ANALYTICSCHANNEL;
        }
    }
}
