using System.Runtime.Serialization;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// An element of a layer's grid: its entity, and its position and size as fractions of the layer.
    /// </summary>
    [DataContract]
    public class GridElementInfo
    {
        [DataMember]
        public long ID;

        [DataMember]
        public GeneralEntityType Type;

        [DataMember]
        public float X;

        [DataMember]
        public float Y;

        [DataMember]
        public float Width;

        [DataMember]
        public float Height;

        [DataMember]
        public string BorderColor;

        public GridElementInfo(long id, GeneralEntityType type, float x, float y, float width, float height, string borderColor)
        {
            ID = id;
            Type = type;
            X = x;
            Y = y;
            Width = width;
            Height = height;
            BorderColor = borderColor;
        }

        public GridElementInfo()
        {
        }
    }
}
