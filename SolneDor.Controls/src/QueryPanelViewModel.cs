using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.ReportMode;

namespace SolneDor.Controls
{
    /// <summary>
    /// One category of report mode: the items it lists for the installation (users, alarms, cameras ...), which
    /// of them are checked, the event types it asks for, and the rows its last query found.
    /// </summary>
    public abstract class QueryPanelViewModel : DependencyObject
    {
        private Guid _installationID;

        /// <summary>
        /// Report mode disposes its panels when it closes; a panel that holds nothing has nothing to free.
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// The most events a query returns, as the client configuration sets it.
        /// </summary>
        public static int MaxEventCount => ConfigurationManager.Conf.MaxEventsInReport;

        /// <summary>
        /// Setting another installation lists its items.
        /// </summary>
        public Guid InstallationID
        {
            get => _installationID;
            set
            {
                _installationID = value;
                if (InstallationManager.GetInstance().GetInstallation(value) != null)
                {
                    UpdatePanelItems();
                }
            }
        }

        public ObservableCollection<QueryPanelItemViewModel> PanelItemsBinding { get; } = new ObservableCollection<QueryPanelItemViewModel>();

        public ObservableCollection<QueryResultItemViewModel> ResultItemsBinding { get; } = new ObservableCollection<QueryResultItemViewModel>();

        public abstract Error Query(long minTime, long maxTime);

        public abstract string GetCategoryName();

        public virtual EventType[] GetEventTypes()
        {
            return null;
        }

        public virtual void SetEventTypes(EventType[] eventTypes)
        {
        }

        public List<long> GetCheckedItemIDs()
        {
            return PanelItemsBinding.Where(item => item.IsChecked).Select(item => item.ID).ToList();
        }

        public void SetCheckedItemIDs(List<long> ids)
        {
            foreach (var item in PanelItemsBinding)
            {
                item.IsChecked = ids != null && ids.Contains(item.ID);
            }
        }

        protected abstract void UpdateResultItemsBinding(List<HeavyweightEvent> events);

        protected abstract long[] GetSourceIDs();

        protected abstract long[] GetCauseIDs();

        protected abstract void UpdatePanelItems();

        /// <summary>
        /// The entities of the panel's installation among the given ones.
        /// </summary>
        protected List<LightweightEntity> FilterEntities(IEnumerable<LightweightEntity> entities)
        {
            return entities.Where(entity => entity != null && entity.InstallationID == InstallationID).ToList();
        }
    }
}
