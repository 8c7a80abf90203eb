using System.Runtime.Serialization;

using SolneDor.Base;
using SolneDor.Base.Configuration;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Serialized over WCF under the contract's version namespace; every member marked IsRequired
    /// must be present on deserialization or it fails, so only PreferredCoreHost and MainHost may
    /// be left out by a sender. PreferredCoreID is required but nullable, so it must be sent even
    /// when it holds no value.
    /// </summary>
    [DataContract(Name = "ServiceLoginInfo", Namespace = Contract.VERSION_NAMESPACE)]
    public class ServiceLoginInfo
    {
        /// <summary>
        /// Gets or sets the solnedor host.
        /// </summary>
        /// <value>The solnedor host.</value>
        [DataMember(IsRequired = true)]
        public string SolneDorHost { get; set; }

        /// <summary>
        /// Gets or sets the solnedor port.
        /// </summary>
        /// <value>The solnedor port.</value>
        [DataMember(IsRequired = true)]
        public int SolneDorPort { get; set; }

        /// <summary>
        /// Gets or sets the service host.
        /// </summary>
        /// <value>The service host.</value>
        [DataMember(IsRequired = true)]
        public string ServiceHost { get; set; }

        /// <summary>
        /// Gets or sets the service port.
        /// </summary>
        /// <value>The service port.</value>
        [DataMember(IsRequired = true)]
        public int ServicePort { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [DataMember(IsRequired = true)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the id of the service entity.
        /// </summary>
        /// <value>The service ID.</value>
        [DataMember(IsRequired = true)]
        public long ServiceID { get; set; }

        /// <summary>
        /// Gets or sets the type of the re.
        /// </summary>
        /// <value>The type of the re.</value>
        [DataMember(IsRequired = true)]
        public EntityType ReType { get; set; }

        /// <summary>
        /// Gets or sets the preferred core ID.
        /// </summary>
        /// <value>The preferred core ID.</value>
        [DataMember(IsRequired = true)]
        public long? PreferredCoreID { get; set; }

        /// <summary>
        /// Gets or sets the host name of the preferred core.
        /// </summary>
        /// <value>The host name of the preferred core.</value>
        [DataMember(IsRequired = false)]
        public string PreferredCoreHost { get; set; }

        /// <summary>
        /// Gets or sets the network password.
        /// </summary>
        /// <value>The network password.</value>
        [DataMember(IsRequired = true)]
        public INetworkPassword NetworkPassword { get; set; }

        /// <summary>
        /// Gets or sets the main host.
        /// </summary>
        /// <value>The main host.</value>
        [DataMember(IsRequired = false)]
        public string MainHost { get; set; }
    }

}
