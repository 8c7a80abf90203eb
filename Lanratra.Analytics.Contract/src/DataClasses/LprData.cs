using Lanratra.Analytics.Contract.Enums;
using System;

namespace Lanratra.Analytics.Contract.DataClasses
{
    /// <summary>Contains the ListProcessing Result of a License Plate.</summary>
    [Serializable]
    public class LprData
    {
        /// <summary>The recognized License Plate Number.</summary>
        public string LicensePlate { get; set; }

        /// <summary>The country code that determines the format of
        /// the License Plate Number string.</summary>
        public CountryCode CountryCode { get; set; }

        /// <summary>For which driving directions (approaching or leaving)
        /// is this LPR result interesting.</summary>
        public Direction Direction { get; set; } = Direction.UNKNOWN;

        /// <summary>The timestamp of the detection.</summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>Identifies in which detection lane the LP was detected,
        /// See <c>Channel.CreateLprLane</c>.</summary>
        public string LaneId { get; set; }

        /// <summary>Code Geltungsbereich.</summary>
        public string Zone { get; set; }

        /// <summary>A reliability indicator for the accuracy of the LPR result.</summary>
        public int Confidence { get; set; }

        /// <summary>Speed in km/h.</summary>
        public int Speed { get; set; }

        /// <summary>The color of the license plate.</summary>
        public Color PlateColor { get; set; }

        /// <summary>The color of the license plate number.</summary>
        public Color TextColor { get; set; }

        /// <summary>Data in Binary format which can be Image or Video.</summary>
        public byte[] ImageData { get; set; }

        /// <summary>Addtional Data in string representation which is third party specific.</summary>
        public string[] AdditionalStringData { get; set; }
        
        /// <summary>Additional Data in integer representation which is third party specific.</summary>
        public int[] AdditionalIntegerData { get; set; }
    }
}
