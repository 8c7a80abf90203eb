using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.Events
{
    /// <summary>
    /// View model for events (to be used in grid).
    /// </summary>
    public interface IEventViewModel
    {
        /// <summary>
        /// Events can come from several installations, so the ID tells apart sources that share the
        /// same SourceID.
        /// </summary>
        Guid InstallationID { get; }
        DateTime Time { get; }
        /// <summary>
        /// Child events let the grid show this event as a group row.
        /// </summary>
        List<IEventViewModel> Children { get; }

        /// <summary>
        /// Contains information about the event.
        /// </summary>
        EventType EventType { get; }

        long SourceID { get; }
        string SecondColumn { get; }
        string Description { get; }
        string Tooltip { get; }
        string Text { get; }
        /// <summary>
        /// Text form of an error code, usually empty when the event does not report an error.
        /// </summary>
        string ErrorCode { get; }
    }
}
