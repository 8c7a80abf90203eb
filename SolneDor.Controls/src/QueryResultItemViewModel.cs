/*
 * Holds one row of a query result list, with a time, a second column, a description and a tooltip,
 * filled either from a HeavyweightEvent or from values passed in. Subclasses set the protected
 * properties and can turn entity IDs into display names through the installation's entity
 * repository.
 */
using System;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls
{
    public abstract class QueryResultItemViewModel
    {
        protected HeavyweightEvent HeavyEvent;

        public Guid InstallationID { get; protected set; }
        public DateTime Time { get; protected set; }
        /// <summary>
        /// "G" gives the short date plus long time in the current culture.
        /// </summary>
        public String TimeAsString { get { return Time.ToString("G"); } }
        public String SecondColumn { get; protected set; }
        public String Description { get; protected set; }
        public String Tooltip { get; protected set; }

        public QueryResultItemViewModel(HeavyweightEvent evt)
        {
            HeavyEvent = evt;
            InstallationID = evt.InstallationID;
            Time = evt.Time;
            SecondColumn = String.Empty;
            Description = String.Empty;
        }

        /// <summary>
        /// InstallationID stays Guid.Empty here, so EntityIDtoString returns plain numbers.
        /// </summary>
        public QueryResultItemViewModel(DateTime time, String secondColumn, String description)
        {
            this.Time = time;
            this.SecondColumn = secondColumn;
            this.Description = description;
        }

        public QueryResultItemViewModel()
        {
        }

        /// <summary>
        /// Without an installation, or when the entity is not found, the ID itself is returned, so
        /// 42 becomes "42".
        /// </summary>
        protected String EntityIDtoString(long entityID)
        {
            if (!this.InstallationID.Equals(Guid.Empty))
            {
                BusinessLogic.IEntityRepository agent = BusinessLogic.InstallationManager.GetInstance().GetInstallation(this.InstallationID).EntityAgent;
                LightweightEntity entity = agent.GetLightweightEntity(entityID);
                if (entity != null)
                {
                    return entity.LocalizedName;
                }
            }
            return entityID.ToString();
        }
    }
}
