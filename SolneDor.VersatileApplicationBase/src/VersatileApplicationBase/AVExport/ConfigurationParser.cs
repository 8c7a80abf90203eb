/*
 * Extracts a numeric entity id from raw configuration bytes. It decodes them as UTF-8 and cuts out
 * the text between the first EntityID start and end tags, without an XML parser. The result is -1
 * when there is no data, no usable tag pair, or an exception.
 */
using System;
using System.Text;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.AVExport
{
    public class ConfigurationParser
    {
        #region Member

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ConfigurationParser));

        #endregion

        #region Public methods


        /// <summary>
        /// Parsing exceptions are swallowed; printErrorsToLog only decides whether they are logged,
        /// and -1 is returned either way.
        /// </summary>
        public long GetDeviceManagerID(byte[] configurationData, bool printErrorsToLog)
        {
            if (configurationData == null || configurationData.Length == 0)
                return -1;
            try
            {
                return GetDeviceManagerIDWithStringParsing(Encoding.UTF8.GetString(configurationData));
            }
            catch (Exception e)
            {
                if (printErrorsToLog)
                    Log.Info("GetDeviceManagerID", @"Exception reading dm configuration: " + e);
            }

            return -1;
        }

        private static long GetDeviceManagerIDWithStringParsing(string xmlString)
        {
            long deviceManagerID = -1;

            const string STARTTAG = @"<EntityID>";
            const string ENDTAG = @"</EntityID>";
            int startIndex = xmlString.IndexOf(STARTTAG, StringComparison.Ordinal);
            int endIndex = xmlString.IndexOf(ENDTAG, StringComparison.Ordinal);

            // Both tags must be found past index 0, otherwise -1 is kept. Non-numeric text between
            // them makes long.TryParse set the result to 0, not -1. An end tag placed before the
            // start tag gives Substring a negative length; the exception is caught by the caller,
            // which returns -1. Example: "x<EntityID>42</EntityID>" has the start tag at 1,
            // content from 11 and the end tag at 13, so the length is 2 and the result is 42.
            if (startIndex > 0 && endIndex > 0)
                long.TryParse(xmlString.Substring(startIndex + STARTTAG.Length,
                                                  endIndex - (startIndex + STARTTAG.Length)), out deviceManagerID);
            return deviceManagerID;
        }
        #endregion
    }
}
