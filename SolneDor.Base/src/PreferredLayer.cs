using System;

namespace SolneDor.Base
{
    /// <summary>
    /// Contains a layer and its associated server
    /// </summary>
    [System.Serializable]
    public class PreferredLayer
    {
        /// <summary>
        /// -1 and Guid.Empty serve as the unset defaults for the layer and its server.
        /// </summary>
        public long EntityID = -1;
        public Guid InstallationID = Guid.Empty;
    }
}
