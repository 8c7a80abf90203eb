/*
 * Manufacturer info at normal priority that matches types whose value divided by 100 is 2004 or
 * 2104, such as 210417.
 */
namespace SolneDor.Base.ManufacturerInfos
{
	internal class Hikvision : AbstractManufacturerInfo, IManufacturerInfo
	{
		public Priority Priority
		{
			get { return Priority.NORMAL; }
		}

		protected override long[] GetHandledManufacturerIds()
		{
			return new long[] { 2004, 2104 };
		}

		public string GetManufacturer()
		{
			return "Hikvision";
		}
	}
}
