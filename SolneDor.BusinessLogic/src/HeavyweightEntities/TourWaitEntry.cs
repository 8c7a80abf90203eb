using System;
using System.Xml.Serialization;


namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	/// <summary> Enthält die Wartezeit </summary>
	[Serializable]
	public class TourWaitEntry : TourEntry
	{
		/// <summary> Die Zeit in ms</summary>
		public long Time;

		/// <summary> Der Defaultkonstruktor, setzt Time auf 10000ms </summary>
		public TourWaitEntry() 
			:this(10000) 
		{
		}
		
		/// <summary> Der Konstruktor </summary>
		/// <param name="time">Die Zeit in ms </param>
		public TourWaitEntry(long time) 
		{
			// The value is in ms, and the default is 10000, which is 10 seconds.
			this.Time = time;
		}
	}
}
