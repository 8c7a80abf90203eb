using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Grid;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.Controls.Converters
{
    /// <summary>
    /// The converters that ValueConverters shares and the device-management columns name: one small class each.
    /// </summary>
    public class InvertVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Visibility visibility && visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => Convert(value, targetType, parameter, culture);
    }

    /// <summary>True is Visible, anything else Collapsed.</summary>
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b && b ? Visibility.Visible : Visibility.Collapsed;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Visibility visibility && visibility == Visibility.Visible;
    }

    /// <summary>True is Collapsed, anything else Visible.</summary>
    public class InvertBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b && b ? Visibility.Collapsed : Visibility.Visible;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is Visibility visibility && visibility == Visibility.Visible);
    }

    /// <summary>True is Visible, anything else Hidden (the element keeps its space).</summary>
    public class BooleanToVisibilityUsingHiddenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b && b ? Visibility.Visible : Visibility.Hidden;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Visibility visibility && visibility == Visibility.Visible;
    }

    /// <summary>True lets the grid select several rows, false none.</summary>
    public class BooleanToDevExpressSelectionModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b && b ? MultiSelectMode.Row : MultiSelectMode.None;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is MultiSelectMode mode && mode == MultiSelectMode.Row;
    }

    /// <summary>True gives the height in the parameter (automatic without one), false gives 0.</summary>
    public class BoolToHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool b && b))
                return 0d;
            return double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", parameter), NumberStyles.Float, CultureInfo.InvariantCulture, out double height) ? height : double.NaN;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>The command at the index given in the parameter, null past the end.</summary>
    public class CommandCollectionIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var commands = (IList<ICommand>)value;
            int index = int.Parse((string)parameter);
            return index < commands.Count ? commands[index] : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>True when any value is true.</summary>
    public class MultiBooleanDisjunctionToBooleanConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            => values != null && values.Any(v => v is bool b && b);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            => Enumerable.Repeat(DependencyProperty.UnsetValue, targetTypes.Length).ToArray();
    }

    /// <summary>True when every value is true.</summary>
    public class MultiBooleanToBooleanConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            => values != null && values.All(v => v is bool b && b);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            => Enumerable.Repeat(DependencyProperty.UnsetValue, targetTypes.Length).ToArray();
    }

    /// <summary>Visible when every value is true, else Collapsed.</summary>
    public class MultiBooleanConjunctionToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            => values != null && values.All(v => v is bool b && b) ? Visibility.Visible : Visibility.Collapsed;

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            => Enumerable.Repeat(DependencyProperty.UnsetValue, targetTypes.Length).ToArray();
    }

    /// <summary>True when the enum value is the member named in the parameter; true converts back to that member.</summary>
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Enum && parameter != null && Enum.IsDefined(value.GetType(), parameter.ToString())
               && value.Equals(Enum.Parse(value.GetType(), parameter.ToString()));

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b && b && parameter != null ? Enum.Parse(targetType, parameter.ToString()) : Binding.DoNothing;
    }

    /// <summary>Visible when the enum value is the member named in the parameter, else Collapsed.</summary>
    public class EnumToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => (bool)new EnumToBooleanConverter().Convert(value, typeof(bool), parameter, culture) ? Visibility.Visible : Visibility.Collapsed;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>An enum member's [Description], else its name.</summary>
    public class EnumToFriendlyNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Enum e ? e.ToDescription() : value?.ToString() ?? string.Empty;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>A colour as a solid brush.</summary>
    public class ColorToSolidBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Color color ? new SolidColorBrush(color) : new SolidColorBrush();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is SolidColorBrush brush ? brush.Color : default(Color);
    }

    /// <summary>Null is Collapsed, anything else Visible.</summary>
    public class NullVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value == null ? Visibility.Collapsed : Visibility.Visible;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>A set date is Visible; null or DateTime.MinValue is Collapsed.</summary>
    public class DateTimeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is DateTime dateTime && dateTime != DateTime.MinValue ? Visibility.Visible : Visibility.Collapsed;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>Visible when any of the dates is set.</summary>
    public class CombinedDateTimeToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            => values != null && values.Any(v => v is DateTime dateTime && dateTime != DateTime.MinValue) ? Visibility.Visible : Visibility.Collapsed;

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            => Enumerable.Repeat(DependencyProperty.UnsetValue, targetTypes.Length).ToArray();
    }

    /// <summary>
    /// The colour of a recording status code, matching RecordingStatusToTextConverter: 0 (OK) green,
    /// -33518 (recording limited) orange, every other code red.
    /// </summary>
    public class RecordingStatusToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is int recordingStatus))
                return Brushes.Red;
            return recordingStatus == 0 ? Brushes.Green : recordingStatus == -33518 ? Brushes.Orange : Brushes.Red;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>A shown field of view is opaque, a hidden one transparent.</summary>
    public class FieldOfViewToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b && b ? 1d : 0d;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is double opacity && opacity > 0;
    }

    /// <summary>A width in pixels as a grid column width; 0 or less sizes the column automatically.</summary>
    public class IntToColumnWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is int width && width > 0 ? new GridLength(width) : GridLength.Auto;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is GridLength length && length.IsAbsolute ? (int)length.Value : 0;
    }

    /// <summary>True when an export item's tag is the one in the parameter.</summary>
    public class ExportTagToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value != null && parameter != null && string.Equals(value.ToString(), parameter.ToString(), StringComparison.OrdinalIgnoreCase);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>Visible when an export item's tag is the one in the parameter, else Collapsed.</summary>
    public class ExportTagToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => (bool)new ExportTagToBooleanConverter().Convert(value, targetType, parameter, culture) ? Visibility.Visible : Visibility.Collapsed;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>A count of -1 (not known) as the "unknown" text; other values as they are.</summary>
    public class Minus1ToUnknownConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value != null && System.Convert.ToInt64(value, CultureInfo.InvariantCulture) == -1 ? Resource1.Unknown : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>A date in the current culture's general format; DateTime.MinValue (no image) as the "unknown" text.</summary>
    public class DateTimeDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is DateTime dateTime ? (dateTime == DateTime.MinValue ? Resource1.Unknown : dateTime.ToString("G", culture)) : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>A whole percentage as text with a percent sign.</summary>
    public class LongToPercentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value == null ? string.Empty : string.Format(culture, "{0} %", value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
