/*
 * Converts an int status code into one of three localized captions: 0 becomes OK, -33518 becomes
 * the recording-limited text, and null, non-int or any other value becomes the error caption.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    // use this converter if you want to bind a recording status to a text
    [ValueConversion(typeof(int), typeof(String))]
    public class RecordingStatusToTextConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (value == null)
            {
                return Resource1.Common_Caption_Error;
            }

            if (!(value is int))
            {
                return Resource1.Common_Caption_Error;
            }

            int val = (int)value;
            if (val == 0)
            {
                return Resource1.Common_OK;
            }

            if (val == -33518)
            {
                return Resource1.DeviceManagementInformation_RecordingLimited;
            }

            return Resource1.Common_Caption_Error;
        }

        /// <summary>
        /// ConvertBack does not undo Convert fully: only the OK text, matched ignoring case under
        /// the current culture, returns 0; every other string, including the recording-limited
        /// text, returns -1, as do null or blank input.
        /// </summary>
        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            string val = value as string;
            if (String.IsNullOrWhiteSpace(val))
            {
                return -1;
            }

            if (val.Equals(Resource1.Common_OK, StringComparison.CurrentCultureIgnoreCase))
            {
                return 0;
            }

            return -1;
        }

        #endregion
    }
}
