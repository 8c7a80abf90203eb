/*
 * Turns a StreamMode into a label for bindings. Archive becomes "Archive", and every other mode
 * becomes "Live". The static property returns a new instance on each read. ConvertBack always
 * returns null.
 */
using SolneDor.Base;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SolneDor.Controls
{
    public class InvertStreamModeToDescriptionConverter : IValueConverter
    {
        public static InvertStreamModeToDescriptionConverter InvertStreamModeToDescriptionConverterProperty
        {
            get
            {
                return new InvertStreamModeToDescriptionConverter();
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-StreamMode value throws on this unboxing cast.
            if (((StreamMode)value) == StreamMode.Archive)
                return "Archive";

            return "Live";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Not needed
            return null;
        }
    }
}
