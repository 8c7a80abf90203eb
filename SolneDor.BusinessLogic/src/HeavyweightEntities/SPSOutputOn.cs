using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	/// <summary>
	/// Kapselt die Output on - Daten eines iSPS-Geraetes.
	/// </summary>
	public class SPSOutputOn : ActionEntity
	{
		#region Public members
		/// <summary>
		/// Die Outputnummer
		/// </summary>
		public int OutputNumber = 1;

		/// <summary>
		/// Die Haltezeit (ms): nach dem Ablauf dieser Zeit wird der 
		/// Hardwareoutput wieder auf ''NOT TRIGGERED'' geschalten
		/// </summary>
		public long HoldTime = 0;

		/// <summary>
		/// Eingestellter Outputfaktor des Outputs. 
		/// Standardwert = 1000 
		/// </summary>
		public int OutputValue = 1000;

		#endregion

		#region Constructor
		/// <summary>
		/// Der Standardconstructor
		/// </summary>
		public SPSOutputOn()
			: this (-1, "unnamed")
		{
		}

		/// <summary>
		/// Der Konstruktor
		/// </summary>
		/// <param name="id">Die ID</param>
		/// <param name="name">Der Name</param>
        public SPSOutputOn(long id, string name)
			: this (id, name, 88)
		{
		}

		/// <summary>
		/// Der Konstruktor
		/// </summary>
		/// <param name="id">Die ID</param>
		/// <param name="name">Der Name</param>
		/// <param name="mediaID">Die Media-ID</param>
		public SPSOutputOn(long id, string name, long mediaID)
			: base(id, name, (EntityType) EntityTypes.ActionOutputOn, mediaID)
		{
		}
		#endregion
	}
}
