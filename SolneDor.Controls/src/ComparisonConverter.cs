/*
 * One-way value converter that compares a bound int or long with a number given in
 * ConverterParameter as an operator and a value separated by a space; for example, "> 5" returns
 * true for 7. Any other operator throws, and converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace SolneDor.Controls
{
    public class ComparisonConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any other value type, including null, makes the unboxing cast throw.
            var compare = value is long ? (long)value : (int)value;
            var tokens = ((string)parameter).Split(' ');

            var opStr = tokens[0];
            var paramStr = long.Parse(tokens[1]);

            switch (opStr)
            {
                case "<":
                    return compare < paramStr;
                case "<=":
                    return compare <= paramStr;
                case ">":
                    return compare > paramStr;
                case ">=":
                    return compare >= paramStr;
                case "=":
                    return compare == paramStr;
                case "==":
                    return compare == paramStr;
                case "!=":
                    return compare != paramStr;
                case "<>":
                    return compare != paramStr;

            }

            throw new NotImplementedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
