using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// Gives text the client's configurable text brush. The brushes are application resources whose colours the client
    /// sets in place from its configuration (App.SetColorFunction), so an element that refers to the brush follows every
    /// later change.
    /// </summary>
    public static class ColorUpdater
    {
        private const string TextBrushKey = "ContrastForegroundB";

        /// <summary>
        /// Colours the element each time it is loaded, when its templates have made their text.
        /// </summary>
        public static void RegisterUpdate(FrameworkElement element)
        {
            element.Loaded -= OnLoaded;
            element.Loaded += OnLoaded;
        }

        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            Update((DependencyObject)sender);
        }

        /// <summary>
        /// Colours the element and the text blocks and controls it holds.
        /// </summary>
        public static void Update(DependencyObject element)
        {
            if (element is TextBlock textBlock)
            {
                UpdateTextBlock(textBlock);
            }
            else if (element is Control control)
            {
                UpdateControl(control);
            }

            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                if (child is DependencyObject childElement)
                {
                    Update(childElement);
                }
            }
        }

        public static void UpdateControl(Control control)
        {
            control.SetResourceReference(Control.ForegroundProperty, TextBrushKey);
        }

        public static void UpdateTextBlock(TextBlock textBlock)
        {
            textBlock.SetResourceReference(TextBlock.ForegroundProperty, TextBrushKey);
        }
    }
}
