using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	/// <summary>
	/// Kapselt das Trigger- und 
	/// Kommandoobjekt einer Inputgruppe.
	/// </summary>
	public class TriggerGroup
	{
        /// <summary>
        /// Liste der Trigger oder Actions der gruppe
        /// </summary>
        [XmlElement(typeof(long))]
        public List<long> Triggers = new List<long>();

		/// <summary>
		/// Der Standardkonstruktor
		/// </summary>
		public TriggerGroup()
		{
		}
	}
}
