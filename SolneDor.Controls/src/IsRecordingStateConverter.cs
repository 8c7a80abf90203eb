/*
 * Tells a binding whether a RecordingState falls in the category named by the converter parameter.
 * "Alarm" accepts Alarm and PreAlarm, while "None" and "Normal" each accept only their own state.
 * String matching is exact and case-sensitive. The static property returns a new instance on each
 * read.
 */
using SolneDor.Base;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SolneDor.Controls
{
    public class IsRecordingStateConverter : IValueConverter
    {
        public static IsRecordingStateConverter IsRecordingStateConverterProperty
        {
            get
            {
                return new IsRecordingStateConverter();
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null parameter returns before value is cast, so value is not inspected in that
            // case.
            if (parameter == null)
                return false;

            // Besides RecordingState.Alarm, RecordingState.PreAlarm also counts as Alarm.
            if (((string)parameter).Equals("Alarm") && (((RecordingState)value) == RecordingState.Alarm || ((RecordingState)value) == RecordingState.PreAlarm))
                return true;

            // "None" is matched only by RecordingState.None.
            if (((string)parameter).Equals("None") && ((RecordingState)value) == RecordingState.None)
                return true;

            // For example, parameter "Normal" with value PreAlarm fails every test and falls
            // through to false, as does any unrecognised parameter text.
            if (((string)parameter).Equals("Normal") && (((RecordingState)value) == RecordingState.Normal))
                return true;

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Not needed
            return null;
        }
    }
}
