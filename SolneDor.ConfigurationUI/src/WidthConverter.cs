/*
 * Turns a tree depth into a width by subtracting one icon width per level from a base width, both
 * parsed from the comma-separated parameter; for example, depth 2 with "300,20" gives 300 - 2 * 20
 * = 260.
 */
using System;
using System.Windows.Data;

namespace SolneDor.ConfigurationUI
{
  public class WidthConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      int depth = (int)value;
      string[] parameters = ((string)parameter).Split(',');
      int baseWidth = int.Parse(parameters[0]);
      int iconWidth = int.Parse(parameters[1]);
      return baseWidth - depth * iconWidth;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
