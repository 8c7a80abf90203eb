using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    ///<summary>
    /// Convertes the Int Value to DoubleValue
    ///</summary>
    public class IntToDoubleCollectionConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Convert function
        /// </summary>
        /// <param name="value">Value of the binded property</param>
        /// <param name="targetType">Target property type</param>
        /// <param name="parameter">Converter parameter</param>
        /// <param name="culture">Culture of the binding</param>
        /// <returns>The converted binding collection</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The direct cast throws if the bound value is anything but a List<int> or null.
            List<int> checkValue = (List<int>)value;
            // Null or empty yields null, so the target keeps no pattern and draws a solid line.
            if (checkValue == null || checkValue.Count == 0)
            {
                return null;
            }

            var returnValue = new DoubleCollection();

            foreach (var check in checkValue)
            {
                // Each int becomes one dash or gap length, e.g. [4, 2] gives dashes of 4 and gaps
                // of 2.
                returnValue.Add(check);
            }

            return returnValue;
        }

        /// <summary>
        /// Convert back function -> not used here
        /// </summary>
        /// <param name="value">Value of the binded property</param>
        /// <param name="targetType">Target property type</param>
        /// <param name="parameter">Converter parameter</param>
        /// <param name="culture">Culture of the binding</param>
        /// <returns>The converted normal object</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: edits from the target never reach the source list.
            return Binding.DoNothing;
        }
        #endregion
    }
}
