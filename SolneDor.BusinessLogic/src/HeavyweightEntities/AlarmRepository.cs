using System.Windows;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.HeavyweightEvents;
using System.ServiceModel.Channels;
using System.Runtime.CompilerServices;

#pragma warning disable 1591

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// An alarm sequence is exported either as one video or as separate images.
    /// </summary>
    public enum AlarmSequenceExportFormat
    {
        Video,
        SingleImageSequence,
        // Other names that the AV export module uses.
        ASEF_Video = Video,
        ASEF_Images = SingleImageSequence,
        AlarmSequenceExportFormatJpgSequence = SingleImageSequence
    }

    /// <summary>
    /// The values are explicit and 4 is skipped, so stored or transmitted numbers must stay
    /// unchanged.
    /// </summary>
    public enum AlarmStatus
    {
        Active = 1,
        New = 2,
        Deferred = 3,
        Processed = 5,
        Confirmed = 6,
        Rejected = 7,
        Stopped = 8,
        /// <summary>An alarm that its ALARM_FINISHED event ended: a processed alarm.</summary>
        FINISHED = Processed,
    }

}
