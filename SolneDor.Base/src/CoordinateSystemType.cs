/*
 * Map coordinate systems numbered from 1, so the default value 0 matches no member.
 */
namespace SolneDor.Base
{
	public enum CoordinateSystemType
	{
		UNIVERSAL_TRANSVERSE_MERCATOR=1,
		WEB_MERCATOR_EPSG_3857=2
	}
}
