using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// This tool is able to import configurations from files that are written by other manufacturers.
    /// The idea is that all manufacturers use one equal configuration.
    /// 
    /// A configuration should be the following:
    /// configuration
    ///  - configurationType: [Milestone, SolneDor]
    ///  - VideoServers: []
    ///     - VideoServer*
    ///         - name: string
    ///         - mac: string
    ///         - ip: string
    ///         - userName: string
    ///         - password: string
    ///         - manufacturer: string
    ///         - type: string
    ///         - videosources: []
    ///             - VideoSource*
    ///                 - name: string
    /// 
    /// currently this configuration has been built to import configurations from
    ///     Milestone hardware inventory (saved at C:\Users\Public\Milestone\XProtect Smart Wall\hardware_inventory.csv)
    ///     and (saved at C:\Users\Public\Milestone\XProtect Smart Wall\hardware_inventory.xml)
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Stays Unknown until an importer sets it, and IsComplete rejects the configuration while
        /// it does.
        /// </summary>
        public ConfigurationType Type;

        public List<VideoServer> VideoServers { get; private set; }

        /// <summary>
        /// Constructor of the Configuration.
        /// </summary>
        public Configuration()
        {
            Type = ConfigurationType.Unknown;
            // Created empty here and never replaced, so callers may add to it without a null
            // check.
            VideoServers = new List<VideoServer>();
        }

        /// <summary>
        /// To string.
        /// </summary>
        public override string ToString()
        {
            return "Configuration: Type=\"" + Type + "\", VideoServers=\"" + VideoServers.Count + "\"";
        }

        /// <summary>
        /// Checks if properties are set to fully import from a file
        /// </summary>
        public bool IsComplete()
        {
            // A configuration counts only if its type is known and at least one server survived
            // the per-server completeness check.
            return Type != ConfigurationType.Unknown && VideoServers.Count > 0;
        }
    }
}
