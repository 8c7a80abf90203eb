/*
 * Declares the plugin's settings as attributed properties, each with a display label, a value type
 * and a default written as text, and hands the required and optional parameter lists to the
 * generic base, which takes this class as its own type argument. Setters are private, so outside
 * code can only read them.
 */
using SolneDor.EventInterface;
using SolneDor.SEIFramework.Parameters;
using System.Collections.Generic;

namespace SolneDor.LenelOnGuard.Parameters
{
    public class OnGuardParameterManager : SeiPluginParameterManager<OnGuardParameterManager>
    {
        [SeiPluginParameter("Host or IP", SeiPluginParameterType.Text, "", true, false)]
        public string Host { get; private set; }

        [SeiPluginParameter("Port", SeiPluginParameterType.Number, "8080", false, false)]
        public int Port { get; private set; }

        [SeiPluginParameter("Log Level", SeiPluginParameterType.Text, "INFO", false, false)]
        public string LogLevel { get; private set; }

        [SeiPluginParameter("Username", SeiPluginParameterType.Text, "", true, false)]
        public string Username { get; private set; }

        /// <summary>
        /// Only this property sets the last attribute argument to true.
        /// </summary>
        [SeiPluginParameter("Password", SeiPluginParameterType.Text, "", true, true)]
        public string Password { get; private set; }

        [SeiPluginParameter("Directory", SeiPluginParameterType.Text, "id-1", false, false)]
        public string Directory { get; private set; }

        /// <summary>
        /// The label gives the unit as seconds, although the property name speaks of a session
        /// timeout.
        /// </summary>
        [SeiPluginParameter("Connection keep-alive interval (sec)", SeiPluginParameterType.Number, "30", false, false)]
        public int SessionTimeoutSecs { get; private set; }


        /// <summary>
        /// Unlike the properties above, it has no parameter attribute and any caller can reassign
        /// it.
        /// </summary>
        public string ApplicationId = "00000000-0000-0000-0000-000000000000";

        public OnGuardParameterManager(List<SeiParameter> requiredParameters, List<SeiParameter> optionalParameters)
            : base(requiredParameters, optionalParameters) { }

        /// <summary>
        /// Accepts any set of values without inspecting them.
        /// </summary>
        public override bool CheckParameters()
        {
            return true;
        }
    }
}
