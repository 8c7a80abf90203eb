/*
 * Shows alarm camera feeds in the alarm window's first surveillance grid layer, in one of two ways
 * chosen by configuration. In list mode, the main window's alarm list is laid out either one alarm
 * per row or packed position by position. Each new list is compared with OldAlarmList so rows that
 * no longer have an alarm are trimmed. In custom mode, list updates are ignored; instead the view
 * model subscribes to alarm manager events, places the marked cameras of each triggered alarm at a
 * rotating position, and removes grid objects on later events for the same event ID. Rows and
 * Columns from the constructor bound every position index.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class VMSAlarmWindowViewModel : VmsWindowViewModel
    {
        private Logger Log = LoggerFactory.GetLogger(typeof(VMSAlarmWindowViewModel));

        /// <summary>
        /// Next grid position for the custom-mode path; it wraps to 0 after Rows*Columns positions
        /// and is reset by ResetAlarmCameraIndex.
        /// </summary>
        private int CurrentAlarmCameraIndex = 0;
        /// <summary>
        /// Grid dimensions stay -1 until the constructor stores the values passed in; positions are
        /// numbered row*Columns+column.
        /// </summary>
        private int Rows = -1;
        private int Columns = -1;

        /// <summary>
        /// Defaults to Row. WPF invokes OnRowModeChanged only when the stored value actually
        /// changes, so assigning the same mode again does not refresh the grid.
        /// </summary>
        public static readonly DependencyProperty CurrentRowModeProperty =
            DependencyProperty.Register("CurrentRowMode", typeof(RowMode), typeof(VMSAlarmWindowViewModel),
                                        new UIPropertyMetadata(RowMode.Row,
                                                               new PropertyChangedCallback(OnRowModeChanged)));

        /// <summary>
        /// Has no change callback, so setting it alone neither subscribes nor unsubscribes alarm
        /// events; RegisterAlarmEvents and DeregisterAlarmEvents check it at call time.
        /// </summary>
        public static readonly DependencyProperty CustomModeActivatedProperty =
            DependencyProperty.Register("CustomModeActivated", typeof(bool), typeof(VMSAlarmWindowViewModel),
                                        new UIPropertyMetadata(false));

        public bool CustomModeActivated
        {
            get { return (bool)GetValue(CustomModeActivatedProperty); }
            set { SetValue(CustomModeActivatedProperty, value); }
        }

        /// <summary>
        /// Alarm list from the previous UpdateAlarmCameras call; its count tells row mode how many
        /// trailing rows to delete when the new list is shorter.
        /// </summary>
        private ObservableCollection<AlarmViewModel> OldAlarmList;

        /// <summary>
        /// Places and replaces camera grid objects at numbered positions; the setter is public, so
        /// another implementation can be assigned after construction.
        /// </summary>
        public IGridObjectHandling GridObjectHandling { get; set; }

        public VMSAlarmWindowViewModel( int rows, int columns )
            : base( ApplicationViewModel.AlarmWindowIndex )
        {
            Rows = rows;
            Columns = columns;
            this.StayInLiveMode = true;
            this.GridObjectHandling = new GridObjectHandling();
        }

        public override void Init( Configuration configuration )
        {
            // The mode is stored in configuration as an int and mapped by IntToRowMode. Assigning
            // it here may already fire OnRowModeChanged, which at that moment still sees
            // CustomModeActivated as it was before the next line runs.
            CurrentRowMode = IntToRowMode(configuration.SequentialAlarmWindowRowMode);
            CustomModeActivated = configuration.ActivateSequentialAlarmWindowCustomMode;

            // CustomModeActivated must be set before RegisterAlarmEvents, which subscribes only
            // when it is true and the window is visible. In custom mode the row mode is forced to
            // CustomMode. Otherwise a stored CustomMode falls back to Row, because the list path
            // treats every mode other than Row as the packed layout.
            if (CustomModeActivated)
            {
                RegisterAlarmEvents();
                CurrentRowMode = IntToRowMode (2);
            }
            else if (CurrentRowMode == RowMode.CustomMode)
            {
                CurrentRowMode = RowMode.Row;
            }

            base.Init( configuration );
        }

        public override void UpdateConfiguration( Configuration configuration )
        {
            // Writes the mode back in the same integer encoding Init reads; for example, NonRow
            // becomes 1.
            configuration.SequentialAlarmWindowRowMode = RowModeToInt( CurrentRowMode );

            base.UpdateConfiguration( configuration );
        }

        /// <summary>
        /// Rebuilds the grid from the main window's current alarm list whenever the mode changes
        /// outside custom mode. If the alarm window has no surveillance layer yet, one is created
        /// first so UpdateAlarmCameras has a layer to fill. The alarm list is copied into a new
        /// collection before being passed on.
        /// </summary>
        private static void OnRowModeChanged( DependencyObject source, DependencyPropertyChangedEventArgs e )
        {
            VMSAlarmWindowViewModel vmsAlarmWindowViewModel = source as VMSAlarmWindowViewModel;

            if( vmsAlarmWindowViewModel == null )
                return;

            if (vmsAlarmWindowViewModel.CustomModeActivated)
                return;

            if( vmsAlarmWindowViewModel.SurveillenceModeGridLayers.GridLayerViewModels.Count == 0 )
            {
                GridLayerViewModel gridLayerViewModel = GridLayerViewModel.CreateAlarmWindowGridLayer();

                vmsAlarmWindowViewModel.AddGridLayerViewModel( gridLayerViewModel, DisplayMode.SURVEILLANCE_MODE );
            }

            vmsAlarmWindowViewModel.UpdateAlarmCameras( new ObservableCollection<AlarmViewModel>(ApplicationViewModel.ViewModel.MainWindow.AlarmList.Elements));
        }

        /// <summary>
        /// Maps 1 to NonRow and 2 to CustomMode; any other value, including 0 or a negative number,
        /// gives Row.
        /// </summary>
        private RowMode IntToRowMode( int i )
        {
            RowMode mode = RowMode.Row;

            if( i == 1 )
            {
                mode = RowMode.NonRow;
            }

            if (i == 2) {
                mode = RowMode.CustomMode;
            }

            return mode;
        }

        /// <summary>
        /// Inverse of IntToRowMode: Row gives 0, NonRow 1 and CustomMode 2.
        /// </summary>
        private int RowModeToInt( RowMode mode )
        {
            int ret = 0;

            if( mode == RowMode.NonRow )
            {
                ret = 1;
            }

            if (mode == RowMode.CustomMode) {
                ret = 2;
            }

            return ret;
        }

        public RowMode CurrentRowMode
        {
            get { return (RowMode)GetValue( CurrentRowModeProperty ); }
            set { SetValue( CurrentRowModeProperty, value ); }
        }

        public override string WindowTitle
        {
            get { return Resource1.AlarmWindowTitle; }
        }

        //Do nothing
        public override void MoveAllLayersToMainWindow()
        {
        }

        /// <summary>
        /// Layers of the alarm window cannot be closed by the user: both close checks return false
        /// and CloseLayer does nothing.
        /// </summary>
        internal override bool CloseLayerEnabled()
        {
            return false;
        }

        internal override bool CloseAllLayersEnabled()
        {
            return false;
        }

        internal override void CloseLayer()
        {
        }

        /// <summary>
        /// Handles alarm manager events while custom mode is subscribed. A triggered event looks up
        /// the matching triggered alarm by installation and event ID and places its cameras.
        /// Completed, expired, activated and acknowledge-queue-cleared events remove the grid
        /// objects tied to that event ID from the selected layer.
        /// </summary>
        public void OnAlarmEvent( HeavyweightEvent evt )
        {
            if (evt.Type == (long)HeavyweightEventType.ALARM_TRIGGERED)
            {
                UpdateAlarmCameras(InstallationManager.GetInstance().AlarmManager.GetTriggeredAlarm(evt.InstallationID, evt.EventID));
            }
            if(evt.Type == (long)HeavyweightEventType.ALARM_COMPLETED || evt.Type == (long)HeavyweightEventType.ALARM_EXPIRED
               || evt.Type == (long)HeavyweightEventType.ALARM_ACTIVATED || evt.Type == (long)HeavyweightEventType.ACK_QUEUE_CLEARED)
            {
                DeleteSpecificGridObjectForEvent(evt.EventID);
            }
        }

        /// <summary>
        /// Custom-mode placement. It does nothing while the window is hidden or has no surveillance
        /// layer. When called from a thread other than the dispatcher's, the call is re-invoked
        /// synchronously on the dispatcher thread and the original call returns, since WPF objects
        /// may only be touched from their own thread.
        /// </summary>
        public void UpdateAlarmCameras(TriggeredAlarm alarm)
        {
            if (Visible == false)
            {
                return;
            }
            
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<TriggeredAlarm>(UpdateAlarmCameras), alarm);
                return;
            }

            GridLayerViewModel gridLayerViewModel = null;
            if (SurveillenceModeGridLayers.GridLayerViewModels.Count > 0)
            {
                gridLayerViewModel = SurveillenceModeGridLayers.GridLayerViewModels[0];
            }

            if (gridLayerViewModel == null)
                return;

            // Each marked client action takes the next position, overwriting whatever is there,
            // and the index wraps. Example with Rows 2 and Columns 3: after position 5 the index
            // returns to 0, so a seventh marked camera replaces the first.
            foreach (ClientAction ca in alarm.Alarm.ClientActions)
            {
                if (ca.Mark == true)
                {
                    this.GridObjectHandling.ReplaceGridObjectForPosition(CurrentAlarmCameraIndex, ca.Cam, alarm, gridLayerViewModel);
                    CurrentAlarmCameraIndex++;
                    if (CurrentAlarmCameraIndex >= (Rows * Columns))
                    {
                        CurrentAlarmCameraIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// List-mode layout; it returns at once in custom mode. On the first call OldAlarmList is
        /// seeded with the same list, so no rows are trimmed. Any exception is logged as a warning
        /// and swallowed, leaving OldAlarmList unchanged for that call.
        /// </summary>
        public void UpdateAlarmCameras( ObservableCollection<AlarmViewModel> alarmList )
        {
            if (CustomModeActivated)
                return;

            try
            {
                if (OldAlarmList == null)
                {
                    OldAlarmList = alarmList;
                }

                GridLayerViewModel gridLayerViewModel = null;
                if (SurveillenceModeGridLayers.GridLayerViewModels.Count > 0)
                {
                    gridLayerViewModel = SurveillenceModeGridLayers.GridLayerViewModels[0];
                }

                // When the window is hidden or has no layer, nothing is drawn, but OldAlarmList is
                // still replaced below, so the next visible update compares against this list.
                if (gridLayerViewModel != null && Visible)
                {
                    // Alarm List
                    if (alarmList.Count > 0)
                    {
                        int index;
                        // Row mode: alarm n fills row n with its marked cameras; alarms beyond
                        // Rows are not shown.
                        if (CurrentRowMode == RowMode.Row)
                        {
                            index = 0;
                            foreach (AlarmViewModel alarmViewModel in alarmList)
                            {
                                if( index == Rows )
                                {
                                    break;
                                }

                                AddRow(index, alarmViewModel.TriggeredAlarm.Alarm, gridLayerViewModel);

                                index++;
                            }
                            gridLayerViewModel.LayerShow();

                            // Example: previous list of 4 alarms, new list of 2, so rows 3 and
                            // then 2 are deleted and the previous collection itself shrinks to 2
                            // entries.
                            if (alarmList.Count != OldAlarmList.Count)
                            {
                                while (OldAlarmList.Count > alarmList.Count)
                                {
                                    DeleteSpecificRow(OldAlarmList.Count - 1, gridLayerViewModel);
                                    OldAlarmList.RemoveAt(OldAlarmList.Count - 1);
                                }
                            }
                        }
                        else
                        {
                            // Packed mode: the marked cameras of all alarms take consecutive
                            // positions across rows. The Rows*Columns limit is checked only
                            // between alarms, and the remaining positions up to Rows*Columns are
                            // then deleted.
                            index = 0;
                            foreach (AlarmViewModel alarmViewModel in alarmList)
                            {
                                if (index >= (Rows * Columns))
                                {
                                    break;
                                }
                                foreach (ClientAction ca in alarmViewModel.TriggeredAlarm.Alarm.ClientActions)
                                {
                                    if (ca.Mark == true)
                                    {
                                        this.GridObjectHandling.SetGridObjectForPosition(index, ca.Cam, alarmViewModel.TriggeredAlarm.Alarm, gridLayerViewModel);
                                        index++;
                                    }
                                }
                            }
                            gridLayerViewModel.LayerShow();
                            for (; index <= (Rows * Columns); index++)
                            {
                                gridLayerViewModel.DeleteGridObject(index);
                            }
                        }
                        // Double click is disabled on every camera grid object in the layer after
                        // each rebuild.
                        CameraGridObjectViewModel cameraGridObject;
                        foreach (GridObjectViewModel model in gridLayerViewModel.GridObjects)
                        {
                            if( model is CameraGridObjectViewModel)
                            {
                                cameraGridObject = model as CameraGridObjectViewModel;
                                cameraGridObject.DisableDoubleClick = true;
                            }
                        }
                    }
                    else
                    {
                        // An empty list clears the selected layer entirely through DeleteAllRows.
                        DeleteAllRows();
                    }
                }

                OldAlarmList = alarmList;
            }
            catch (Exception e)
            {
                Log.Warn( "UpdateAlarmCameras"," exception updating alarm cameras: " + e.Message );
            }
        }

        /// <summary>
        /// Places up to Columns marked cameras of one alarm into the given row at index
        /// row*Columns+column; with Columns 3, row 1 uses positions 3, 4 and 5. Unmarked actions
        /// take no column. Grid objects from the first unused column onward are then deleted, and
        /// double click is disabled on all camera objects in the layer.
        /// </summary>
        private void AddRow( int row, Alarm alarm,GridLayerViewModel gridlayer)
        {
            int column = 0;
            foreach( ClientAction action in alarm.ClientActions )
            {
                if( action.Mark == true )
                {
                    if( column == Columns )
                        break;

                    int index = row * Columns + column;
                    this.GridObjectHandling.SetGridObjectForPosition( index, action.Cam, alarm, gridlayer );
                    column++;
                }
            }
            for(;column <= Columns; column++)
            {
                gridlayer.DeleteGridObject( row*Columns + column );
            }

            CameraGridObjectViewModel cameraGridObject;
            foreach (GridObjectViewModel model in gridlayer.GridObjects)
            {
                if (model is CameraGridObjectViewModel)
                {
                    cameraGridObject = model as CameraGridObjectViewModel;
                    cameraGridObject.DisableDoubleClick = true;
                }
            }

        }

        /// <summary>
        /// Deletes the Columns positions of one row, from row*Columns up to row*Columns+Columns-1.
        /// </summary>
        private void DeleteSpecificRow( int row, GridLayerViewModel gridlayer)
        {
            for( int i = 0; i < Columns; i++ )
            {
                gridlayer.DeleteGridObject( row*Columns + i );
            }
        }

        /// <summary>
        /// Marshals to the dispatcher thread as UpdateAlarmCameras does, then removes the grid
        /// objects for the event ID from the selected layer; nothing happens when no layer is
        /// selected.
        /// </summary>
        private void DeleteSpecificGridObjectForEvent( long eventID )
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<long>(DeleteSpecificGridObjectForEvent), eventID);
                return;
            }

            if( SurveillenceModeGridLayers != null &&
                SurveillenceModeGridLayers.SelectedGridLayerViewModel != null )
            {
                SurveillenceModeGridLayers.SelectedGridLayerViewModel.DeleteGridObjects( eventID );
            }
        }

        /// <summary>
        /// Works on a copy of the selected layer's grid objects, so removing them does not change
        /// the collection being enumerated. Each object is disposed only after all have been
        /// removed, and OldAlarmList is emptied. Returns true whether or not a layer was present.
        /// </summary>
        public bool DeleteAllRows()
        {
            if( SurveillenceModeGridLayers != null &&
                SurveillenceModeGridLayers.SelectedGridLayerViewModel != null )
            {
                var gridObjects = new ObservableCollection<GridObjectViewModel>( SurveillenceModeGridLayers.SelectedGridLayerViewModel.GridObjects );
                foreach( GridObjectViewModel gridObjectViewModel in gridObjects )
                {
                    SurveillenceModeGridLayers.SelectedGridLayerViewModel.DeleteGridObject( gridObjectViewModel );
                }
                foreach( GridObjectViewModel gridObjectViewModel in gridObjects )
                {
                    gridObjectViewModel.Dispose();
                }

                gridObjects.Clear();
                OldAlarmList.Clear();
            }

            return true;
        }

        /// <summary>
        /// Unsubscribes only in custom mode.
        /// </summary>
        public void DeregisterAlarmEvents()
        {
            if (CustomModeActivated)
            {
                InstallationManager.GetInstance().AlarmManager.AlarmEvent -= OnAlarmEvent;
            }
        }

        /// <summary>
        /// Removing the handler before adding it keeps a single subscription if this is called more
        /// than once. It subscribes only while custom mode is active and the window is visible.
        /// </summary>
        public void RegisterAlarmEvents()
        {
            if (CustomModeActivated && Visible)
            {
                InstallationManager.GetInstance().AlarmManager.AlarmEvent -= OnAlarmEvent;
                InstallationManager.GetInstance().AlarmManager.AlarmEvent += OnAlarmEvent;
            }
        }

        /// <summary>
        /// Makes the next triggered alarm start placing cameras at position 0 again.
        /// </summary>
        public void ResetAlarmCameraIndex()
        {
            CurrentAlarmCameraIndex = 0;
        }

    }
}
