/*
 * Manufacturer info at high priority that matches only the exact type values in its list, with no
 * division by 100. So 872 matches but 87200 does not.
 */
using System.Collections.Generic;

namespace SolneDor.Base.ManufacturerInfos
{
	internal class SolneDorThirdParty : IManufacturerInfo
	{
		private readonly List<long> _specialTypes;

		internal SolneDorThirdParty()
		{
			_specialTypes = new List<long> { 86, 87, 872, 881, 882, 231, 232, 234, 235 };
		}

		#region IManufacturerInfo Members

		public Priority Priority
		{
			get { return Priority.HIGH; }
		}

		public bool CanHandle(long type)
		{
			return _specialTypes.Contains(type);
		}

		public string GetManufacturer()
		{
			return "3rd Party Interface";
		}

		#endregion
	}
}
