/*
 * Supplies process-wide branding text, images and view designer colours, all exposed through
 * read-only static properties. The fields start with built-in defaults. Load is the only code that
 * changes them. It first sets the brand text from the connected protocol held in ApplicationState,
 * then reads "skin_custom.xml" beside the executable and overrides each value whose element is
 * present and valid. Any property read before Load runs, or for an element the file lacks, returns
 * the default: null for the strings, logo and icon, or the colours below.
 */
using System;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Xml;
using System.Windows.Forms;
using System.Globalization;

namespace OcularisSharedTools
{
    public class Customization
    {
        private static Bitmap _brandLogo;
        private static String _documentationFileText;
        private static Icon _brandIcon;
        private static String _brandPrintHeader;
        private static String _brandPrintFooter;
        private static String _brandAviPreamble;
        private static String _brandUrl;
        /// <summary>
        /// Stays in effect unless Load replaces it from the protocol check or a brandstring
        /// element.
        /// </summary>
        private static String _brandText = "Ocularis Client";
        /// <summary>
        /// The three arguments are red, green and blue with alpha 255, so each default is an opaque
        /// dark grey or a slightly tinted dark grey.
        /// </summary>
        private static Color _viewDesignerViewBackgroundLowColor = Color.FromArgb(27, 27, 27);
        private static Color _viewDesignerViewBackgroundHighColor = Color.FromArgb(43, 43, 43);
        private static Color _viewDesignerViewPushBackgroundLowColor = Color.FromArgb(27, 27, 27);
        private static Color _viewDesignerViewPushBackgroundHighColor = Color.FromArgb(25, 25, 35);
        private static Color _viewDesignerViewHotspotBackgroundLowColor = Color.FromArgb(27, 27, 27);
        private static Color _viewDesignerViewHotspotBackgroundHighColor = Color.FromArgb(25, 35, 25);
        private static Color _viewDesignerViewBackgroundPlaceholderColor = Color.FromArgb(30, 30, 30);

        /// <summary>
        /// The branded logo.
        /// </summary>
        public static Bitmap BrandLogo
        {
            get { return _brandLogo; }
        }

        /// <summary>
        /// The branded text.
        /// </summary>
        public static String BrandText
        {
            get { return _brandText; }
        }

        /// <summary>
        /// The documentation file text.
        /// </summary>
        public static String DocumentationFileText
        {
            get { return _documentationFileText; }
        }

        /// <summary>
        /// The branded icon.
        /// </summary>
        public static Icon BrandIcon
        {
            get { return _brandIcon; }
        }

        /// <summary>
        /// The text printed in the header of a print out
        /// </summary>
        public static String BrandPrintHeader
        {
            get { return _brandPrintHeader; }
        }

        /// <summary>
        /// The text printed at the bottom of a printout
        /// </summary>
        public static String BrandPrintFooter
        {
            get { return _brandPrintFooter; }
        }

        /// <summary>
        /// The text used when exporting video to AVI
        /// </summary>
        public static String BrandAviPreamble
        {
            get { return _brandAviPreamble; }
        }

        /// <summary>
        /// The brand URL.
        /// </summary>
        public static String BrandUrl
        {
            get { return _brandUrl; }
        }

        /// <summary>
        /// View Designer: View background low color.
        /// </summary>
        public static Color ViewDesignerViewBackgroundLowColor
        {
            get { return _viewDesignerViewBackgroundLowColor; }
        }

        /// <summary>
        /// View Designer: View background high color.
        /// </summary>
        public static Color ViewDesignerViewBackgroundHighColor
        {
            get { return _viewDesignerViewBackgroundHighColor; }
        }

        /// <summary>
        /// View Designer: View push background low color.
        /// </summary>
        public static Color ViewDesignerViewPushBackgroundLowColor
        {
            get { return _viewDesignerViewPushBackgroundLowColor; }
        }

        /// <summary>
        /// View Designer: View push background high color.
        /// </summary>
        public static Color ViewDesignerViewPushBackgroundHighColor
        {
            get { return _viewDesignerViewPushBackgroundHighColor; }
        }

        /// <summary>
        /// View Designer: View fixed hotspot background low color.
        /// </summary>
        public static Color ViewDesignerViewHotspotBackgroundLowColor
        {
            get { return _viewDesignerViewHotspotBackgroundLowColor; }
        }

        /// <summary>
        /// View designer: View fixed hotspot background high color.
        /// </summary>
        public static Color ViewDesignerViewHotspotBackgroundHighColor
        {
            get { return _viewDesignerViewHotspotBackgroundHighColor; }
        }

        /// <summary>
        /// View designer: View background placeholder color.
        /// </summary>
        public static Color ViewDesignerViewBackgroundPlaceholderColor
        {
            get { return _viewDesignerViewBackgroundPlaceholderColor; }
        }

