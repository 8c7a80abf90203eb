namespace SolneDor.Controls
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>Converter to control if a split should be possible.</summary>
    public class SplitMaximumSizeIsEnabledConverter : IMultiValueConverter
    {
        // convert function to decide if a split is enabled.
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects at least two values and a bool first; a non-bool or unset value makes the
            // unboxing cast throw.
            bool isVisible = (bool)values[0];
            string maximumSize = values[1] != null ? values[1].ToString() : string.Empty;
            // The comparison is case-sensitive and exact, so only "U" enables a split.
            return isVisible && maximumSize.Equals("U");
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack should never be called");
        }
    }
}
