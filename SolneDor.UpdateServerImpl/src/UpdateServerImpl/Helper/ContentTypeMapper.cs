/*
 * Lets WCF web operations take comma-separated lists of long or int values in their URI or query
 * string. CustomHttpBehavior swaps in CustomQueryStringConverter, and the extension element lets
 * configuration attach that behavior to an endpoint. The converter parses these lists on the way
 * in and joins them on the way out; every other type goes to the standard converter.
 */
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Collections.Generic;

namespace SolneDor.UpdateServerImpl.Helper
{
    /// <inheritdoc />
    /// <summary>
    ///     Web HTTP behavior that uses the <see cref="CustomQueryStringConverter"/>
    /// </summary>
    public class CustomHttpBehavior : WebHttpBehavior
    {
        /// <summary>
        /// WebHttpBehavior calls this per operation, and each call gets a fresh converter; the
        /// converter keeps no state.
        /// </summary>
        protected override QueryStringConverter GetQueryStringConverter(OperationDescription operationDescription)
        {
            // return a custom query string converter instead
            return new CustomQueryStringConverter();
        }
    }

    /// <summary>
    /// Behavior extension element that creates the <see cref="CustomHttpBehavior"/>.
    /// </summary>
    public class CustomHttpBehaviorExtensionElement : BehaviorExtensionElement
    {

        public override System.Type BehaviorType
        {
            get { return typeof(CustomHttpBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new CustomHttpBehavior();
        }
    }

    /// <summary>
    /// This class allows to convert a string into list&lt;long&gt; or list&lt;int&gt;
    /// </summary>
    public class CustomQueryStringConverter : QueryStringConverter
    {
        /// <inheritdoc />
        public override bool CanConvert(System.Type type)
        {
            //for JayData
            if (type == typeof(List<long>))
                return true;

            //for Kendo
            if (type == typeof(List<int>))
                return true;

            // Every other type falls back to the standard converter. The two list checks above are
            // what let WCF accept those lists as URI parameters at all.
            return base.CanConvert(type);
        }
        /// <inheritdoc />
        public override object ConvertStringToValue(string parameter, System.Type parameterType)
        {
            //Always use commas in the REST call

            try
            {
                //for JayData
                if (parameterType == typeof(List<long>))
                {
                    var listOfIDs = new List<long>();

                    // Entries that do not parse are dropped rather than failing. For example,
                    // "1,x,3" yields [1, 3], and an empty string yields an empty list.
                    var stringIds = parameter.Split(',');

                    foreach (string stringId in stringIds)
                    {
                        if (long.TryParse(stringId, out var convertedId))
                        {
                            listOfIDs.Add(convertedId);
                        }
                    }

                    return listOfIDs;
                }

                //For Kendo
                if (parameterType == typeof(List<int>))
                {
                    var listOfIDs = new List<int>();

                    // The same rules as the long branch apply, so "7,,9" gives [7, 9].
                    var stringIds = parameter.Split(',');

                    foreach (var stringId in stringIds)
                    {
                        if (int.TryParse(stringId, out var convertedId))
                        {
                            listOfIDs.Add(convertedId);
                        }
                    }

                    return listOfIDs;
                }

                return base.ConvertStringToValue(parameter, parameterType);
            }

            catch
            {
                // Any exception, including a null parameter failing at Split or a base conversion
                // error, becomes a null argument instead of a fault.
                return null;
            }
        }
        /// <inheritdoc />
        public override string ConvertValueToString(object parameter, System.Type parameterType)
        {
            if (parameterType == typeof(List<long>))
            {
                var listOfScopes = (parameter as List<long>);

                // A null list becomes an empty string; otherwise [1, 2, 3] becomes "1,2,3", the
                // same format the parser reads back.
                return (parameter as List<long>) != null ? string.Join(",", listOfScopes) : "";
            }

            //Kendo
            if (parameterType == typeof(List<int>))
            {
                var listOfScopes = (parameter as List<int>);

                return (parameter as List<int>) != null ? string.Join(",", listOfScopes) : "";
            }

            return base.ConvertValueToString(parameter, parameterType);
        }

    }
}
