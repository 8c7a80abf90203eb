/*
 * Passes the plugin configuration object straight to the framework's configuration manager and
 * adds no behaviour of its own.
 */
using SolneDor.SEIFramework.Configuration;
using SolneDor.SEIPluginConfiguration;

namespace SolneDor.LenelOnGuard.SEIPlugin
{
    public class OnGuardConfigurationManager : SeiConfigurationManager
    {
        public OnGuardConfigurationManager(SEIPluginConfig config) : base(config) { }
    }
}
