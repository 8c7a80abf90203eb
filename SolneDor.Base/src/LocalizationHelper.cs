using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace SolneDor.Base
{
    /// <summary>
    /// Provides information about available languages
    /// </summary>

    public static class LocalizationHelper
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(LocalizationHelper));

        /// <summary>
        /// Fixed list of built-in languages, checked first by IsValidCulture. Any neutral culture
        /// added here also needs an entry in NeutralToSpecificCulture, or the same folder is
        /// reported again as a downloaded language.
        /// </summary>
        private static readonly List<CultureInfo> AvailableCultures = new List<CultureInfo>
                                                                                   {
                                                                                       new CultureInfo("en"),
                                                                                       new CultureInfo("cs"),
                                                                                       new CultureInfo("da"),
                                                                                       new CultureInfo("nl"),
                                                                                       new CultureInfo("fr"),
                                                                                       new CultureInfo("de"),
                                                                                       new CultureInfo("el"),
                                                                                       new CultureInfo("he"),
                                                                                       new CultureInfo("it"),
                                                                                       new CultureInfo("ja"),
                                                                                       new CultureInfo("no"),
                                                                                       new CultureInfo("pl"),
                                                                                       new CultureInfo("pt"),
                                                                                       new CultureInfo("ro"),
                                                                                       new CultureInfo("ru"),
                                                                                       new CultureInfo("es"),
                                                                                       new CultureInfo("sv"),
                                                                                       new CultureInfo("th"),
                                                                                       new CultureInfo("tr")
                                                                                   };


        /// <summary>
        /// List of dynamically loaded languages
        /// </summary>
        private static readonly List<CultureInfo> AvailableDynamicCultures;

        /// <summary>
        /// mapping of neutral to specific language
        /// </summary>
        private static readonly Dictionary<CultureInfo, CultureInfo> NeutralToSpecificCulture = new Dictionary
                    <CultureInfo, CultureInfo>
               {
                   { new CultureInfo("en"), new CultureInfo("en-us") },
                   { new CultureInfo("de"), new CultureInfo("de-de") },
                   { new CultureInfo("fr"), new CultureInfo("fr-fr") },
                   { new CultureInfo("ru"), new CultureInfo("ru-ru") },
                   { new CultureInfo("ro"), new CultureInfo("ro-ro") },
                   { new CultureInfo("tr"), new CultureInfo("tr-tr") },
                   { new CultureInfo("nl"), new CultureInfo("nl-nl") },
                   { new CultureInfo("sv"), new CultureInfo("sv-se") },
                   { new CultureInfo("da"), new CultureInfo("da-dk") },
                   { new CultureInfo("no"), new CultureInfo("nb-no") },
                   { new CultureInfo("he"), new CultureInfo("he-il") },
                   { new CultureInfo("it"), new CultureInfo("it-it") },
                   { new CultureInfo("ja"), new CultureInfo("ja-JP") },
                   { new CultureInfo("es"), new CultureInfo("es-es") },
                   { new CultureInfo("pl"), new CultureInfo("pl-pl") },
                   { new CultureInfo("cs"), new CultureInfo("cs-cz") },
                   { new CultureInfo("pt"), new CultureInfo("pt-pt") },
                   { new CultureInfo("el"), new CultureInfo("el-gr") },
                   { new CultureInfo("th"), new CultureInfo("th-th") },
               };

        /// <summary>
        /// Runs once, on first use of the class. The dynamic list is created before the scan, so it
        /// stays non-null and empty even when the scan throws.
        /// </summary>
        static LocalizationHelper()
        {
            AvailableDynamicCultures = new List<CultureInfo>();
            try
            {
                AddDynamicCultures();
            }
            catch (Exception e)
            {
                // A failed folder scan is logged and ignored. The helper then reports only the
                // built-in languages.
                Log.Info(nameof(LocalizationHelper), $"{e}");
            }

        }

        private static void AddDynamicCultures()
        {
            // Language folders are found relative to the startup directory, so a blank result
            // means no downloaded languages at all.
            string path = EnvironmentUtils.GetStartupDirectory();
            if (string.IsNullOrWhiteSpace(path))
            {
                Log.Info(nameof(AddDynamicCultures), "Cannot get dynamic cultures, GetStartupDirectory returned invalid directory. ");
                return;
            }
            Log.Info(nameof(AddDynamicCultures), path);
            var root = new DirectoryInfo(path);
            // A "bin" subfolder takes precedence. When it exists, the root folder is not scanned,
            // even if the root holds language folders too.
            var binLang = new DirectoryInfo(Path.Combine(path, "bin"));

            // Both the neutral and the specific forms of the built-in languages are excluded. This
            // keeps folders such as "de" or "de-de" out of the downloaded list.
            var excludedLanguages = new List<CultureInfo>();
            excludedLanguages.AddRange(NeutralToSpecificCulture.Keys);
            excludedLanguages.AddRange(NeutralToSpecificCulture.Values);

            if (binLang.Exists)
            {
                AvailableDynamicCultures.AddRange(
                        GetCulturesFromNames(binLang.GetDirectories().Select(d => d.Name), excludedLanguages));
            }
            else
            {
                // Without "bin", every subfolder of the root whose name parses as a culture counts
                // as a downloaded language.
                AvailableDynamicCultures.AddRange(GetCulturesFromNames(root.GetDirectories().Select(d => d.Name),
                                                                       excludedLanguages));
            }

            if (AvailableDynamicCultures.Count > 0)
            {
                Log.Info(nameof(AddDynamicCultures),
                         "Available downloaded languages: " +
                         string.Join(", ", AvailableDynamicCultures.ConvertAll(c => c.EnglishName)));
            }
        }

        /// <summary>
        /// Determines whether two CultureInfo-objects are equal
        /// </summary>
        /// <param name="ciA">First CultureInfo object</param>
        /// <param name="ciB">Second CultureInfo object</param>
        /// <returns>Indicates if both are equal</returns>
        public static bool CulturesEqual(CultureInfo ciA, CultureInfo ciB)
        {
            if (ciA == null && ciB == null)
            {
                return true;
            }
            else if (ciA == null || ciB == null)
            {
                return false;
            }
            else
            {
                // Cultures are compared by LCID, not by reference. Two separately created
                // instances with the same name therefore count as equal.
                return ciA.LCID == ciB.LCID;
            }
        }

        /// <summary>
        /// Get the neutral culture of specific culture
        /// </summary>
        /// <param name="ci">Specific culture-info</param>
        /// <returns>Neutral culture of specific culture-info</returns>
        static private CultureInfo GetNeutralCulture(CultureInfo ci)
        {
            CultureInfo neutral = ci;
            // Walks up Parent until a neutral culture appears, so for example "de-at" resolves to
            // "de". The loop also ends at the invariant culture, the top of the chain.
            while (neutral != null && !neutral.IsNeutralCulture && !CulturesEqual(neutral, CultureInfo.InvariantCulture))
            {
                neutral = neutral.Parent;
            }
            // Falls back to the invariant culture when the start value is null, so callers never
            // receive null.
            return neutral ?? CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Returns for an culture the subdirectory inside the Languages folder where all localized files are saved
        /// </summary>
        /// <param name="ci">CultureInfo to get the sub folder name from</param>
        /// <returns>Sub folder name of the given culture</returns>
        static public string GetCultureSubDirectoryName(CultureInfo ci)
        {
            // The empty default matters only for the invariant culture, whose Name is empty.
            // GetNeutralCulture never returns null.
            string name = String.Empty;

            //Use only neutral language part, the specific culture-info seems to be too confusing for our customers
            CultureInfo tempCI = GetNeutralCulture(ci);
            if (tempCI != null)
            {
                name = tempCI.Name;
            }
            return name;
        }

        /// <summary>
        /// Checks if Thread.CurrentThread.CurrentCulture or one of its parents is a known or downloaded culture
        /// </summary>
        /// <returns>True: the current culture is available
        /// False: the current culture is not available</returns>
        static public bool IsValidCulture()
        {
            return IsValidCulture(Thread.CurrentThread.CurrentCulture);
        }

        /// <summary>
        /// Checks if culture ci or one of its parents is a known or downloaded culture
        /// </summary>
        /// <param name="ci">CultureInfo for which to check if it is available</param>
        /// <returns>True: the culture is available
        /// False: the culture is not available</returns>
        static public bool IsValidCulture(CultureInfo ci)
        {
            // Contains LCIDs of all known and downloaded cultures
            List<int> cultureLCIDs = AvailableCultures.ConvertAll(cultureInfo => cultureInfo.LCID);
            // The LCID list is rebuilt on every call, so the result always reflects both the fixed
            // and the downloaded lists.
            cultureLCIDs.AddRange(AvailableDynamicCultures.ConvertAll(cultureInfo => cultureInfo.LCID));

            // Walks from ci up through its parents and stops before the invariant culture. For
            // example, "de-ch" matches through its parent "de". A null ci returns false.
            for (CultureInfo cultureInfo = ci;
                    cultureInfo != null && !CulturesEqual(cultureInfo, CultureInfo.InvariantCulture);
                    cultureInfo = cultureInfo.Parent)
            {
                if (cultureLCIDs.Contains(cultureInfo.LCID))
                {
                    return true;
                }
            }

            return false;

        }

        #region Helper methods

        /// <summary>
        /// All currently preloaded cultures
        /// </summary>
        public static IEnumerable<CultureInfo> AllCultures
        {
            get
            {
                return AvailableCultures;
            }
        }

        /// <summary>
        /// All specific manager for dynamically downloaded languages. 
        /// </summary>
        public static IEnumerable<CultureInfo> AllDynamicSpecificCultures
        {
            get
            {
                return AvailableDynamicCultures;
            }
        }


        #endregion
        #region Utility methods
        /// <summary>
        /// Lazily yields a culture for each name that parses and is not excluded. Results are
        /// produced only when enumerated.
        /// </summary>
        internal static IEnumerable<CultureInfo> GetCulturesFromNames(IEnumerable<string> cultureNames,
                                                                      List<CultureInfo> excludedCultures)
        {
            if (cultureNames != null)
            {
                foreach (var cultureName in cultureNames)
                {
                    CultureInfo cultureInfo;
                    try
                    {
                        // Folder names that are not culture names throw here. They are logged and
                        // skipped instead of ending the scan.
                        cultureInfo = new CultureInfo(cultureName);
                    }
                    catch (Exception ex)
                    {
                        Log.Debug(nameof(GetCulturesFromNames), "Subdirectory " + cultureName + " is not a valid culture name: " + ex.Message);
                        continue;
                    }

                    // The Contains check uses CultureInfo equality, which matches on culture name.
                    // A null exclusion list lets every parsed culture through.
                    if (excludedCultures == null || !excludedCultures.Contains(cultureInfo))
                    {
                        yield return cultureInfo;
                    }
                }
            }
        }
        #endregion
    }
}
