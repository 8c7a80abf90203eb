using System;
using SolneDor.Base;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// Serializes ProfileID, IpAddress, WindowsUser and Comment under their own property names.
    /// </summary>
    public sealed class ClientLoggedOn : ClientEvent
    {
        #region Constructors

        /// <summary>
        /// Parameterless constructor for XML deserialization.
        /// </summary>
        public ClientLoggedOn()
            : base(EventType.ClientLoggedOn)
        {
        }

        /// <summary>
        /// Builds an identified ClientLoggedOn event with the type fixed.
        /// </summary>
        public ClientLoggedOn(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.ClientLoggedOn, sourceID, causeID, time)
        {
        }
        #endregion

        /// <summary>
        /// ID of the ACL role (profile) the user logged on as.
        /// </summary>
        public long ProfileID { get; set; }

        /// <summary>
        /// IP address of the workstation the user currently logged on from.
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// Windows user name in the format DOMAIN | WORKGROUP or COMPUTERNAME, followed by a backslash and the user name
        /// </summary>
        public string WindowsUser { get; set; }

        /// <summary>
        /// Optional free-text comment; it stays null unless set.
        /// </summary>
        public string Comment { get; set; }
    }
}
