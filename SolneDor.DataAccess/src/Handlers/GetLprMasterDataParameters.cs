/*
 * Read-only inputs for the GetLprMasterData request. Only the plate is normalized, with null
 * becoming an empty string. The country code, wildcard flag, start point and item count are stored
 * unchecked.
 */
namespace SolneDor.DataAccess.Handlers
{
    internal class GetLprMasterDataParameters
    {
        internal readonly string LicensePlate;
        internal readonly int CountryCode;
        internal readonly bool UseLicensePlateWithWildcard;
        internal readonly int LimitStartPoint;
        internal readonly int LimitNumberOfItems;

        public GetLprMasterDataParameters(string licensePlate, int countryCode, bool useLicensePlateWithWildcard, int limitStartPoint, int limitNumberOfItems)
        {
            LicensePlate = licensePlate ?? string.Empty;
            CountryCode = countryCode;
            UseLicensePlateWithWildcard = useLicensePlateWithWildcard;
            LimitStartPoint = limitStartPoint;
            LimitNumberOfItems = limitNumberOfItems;
        }
    }
}
