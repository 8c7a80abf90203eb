namespace SolneDor.Controls
{
    using System;
    using System.Windows.Media;

    using SolneDor.Base;

    /// <summary> All GUI constants.</summary>
    public class GuiConstants
    {
        /// <summary> The logger used by this component.</summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(GuiConstants));

        /// <summary> The selection background dark grey rgb value.</summary>
        private static readonly string SelectionBackgroundDarkGreyRgbValue = "5d6168";

        /// <summary> The selection background light grey rgb value.</summary>
        private static readonly string SelectionBackgroundLightGreyRgbValue = "cacbcc";

        /// <summary> The grid object standard border rgb value.</summary>
        private static readonly string GridObjectStandardBorderValue = "444444";

        /// <summary> The grid object selected border rgb value.</summary>
        private static readonly string GridObjectSelectedBorderValue = "4174b3";

        /// <summary> The grid object alarm mode border rgb value.</summary>
        private static readonly string GridObjectAlarmModeBorderValue = "ca0000";

        /// <summary> The grid object selected special cases border rgb value.</summary>
        private static readonly string GridObjectSelectedSpecialCasesBorderValue = "80BE37";

        /// <summary> The license dialog window time out.</summary>
        public static TimeSpan LicenseDialogWindowTimeOut = TimeSpan.FromSeconds(30);

        /// <summary> The 30s timeout.</summary>
        public static TimeSpan Timeout30Seconds = TimeSpan.FromSeconds(30);

        /// <summary> The button width.</summary>
        public static double ButtonWidth = 140;

        /// <summary> The button height in config mode.</summary>
        public static double ButtonHeightConfig = 25;

        /// <summary>The selection background dark grey.</summary>
        public static readonly Brush SelectionBackgroundDarkGrey = ConvertRGBHexStringToBrush(SelectionBackgroundDarkGreyRgbValue);

        /// <summary> The selection background light grey.</summary>
        public static readonly Brush SelectionBackgroundLightGrey = ConvertRGBHexStringToBrush(SelectionBackgroundLightGreyRgbValue);

        /// <summary> The grid object standard border.</summary>
        public static readonly Brush GridObjectStandardBorder = ConvertRGBHexStringToBrush(GridObjectStandardBorderValue);

        /// <summary> The grid object selected border.</summary>
        public static readonly Brush GridObjectSelectedBorder = ConvertRGBHexStringToBrush(GridObjectSelectedBorderValue);

        /// <summary> The grid object alarm mode border.</summary>
        public static readonly Brush GridObjectAlarmModeBorder = ConvertRGBHexStringToBrush(GridObjectAlarmModeBorderValue);

        /// <summary> The grid object selected special cases border.</summary>
        public static readonly Brush GridObjectSelectedSpecialCasesBorder = ConvertRGBHexStringToBrush(GridObjectSelectedSpecialCasesBorderValue);

        /// <summary> The default title font size of a grid object when rendered in video mode.</summary>
        public static readonly int DefaultGridObjectTitlebarFontSize = 12;

        /// <summary> The minimum title font size of a grid object when rendered in video mode.</summary>
        public static readonly int MinimumGridObjectTitlebarFontSize = DefaultGridObjectTitlebarFontSize;

        /// <summary> The maximum title font size of a grid object when rendered in video mode.</summary>
        public static readonly int MaximumGridObjectTitlebarFontSize = 3 * DefaultGridObjectTitlebarFontSize;

        /// <summary>Bottom bar border height in pixels.</summary>
        public static readonly double BottomBarBorderHeight = 30;

        /// <summary>Bottom bar collapsed height in pixels.</summary>
        public static readonly double BottomBarCollapsedHeight = 35;
        
        /// <summary>Minimum height of bottom bar in surveillance mode with border including.</summary>
        public static readonly double SurveillenceModeBottomBarMinHeightWithBorder = 150;

        /// <summary>Minimum height of bottom bar in surveillance mode with border excluding.</summary>
        public static readonly double SurveillenceModeBottomBarMinHeightWithoutBorder = SurveillenceModeBottomBarMinHeightWithBorder - BottomBarBorderHeight;

        /// <summary>Minimum height of bottom bar in archive mode with border.</summary>
        public static readonly double ArchiveModeBottomBarMinHeightWithBorder = 275;

        /// <summary>Minimum height of bottom bar in config mode with border.</summary>
        public static readonly double ConfigModeBottomBarMinHeightWithBorder = 275;

        /// <summary>Maximum width of controls panel in condensed mode (in pixels).</summary>
        public static readonly int MaximumControlsPanelCondensedWidth = 600;

        /// <summary>Minimum width of controls panel in condensed mode (in pixels).</summary>
        public static readonly int MinimumControlsPanelCondensedWidth = 400;

        /// <summary>Default width of controls panel in condensed mode (in pixels).</summary>
        public static readonly int DefaultControlsPanelCondensedWidth = 400;

        /// <summary>The get effective grid object titlebar font size.</summary>
        /// <param name="configuredTitlebarFontSize">The configured titlebar font size.</param>
        /// <returns>The font size at which the grid object title should be rendered.</returns>
        public static int GetEffectiveGridObjectTitlebarFontSize(int configuredTitlebarFontSize)
        {
            // Negative values mean "not configured" and fall back to the default of 12; anything
            // else is clamped to the range 12 to 36.
            var fontSize = configuredTitlebarFontSize;
            if (fontSize < 0)
            {
                // Only negatives reach this branch, so zero is clamped up to the minimum rather
                // than treated as unset.
                fontSize = DefaultGridObjectTitlebarFontSize;
            }
            else
            {
                // The minimum equals the default, so a configured 8 renders at 12.
                fontSize = Math.Max(fontSize, MinimumGridObjectTitlebarFontSize);
                // The maximum is three times the default, so a configured 50 renders at 36.
                fontSize = Math.Min(fontSize, MaximumGridObjectTitlebarFontSize);
            }

            return fontSize;
        }

        /// <summary> Converts a string like "ffffff" to a <see cref="Brush"/>.</summary>
        /// <param name="hexColor">The hex color.</param>
        /// <returns>A <see cref="Brush"/> for the specified hex hexColor or <see cref="Colors.White"/>
        /// if the hex hexColor could not be converted.</returns>
        public static Brush ConvertRGBHexStringToBrush(string hexColor)
        {
            // Each call creates a new brush. The static brushes above are built once in the type
            // initializer and shared.
            return new SolidColorBrush(ConvertRGBHexStringToColor(hexColor));
        }

        /// <summary> Converts a string like "ffffff" to a <see cref="Color"/>.</summary>
        /// <param name="hexColor">The hex color.</param>
        /// <returns>A <see cref="Color"/> for the specified hex hexColor or <see cref="Colors.White"/>
        /// if the hex hexColor could not be converted.</returns>
        public static Color ConvertRGBHexStringToColor(string hexColor)
        {
            // default return value, white
            var color = Colors.White;

            // Null, empty or whitespace input logs and returns white; it never throws.
            if (string.IsNullOrWhiteSpace(hexColor))
            {
                Log.Info("ConvertRGBHexStringToColor", "Empty parameter");
            }
            else
            {
                var thisHexColor = hexColor;
                // One leading "#" is accepted, so "#4174b3" and "4174b3" give the same colour.
                if (hexColor.StartsWith("#"))
                {
                    thisHexColor = hexColor.Substring(1);
                }

                // Only six-digit RGB is parsed. Three-digit or eight-digit ARGB forms log and fall
                // back to white.
                if (thisHexColor.Length != 6)
                {
                    Log.Info(
                        "ConvertRGBHexStringToColor",
                        "String lenght must be 6 after trimming. Original parameter: " + hexColor
                        + ", trimmed parameter: " + thisHexColor);
                }
                else
                {
                    // Non-hex characters make Convert.ToInt32 throw; the catch turns that into the
                    // white default.
                    try
                    {
                        // Two hex digits never exceed 255, so the byte cast cannot truncate. For
                        // "4174b3", red = 0x41 = 65.
                        var red = (byte)Convert.ToInt32(thisHexColor.Substring(0, 2), 16);
                        var green = (byte)Convert.ToInt32(thisHexColor.Substring(2, 2), 16);
                        var blue = (byte)Convert.ToInt32(thisHexColor.Substring(4, 2), 16);
                        // FromRgb sets alpha to 255, so every parsed colour is fully opaque.
                        color = Color.FromRgb(red, green, blue);
                    }
                    catch (Exception ex)
                    {
                        Log.Info(
                            "ConvertRGBHexStringToColor",
                            "Exception ( " + ex.GetType().Name + " ): " + thisHexColor);
                    }
                }
            }

            return color;
        }
    }
}
