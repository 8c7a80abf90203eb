/*
 * Maps an integer recording status code to a localized caption and maps captions back to codes.
 * Any code other than the two recognized ones shows the error caption.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SolneDor.TextResources;

namespace SolneDor.Controls.Converters
{
    [ValueConversion(typeof(int), typeof(string))]
    public class RecordingStatusToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return Resource1.Common_Caption_Error;
            // Non-int input, such as a boxed long or a string, gets the error caption just as null
            // does.
            if (value is int recordingStatus == false)
                return Resource1.Common_Caption_Error;
            else
            {
                switch (recordingStatus)
                {
                    case 0: //ok
                        return Resource1.Common_OK;
                    case -33518:
                        return Resource1.DeviceManagementInformation_RecordingLimited;
                    default:
                        return Resource1.Common_Caption_Error;
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string recordingInfo) || string.IsNullOrWhiteSpace(recordingInfo))
                return -1;//none

            // The reverse mapping loses information: only the OK caption, compared
            // case-insensitively under the current culture, becomes 0. The limited and error
            // captions both return -1.
            return string.Equals(recordingInfo, Resource1.Common_OK, StringComparison.CurrentCultureIgnoreCase) ? 0 : -1;
        }
    }
}
