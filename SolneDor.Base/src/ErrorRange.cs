/*
 * Maps a numeric error code to a localized description of the area it belongs to. The static
 * constructor fills an ordered table of half-open number ranges once. GetErrorRangeDescription
 * takes the absolute code and sends codes in 33000–33999 to a lookup by the running product. Other
 * codes go through the table to the first containing range whose resource the text helper can
 * resolve. Every lookup passes the shared prefix plus a range or product suffix to
 * TextResourceHelper.
 */
using SolneDor.TextResources;
using System;
using System.Globalization;

namespace SolneDor.Base
{
    internal class ErrorRange
    {
        static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ErrorRange));
        /// <summary>
        /// Passed with every range or product suffix to the text helper, so all looked-up resources
        /// share this prefix.
        /// </summary>
        const string ResourceNamePrefix = "ErrorRange_";
        /// <summary>
        /// Inclusive lower bound; _max is the exclusive upper bound, see Contains.
        /// </summary>
        readonly int _min;
        readonly int _max;
        string _resourceNameSuffix;
        /// <summary>
        /// Searched in array order and the first resolvable match wins, so narrower ranges must
        /// precede the broader ranges that contain them.
        /// </summary>
        static ErrorRange[] ErrorRanges;
        /// <summary>
        /// Checked before the table, so codes in this band get a description chosen by the current
        /// product.
        /// </summary>
        static ErrorRange GenericDotNetRange;



        static ErrorRange()
        {
            CreateStaticArrayOfRanges();
        }

        static void CreateStaticArrayOfRanges()
        {
            GenericDotNetRange = new ErrorRange(33000, 34000, "Generic");

            // Example: 21635 lies in DeviceManagement_MDS, DeviceManager and RuntimeEnvironment;
            // the first is listed earliest and tried first, the others only if its resource is
            // missing. Default takes whatever nothing else contains, except int.MaxValue, which
            // its exclusive bound leaves out.
            ErrorRanges = new[]
            {
                // SharedLibrary
                new ErrorRange(20020, 20030, "SharedLibrary_File"),
                new ErrorRange(20030, 20040, "SharedLibrary_Config"),
                new ErrorRange(20050, 20060, "SharedLibrary_Email"),

                new ErrorRange(21620, 21630, "DeviceManagement_Core"),
                new ErrorRange(21630, 21640, "DeviceManagement_MDS"),
                new ErrorRange(21650, 21660, "DeviceManagement_Device"),

                // DeviceManager
                new ErrorRange(21600, 21800, "DeviceManager"),

                // MediaDatabaseService
                new ErrorRange(23030, 23040, "MediaDatabaseService_Network"),
                new ErrorRange(23110, 23120, "MediaDatabaseService_Core"),
                new ErrorRange(23120, 23400, "MediaDatabaseService_Database"),

                new ErrorRange(20000, 20200, "SharedLibrary"),
                new ErrorRange(20200, 20300, "SRPC"),
                new ErrorRange(20300, 20400, "Proxy"),
                new ErrorRange(20400, 20500, "EntityManagerProxy"),
                new ErrorRange(20900, 21000, "License"),
                new ErrorRange(21000, 23000, "RuntimeEnvironment"),
                new ErrorRange(23000, 24000, "MediaDatabaseService"),
                new ErrorRange(25000, 26000, "CoreV5"),
                new ErrorRange(26000, 27000, "Event"),
                new ErrorRange(27000, 28000, "Auth"),
                new ErrorRange(28000, 29000, "Ent"),
                new ErrorRange(29000, 30000, "Alarm"),
                new ErrorRange(33000, 34000, "NativeClient"),
                new ErrorRange(34000, 35000, "AdministrationTool"),
                new ErrorRange(35000, 36000, "LicenseManager"),
                new ErrorRange(40000, 41000, "WebClient"),
                new ErrorRange(41000, 42000, "Logistic"),
                new ErrorRange(50000, 60000, "Core"),
                new ErrorRange(int.MinValue, int.MaxValue, "Default")
            };
        }

        ErrorRange(int min, int max, string desc)
        {
            this._min = min;
            this._max = max;
            this._resourceNameSuffix = desc;
        }

        bool Contains(int i)
        {
            // Half-open: 20030 is outside 20020–20030 and inside 20030–20040, so adjacent ranges
            // never share a number.
            return i >= _min && i < _max;
        }

        internal static string GetSuffixForProduct(Product p)
        {
            switch (p)
            {
                case Product.Client:
                    return "NativeClient";
                case Product.SDK:
                    return "SDK";
                case Product.SAG:
                    return "SAG";
                case Product.VA:
                    return "VA";
                case Product.Analytics:
                    return "Analytics";
                case Product.AdministrationTool:
                    return "AdministrationTool";
                default:
                    return string.Empty;
            }
        }

        internal static string GetErrorRangeDescriptionForProduct(Product p, CultureInfo culture)
        {

            string suffix = GetSuffixForProduct(p);
            // When the lookup fails, only a log entry is written; desc is returned as the helper
            // left it.
            if (!TextResourceHelper.TryGetValueForPrefixWithString(culture, ResourceNamePrefix, suffix, out string desc))
            {
                Log.Info(nameof(GetErrorRangeDescriptionForProduct), string.Format("Unknown description for product: {0}", p));
            }

            return desc;
        }

        internal static string GetErrorRangeDescription(int errorNumber, CultureInfo culture)
        {
            // Negative codes are looked up by magnitude, e.g. -20025 matches as 20025; Math.Abs
            // throws OverflowException for int.MinValue.
            int absolutErrorNumber = Math.Abs(errorNumber);
            string resStringDesc = TextResources.Resource1.Error_Default;

            if (GenericDotNetRange.Contains(absolutErrorNumber))
            {
                resStringDesc = GetErrorRangeDescriptionForProduct(ProductInfo.CurrentProduct, culture);
            }
            else
            {
                // Find Data Range and Description
                foreach (ErrorRange errorRange in ErrorRanges)
                {
                    if (errorRange.Contains(absolutErrorNumber))
                    {
                        // On a miss the loop goes on to the next containing range, e.g.
                        // SharedLibrary_File falls back to SharedLibrary.
                        if (TextResourceHelper.TryGetValueForPrefixWithString(culture, ResourceNamePrefix, errorRange._resourceNameSuffix, out resStringDesc))
                        {
                            break;
                        }
                        else
                        {
                            Log.Info(nameof(GetErrorRangeDescription), "Unknown description for range: " + errorRange._resourceNameSuffix);
                        }
                    }
                }
            }

            return resStringDesc;
        }
    }
}
