/*
 * Translates between CountryCode values, abbreviations and numeric Arh codes using a list loaded
 * once at construction; each lookup takes the first match and returns a fallback instead of
 * throwing.
 */
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Base.Arh;

public class CountryInformationConverter
{
    private readonly List<CountryInformation> _countryInformation;

    public CountryInformationConverter(CountryInformationRepository repository)
    {
        _countryInformation = repository.Load().ToList();
    }

    public string GetAbbreviation(CountryCode countryCode)
    {
        var country = _countryInformation.FirstOrDefault(c => c.CountryCode == countryCode);
        return country?.Abbreviation ?? "???";
    }

    public CountryCode GetCountryCodeFromNewArh(int newArhCode)
    {
        // Integer division drops the last three digits, e.g. 12345 becomes 12, which is compared
        // with NewArhCode; no match gives (CountryCode)(-1).
        var countryCode = newArhCode / 1000;
        var country = _countryInformation.FirstOrDefault(c => c.NewArhCode == countryCode);
        return country?.CountryCode ?? (CountryCode)(-1);
    }

    public CountryCode GetCountryCodeFromArh(int arhCode)
    {
        var countryCode = arhCode / 100;
        var country = _countryInformation.FirstOrDefault(c => c.ArhCode == countryCode);
        return country?.CountryCode ?? (CountryCode)(-1);
    }

    public int GetArhCodeFromCountryCode(CountryCode code)
    {
        // Reverses the two-digit scheme of GetCountryCodeFromArh: ArhCode 12 gives 1200, and an
        // unknown code gives 0.
        return 100 * (_countryInformation.FirstOrDefault(c => c.CountryCode == code)?.ArhCode ?? 0);
    }
}
