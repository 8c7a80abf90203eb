using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	/// <summary> Enthält die Grabdisk-Settings (REID 9) </summary>
	public class SomeClass2
	{
		/// <summary> Ist der GrabDiskFeature aktiv</summary>
		public bool Active;

		/// <summary> Wie viele Tage muss ein Event auf dem DateHood gehalten werden</summary>
		public long Cycle;

		/// <summary> Standardkonstruktor</summary>
		public SomeClass2()
		{
		}
	}//class SomeClass2
}
