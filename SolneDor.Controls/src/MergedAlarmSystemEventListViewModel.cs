/*
 * Shows alarms and system events in one list. Whenever either source collection changes, both
 * source lists are copied into Elements, alarms first. Column headers, widths, order and
 * visibility come from configuration through Init, and UpdateConfiguration writes the current
 * widths and order back. A single command confirms all alarms and removes all system events
 * through the two source view models.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.Base;
using SolneDor.Controls.ViewModels;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class MergedAlarmSystemEventListViewModel : AbstractListViewModel<MergedAlarmSystemViewModel>
    {
        private SystemEventListViewModel _systemEventsList;
        private AlarmListViewModel _alarmsList;

        public ObservableCollection<MergedAlarmSystemViewModel> Elements { get; private set; }

        #region Relay Commands

        public ICommand ConfirmRemoveAllAlarmsSystemEventsCommand { get; protected set; }

        #endregion

        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register("IsVisible", typeof(bool), typeof(MergedAlarmSystemEventListViewModel),
            new UIPropertyMetadata(false));

        private static ILogger Log = LoggerFactory.GetLogger(typeof(MergedAlarmSystemEventListViewModel));

        public MergedAlarmSystemList ViewInstance { get; set; }

        public ColumnInfosViewModel ColumnInfos { get; set; }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public MergedAlarmSystemEventListViewModel(SystemEventListViewModel systemEventsList, AlarmListViewModel alarmsList)
        {
            this.Elements = new ObservableCollection<MergedAlarmSystemViewModel>();

            // Headers are set for nine columns, which matches the count of 9 passed to
            // InitColumnWidth and InitOrders in Init.
            this.ColumnInfos = new ColumnInfosViewModel(true);

            this.ColumnInfos.ColumnInfo01.Header = Resource1.AlarmPriority;
            this.ColumnInfos.ColumnInfo02.Header = Resource1.AlarmName;
            this.ColumnInfos.ColumnInfo03.Header = Resource1.AlarmState;
            this.ColumnInfos.ColumnInfo04.Header = Resource1.AlarmDescription;
            this.ColumnInfos.ColumnInfo05.Header = Resource1.AlarmColor;
            this.ColumnInfos.ColumnInfo06.Header = Resource1.AlarmTime;
            this.ColumnInfos.ColumnInfo07.Header = Resource1.SystemEventsErrorCode;
            this.ColumnInfos.ColumnInfo08.Header = Resource1.SystemEventsMessage;
            this.ColumnInfos.ColumnInfo09.Header = Resource1.SystemEventsSource;

            // Init runs before the source lists are stored and subscribed. Elements therefore
            // stays empty until the first change in either source, even if the sources already
            // hold items.
            this.Init(ConfigurationManager.Conf);

            this._systemEventsList = systemEventsList;
            this._alarmsList = alarmsList;

            // Both source collections feed the same handler, so any add, remove or reset in either
            // one triggers a full rebuild.
            this._alarmsList.Elements.CollectionChanged += ElementsCollectionChanged;
            this._systemEventsList.Elements.CollectionChanged += ElementsCollectionChanged;

            this.ConfirmRemoveAllAlarmsSystemEventsCommand = new RelayCommand(ignored => ConfirmRemoveAllAlarmsSystemEventsHandler());
        }

        private void ConfirmRemoveAllAlarmsSystemEventsHandler()
        {
            if (this._alarmsList != null)
            {
                this._alarmsList.ConfirmAllAlarmsCommandHandler();
            }
            if (this._systemEventsList != null)
            {
                this._systemEventsList.RemoveAllCommandHandler();
            }
        }

        /// <summary>
        /// Rebuilds the whole list instead of applying e. The list is cleared, and every alarm and
        /// then every system event is wrapped anew. With 3 alarms and 2 events, one added event
        /// yields 6 fresh entries in that order, and the earlier wrappers are dropped.
        /// </summary>
        private void ElementsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.Elements.Clear();
            foreach (AlarmViewModel a in this._alarmsList.Elements)
            {
                MergedAlarmSystemViewModel alarm = new MergedAlarmSystemViewModel(a);
                this.Elements.Add(alarm);
            }
            foreach (SystemEventViewModel i in this._systemEventsList.Elements)
            {
                MergedAlarmSystemViewModel systemEvent = new MergedAlarmSystemViewModel(i);
                this.Elements.Add(systemEvent);
            }
        }

        public void Init(SolneDor.Base.Configuration.Configuration conf)
        {
            // Nine default widths are passed alongside the configured ones. The sixth default is
            // 50 and all the others are 200.
            this.ColumnInfos.InitColumnWidth(9,
                conf.MergedAlarmSystemListColumnWidths,
                new int[] { 200, 200, 200, 200, 200, 50, 200, 200, 200 });
            this.ColumnInfos.InitOrders(9, conf.MergedAlarmSystemListColumnOrder);
            // Visibility follows ShowMergedAlarmAndSystemList. UpdateConfiguration does not write
            // it back.
            this.IsVisible = conf.ShowMergedAlarmAndSystemList;
        }

        public void OnColumnOrderChanged(string[] headerlist)
        {
            this.ColumnInfos.OnColumnOrderChanged(headerlist);
        }

        public void UpdateConfiguration(SolneDor.Base.Configuration.Configuration conf)
        {
            conf.MergedAlarmSystemListColumnWidths = this.ColumnInfos.GetWidths();
            conf.MergedAlarmSystemListColumnOrder = this.ColumnInfos.GetColumnOrders();
        }

        private void SortElements()
        {
            // Moves to the Dispatcher thread by re-invoking itself. With no Dispatcher, nothing is
            // sorted.
            if (this.Dispatcher != null && !this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(SortElements));
                return;
            }

            if (this.Dispatcher != null && this.Dispatcher.CheckAccess())
            {
                List<MergedAlarmSystemViewModel> changedList = this.Elements.ToList();

                // Negating CompareTo sorts in descending order. When e1.CompareTo(e2) returns 1,
                // the comparer returns -1 and e1 is placed first.
                changedList.Sort((e1, e2) => ((e1).CompareTo((object)e2)) * -1);

                // The sorted copy replaces the contents of the same collection instance, so
                // bindings to Elements keep pointing at it.
                this.Elements.ClearAndAddRange(changedList);
            }
        }
    }
}