        /// <summary>
        /// This function attempts to parse the skinning values from "skin_custom.xml" located in the same directory
        /// as the executing assembly.
        /// </summary>
        /// <returns>True if the skinning file parsed successfully, otherwise False</returns>
        public static bool Load()
        {
            try
            {
                // The protocol step has its own try/catch, so a failing adapter lookup is only
                // traced and skin file parsing still runs.
                try
                {
                    // When no protocol is connected yet, the brand text keeps its current value.
                    if (ApplicationState.Protocol != null)
                    {
                        Ocularis.INVRAdapter adapter = ApplicationState.Protocol.GetINVRAdapter();
                        String protocol = adapter.Protocol();
                        // The adapter's protocol string is compared exactly and case-sensitively.
                        // Any other protocol gets the limited-mode brand text. The documentation
                        // text is the same in both branches.
                        if (protocol.Equals("ZaldaLia Ocularis Unified Driver"))
                        {
                            _brandText = "Ocularis Client";
                            _documentationFileText = "Ocularis Client";
                        }
                        else
                        {
                            _brandText = "Ocularis Client (limited mode)";
                            _documentationFileText = "Ocularis Client";
                        }
                    }
                }
                catch (Exception e)
                {
                    // The "(1)" tag in the trace separates this failure from the outer "(2)" one.
                    Trace.WriteLine("Exception in OcularisSharedTools.Customization.Load(1): " + e.Message);
                }

                // Standard .NET way of getting the executable path.
                String fullExePath = Path.GetDirectoryName(Application.ExecutablePath) + "\\";

                // Returning false here leaves any brand text already set by the protocol step in
                // place.
                if (!File.Exists(fullExePath + "skin_custom.xml"))
                {
                    return false;
                }

                XmlDocument xDoc = new XmlDocument();
                // With no resolver, the XML parser does not fetch external resources such as DTDs
                // referenced by the file.
                xDoc.XmlResolver = null;
                xDoc.Load(fullExePath + "skin_custom.xml");
                XmlNode node = xDoc.SelectSingleNode("./skin/brandlogo");
                // The element text is used as a file path. A relative path resolves against the
                // current working directory. A missing file leaves the logo null. An unreadable
                // image throws and lands in the outer catch.
                if ((node != null) && File.Exists(node.InnerText))
                {
                    _brandLogo = new Bitmap(node.InnerText);
                }
                node = xDoc.SelectSingleNode("./skin/brandstring");
                if (node != null)
                {
                    // The same string becomes both the brand text and the documentation text,
                    // replacing whatever the protocol step chose.
                    _brandText = node.InnerText;
                    _documentationFileText = node.InnerText;
                    // The icon is looked up as "<brand text>.ico" in the current working
                    // directory, not in the folder the skin file came from. No icon is loaded if
                    // that file does not exist.
                    if (File.Exists(".\\" + _brandText + ".ico"))
                    {
                        _brandIcon = new Icon(".\\" + _brandText + ".ico");
                    }
                }
                node = xDoc.SelectSingleNode("./skin/printheader");
                if (node != null)
                {
                   _brandPrintHeader = node.InnerText;
                }
                node = xDoc.SelectSingleNode("./skin/printfooter");
                if (node != null)
                {
                    _brandPrintFooter = node.InnerText;
                }
                node = xDoc.SelectSingleNode("./skin/avipreamble");
                if (node != null)
                {
                   _brandAviPreamble = node.InnerText;
                }
                node = xDoc.SelectSingleNode("./skin/brandurl");
                if (node != null)
                {
                    _brandUrl = node.InnerText;
                }
                node = xDoc.SelectSingleNode("./skin/viewdesigner/view/background/lowcolor");
                int result;
                // Each colour is parsed as a hexadecimal 32-bit ARGB value. For example "FF2B2B2B"
                // overflows into a negative int, which FromArgb reads as alpha 255 and red, green
                // and blue 43. A six-digit value such as "2B2B2B" has alpha 0 and is fully
                // transparent. Text that does not parse leaves the default colour unchanged.
                if ((node != null) && int.TryParse(node.InnerText, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                {
                    _viewDesignerViewBackgroundLowColor = Color.FromArgb(result);
                }
                node = xDoc.SelectSingleNode("./skin/viewdesigner/view/background/highcolor");
                if ((node != null) && int.TryParse(node.InnerText, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                {
                    _viewDesignerViewBackgroundHighColor = Color.FromArgb(result);
                }
                node = xDoc.SelectSingleNode("./skin/viewdesigner/view/pushbackground/lowcolor");
                if ((node != null) && int.TryParse(node.InnerText, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                {
                    _viewDesignerViewPushBackgroundLowColor = Color.FromArgb(result);
                }
                node = xDoc.SelectSingleNode("./skin/viewdesigner/view/pushbackground/highcolor");
                if ((node != null) && int.TryParse(node.InnerText, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                {
                    _viewDesignerViewPushBackgroundHighColor = Color.FromArgb(result);
                }
                node = xDoc.SelectSingleNode("./skin/viewdesigner/view/hotspotbackground/lowcolor");
                if ((node != null) && int.TryParse(node.InnerText, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                {
                    _viewDesignerViewHotspotBackgroundLowColor = Color.FromArgb(result);
                }
                node = xDoc.SelectSingleNode("./skin/viewdesigner/view/hotspotbackground/highcolor");
                if ((node != null) && int.TryParse(node.InnerText, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                {
                    _viewDesignerViewHotspotBackgroundHighColor = Color.FromArgb(result);
                }
                // The placeholder colour sits under the background element, next to its low and
                // high colours.
                node = xDoc.SelectSingleNode("./skin/viewdesigner/view/background/placeholdercolor");
                if ((node != null) && int.TryParse(node.InnerText, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                {
                    _viewDesignerViewBackgroundPlaceholderColor = Color.FromArgb(result);
                }
                // True means the file was found and parsed. It does not mean every element was
                // present.
                return true;
            }
            catch (Exception e)
            {
                // A malformed XML file or an image that fails to load ends here with false. Fields
                // assigned before the failure keep their new values.
                Trace.WriteLine("Exception in OcularisSharedTools.Customization.Load(2): " + e.Message);
                return false;
            }
        }
    }
}
