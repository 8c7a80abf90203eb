using System;
using System.Xml.Serialization;


namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	/// <summary> Enthält die SIM-Actions un d die Anwendungen der gestarteten werden sollen. </summary>
	[Serializable]
	public class TourActionEntry : TourEntry
	{
		/// <summary> ID der Anwendung, die die Aktion starten soll </summary>
		public long ServiceID; 

		/// <summary> ID vom SIM-Befehl, der gestartet werden soll </summary>
		public long ActionID; 

		/// <summary> Der Dafaultkonstruktor </summary>
		public TourActionEntry() 
			:this(-1, -1) {
		}

		/// <summary> Der Konstruktor </summary>
		/// <param name="id">Die ID (1-32)</param>
		/// <param name="serviceid">Die ServiceID (1-32)</param>
		public TourActionEntry(long id, long serviceid) 
		{
			// The first constructor argument becomes the ActionID and the second the ServiceID,
			// which is the reverse of ServiceAction's order.
			this.ServiceID = serviceid; 
			this.ActionID = id; 
		}
	}
}
