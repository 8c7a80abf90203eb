/*
 * A grid object for a videowall screen layout entity that adds nothing to MapGridObject.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.GridObjects
{
	public class VideowallScreenLayoutGridObject : MapGridObject
	{
		public VideowallScreenLayoutGridObject(HeavyweightEntity entity)
			: base(entity)
		{
		}
    }
}
