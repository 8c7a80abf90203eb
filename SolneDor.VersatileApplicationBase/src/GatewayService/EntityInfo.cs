using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SolneDor.GatewayService {

	/// <summary>
	/// An entity in the VMS conatins basic information like their name and ID
	/// Entities can be cameras, digital outputs, network outputs, etc.
	/// </summary>
	[DataContract]
	public struct EntityInfo : IComparable {
				
		/// <summary>
		/// Unique EntityID
		/// </summary>
		[DataMember]
		public long EntityID;

		/// <summary>
		/// The EntityName
		/// </summary>
		[DataMember]
		public string EntityName;

        /// <summary>
        /// <c>true</c>, if the client can control this PTZ camera itself.
        /// <c>false</c>, if the camera's built-in PTZ return port is used and placed one PTZ port behind the camera.
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = "canPTZ")]
        public bool CanPTZ;

        /// <summary>
        /// Creates a new EntityInfo.
        /// </summary>
        /// <param name="entityName">The EntityName.</param>
        /// <param name="entityID">The EntityID.</param>
        public EntityInfo(string entityName, long entityID) {
            // A struct constructor must assign every field; this overload turns PTZ control off.
            EntityID = entityID;
            EntityName = entityName;
            CanPTZ = false;
        }

        /// <summary>
        /// Creates a new EntityInfo.
        /// </summary>
        /// <param name="entityName">The EntityName.</param>
        /// <param name="entityID">The EntityID.</param>
        /// <param name="canPTZ"><c>true</c>, if the client can control this PTZ camera itself.
        /// <c>false</c>, if the camera's built-in PTZ return port is used and placed one PTZ port behind the camera.</param>
        public EntityInfo(string entityName, long entityID, bool canPTZ)
        {
            EntityID = entityID;
            EntityName = entityName;
            // Same as the two-argument constructor, except that CanPTZ is taken from the caller.
            CanPTZ = canPTZ;
        }

		/// <summary>
		/// Compares according to EntityName
		/// </summary>
		/// <param name="obj">Reference object</param>
		/// <returns>&gt;0=this is greater, &lt;0=this is lower, 0=this equals reference</returns>
		public int CompareTo(Object obj) {
			// Another EntityInfo is ordered by name, and a null EntityName on this instance throws
			// here.
			if (obj is EntityInfo) {
				// The ordinal and case behavior is that of string.CompareTo, which is
				// culture-sensitive.
				return this.EntityName.CompareTo(((EntityInfo)obj).EntityName);
			}
			// Any object that is not an EntityInfo compares as equal, so sorting a mixed list
			// gives no defined order for those items.
			return 0;
		}
	}
}
