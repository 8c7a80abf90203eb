using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Wraps a TransmissionType by its integer ID. That ID is the only data that is serialized in a
    /// meaningful way.
    /// </summary>
    [Serializable]
    public class Transmission
    {
        /// <summary>
        /// Attribut is neccesary for XmlSerializing
        /// </summary>
        public int ID;

        #region Constructor(s)

        /// <summary>
        /// Without an argument, the transmission is TransmissionType.None.
        /// </summary>
        public Transmission()
            : this(TransmissionType.None)
        {
        }

        public Transmission(TransmissionType type)
        {
            this.ID = (int)type;
        }

        #endregion

        /// <summary>
        /// Describes the TransmissionType by reflecting the corresponding name in TransmissionType
        /// </summary>
        public string Name
        {
            // The name is always derived from the ID. The empty setter exists only so that
            // XmlSerializer writes this property, and any value read back is thrown away.
            get { return System.Enum.GetName(typeof(TransmissionType), this.TransmissionType); }
            set { }
        }

        /// <summary>
        /// Describes the TransmissionType converted by it's ID
        /// </summary>
        public TransmissionType TransmissionType
        {
            get
            {
                // An ID that is not defined in TransmissionType, for example from a newer config,
                // is read as None.
                if (System.Enum.IsDefined(typeof(TransmissionType), ID))
                    return (TransmissionType)ID;
                else
                    return TransmissionType.None;
            }
        }

        /// <summary>
        /// Für DataBinding wird die ToString() Methode verwendet.
        /// </summary>
        /// <returns>Der Name des TransmissionTypes</returns>
        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Equality and the hash code both use the ID alone, so two instances with the same ID
        /// count as the same item in sets and dictionaries.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ID;
        }

        public override bool Equals(object obj)
        {
            Transmission transmission = obj as Transmission;
            if (transmission == null) return false;

            return (transmission.ID == this.ID);
        }
    }
}
