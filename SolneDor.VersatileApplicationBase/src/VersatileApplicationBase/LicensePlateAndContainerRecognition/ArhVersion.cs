/*
 * Keeps an engine description string and decides once, at construction, whether it denotes engine
 * version 8 or later by parsing the first number found in it; the getters only return these stored
 * values.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition
{
    public class ArhVersion
    {
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(ArhVersion));
        private string _engineString;
        private bool _isNewArhVersion;

        public ArhVersion(string engineString)
        {
            _engineString = engineString;
            _isNewArhVersion = IsNewArh(engineString);
        }

        public string GetEngineString()
        {
            return _engineString;
        }

        public bool IsNewArhVersion()
        {
            return _isNewArhVersion;
        }

        private bool IsNewArh(string engine)
        {
            bool isNewArh = false;

            try
            {
                // Matches the first run of digits with an optional decimal part. For example
                // "Engine 8.2 build 5" yields "8.2", so 8.2 >= 8 is true, while "7.9" gives false.
                Regex engineRegex = new Regex(@"(\d+\.?\d*){1}", RegexOptions.Compiled);
                Match matches = engineRegex.Match(engine);
                if (matches.Success)
                {
                    // InvariantCulture makes '.' the decimal separator regardless of the machine
                    // locale.
                    double engineVersion = double.Parse(matches.Value, CultureInfo.InvariantCulture);
                    isNewArh = engineVersion >= 8;
                }
                else
                {
                    _log.Warn("IsNewArh", "Can't determine if the engine is Version 8 or higher");
                }
            }
            catch
            {
                _log.Warn("IsNewArh", "Can't determine if the engine is Version 8 or higher");
            }

            return isNewArh;
        }
    }
}
