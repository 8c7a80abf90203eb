/*
 * Manufacturer info at high priority that matches a type in two steps: first by its exact value
 * against a special list, then by its value divided by 100 against a second list. So 873 matches
 * directly and 209512 matches through 2095.
 */
using System.Collections.Generic;

namespace SolneDor.Base.ManufacturerInfos
{
	internal class SolneDor : IManufacturerInfo
	{
		private readonly List<long> _specialTypes;
		private readonly List<long> _superTypes;

		internal SolneDor()
		{
			_specialTypes = new List<long> { 230, 237, 238, 873, 2400, 2500 };
			_superTypes = new List<long> { 2095, 2099, 2708, 2195, 2198 };
		}

		public Priority Priority
		{
			get { return Priority.HIGH; }
		}

		public bool CanHandle(long type)
		{
			if (_specialTypes.Contains(type))
			{
				return true;
			}

			long manufacturerId = type / 100;
			return _superTypes.Contains(manufacturerId);
		}

		public string GetManufacturer()
		{
			return "Lanratra";
		}
	}
}
