/*
 * Chains the IValueConverters it holds: Convert passes the value through each in list order, each
 * output becoming the next input, with the same targetType, parameter and culture. An empty group
 * returns the value unchanged; ConvertBack always throws.
 */
namespace SolneDor.Controls
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;
  using System.Windows.Data;

  public class ValueConverterGroup : List<IValueConverter>, IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return this.Aggregate(value, (current, converter) => converter.Convert(current, targetType, parameter, culture));
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
