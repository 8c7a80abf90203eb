using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SolneDor.SEIPluginConfiguration
{
    /// <summary>
    /// Deserialization skips constructors and field initializers. Members absent from the file
    /// therefore stay null or false instead of taking these defaults. EmitDefaultValue = false
    /// drops only null lists, so an empty list is still written.
    /// </summary>
    [DataContract]
    public class SeiItemType : BaseType
    {
        // Item Type can be disabled
        [DataMember] 
        public bool Active = true;

        // All Subtypes this type can create
        [DataMember(EmitDefaultValue = false)]
        public IList<SeiItemType> SubItems = new List<SeiItemType>();

        // Event Types assigned to the Item Type
        [DataMember(EmitDefaultValue = false)]
        public IList<SeiEventType> AssignedEventTypes = new List<SeiEventType>();

        // State Types the Type implement
        [DataMember(EmitDefaultValue = false)]
        public IList<SeiStateType> StateTypes = new List<SeiStateType>();

        // Action Types the Type implement
        [DataMember(EmitDefaultValue = false)]
        public IList<SeiActionType> ActionTypes = new List<SeiActionType>();
    }

    [DataContract]
    public class SeiEventType : BaseType
    {
        [DataMember] 
        public bool Custom;

        /// <summary>
        /// Store Child Event Types
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public IList<SeiEventType> Children { get; set; } = new List<SeiEventType>();


        [DataMember(EmitDefaultValue = false)]
        public List<string> ApplicableItemTypeIdList = new List<string>(); 
    }

    [DataContract]
    public class SeiStateType : BaseType
    {
        /// <summary>
        /// Reading fails when this element is missing, so every saved state type must carry a
        /// priority.
        /// </summary>
        [DataMember(IsRequired = true)]
        public int Priority;

        [DataMember] 
        public string EntryEvent;

        [DataMember] 
        public string ExitEvent;

        [DataMember] 
        public bool Active = true;
    }

    [DataContract]
    public class SeiActionType : BaseType
    {
        [DataMember]
        public bool Active = true;
    }
}
