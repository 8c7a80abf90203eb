/*
 * The root configuration object saved and loaded by the serializer, plus the abstract base shared
 * by item, event, state and action types. Each type has a name, an id, an optional third-party id
 * and a list of key/value properties. The list is what gets serialized; a dictionary built from it
 * lazily gives lookup access and is dropped whenever a property is added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace SolneDor.SEIPluginConfiguration
{
    [DataContract(Name = "SEIPluginConfiguration", Namespace = "http://www.solnedor.example")]

    public class SEIPluginConfig
    {
        [DataMember(IsRequired = true)]
        public string PluginName;

        [DataMember(IsRequired = false)]
        public string ThirdPartyId;

        [DataMember(IsRequired = true)]
        public readonly int ProtocolVersion = 1;

        /// <summary>
        /// EmitDefaultValue=false skips a list only when it is null, so an empty list is still
        /// written. DataContractSerializer does not run field initializers when reading, so a list
        /// missing from the file comes back null.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public IList<SeiItemType>  ItemTypes = new List<SeiItemType>();

        [DataMember(EmitDefaultValue = false)]
        public IList<SeiEventType> NativeEventTypes = new List<SeiEventType>();

        [DataMember(EmitDefaultValue = false)]
        public IList<SeiEventType> CustomEventTypes = new List<SeiEventType>();

    }

    [DataContract]
    public abstract class BaseType
    {
        /// <summary>
        /// Type name.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string Name { get; set; }

        /// <summary>
        /// Type Identifier.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true)]
        public string Id { get; set; }

        /// <summary>
        /// Third party Type Identifier
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = false)]
        public string ThirdPartyId { get; set; }

        /// <summary>
        /// Custom key/value properties
        /// </summary>
        [DataMember(EmitDefaultValue = false)] 
        private List<CustomProperty> CustomProperties = new List<CustomProperty>();  

        /// <summary>
        /// Cache built from CustomProperties. It is not a data member, so it is null after
        /// deserialization and gets rebuilt on first access.
        /// </summary>
        private Dictionary<string, string> _propertiesDictionary;

        /// <summary>
        /// Returns the same cached instance until AddProperty resets it. Changes made through it
        /// are not copied into CustomProperties, so they are never serialized.
        /// </summary>
        public Dictionary<String, String> Properties
        {
            get { return CustomPropertiesToDict(); }
        }

        public void AddProperty(String key, String value)
        {
            // The comparison is ordinal and case-sensitive, so keys "a" and "A" can both be added.
            if (CustomProperties.Find(x => x.Key.Equals(key)) != null)
                throw new ArgumentException("Key already contained: " + key);

            CustomProperties.Add(new CustomProperty(key, value));
            _propertiesDictionary = null;
        }

        private Dictionary<string, string> CustomPropertiesToDict()
        {
            if(_propertiesDictionary == null)
            {
                _propertiesDictionary = new Dictionary<string, string>();
                foreach(var p in CustomProperties)
                {
                    // A file whose properties contain duplicate keys makes Add throw
                    // ArgumentException here.
                    _propertiesDictionary.Add(p.Key, p.Value);
                }
            }
            return _propertiesDictionary;
        }
    }

    [DataContract]
    internal class CustomProperty
    {
        public CustomProperty(string key, string val)
        {
            Key = key;
            Value = val;
        }
        [DataMember]
        public string Key;
        [DataMember]
        public string Value;
    }

}
