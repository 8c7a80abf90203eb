using System.ComponentModel;
using System.Windows.Media;
using System.Xml.Serialization;
using SolneDor.Base;
using Color = System.Windows.Media.Color;

// ReSharper disable once CheckNamespace
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class LicensePlateGroup : HeavyweightEntity
    {
        public LicensePlateGroup()
            : this(-1, "", 10005)
        {
        }

        public LicensePlateGroup(long id, string name)
            : this(id, name, 10005)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string DisplayBackColorAsHtml = "#FF000000";

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string DisplayTextColorAsHtml = "#FFFFFFFF";

        public bool XmlExportEnabled;

        [XmlIgnore]
        public Color DisplayBackColor
        {
            get
            {
                return (Color)ColorConverter.ConvertFromString(DisplayBackColorAsHtml);
            }
            set
            {
                var color = value;
                DisplayBackColorAsHtml = $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
            }
        }

        [XmlIgnore]
        public Color DisplayTextColor
        {
            get
            {
                return (Color)ColorConverter.ConvertFromString(DisplayTextColorAsHtml);
            }
            set
            {
                var color = value;
                DisplayTextColorAsHtml = $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
            }
        }

        public LicensePlateGroup(long id, string name, long mediaID)
            : base(id, name, EntityType.LPRGroup, mediaID)
        {
        }
    }
}
