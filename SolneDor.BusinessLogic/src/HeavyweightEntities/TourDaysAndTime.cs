using System;
using System.Xml.Serialization;
using System.Collections.Generic;


namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	/// <summary> Enthält Tage und Zeit einer Tour </summary>
	[Serializable]
	public class TourDaysAndTime : TourEntry
	{
		/// <summary> Die Zeit, an der die Sequenz gestartet werden soll </summary>
		public TimeSetting Times;

		/// <summary> Die ausgewählten Tage </summary>
		public bool[] Days = new bool[8];

		/// <summary> Die Kalender </summary>
		public List<long> CalendarIds = new List<long>();

		/// <summary> Der Standardkonstruktor </summary>
		public TourDaysAndTime() 
		{
			// Times is set here so it is never null after construction. Days holds 8 entries, all
			// false, and CalendarIds is empty.
			this.Times = new TimeSetting();
		}

	}
}
