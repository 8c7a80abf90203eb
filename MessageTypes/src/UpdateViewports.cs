using System;
using System.Collections.Generic;

namespace MessageTypes
{
    /// <summary>
    /// Updates the viewport registration for a specific client with the list
    /// of views that correspond to a ViewportInfo object.
    /// </summary>
    [Serializable]
    public class UpdateViewports
    {
        public string ClientID { get; set; }
        /// <summary>
        /// Typed as IEnumerable, so a lazy sequence is re-enumerated on each pass.
        /// </summary>
        public IEnumerable<ViewportInfo> Viewports { get; set; }
    }
}
