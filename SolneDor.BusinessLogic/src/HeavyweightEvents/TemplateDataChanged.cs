using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// This class implements the event used to tell the client a template has been changed in another cleint
    /// </summary>
    public class TemplateDataChanged : ClientEventArgs
    {
        public TemplateDataChanged() 
        { 
            Type = EventType.TemplateDataChanged;
        }

        public TemplateDataChanged(long eventID, long sourceID, long causeID, DateTime time)
            : base(eventID, EventType.TemplateDataChanged, sourceID, causeID, time)
        {
        }

        /// <summary>
        /// Raised by the core manager with no cause (-1), time-stamped with local time now.
        /// </summary>
        public TemplateDataChanged(long id)
            : base(id, EventType.TemplateDataChanged, (long)SolneDorCoreSources.CoreManager, -1, DateTime.Now)
        {
        }

        #region ClientEventArgs Members

        /// <summary>
        /// No extra detail is added to the base ToString text.
        /// </summary>
        protected override string GetAppendTextForToString()
        {
            return string.Empty;
        }
        #endregion

    }
}
