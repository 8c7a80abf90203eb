/*
 * Abstract base for report grid rows, exposing time, second column, description and tooltip. The
 * event constructor copies the event's installation, time, source ID and type, and sets both text
 * columns to empty for subclasses to fill. The three-argument constructor builds a row from fixed
 * values without an event. Every constructor chains to the parameterless one, so Children is never
 * null.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Events;

namespace SolneDor.Controls.ViewModels.ReportMode
{
    public abstract class QueryResultItemViewModel : IEventViewModel
    {
        /// <summary>
        /// Assigned only by the event constructor; it stays null for rows built from time and
        /// texts.
        /// </summary>
        protected HeavyweightEvent HeavyEvent;

        public Guid InstallationID { get; protected set; }

        public DateTime Time { get; protected set; }

        /// <summary>
        /// String representation of the formatted time displayed in the DataGrid.
        /// </summary>
        public string TimeAsString => Time.ToString("G");

        public string SecondColumn { get; protected set; }

        public string Description { get; protected set; }

        public string Tooltip { get; protected set; }

        public List<IEventViewModel> Children { get; }

        public string Text { get; }

        public string ErrorCode { get; }

        public QueryResultItemViewModel(HeavyweightEvent evt) : this()
        {
            HeavyEvent = evt;

            InstallationID = evt.InstallationID;
            Time = evt.Time;
            
            SecondColumn = string.Empty;
            Description = string.Empty;
            SourceID = evt.SourceID;
            EventType = evt.Type;
        }

        public SolneDor.Base.EventType EventType { get; set; }
        public long SourceID { get; set; }

        public QueryResultItemViewModel(DateTime time, string secondColumn, string description) : this()
        {
            Time = time;
            SecondColumn = secondColumn;
            Description = description;
        }

        public QueryResultItemViewModel()
        {
            Children = new List<IEventViewModel>();
        }

        /// <summary>
        /// Returns the localized name of the entity in this row's installation, or the ID's digits
        /// when InstallationID is empty or no entity is found; an unknown ID 7 gives "7".
        /// </summary>
        protected string EntityIDtoString(long entityID)
        {
            // An empty installation ID, as left by the non-event constructors, skips the lookup
            // entirely.
            if (!InstallationID.Equals(Guid.Empty))
            {
                InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(InstallationID);

                LightweightEntity entity = installation.EntityAgent.GetLightweightEntity(entityID);

                if (entity != null)
                {
                    return entity.LocalizedName;
                }
            }
            return entityID.ToString();
        }
    }
}
