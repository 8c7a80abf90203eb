/*
 * Filter criteria: plate text, group, lane or country code.
 */
namespace SolneDor.Controls
{
    public enum LprFilterMode
    {
        ByLicensePlateText,

        ByGroup,

        ByLane,

        ByCountryCode
    }
}
