/*
 * Groups a description, three mode flags and a list of VirtualRightElement objects, which is
 * written to XML as a named array.
 */
using System.Collections;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	public class VirtualRights
	{
        public string Description;
		public bool UseActiveDirectory;
		public bool UseEventEvaluation;
		public bool UseCITMode;

        [XmlArray("VirtualRightElements"), XmlArrayItem("VirtualRightElement", typeof(VirtualRightElement))]
        public ArrayList VirtualRightElements = new ArrayList();
	}
}
