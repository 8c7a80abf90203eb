
/*
 * Maps country codes to abbreviations and to and from two numeric code schemes. Each lookup is
 * forwarded to one shared converter, built over a repository the first time the class is used.
 * IsValid alone works locally and rejects the two sentinel values unknown and none.
 */
namespace SolneDor.Base
{
    public static class CountryCodeUtils
    {
        private static readonly Arh.CountryInformationConverter CountryInformationConverter = new Arh.CountryInformationConverter(new Arh.CountryInformationRepository());

        public static bool IsValid(CountryCode cc)
        {
            return (cc != CountryCode.unknown) && (cc != CountryCode.none);
        }

        public static string GetAbbreviation(CountryCode cc)
        {
            return CountryInformationConverter.GetAbbreviation(cc);
        }

        public static CountryCode GetCountryCodeFromNewArh(int newArhCode)
        {
            return CountryInformationConverter.GetCountryCodeFromNewArh(newArhCode);
        }

        public static CountryCode GetCountryCodeFromArh(int arhCode)
        {
            return CountryInformationConverter.GetCountryCodeFromArh(arhCode);
        }

        /// <summary>
        /// Declared as an extension method, so it can be called as
        /// code.GetArhCodeFromCountryCode().
        /// </summary>
        public static int GetArhCodeFromCountryCode(this CountryCode code)
        {
            return CountryInformationConverter.GetArhCodeFromCountryCode(code);
        }
    }
}
