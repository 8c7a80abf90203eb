/*
 * Manufacturer info at normal priority that matches types whose value divided by 100 is 2002 or
 * 2102, such as 200215.
 */
namespace SolneDor.Base.ManufacturerInfos
{
	internal class Mobotix : AbstractManufacturerInfo, IManufacturerInfo
	{
		public Priority Priority
		{
			get { return Priority.NORMAL; }
		}

		protected override long[] GetHandledManufacturerIds()
		{
			return new long[] { 2002, 2102 };
		}

		public string GetManufacturer()
		{
			return "Mobotix";
		}
	}
}
