using System;
using System.Globalization;
using System.Xml.Serialization;
using SolneDor.Base;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// Map description.
    /// </summary>
    [DataContract]
    public class MapElementInfo
    {
        /// <summary>
        /// Entity ID of the assigned camera or VCA extension
        /// </summary>
        [DataMember]
        public Int64 EntityID;

        /// <summary>
        /// Label (name) of the map element
        /// </summary>
        [DataMember]
        public string Label;

        /// <summary>
        /// Represents the entity type of the map element.
        /// </summary>
        [DataMember]
        public GeneralEntityType EntityType;

        /// <summary>
        /// X-Position of the camera icon. Range: [0,1]
        /// </summary>
        [DataMember]
        public float X;

        /// <summary>
        /// Y-Position of the camera icon. Range: [0,1]
        /// </summary>
        [DataMember]
        public float Y;

        /// <summary>
        /// The size of the camera icon. Range: [0,1]
        /// </summary>
        [DataMember]
        public float Size;

        /// <summary>
        /// Orientation of the camera icon. Range: [0,1]
        /// </summary>
        [DataMember]
        public float RotationAngle;

        /// <summary>
        /// The mirrored property of the map element.
        /// </summary>
        [DataMember]
        public bool Mirrored;

        /// <summary>
        /// The showLabelAlways property of the map element.
        /// </summary>
        [DataMember]
        public bool ShowLabelAlways;

        /// <summary>
        /// The field of view of the camera. Range: [0,1]
        /// </summary>
        [DataMember]
        public float FieldOfView;

        /// <summary>
        /// The icon of the camera as a string.
        /// </summary>
        [DataMember]
        public string Icon;

        /// <summary>
        /// Values are stored without checking the documented [0,1] ranges.
        /// </summary>
        public MapElementInfo(Int64 entityID, string label, GeneralEntityType type, float x, float y, float size, float rotationAngle, bool mirrored, bool showLabelAlways, float fieldOfView, string icon)
        {
            this.EntityID = entityID;
            this.Label = label;
            this.EntityType = type;
            this.X = x;
            this.Y = y;
            this.Size = size;
            this.RotationAngle = rotationAngle;
            this.Mirrored = mirrored;
            this.ShowLabelAlways = showLabelAlways;
            this.FieldOfView = fieldOfView;
            this.Icon = icon;
        }

        /// <summary>
        /// The parameterless constructor is needed by serializers that create an instance and then
        /// fill its fields.
        /// </summary>
        public MapElementInfo()
        {
        }
    }

    /// <summary>
    /// Result wrapper for one site map: name, ID, background image and its elements.
    /// </summary>
    [DataContract]
    public class MapInfo
    {
        /// <summary>
        /// The name of the map
        /// </summary>
        [DataMember]
        public string MapName = string.Empty;

        /// <summary>
        /// The ID of the map.
        /// </summary>
        [DataMember]
        public Int64 MapID = -1;
                
        /// <summary>
        /// The background picture in Base64 encoding.
        /// </summary>
        [DataMember]
        public string BackgroundImage;

        /// <summary>
        /// Until SetError or ErrorCode is called, the map reports Error.Unknown together with MapID
        /// -1 and an empty name.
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
                // Casting an undefined number to ErrorCode still succeeds, and ErrorUtils then
                // decides the description.
                SetError((ErrorCode)value);
            }
        }

        public void SetError(ErrorCode error, CultureInfo culture)
        {
            // ErrorUtils writes both the code and the localized description through out
            // parameters.
            ErrorUtils.SetError(out _error, out ErrorDescription, error, culture);
        }

        public void SetError(ErrorCode error)
        {
            // Passing a null culture leaves the choice of description language to ErrorUtils.
            SetError(error, null);
        }

        [DataMember]
        public string ErrorDescription = Error.Unknown.ToString();

        /// <summary>
        /// The elements of the map.
        /// </summary>
        [DataMember]
        public List<MapElementInfo> MapElements = new List<MapElementInfo>();
    }
}
