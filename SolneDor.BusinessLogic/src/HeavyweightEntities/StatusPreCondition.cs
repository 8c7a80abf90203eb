using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	/// <summary> Eine Statusvorbedingung: eine Entität und der erwartete Status </summary>
	[Serializable]
	public class StatusPreCondition
	{
		/// <summary> Die ID der Entität </summary>
		public long EntityID = 1;

		/// <summary> Der erwartete Status </summary>
		public int Status = -1;

		/// <summary> Der Standardkonstruktor </summary>
		public StatusPreCondition()
		{
		}

		/// <summary> Der Konstruktor </summary>
		/// <param name="eID">Die ID der Entität</param>
		/// <param name="status">Der Status</param>
		public StatusPreCondition(long eID, int status)
		{
			// Here the EntityID is given explicitly. The parameterless constructor leaves it at 1,
			// with Status at -1.
			this.EntityID = eID;
			this.Status = status;
		}
	}
}
