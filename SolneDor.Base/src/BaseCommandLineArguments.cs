/*
 * Parses command-line arguments into a subclass T that is created with new() and fills itself in
 * ParseArguments. Create runs the reverse through the subclass's Create(StringBuilder). Each value
 * helper picks the first argument that starts with the parameter name, ignoring case, and parses
 * the remainder. Missing or unparsable values turn into -1, false, null or a supplied default.
 */
using System;
using System.Linq;
using System.Text;

namespace SolneDor.Base
{
    public abstract class BaseCommandLineArguments<T>
        where T : BaseCommandLineArguments<T>, new()
    {
        public static T Parse()
        {
            // The first element of GetCommandLineArgs is the program path, so subclasses receive
            // it together with the real arguments.
            return Parse(Environment.GetCommandLineArgs());
        }

        public static T Parse(string[] argv)
        {
            var result = new T();

            // For null or empty input, ParseArguments is skipped, so the object keeps only the
            // values set by T's constructor and initializers.
            if (argv == null || argv.Length == 0)
            {
                return result;
            }

            result.ParseArguments(argv);
            return result;
        }
        protected abstract void ParseArguments(string[] arguments);

        public string Create()
        {
            StringBuilder builder = new StringBuilder();
            this.Create(builder);
            return builder.ToString();
        }

        /// <summary>
        /// For example, (builder, true, "-port=", 8080) appends "-port=8080 " with a trailing
        /// space. A null value appends just the name, and isAppend false appends nothing.
        /// </summary>
        protected static void AppendToCreate(StringBuilder builder, bool isAppend, string parameterName, object value = null)
        {
            if (isAppend)
            {
                string valueAsString = value?.ToString();
                builder.Append(parameterName + valueAsString + " ");
            }
        }

        protected abstract void Create(StringBuilder builder);

        /// <summary>
        /// Matching is by prefix and the first match wins. For example, "-id=" against "-ID=7"
        /// gives "7", but a name "-p" would also match "-port=5". Overlapping parameter names
        /// therefore depend on the order of the arguments.
        /// </summary>
        protected static string ParseString(string[] arguments, string parameterName)
        {
            return arguments
                    .FirstOrDefault(argument => argument.StartsWith(parameterName, StringComparison.OrdinalIgnoreCase))?
                    .Substring(parameterName.Length);
        }

        protected static string ParseStringProtected(string[] arguments, string parameterName, string defaultValue = null)
        {
            var value = arguments
                        .FirstOrDefault(argument => argument.StartsWith(parameterName, StringComparison.OrdinalIgnoreCase));

            // Only a found value is unprotected; the default is returned as given.
            return value != null ? StringUtils.StringToStringUnprotected(value.Substring(parameterName.Length)) : defaultValue;
        }

        protected static int ParseInt(string[] arguments, string parameterName)
        {
            var tempResult = arguments
                     .FirstOrDefault(argument => argument.StartsWith(parameterName, StringComparison.OrdinalIgnoreCase))?
                     .Substring(parameterName.Length);

            // Returns -1 both when the value is missing and when it is not a number, so an
            // explicit -1 cannot be told apart. TryParseInt reports the difference.
            return tempResult != null && int.TryParse(tempResult, out var result) ? result : -1;
        }

        protected static bool TryParseInt(string[] arguments, string parameterName, out int value)
        {
            string tempResult = arguments
                                .FirstOrDefault(argument => argument.StartsWith(parameterName, StringComparison.OrdinalIgnoreCase))?
                                .Substring(parameterName.Length);

            if (tempResult == null || !int.TryParse(tempResult, out value))
            {
                value = -1;
                return false;
            }

            return true;
        }

        protected static long ParseLong(string[] arguments, string parameterName)
        {
            var tempResult = arguments
                     .FirstOrDefault(argument => argument.StartsWith(parameterName, StringComparison.OrdinalIgnoreCase))?
                     .Substring(parameterName.Length);

            return tempResult != null && long.TryParse(tempResult, out var result) ? result : -1;
        }

        protected static bool ParseBool(string[] arguments, string parameterName, bool defaultValue = false)
        {
            var tempResult = arguments
                     .FirstOrDefault(argument => argument.StartsWith(parameterName, StringComparison.OrdinalIgnoreCase))?
                     .Substring(parameterName.Length);

            // bool.TryParse takes "true" or "false" in any case; anything else, such as "1",
            // yields defaultValue.
            return tempResult != null && bool.TryParse(tempResult, out bool result) ? result : defaultValue;
        }

        protected static bool TryParseBool(string[] arguments, string parameterName, out bool value)
        {
            var tempResult = arguments
                        .FirstOrDefault(argument => argument.StartsWith(parameterName, StringComparison.OrdinalIgnoreCase))?
                        .Substring(parameterName.Length);

            if (tempResult == null || !Boolean.TryParse(tempResult, out value))
            {
                value = false;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike the value helpers, a flag must equal the whole argument, ignoring case; "-v" does
        /// not match "-verbose".
        /// </summary>
        protected static bool ParseFlag(string[] arguments, string parameterName)
        {
            return arguments.Any(argument => argument.Equals(parameterName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
