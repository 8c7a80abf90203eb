using System.Runtime.Serialization;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// Button entity types
    /// </summary>
    [DataContract]
    public enum ButtonEntityType
    {
        /// <summary>
        /// Execute an action
        /// </summary>
        [EnumMember]Action = 1,
        /// <summary>
        /// Execute a start alarm action
        /// </summary>
        [EnumMember]StartAlarm = 2,
        /// <summary>
        /// Execute a end alarm action
        /// </summary>
        [EnumMember]EndAlarm = 3,
    }
}
