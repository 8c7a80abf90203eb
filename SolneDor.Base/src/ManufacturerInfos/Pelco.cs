/*
 * Manufacturer info at normal priority that matches types whose value divided by 100 is 2008 or
 * 2108, such as 210803.
 */
namespace SolneDor.Base.ManufacturerInfos
{
	internal class Pelco : AbstractManufacturerInfo, IManufacturerInfo
	{
		public Priority Priority
		{
			get { return Priority.NORMAL; }
		}

		protected override long[] GetHandledManufacturerIds()
		{
			return new long[] { 2008, 2108 };
		}

		public string GetManufacturer()
		{
			return "Pelco";
		}
	}
}
