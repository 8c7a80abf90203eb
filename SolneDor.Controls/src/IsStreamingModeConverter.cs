/*
 * Turns a StreamMode binding value into a bool that is true when the value matches a "Live" or
 * "Archive" parameter, and always true when there is no parameter; converting back is not
 * supported and yields null.
 */
using System;

using System.Windows.Data;

using SolneDor.Base;
namespace SolneDor.Controls
{
    public class IsStreamingModeConverter : IValueConverter
    {
        /// <summary>
        /// Each read of this property creates a new converter instance.
        /// </summary>
        public static IsStreamingModeConverter IsStreamingModeConverterProperty
        {
            get { return new IsStreamingModeConverter(); }
        }

        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            //need the extra checking if the video should be shown or not
            if (parameter == null)
            {
                return true;
            }
            // When a parameter is given, the value is cast to StreamMode; "Archive" with the value
            // Live, or any other parameter text, gives false.
            if ((string)parameter == "Live" && (StreamMode)value == StreamMode.Live)
            {
                return true;
            }

            if ((string)parameter == "Archive" && (StreamMode)value == StreamMode.Archive)
            {
                return true;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
