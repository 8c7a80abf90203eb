/*
 * Defines the API version strings that device implementations select by exact text, and lists them
 * through GetList.
 */
namespace SolneDor.Base
{
    public class ApiStrings
    {
        // The version strings correspond to what the device supports, but the camera implementations work in subtle ways with these strings.
        // Adjust only if a issue is encountered with particular devices.
        public const string GENERIC_API_1 = "1.0"; // Also used for V+ API
        public const string GENERIC_API_2_X = "2.x"; // Also used for NVT 4 API
        public const string GENERIC_ONVIF_API_1 = "ONVIF";
        public const string GENERIC_ONVIF_API_GENERIC_ONVIF_API221 = "ONVIF Core Specification 2.2.1";
        public const string GENERIC_ONVIF_API_ONVIF_API25 = "ONVIF Core Specification 2.5";

        public const string AXIS_API_AXIS_API099 = "0.99";
        public const string AXIS_API_113 = "1.13";
        public const string AXIS_API_202 = "2.02";
        public const string AXIS_API_209 = "2.09";

        /// <summary>
        /// The gap between "VAPIX" and "Version" is a non-breaking space (U+00A0). A value typed
        /// with an ordinary space will not match.
        /// </summary>
        public const string GENERIC_AXIS_3 = "VAPIX\u00A0Version 3";
        public const string GENERIC_BOSCH_3 = "RCP Version 3";
        public const string GENERIC_HIKVISION_1_54 = "IP Media Device Management Protocol 1.0 (Rev. 5.4)";
        public const string GENERIC_SAMSUNG_2 = "SUNAPI 2.0";
        public const string GENERIC_SONY_6_110 = "G6 1.1.0";
        public const string GENERIC_SONY_7_100 = "G7 1.0.0";

        public const string ISAPI_2_X = "ISAPI 2.x";

        public const string MOBOTIX_API_194 = "1.9.4";

        public const string JVC_API_30 = "3.0";

        public const string WEB_EYE_API_122 = "1.2.2";

        public const string PANASONIC_API_11 = "1.1";
        public const string PANASONIC_API_KX_20 = "2.0";
        public const string PANASONIC_API_106 = "1.06";

        public const string BECKHOFF_API_SIG = "SIG";

        public const string DAHUA_API_210 = "V2.10";

        /// <summary>
        /// Builds a new array on each call, so callers may change it without affecting others. All
        /// 24 constants appear once, in a fixed order that is not alphabetical. A new constant has
        /// to be added here to be listed.
        /// </summary>
        public static string[] GetList()
        {
            return new string[] { AXIS_API_AXIS_API099, GENERIC_API_1, PANASONIC_API_106, PANASONIC_API_11, WEB_EYE_API_122, MOBOTIX_API_194, AXIS_API_113, PANASONIC_API_KX_20, AXIS_API_202, AXIS_API_209, GENERIC_API_2_X, JVC_API_30, GENERIC_ONVIF_API_1, BECKHOFF_API_SIG, GENERIC_ONVIF_API_GENERIC_ONVIF_API221, GENERIC_ONVIF_API_ONVIF_API25, GENERIC_AXIS_3, GENERIC_BOSCH_3, GENERIC_HIKVISION_1_54, ISAPI_2_X, GENERIC_SAMSUNG_2, GENERIC_SONY_6_110, GENERIC_SONY_7_100, DAHUA_API_210 };
        }
    }
}
