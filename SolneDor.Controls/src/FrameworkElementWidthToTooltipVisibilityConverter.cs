/*
 * Decides whether a tooltip shows from the rendered width of the bound element: Visible only when
 * its ActualWidth is strictly greater than a minimum, otherwise Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SolneDor.Controls
{
    [ValueConversion(typeof(FrameworkElement), typeof(Visibility))]
    public class FrameworkElementWidthToTooltipVisibilityConverter : IValueConverter
    {
        #region Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;
            int minWidth = DefaultMinWidth;

            // The converter parameter may replace the 200-pixel default, either as a boxed int or
            // as any value whose text parses as an integer; an unparseable parameter keeps the
            // default.
            if (parameter != null)
            {
                if (parameter is int)
                {
                    minWidth = (int)parameter;
                }
                else
                {
                    int tempWidth;
                    if (Int32.TryParse(parameter.ToString(), out tempWidth))
                    {
                        minWidth = tempWidth;
                    }
                }
            }

            FrameworkElement elementToCheck = value as FrameworkElement;
            // A null or non-element value stays Collapsed, and so does an element exactly at the
            // minimum, e.g. 200 px.
            if (elementToCheck != null)
            {
                if (elementToCheck.ActualWidth > minWidth)
                {
                    visibility = Visibility.Visible;
                }
            }

            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Fields
        // the width the framework element need in order to be shown
        const int DefaultMinWidth = 200;

        #endregion
    }
}
