using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SolneDor.Base.Configuration;

namespace SolneDor.Controls
{
    /// <summary>
    /// Gives text the font colour of the client configuration (Color1) when the user has chosen own
    /// font colours instead of the defaults. Colour changes take effect after a restart, so a view
    /// is coloured when it is loaded.
    /// </summary>
    public static class ColorUpdater
    {
        /// <summary>Colours the element each time it is loaded.</summary>
        public static void RegisterUpdate(FrameworkElement element)
        {
            element.Loaded += (sender, e) => Update(element);
        }

        /// <summary>Colours every text block and control in the element's visual tree.</summary>
        public static void Update(DependencyObject element)
        {
            if (GetFontBrush() == null)
                return;
            if (element is TextBlock textBlock)
                UpdateTextBlock(textBlock);
            else if (element is Control control)
                UpdateControl(control);
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
                Update(VisualTreeHelper.GetChild(element, i));
        }

        public static void UpdateTextBlock(TextBlock textBlock)
        {
            var brush = GetFontBrush();
            if (textBlock != null && brush != null)
                textBlock.Foreground = brush;
        }

        public static void UpdateControl(Control control)
        {
            var brush = GetFontBrush();
            if (control != null && brush != null)
                control.Foreground = brush;
        }

        /// <summary>The configured font colour; null while the default colours are used or the colour is unreadable.</summary>
        private static Brush GetFontBrush()
        {
            var conf = ConfigurationManager.Conf;
            if (conf == null || conf.UseDefaultFontColors || string.IsNullOrEmpty(conf.Color1))
                return null;
            try
            {
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString(conf.Color1));
            }
            catch (System.FormatException)
            {
                return null;
            }
        }
    }
}
