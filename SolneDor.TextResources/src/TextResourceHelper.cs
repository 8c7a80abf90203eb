using System;
using System.Globalization;
using System.Resources;
using System.Windows;

namespace SolneDor.TextResources
{
    /// <summary>
    /// Provides a helper methode to load TextResources
    /// </summary>
    public static class TextResourceHelper
    {
        /// <summary>
        /// Created on first use by whichever lookup runs first. The null check is not locked, so
        /// two threads may each build one; either instance reads the same embedded resources.
        /// </summary>
        static ResourceManager ResMan;

        /// <summary>
        /// Returns the copyrights notice every time in englisch
        /// </summary>
        /// <returns>the copyright notice</returns>
        public static string GetCopyrightNoticeNotLocalized()
        {
            if (ResMan == null)
            {
                ResMan = new ResourceManager("SolneDor.TextResources.Resource1", typeof(TextResourceHelper).Assembly);
            }
            // A fixed "en-us" culture bypasses both the UI culture and resourceCulture, so the
            // notice stays English whatever language is active.
            return ResMan.GetString("Copyright", new CultureInfo("en-us"));
        }

        /// <summary>
        /// Returns a value from the resource file. If the lookup fails, prefix is returned
        /// </summary>
        /// <param name="culture">the culture</param>
        /// <param name="prefix">the prefix as the resource name</param>
        /// <param name="suffix">the suffix</param>
        /// <param name="val">the final value</param>
        /// <returns>if a value is foun true otherwise false</returns>
        public static bool TryGetValueForPrefixWithString(CultureInfo culture, string prefix, string suffix, out string val)
        {
            if (ResMan == null)
            {
                ResMan = new ResourceManager("SolneDor.TextResources.Resource1", typeof(TextResourceHelper).Assembly);
            }
            // Key is a plain concatenation, e.g. prefix "Weekday_" with suffix "3" looks up
            // "Weekday_3". A null suffix adds nothing, so the prefix alone is used.
            var res = prefix + suffix;
            try
            {
                // With no culture, ResourceManager falls back to the current UI culture.
                if (culture == null)
                {
                    val = ResMan.GetString(res);
                }
                else
                {
                    val = ResMan.GetString(res, culture);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Only an exception yields the prefix. A missing key gives null from GetString, so
                // val is null and the method returns false.
                val = prefix;
                return false;
            }
            // An entry that exists but holds only whitespace also counts as not found, while val
            // keeps that text.
            return !String.IsNullOrWhiteSpace(val);
        }

        /// <summary>
        /// Returns a value from the resource file for the current culture. If the lookup fails, prefix is returned
        /// </summary>
        /// <param name="prefix">the prefix as the resource name</param>
        /// <param name="suffix">the suffix</param>
        /// <param name="val">the final value</param>
        /// <returns>if a value is foun true otherwise false</returns>
        public static bool TryGetValueForPrefixWithString(string prefix, string suffix, out string val)
        {
            return TryGetValueForPrefixWithString(null, prefix, suffix, out val);
        }

        /// <summary>
        /// Returns a value from the resource file. If the lookup fails, prefix is returned
        /// </summary>
        /// <param name="prefix">the prefix as the resource name</param>
        /// <param name="number">the suffix as a numer</param>
        /// <param name="val">the final value</param>
        /// <returns>if a value is foun true otherwise false</returns>
        public static bool TryGetValueForPrefixWithNumber(CultureInfo culture, string prefix, long number, out string val)
        {
            // The number is formatted with the current culture, e.g. 42 becomes "42", giving the
            // key prefix + "42".
            return TryGetValueForPrefixWithString(culture, prefix, number.ToString(), out val);
        }

        /// <summary>
        /// Returns a value from the resource file for the current culture. If the lookup fails, prefix is returned
        /// </summary>
        /// <param name="prefix">the prefix as the resource name</param>
        /// <param name="number">the suffix as a numer</param>
        /// <param name="val">the final value</param>
        /// <returns>if a value is foun true otherwise false</returns>
        public static bool TryGetValueForPrefixWithNumber(string prefix, long number, out string val)
        {
            return TryGetValueForPrefixWithNumber(null, prefix, number, out val);
        }
    }
}
