/*
 * Holds an ID and a fixed set of VirtualRightType values, one slot per right.
 */
using System.Collections;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class VirtualRightEntry
    {
        protected const int NumberOfRights = 8;
        public long ID;

        [XmlArray("VirtualRightTypes"), XmlArrayItem("VirtualRightType", typeof(VirtualRightType))]
        public ArrayList VirtualRightTypes = new ArrayList(NumberOfRights);

        public VirtualRightEntry()
        {
            // default values
            for(int a = 0; a < NumberOfRights; a++)
            {
                // Fills all eight slots with None, so a new entry's list can be indexed 0 to 7 at
                // once.
                VirtualRightTypes.Add(VirtualRightType.None);
            }
        }
    }
}
