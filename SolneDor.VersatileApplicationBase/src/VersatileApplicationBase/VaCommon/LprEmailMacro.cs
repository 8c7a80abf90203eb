/*
 * Fills the placeholders of an LPR email text, written as a number in square brackets, with values
 * from the plate master data, the event data or the module name.
 */
using System.Linq;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.VaCommon
{
    internal class LprEmailMacro
    {
        internal string ResolveMacros(
            string text,
            LprMasterData masterData,
            LprEventData eventData,
            string moduleName)
        {
            // Empty text is returned at once, and no lookups are made.
            if (text.Equals(""))
                return "";

            string retVal = text;

            // Runs once for each number from 0 to the value of LprMacro.GenericField9 and calls
            // Substitute even when that placeholder is absent. Replacements happen in ascending
            // order, so a substituted value that itself contains a bracketed higher number is
            // replaced again in a later pass.
            for (int i = 0; i <= (int)LprMacro.GenericField9; i++)
                retVal = retVal.Replace(string.Format("[{0}]", i), Substitute(i, masterData, eventData, moduleName));

            return retVal;
        }

        private static string Substitute(
            int n,
            LprMasterData masterData,
            LprEventData eventData,
            string moduleName)
        {
            switch ((LprMacro)n)
            {
                case LprMacro.Image:
                    {
                        // Refers to an inline MIME part with content id image0, which the sent
                        // mail must carry for the image to show.
                        return "<img src=\"cid:image0\">";
                    }
                case LprMacro.License:
                    {
                        return masterData.LicensePlateText;
                    }
                case LprMacro.Group:
                    {
                        return string.Join(", ", masterData.GroupNames);
                    }
                case LprMacro.Unknown:
                    {
                        return eventData.Unknown.ToString();
                    }
                case LprMacro.Date:
                    {
                        return eventData.Time.ToShortDateString();
                    }
                case LprMacro.Time:
                    {
                        return eventData.Time.ToShortTimeString();
                    }
                case LprMacro.Lane:
                    {
                        return eventData.LaneName;
                    }
                case LprMacro.Module:
                    {
                        return moduleName;
                    }
                case LprMacro.Country:
                    {
                        return eventData.CountryName;
                    }
                default:
                    {
                        // Generic fields map by offset from GenericField0, so GenericField0 reads
                        // index 0. Because the loop reaches every number up to GenericField9,
                        // GenericFields is indexed for each of them on every non-empty call.
                        if (n >= (int)LprMacro.GenericField0 &&
                            n <= (int)LprMacro.GenericField9)
                        {
                            return masterData.GenericFields[n - (int)LprMacro.GenericField0];
                        }
                        // Numbers that match no macro resolve to an empty string, so their
                        // placeholders are removed from the text.
                        return "";
                    }
            }
        }
    }
}
