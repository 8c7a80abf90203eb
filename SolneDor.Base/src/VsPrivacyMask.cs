/*
 * Holds one privacy mask's settings as an XML-serializable object, together with the time span
 * from ValidFrom to ValidTill during which the mask applies. The color is serialized through the
 * integer MaskColorValue rather than as a Color. Static areas read from the old "StaticAreas"
 * element are converted into a shape collection the first time StaticAreas is read. Equality works
 * on two levels: EqualsIgnoreValidDates compares the settings, static areas and reference image,
 * and Equals also compares the validity bounds. CreateCopy produces a separate copy that can be
 * edited without changing this mask.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Xml.Serialization;

namespace SolneDor.Base
{
    [Serializable]
    public class VsPrivacyMask
    {
        public bool PrivacyBW = false;
        public bool Enabled = false;
        public PrivacyMaskMode Mode;
        public int PrivacyDuration = 1;
        public int PrivacySensibility = 1;
        public int PrivacySize = 1;
        public bool StaticScramble { get; set; }
        public int StaticScramblingGranularity { get; set; } = 1;

        [XmlIgnore]
        public Color MaskColor
        {
            get { return _maskColor; }
            set { _maskColor = value; }
        }

        /// <summary>
        /// Defaults to opaque black, with alpha 255 and all color channels at zero.
        /// </summary>
        private Color _maskColor = Color.FromArgb(255, 0, 0, 0);

        /// <summary>
        /// Serialized form of MaskColor. Transparent is written as 0, and a failed conversion also
        /// yields 0.
        /// </summary>
        public int MaskColorValue
        {
            get
            {
                try
                {
                    if (Equals(_maskColor, Colors.Transparent)) return 0;
                    return ColorConversion.ColorToArgb(_maskColor);
                }
                catch { return 0; }
            }
            set
            {
                try
                {
                    _maskColor = ColorConversion.ArgbToColor(value);
                }
                catch
                {
                    // An integer that cannot be converted falls back to black instead of throwing
                    // during deserialization.
                    _maskColor = Colors.Black;
                }
            }
        }
        public int TransparencyLevel;

        /// <summary>
        /// Derived mask data that is kept out of XML. These fields are not compared by the equality
        /// methods and are not copied by CreateCopy.
        /// </summary>
        [XmlIgnore]
        public byte[] StaticMaskByteArray;
        [XmlIgnore]
        public int StaticMaskByteArrayPixelWidth;
        [XmlIgnore]
        public int StaticMaskByteArrayPixelHeight;

        /// <summary>
        /// Receives areas stored under the old element name. StaticAreas converts them and then
        /// clears this property.
        /// </summary>
        [XmlElement(typeof(UniversalRegionTypeCollection), ElementName = "StaticAreas")]
        public UniversalRegionTypeCollection OldStaticAreas { get; set; }

        [XmlElement(typeof(UniversalShapeCollection), ElementName = "NewStaticAreas")]
        public UniversalShapeCollection StaticAreas
        {
            get
            {
                // The conversion happens at most once, because clearing OldStaticAreas makes later
                // reads return the converted collection directly. An empty old collection is
                // ignored.
                if (OldStaticAreas != null && OldStaticAreas.Count > 0)
                {
                    _staticAreasProperty = UniversalShapeCollection.FromUniversalRegionTypeCollection(OldStaticAreas);
                    OldStaticAreas = null;
                }
                return _staticAreasProperty;
            }
            set
            {
                _staticAreasProperty = value;
            }
        }

        private UniversalShapeCollection _staticAreasProperty = new UniversalShapeCollection();
        public byte[] ReferenceImage = new byte[0];
        public long ValidFrom = 0;
        public long ValidTill = TimeConversion.MaxAsLong;

        [XmlIgnore]
        public long StaticMaskByteArrayValidFrom { get; set; }

        /// <summary>
        /// Compares every persisted setting except ValidFrom and ValidTill, so two masks that
        /// differ only in their time span count as equal. Reading StaticAreas here may trigger the
        /// old-area conversion on either mask.
        /// </summary>
        public bool EqualsIgnoreValidDates(VsPrivacyMask mask)
        {
            if (Enabled != mask.Enabled) return false;
            if (Mode != mask.Mode) return false;
            if (TransparencyLevel != mask.TransparencyLevel) return false;
            if (MaskColor != mask.MaskColor) return false;
            if (PrivacyDuration != mask.PrivacyDuration) return false;
            if (PrivacySensibility != mask.PrivacySensibility) return false;
            if (PrivacySize != mask.PrivacySize) return false;
            if (PrivacyBW != mask.PrivacyBW) return false;
            if (StaticScramble != mask.StaticScramble) return false;
            if (StaticScramblingGranularity != mask.StaticScramblingGranularity) return false;
            if (!StaticAreas.Equals(mask.StaticAreas)) return false;
            if (!ByteArraysEqual(ReferenceImage, mask.ReferenceImage)) return false;
            return true;
        }

        private bool ByteArraysEqual(byte[] b1, byte[] b2)
        {
            // The same reference, including both arrays being null, counts as equal. If only one
            // array is null, they count as unequal.
            if (b1 == b2) return true;
            if (b1 == null || b2 == null) return false;
            if (b1.Length != b2.Length) return false;
            // Uses the element index supplied by Where to compare the arrays position by position.
            return !b1.Where((t, b) => t != b2[b]).Any();
        }

        public override bool Equals(object obj)
        {
            VsPrivacyMask mask = obj as VsPrivacyMask;
            if (mask == null) return false;

            if (!EqualsIgnoreValidDates(mask)) return false;

            if (ValidFrom != mask.ValidFrom) return false;
            if (ValidTill != mask.ValidTill) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Only the validity bounds and the static areas feed the hash. The long sum is cast to
            // int, which keeps only its low 32 bits in an unchecked context.
            return (int)(ValidFrom + ValidTill + StaticAreas.GetHashCode());
        }

        public override string ToString()
        {
            return string.Format("PrivacyMask {0}, [{1},{2}] [{3},{4}]", Enabled ? "enabled" : "disabled", ValidFrom,
                ValidTill, TimeConversion.LongToDateTime(ValidFrom), TimeConversion.LongToDateTime(ValidTill));
        }

        /// <summary>
        /// Clones the static areas and the reference image so the copy's collections are separate
        /// objects from this mask's. The XmlIgnore static mask buffer fields keep their defaults in
        /// the copy.
        /// </summary>
        public VsPrivacyMask CreateCopy()
        {
            VsPrivacyMask copy = new VsPrivacyMask
            {
                Enabled = Enabled,
                Mode = Mode,
                TransparencyLevel = TransparencyLevel,
                MaskColor = MaskColor,
                StaticAreas = (UniversalShapeCollection)StaticAreas.Clone(),
                ValidFrom = ValidFrom,
                ValidTill = ValidTill,
                PrivacyBW = PrivacyBW,
                PrivacyDuration = PrivacyDuration,
                PrivacySensibility = PrivacySensibility,
                PrivacySize = PrivacySize,
                StaticScramble = StaticScramble,
                StaticScramblingGranularity = StaticScramblingGranularity
            };
            // A null ReferenceImage leaves the copy with its empty default array rather than null.
            if (ReferenceImage != null) copy.ReferenceImage = (byte[])ReferenceImage.Clone();
            return copy;
        }

        /// <summary>
        /// Tests whether [start, stop] overlaps the validity span, counting the endpoints. Example:
        /// with ValidFrom 100 and ValidTill 200, the range 200..300 overlaps because start equals
        /// ValidTill, while 201..300 does not.
        /// </summary>
        public bool IsInRange(long start, long stop)
        {
            if (stop < ValidFrom || start > ValidTill)
                return false;
            return true;
        }
    }
}
