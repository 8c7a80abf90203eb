/*
 * Presents alarms and system events as one list of merged wrapper rows, rebuilt from the alarm
 * list and system event list passed in. Any collection change in either source clears the merged
 * list. It then re-adds every alarm followed by every system event, so rows always come in that
 * order and the wrappers are recreated on each change. Column layout and visibility come from the
 * configuration at construction and are written back through UpdateConfiguration.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Base.Configuration;

namespace SolneDor.Controls.ViewModels
{
	public class MergedAlarmSystemEventListViewModel : AbstractListViewModel<MergedAlarmSystemViewModel>
	{
		public ObservableCollection<MergedAlarmSystemViewModel> Elements { get; }

		/// <summary>
		/// The <see cref="DependencyProperty"/> for <see cref="IsVisible"/>.
		/// </summary>
		public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register("IsVisible", typeof(bool), typeof(MergedAlarmSystemEventListViewModel), new UIPropertyMetadata(false));

		private readonly SystemEventListViewModel _systemEventsList;
		private readonly AlarmListViewModel _alarmsList;

		public MergedAlarmSystemEventListViewModel(SystemEventListViewModel systemEventsList, AlarmListViewModel alarmsList)
		{
			Elements = new ObservableCollection<MergedAlarmSystemViewModel>();
			ColumnInfos = new ColumnInfosViewModel(true)
			{
				ColumnInfo01 = { Header = TextResources.Resource1.AlarmPriority },
				ColumnInfo02 = { Header = TextResources.Resource1.AlarmName },
				ColumnInfo03 = { Header = TextResources.Resource1.AlarmState },
				ColumnInfo04 = { Header = TextResources.Resource1.AlarmDescription },
				ColumnInfo05 = { Header = TextResources.Resource1.AlarmColor },
				ColumnInfo06 = { Header = TextResources.Resource1.AlarmTime },
				ColumnInfo07 = { Header = TextResources.Resource1.SystemEventsErrorCode },
				ColumnInfo08 = { Header = TextResources.Resource1.SystemEventsMessage },
				ColumnInfo09 = { Header = TextResources.Resource1.SystemEventsSource }
			};
			// Init must follow the ColumnInfos assignment, since it reads ColumnInfos and sets
			// IsVisible from ShowMergedAlarmAndSystemList.
			Init(ConfigurationManager.Conf);


			_systemEventsList = systemEventsList;
			_alarmsList = alarmsList;

			// The merged list stays empty until either source raises CollectionChanged, even if
			// both sources already hold rows.
			_alarmsList.Elements.CollectionChanged += ElementsCollectionChanged;
			_systemEventsList.Elements.CollectionChanged += ElementsCollectionChanged;

			ConfirmRemoveAllAlarmsSystemEventsCommand = new RelayCommand(param => ConfirmRemoveAllAlarmsSystemEventsHandler());
		}

		/// <summary>
		/// Confirms every alarm through the alarm list first, then removes every system event
		/// through the system event list.
		/// </summary>
		private void ConfirmRemoveAllAlarmsSystemEventsHandler()
		{
			if (_alarmsList != null)
			{
				_alarmsList.ConfirmAllAlarmsCommandHandler();
			}

			if (_systemEventsList != null)
			{
				_systemEventsList.RemoveAllCommandHandler();
			}
		}

		private void ElementsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			Elements.Clear();
			foreach (var alarm in _alarmsList.Elements)
			{
				var vm = new MergedAlarmSystemViewModel(alarm);
				Elements.Add(vm);
			}
			foreach (var systemEvent in _systemEventsList.Elements)
			{
				var vm = new MergedAlarmSystemViewModel(systemEvent);
				Elements.Add(vm);
			}
		}

		public ICommand ConfirmRemoveAllAlarmsSystemEventsCommand { get; protected set; }

		public ColumnInfosViewModel ColumnInfos { get; set; }

		public bool IsVisible
		{
			get => (bool)GetValue(IsVisibleProperty);
			set => SetValue(IsVisibleProperty, value);
		}

		public void Init(Configuration conf)
		{
			// Sets up nine columns; the width array gives 50 to the sixth column, the time column,
			// and 200 to each of the rest.
			ColumnInfos.InitColumnWidth(9, conf.MergedAlarmSystemListColumnWidths, new[] { 200, 200, 200, 200, 200, 50, 200, 200, 200 });
			ColumnInfos.InitOrders(9, conf.MergedAlarmSystemListColumnOrder);
			IsVisible = conf.ShowMergedAlarmAndSystemList;
		}

		public void OnColumnOrderChanged(string[] headerList)
		{
			ColumnInfos.OnColumnOrderChanged(headerList);
		}

		/// <summary>
		/// Stores the widths and order under the merged-list keys, separate from those that
		/// AlarmListViewModel uses.
		/// </summary>
		public void UpdateConfiguration(Configuration conf)
		{
			conf.MergedAlarmSystemListColumnWidths = ColumnInfos.GetWidths();
			conf.MergedAlarmSystemListColumnOrder = ColumnInfos.GetColumnOrders();
		}
	}
}
