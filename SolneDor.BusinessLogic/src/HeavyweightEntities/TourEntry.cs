using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	/// <summary> Enthält die Calendar-Informationen und die Tourzeiten </summary>
	[Serializable]
	public class TourEntry 
	{
		/// <summary>
		/// Common base for all tour entries. The XmlElement lists in TourGroup and TourTime must
		/// name each subtype, or the serializer rejects it.
		/// </summary>
		public TourEntry() 
		{
		}
	}
}
