using System.Collections;
using System.Xml.Serialization;


namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	/// <summary> Enthält die Datehood (REID 5) Konfiguration </summary>
	public class SomeClass
	{
		/// <summary> Ist die Datehood aktiv</summary>
		public bool Active;

		/// <summary> Wie viele Tage muss ein Event auf dem DateHood gehalten werden</summary>
		public long Cycle;

        /// <summary> Alle EventType IDs von diesem Channel</summary>
        [XmlElement(typeof(long))]
        public ArrayList EventTypeIDs;

		/// <summary> Standardkonstruktor </summary>
		public SomeClass()
		{
            // The list is created here so that a fresh instance has an empty list instead of null.
            // XML deserialization then adds one long value per element.
            this.EventTypeIDs = new ArrayList();
		}
	}//class SomeClass
}
