/*
 * Acts as a one-way binding converter that picks one string from a string collection, using an
 * index passed as the converter parameter.
 */
using System;
using System.Windows.Data;
using System.Collections.ObjectModel;

namespace SolneDor.Controls
{
    public class StringCollectionIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ObservableCollection<string> stringCollection = (ObservableCollection<string>)value;
            int index = int.Parse((string)parameter);
            // An index past the end yields an empty string: with two items, parameter "2" gives
            // "".
            if (index >= stringCollection.Count)
            {
                return "";
            }
            return stringCollection[index];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
