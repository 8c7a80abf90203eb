/*
 * Four criteria a filter can select by: plate text, group, lane, country code.
 */
namespace SolneDor.Controls.ViewModels.LPR
{
    public enum LprFilterMode
    {
        BY_LICENSE_PLATE_TEXT,
        BY_GROUP,
        BY_LANE,
        BY_COUNTRY_CODE
    }
}
