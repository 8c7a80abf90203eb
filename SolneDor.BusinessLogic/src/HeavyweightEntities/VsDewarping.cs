/*
 * Holds dewarping settings: enable flag, manufacturer, dewarping type, orientation, position and
 * lens. Type and orientation default to None and the manufacturer to an empty string.
 */
using System;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Description of VsDewarping.
    /// </summary>
    [Serializable]
    public class VsDewarping
    {
        #region Members
        public bool Enabled;
        public string Manufacturer = string.Empty;

        public DewarpingType DewarpingType = DewarpingType.None;

        public DewarpingOrientation DewarpingOrientation = DewarpingOrientation.None;

        /// <summary>
        /// Position is excluded from XML serialization, so it is lost when the object is written to
        /// XML and read back.
        /// </summary>
        [XmlIgnore]
        public DewarpingPosition DewarpingPosition;

        public DewarpingLense DewarpingLense;
        #endregion

        public VsDewarping()
        {
        }
        /// <summary>
        /// Sets only the three given values; manufacturer, position and lens keep their field
        /// defaults.
        /// </summary>
        public VsDewarping(bool enabled, DewarpingType dewarpingType, DewarpingOrientation dewarpingOrientation)
        {
            Enabled = enabled;
            DewarpingType = dewarpingType;
            DewarpingOrientation = dewarpingOrientation;
        }
    }
}
