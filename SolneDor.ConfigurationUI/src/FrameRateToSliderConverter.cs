using System;
using System.Windows.Data;
using System.Globalization;

namespace SolneDor.ConfigurationUI
{
  /// <summary>
  /// Converter implementation to convert frame rate values to slider TickFrequency.
  /// </summary>
  public class FrameRateToSliderConverter : IValueConverter
  {
    /// <summary>
    /// Converts the given value to the target
    /// </summary>
    /// <param name="value">The original culture value</param>
    /// <param name="targetType">The target culture type</param>
    /// <param name="parameter">Unused parameter</param>
    /// <param name="culture">Desired culture</param>
    /// <returns>Converted culture value</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
	    // The value is passed through unchanged in both directions. The try cannot fail here, so
	    // Binding.DoNothing is never returned.
	    object result;
	    try
	    {
	      result = value; 
	    }
	    catch
	    {
	      result = Binding.DoNothing;
	    }

		  return result;
    }

    /// <summary>
    /// Converts the given value back to the original
    /// </summary>
    /// <param name="value">The target culture value</param>
    /// <param name="targetType">The source culture type</param>
    /// <param name="parameter">Unused parameter</param>
    /// <param name="culture">Desired culture</param>
    /// <returns>Converted culture value</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
	    object result;
	    try
	    {
	      result = value;
	    }
	    catch
	    {
	      result = Binding.DoNothing;
	    }

		  return result;
    }
  }
}
