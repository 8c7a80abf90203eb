using System;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.VcaApi
{
    /// <summary>
    /// This class contains all results for one licenses plate.
    /// </summary>
    [Serializable]
    public class LPRData
    {
        /// <summary>
        /// Plain number of licenses plate without country code and leading country words.
        /// Can be null (ommited) if the plugin can not scan and deliver this information.
        /// </summary>
        public string LicensePlate { get; set; }
        /// <summary>
        /// Country code for licences plate. API as an example delivers UK as leading country code
        /// but will set this value correctly to CountryCode.GREAT_BRITAIN. 
        /// Can be null (ommited) if the plugin can not scan and deliver this information.
        /// </summary>
        public CountryCode CountryCode { get; set; }

        /// <summary>
        /// Time in ms from DateTime when license plate was captured.
        /// </summary>
        public DateTime TimeStamp { get; set; }
        /// <summary>
        /// Can be null (ommited) if the plugin can not scan and deliver this information.
        /// </summary>
        public string LaneImageAreaID { get; set; }
        /// <summary>
        /// Can be null (ommited) if the plugin can not scan and deliver this information.
        /// </summary>
        public string Zone { get; set; }

        /// <summary>
        /// Value between 0 and 100 describing the confidence of the licence plate text recognition classification
        /// </summary>
        public int Confidence { get; set; }

        /// <summary>
        /// Speed > 0 describing the approximated speed of the object.
        /// </summary>
        public int Speed { get; set; }
        /// <summary>
        /// Direction direction type of the object (to or from the camera).
        /// </summary>

        public Direction Direction { get; set; } = Direction.UNKNOWN;

        /// <summary>
        /// Color of the licences plate.
        /// </summary>
        public Color PlateColor { get; set; }

        /// <summary>
        /// Color of the text.
        /// </summary>
        public Color TextColor { get; set; }

        /// <summary>
        /// Image data of the licences plate as a jpg. Image data may be delivered asynchronously after this one.
        /// </summary>
        public byte[] ImageData { get; set; }

        /// <summary>
        /// Special attributes which are produced by the plugin and which can be handled by the operator
        /// when alerted. Plain text.
        /// This member is NULL (ommited), if the plugin does not want to transmit this information for this plate.
        /// </summary>
        public string[] AdditionalStringData { get; set; }

        
        /// <summary>
        /// Special attributes which are produced by the plugin and which can be handled by the operator
        /// when alerted.
        /// </summary>
        public Int32[] AdditionalIntegerData { get; set; }
    }
}
