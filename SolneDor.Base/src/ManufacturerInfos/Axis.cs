/*
 * Manufacturer info at normal priority that matches types whose value divided by 100 is one of
 * five listed ids, so 210099 gives 2100.
 */
namespace SolneDor.Base.ManufacturerInfos
{
	internal class Axis : AbstractManufacturerInfo, IManufacturerInfo
	{
		public Priority Priority
		{
			get { return Priority.NORMAL; }
		}

		protected override long[] GetHandledManufacturerIds()
		{
			return new long[] { 2000, 2023, 2204, 2100, 2123 };
		}

		public string GetManufacturer()
		{
			return "Axis";
		}
	}
}
