/*
 * Extends WCF query-string conversion so that comma-separated lists of long or int values can
 * appear as URL parameters, for example ids=1,2,3. Other types fall through to the base converter.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Dispatcher;

namespace SolneDor.GatewayService
{
    public class CustomQueryStringConverter : QueryStringConverter
    {
        public override bool CanConvert(Type type)
        {
            // These three types are reported as convertible in addition to whatever the base
            // converter accepts.
            if (type == typeof(List<long>))
            {
                return true;
            }
            if (type == typeof(List<int>))
            {
                return true;
            }
            if (type == typeof(LPRMasterDataInfo))
            {
                return true;
            }
            return base.CanConvert(type);
        }

        public override object ConvertStringToValue(string parameter, Type parameterType)
        {
            // Any exception raised during conversion, including one from the base converter, makes
            // the result null instead of propagating.
            try
            {
                if (parameterType == typeof(List<long>))
                {
                    List<long> objArray = new List<long>();
                    // Null, empty or whitespace input yields an empty list, not null.
                    if (string.IsNullOrWhiteSpace(parameter))
                        return objArray;

                    foreach (string p in parameter.Split(','))
                    {
                        long idnew;
                        // Entries that do not parse are dropped silently: "5,abc,7" gives [5, 7],
                        // and "1,,2" gives [1, 2].
                        if (long.TryParse(p, out idnew))
                        {
                            objArray.Add(idnew);
                        }
                    }
                    return objArray;
                }

                if (parameterType == typeof(List<int>))
                {
                    List<int> objArray = new List<int>();
                    if (string.IsNullOrWhiteSpace(parameter))
                        return objArray;

                    foreach (string p in parameter.Split(','))
                    {
                        // Values outside the int range also fail TryParse and are dropped, so
                        // "1,3000000000" gives [1].
                        int idnew;
                        if (int.TryParse(p, out idnew))
                        {
                            objArray.Add(idnew);
                        }
                    }
                    return objArray;
                }

                return base.ConvertStringToValue(parameter, parameterType);
            }
            catch
            {
                return null;
            }
        }

        public override string ConvertValueToString(object parameter, Type parameterType)
        {
            if (parameterType == typeof(List<long>))
            {
                string this_string = "";

                // A value that is not actually a List<long> gives an empty string; a list gives
                // the "1,2,3" form, the inverse of the parsing above.
                if (parameter is List<long> intArray)
                {
                    this_string = string.Join(",", intArray);
                }

                return this_string;
            }

            if (parameterType == typeof(List<int>))
            {
                string this_string = "";

                if (parameter is List<int> intArray)
                {
                    this_string = string.Join(",", intArray);
                }

                return this_string;
            }
            return base.ConvertValueToString(parameter, parameterType);
        }
    }
}
