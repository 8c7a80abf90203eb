
/*
 * Immutable record pairing a CountryCode with its abbreviation and two numeric Arh codes, all set
 * once in the constructor.
 */
namespace SolneDor.Base.Arh;

public class CountryInformation
{
    public CountryInformation(CountryCode countryCode, string abbreviation, int arhCode, int newArhCode)
    {
        CountryCode = countryCode;
        Abbreviation = abbreviation;
        ArhCode = arhCode;
        NewArhCode = newArhCode;
    }

    public string Abbreviation { get; }

    public int NewArhCode { get; }

    public int ArhCode { get; }

    public CountryCode CountryCode { get; }
}
