using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SolneDor.EventInterface;

using SolneDor.SEIFramework.Logging;
using System.Runtime.CompilerServices;

#pragma warning disable 1591

namespace SolneDor.SEIFramework.Parameters
{
    public abstract class SeiPluginParameterManager<T>
    {
        /// <summary>
        /// These lists are public, static and mutable, and they are shared by every instance of the
        /// same T. Anything added to them is seen by all instances.
        /// </summary>
        public static List<SeiParameter> AvailableOptionalParameters = new List<SeiParameter>();
        public static List<SeiParameter> AvailableRequiredParameters = new List<SeiParameter>();

        public bool AreParametersValid { get; private set; }

        /// <summary>
        /// Abstract method which has to be implemented by subclass to check the parameters
        /// </summary>
        /// <returns>true if the Parameters are valid, else false</returns>
        public abstract bool CheckParameters();

        /// <summary>
        /// Fill the AvailableOptionalParamesters and AvailableRequiredParameters lists from the 
        /// parameters annotated with the SeiPluginParameter class
        /// </summary>
        static SeiPluginParameterManager()
        {
            // The static constructor runs once per closed type T, so each plugin's parameter
            // manager gets its own pair of Available lists, filled from T's public properties.
            foreach (PropertyInfo property in typeof(T).GetProperties())
            {
                SeiPluginParameter paramAttribute = (SeiPluginParameter)System.Attribute.GetCustomAttribute(property, typeof(SeiPluginParameter));

                if (paramAttribute == null)
                {
                    Logger.Trace("Property '" + property.Name + "' is not annotated, skipping.");
                }
                else if (paramAttribute.IsRequired)
                {
                    // Only the name, default and password flag are published here. The parameter
                    // type is read again from the attribute when values are parsed.
                    AvailableRequiredParameters.Add(new SeiParameter(paramAttribute.Name, paramAttribute.DefaultValue, paramAttribute.IsPassword));
                }
                else
                {
                    AvailableOptionalParameters.Add(new SeiParameter(paramAttribute.Name, paramAttribute.DefaultValue, paramAttribute.IsPassword));
                }
            }
        }


        /// <summary>
        /// Constructor parsing the raw (SeiParameter) parameters and convert them into the proper
        /// objects. 
        /// </summary>
        /// <param name="requiredParameters"></param>
        /// <param name="optionalParameters"></param>
        public SeiPluginParameterManager(List<SeiParameter> requiredParameters, List<SeiParameter> optionalParameters)
        {
            // Properties are set on this instance through typeof(T), so T is expected to be the
            // concrete subclass itself. Otherwise SetValue throws a TargetException.
            foreach (PropertyInfo property in typeof(T).GetProperties())
            {
                SeiPluginParameter paramAttribute = (SeiPluginParameter)System.Attribute.GetCustomAttribute(property, typeof(SeiPluginParameter));

                if (paramAttribute != null)
                {
                    string value = GetParameterValue(requiredParameters, optionalParameters, paramAttribute);
                    // A missing required parameter, a bad bool or a bad int throws out of the
                    // constructor, so no instance is created and CheckParameters is never reached.
                    property.SetValue(this, ParseValue(value, paramAttribute.ParameterType));
                }
            }

            // CheckParameters is a virtual call made from the base constructor. It runs before the
            // subclass constructor body, so it may only use the properties set above.
            AreParametersValid = CheckParameters();
        }

        /// <summary>
        /// Parse value and convert it into the proper type derived by the SeiPluginParameterType enum.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private object ParseValue(string value, SeiPluginParameterType type)
        {
            switch (type)
            {
                case SeiPluginParameterType.BOOL:
                    return ParseBoolParameter(value);
                case SeiPluginParameterType.INT:
                    return ParseIntParameter(value);
                case SeiPluginParameterType.STRING:
                    return ParseStringParameter(value);
                case SeiPluginParameterType.STRING_LIST:
                    return ParseStringListParameter(value);
                case SeiPluginParameterType.INT_LIST_RANGE:
                    return ParseIntListWithRangeParameter(value);
                default:
                    throw new ArgumentException(string.Format("Unsupported plugin parameter type: {0}", type));
            }
        }

        /// <summary>
        /// Parse parameter to list of strings. The format of the plugin parameter is:
        /// Value_1,Value_2,Value_3
        /// </summary>
        /// <param name="value">The parameter</param>
        /// <returns>List of strings</returns>
        internal static List<string> ParseStringListParameter(string value)
        {
            // A HashSet drops duplicates, so "a,b,a" gives two entries, and ToList does not keep
            // the input order. A null value throws here because Split is called on it.
            HashSet<string> retVal = new HashSet<string>();

            foreach (var item in value.Split(','))
            {
                if (string.IsNullOrWhiteSpace(item) == false)
                {
                    retVal.Add(item.Trim());
                }
            }

            return retVal.ToList();
        }

        /// <summary>
        /// Parse parameter to string. The format of the plugin parameter is:
        /// Value
        /// </summary>
        /// <param name="value">The parameter</param>
        /// <returns>The string</returns>
        internal static string ParseStringParameter(string value)
        {
            // Null and whitespace-only values become "". Any other value keeps its surrounding
            // spaces.
            if (string.IsNullOrWhiteSpace(value))
                return "";

            return value;
        }

