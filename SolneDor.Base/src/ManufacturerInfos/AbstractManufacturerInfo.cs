/*
 * Matches a type when integer division by 100 gives a listed id, so 200012 gives 2000.
 */
using System.Linq;

namespace SolneDor.Base.ManufacturerInfos
{
	internal abstract class AbstractManufacturerInfo
	{
		protected abstract long[] GetHandledManufacturerIds();

		public bool CanHandle(long type)
		{
			long manufacturerId = type / 100;
			return GetHandledManufacturerIds().Contains(manufacturerId);
		}
	}
}
