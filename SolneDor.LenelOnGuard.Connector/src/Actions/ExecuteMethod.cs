/*
 * Describes a request to run a method: its name, the type it belongs to, and string-to-string maps
 * of property values and input parameters.
 */
using System.Collections.Generic;

namespace SolneDor.LenelOnGuard.Connector.Actions
{
    public class ExecuteMethod
    {
        public string method_name { get; set; }
        public string type_name { get; set; }
        public IDictionary<string, string> property_value_map { get; set; }
        public IDictionary<string, string> in_parameter_value_map { get; set; }
    }
}
