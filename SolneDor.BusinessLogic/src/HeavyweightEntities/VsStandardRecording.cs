/*
 * Standard recording settings that add a time range ID, defaulting to -1111, and a list of
 * precondition IDs.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Summary description for VsStandardRecording.
    /// </summary>
    [Serializable]
    public class VsStandardRecording : VsRecording
    {

        #region Members
        public long TimeRangeID = -1111;
        /// <summary>
        /// The attribute tells the XML serializer to treat the untyped ArrayList entries as long
        /// values, so only longs can be serialized from this list.
        /// </summary>
        [XmlElement(typeof(long))]
        public ArrayList PreconditionIDs = new ArrayList();
        #endregion

        #region Constructors and Destructors
        public VsStandardRecording()
        {
        }
        #endregion

    }
}
