using System;
using System.Collections;
using System.Xml.Serialization;


namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	/// <summary> 
	/// Die Gruppe für die Sequenzen. 
	/// In der Gruppe gibt es die PTZ- bzw. Preset-Wechselzeiten 
	/// </summary>
	[Serializable]
	public class TourGroup 
	{
		/// <summary> Der Name der Sequenzgruppe </summary>
		public string Name; 
		
		/// <summary> Die Sequenzeinträge </summary>
		[XmlElement(typeof(TourEntry))]
		[XmlElement(typeof(TourWaitEntry))]
		[XmlElement(typeof(TourActionEntry))]
		public ArrayList TourEntries; 
 
		/// <summary> Der Standardkonstruktor </summary>
		public TourGroup() 
			:this(SolneDor.TextResources.Resource1.SequenceGroupDefaultName) 
		{
		}

		/// <summary> Der Standardkonstruktor mit den Tourgroup Einstellungen </summary>
		/// <param name="name">Der Name der Gruppe</param>
		public TourGroup(string name) 
		{
			// A name of null is accepted unchanged, with no check.
			this.Name = name; 
			// An empty list. Only TourEntry, TourWaitEntry and TourActionEntry are declared for
			// serialization, so other subtypes cannot be stored here.
			this.TourEntries = new ArrayList(); 
		}
	}
}