        /// <summary>
        /// Parses a bool parameter (T/F/True/False/1/0/On/Off)
        /// </summary>
        /// <param name="value">The parameter</param>
        /// <returns>true or false</returns>
        /// <exception cref="ArgumentException">Thrown if the parameter cannot be parsed</exception>
        internal static bool ParseBoolParameter(string value)
        {
            // A null value throws NullReferenceException here, not ArgumentException. Matching
            // uses the current culture, so "on", "On" and "ON" all parse.
            switch (value.ToUpper())
            {
                case "T":
                case "TRUE":
                case "1":
                case "ON":
                    return true;
                case "F":
                case "FALSE":
                case "0":
                case "OFF":
                    return false;
                default:
                    throw new ArgumentException("Not a boolean value: " + value);
            }
        }

        /// <summary>
        /// Parse parameter to list ob ints with range support. The format of the plugin parameter is:
        /// id_1,id_2,id_3
        /// id_1-id_3
        /// </summary>
        /// <param name="value">The parameter</param>
        /// <returns>List of Ids</returns>
        internal static List<int> ParseIntListWithRangeParameter(string value)
        {
            HashSet<int> retVal = new HashSet<int>();

            // Null or whitespace returns an empty list. Entries that are not numbers are skipped
            // silently, with no exception.
            if (string.IsNullOrWhiteSpace(value))
                return new List<int>();

            foreach (var item in value.Split(','))
            {
                if (string.IsNullOrWhiteSpace(item) == false)
                {
                    // Only the first and last parts count, so "1-3-9" means 1 to 9. A leading
                    // minus splits too: "-5" gives the parts "" and "5", is not parsed as a range,
                    // and is dropped.
                    var subvals = item.Trim().Split('-');

                    if (subvals.Length == 1)
                    {
                        int currId;
                        if (int.TryParse(subvals[0], out currId))
                        {
                            retVal.Add(currId);
                        }
                    }
                    else
                    {
                        int start;
                        int end;

                        if (int.TryParse(subvals[0], out start) && int.TryParse(subvals[subvals.Length - 1], out end))
                        {
                            // Reverse start and end if wrong order in list
                            if (start > end)
                            {
                                int tmp = start;
                                start = end;
                                end = tmp;
                            }
                            // "5-2" is swapped to 2..5, giving 2,3,4,5. If end is int.MaxValue,
                            // i++ overflows and the loop never ends.
                            for (int i = start; i <= end; i++)
                            {
                                retVal.Add(i);
                            }
                        }

                    }
                }
            }

            return retVal.ToList();
        }


        /// <summary>
        /// Parses an int parameter
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">Thrown if the parameter cannot be parsed</exception>
        internal static int ParseIntParameter(string value)
        {
            int retVal;
            // This uses current-culture integer parsing with no trimming of thousands separators,
            // so "1,000" fails.
            if (int.TryParse(value, out retVal))
            {
                return retVal;
            }

            throw new ArgumentException("Not an integer value: " + value + ".");
        }

        /// <summary>
        /// Gets the value of the parameter from a given SeiParameter list. The value will be
        /// initialized if available, else the default value from the SeiPluginParameter is taken.
        /// </summary>
        /// <param name="requiredParameters">List of required parameters</param>
        /// <param name="optionalParameters">List of optional parameters</param>
        /// <param name="paramAttribute">the plugin parameter object</param>
        /// <returns></returns>
        /// <exception cref="SeiException">Thrown if lists does not contain a required parameter</exception>
        internal static string GetParameterValue(List<SeiParameter> requiredParameters, List<SeiParameter> optionalParameters, SeiPluginParameter paramAttribute)
        {
            string value = null;
            if (paramAttribute.IsRequired)
            {
                Logger.Trace("Looking for required parameter '" + paramAttribute.Name + "'");
                // Name matching is ordinal and case-sensitive. Only the first match counts, so
                // duplicate names beyond it are ignored. A required parameter that is present but
                // empty is still accepted.
                SeiParameter requiredParameter = requiredParameters.Find(p => p.Name.Equals(paramAttribute.Name));

                if (requiredParameter == null)
                {
                    throw new SeiException("Missing required parameter: " + paramAttribute.Name);
                }

                Logger.Trace("Value for parameter '" + requiredParameter.Name + "' found.");
                value = requiredParameter.Value;
            }
            else
            {
                Logger.Trace("Looking for optional parameter '" + paramAttribute.Name + "'");
                SeiParameter optionalParameter = optionalParameters.Find(p => p.Name.Equals(paramAttribute.Name));

                if (optionalParameter != null)
                {
                    value = optionalParameter.Value;
                    Logger.Trace("Optional parameter '" + paramAttribute.Name + "' found.");
                }

                // A value that is present but blank is treated as absent and falls back to the
                // attribute's default, which is "" unless one is set.
                if (String.IsNullOrWhiteSpace(value))
                {
                    // Use default value if optional parameter value was not defined by user
                    value = paramAttribute.DefaultValue;
                    Logger.Trace("Optional parameter '" + paramAttribute.Name + "' has no value, fall back to default value: " + paramAttribute.DefaultValue);
                }
            }

            return value;
        }
    }
}
