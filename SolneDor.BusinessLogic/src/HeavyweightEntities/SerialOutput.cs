using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	/// <summary>
	/// Erzeugt auf der seriellen Schnittstelle ein "Command".
	/// </summary>
	public class SerialOutput : ActionEntity
	{
		#region Public members
		/// <summary>
		/// Port (1-2)
		/// </summary>
		public int OutputNumber = 1;

		/// <summary>
		/// Die Zeit, die auf der Schnittstelle gehalten wird
		/// </summary>
		public long HoldTime = 0;
		#endregion


		#region Constructor
		/// <summary>
		/// Der Konstruktor
		/// </summary>
		public SerialOutput() 
			: this(-1, "unnamed")
		{
		}

		/// <summary>
		/// Der Konstruktor
		/// </summary>
		/// <param name="id">Die ID</param>
		/// <param name="name">Der Name der Entität</param>
		public SerialOutput(long id, string name) 
			: this(id, name, (long)HeavyweightEntities.MediaID.HWIcon_GenericSerialOutput_70x40)
		{
		}

		/// <summary>
		/// Der Konstruktor
		/// </summary>
		/// <param name="id">Die ID</param>
		/// <param name="name">Der Name der Entität</param>
		/// <param name="mediaID">Die Media-ID</param>
		public SerialOutput(long id, string name, long mediaID) 
			: base(id, name, (EntityType)EntityTypes.ActionSerialOut, mediaID)
		{
		}
		#endregion
	}
}
