/*
 * Lazily yields a new instance of each of six manufacturer infos, in a fixed order, on every
 * enumeration.
 */
using System.Collections.Generic;

namespace SolneDor.Base.ManufacturerInfos
{
	internal class Factory
	{
		public IEnumerable<IManufacturerInfo> Create()
		{
			yield return new Axis();
			yield return new Mobotix();
			yield return new SolneDor();
			yield return new SolneDorThirdParty();
			yield return new Hikvision();
			yield return new Pelco();
		}
	}
}
