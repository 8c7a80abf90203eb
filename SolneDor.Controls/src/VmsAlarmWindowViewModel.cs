/*
 * A view model for the alarm window that shows the cameras of the marked client actions of alarms.
 * It uses the first surveillance grid layer as a grid of _rows times _columns cells. Outside
 * custom mode, UpdateAlarmCameras(list) rebuilds the grid from the main window's alarm list. In
 * Row mode each alarm fills one row; otherwise the cameras are packed into consecutive cells. In
 * custom mode the model subscribes to AlarmManager.AlarmEvent instead. OnAlarmEvent then writes
 * each triggered alarm's cameras at a rotating cell index, and some event types remove the grid
 * objects of their event. The mode is stored in the configuration as 0, 1 or 2.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Layers;
using SolneDor.TextResources;
using Alarm = SolneDor.BusinessLogic.HeavyweightEntities.Alarm;

namespace SolneDor.Controls
{
  public class VmsAlarmWindowViewModel : VmsWindowViewModel
  {
    readonly ILogger _log = LoggerFactory.GetLogger(typeof(VmsAlarmWindowViewModel));

    /// <summary>
    /// Both stay at -1 until the constructor stores the grid size used for every cell index.
    /// </summary>
    private int _rows = -1;
    private int _columns = -1;

    /// <summary>
    /// The list from the previous update, used in Row mode to find the trailing rows to delete when
    /// the list shrinks.
    /// </summary>
    private ObservableCollection<AlarmViewModel> _oldAlarmList;

    private RowMode _currentRowMode = RowMode.Row;

    #region RowMode

    /// <summary>
    /// CurrentRowMode Property
    /// </summary>
    public RowMode CurrentRowMode
    {
      get { return _currentRowMode; }
      set
      {
        // Set returns true only on a change. In custom mode nothing more happens; otherwise a grid
        // layer is created if none exists, and the grid is rebuilt from a copy of the main
        // window's alarm list.
        if (Set(ref _currentRowMode, value, "CurrentRowMode"))
        {
          if (CustomModeActivated) return;
          if (SurveillenceModeGridLayers.GridLayerViewModels.Count == 0)
          {
            GridLayerViewModel gridLayerViewModel = GridLayerViewModel.CreateAlarmWindowGridLayer();
            AddGridLayerViewModel(gridLayerViewModel, DisplayMode.Surveillance);
          }
          UpdateAlarmCameras(new ObservableCollection<AlarmViewModel>(
            ApplicationViewModel.ViewModel.MainWindow.AlarmList.Elements));
        }
      }
    }
    #endregion

    /// <summary>
    /// CustomModeActivated Property
    /// </summary>
    private bool _customModeActivated;
    public bool CustomModeActivated
    {
      get { return _customModeActivated; }
      set
      {
        Set(ref _customModeActivated, value, "CustomModeActivated");
      }
    }

    /// <summary>
    /// The next cell used in custom mode. It wraps to 0 at _rows * _columns, so a 2 by 2 grid fills
    /// cells 0, 1, 2, 3 and then 0 again.
    /// </summary>
    private int _currentAlarmCameraIndex;

    public IGridObjectHandling GridObjectHandling { get; set; }

    #region Init

    public VmsAlarmWindowViewModel(int rows, int columns)
      : base(ApplicationViewModel.AlarmWindowIndex)
    {
      _rows = rows;
      _columns = columns;
      StayInLiveMode = true;
      GridObjectHandling = new GridObjectHandling();
    }

    public override void Init(SolneDor.Base.Configuration.Configuration configuration)
    {
      // The row mode is set while CustomModeActivated still holds its previous value, so a changed
      // mode can trigger a list rebuild before custom mode is read.
      CurrentRowMode = IntToRowMode(configuration.SequentialAlarmWindowRowMode);
      CustomModeActivated = configuration.ActivateSequentialAlarmWindowCustomMode;

      if (CustomModeActivated)
      {
        // RegisterAlarmEvents subscribes only when the window is visible, so a hidden window gets
        // no alarm events at this point.
        RegisterAlarmEvents();
        CurrentRowMode = IntToRowMode(2);
      }
      else
      {
        // A stored CustomMode (2) without the custom flag falls back to Row.
        if (CurrentRowMode == RowMode.CustomMode)
        {
          CurrentRowMode = RowMode.Row;
        }
      }

      base.Init(configuration);
    }

    #endregion

    #region Configuration

    public override void UpdateConfiguration(SolneDor.Base.Configuration.Configuration configuration)
    {
      configuration.SequentialAlarmWindowRowMode = RowModeToInt(CurrentRowMode);
      base.UpdateConfiguration(configuration);
    }

    private static void OnRowModeChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) { }

    #endregion

    #region RowMode Update

    private RowMode IntToRowMode(int i)
    {
      // 1 maps to NonRow and 2 to CustomMode; every other value, 0 included, maps to Row.
      RowMode val = RowMode.Row;
      if (i == 1)
        val = RowMode.NonRow;
      if (i == 2)
        val = RowMode.CustomMode;
      return val;
    }

    private int RowModeToInt(RowMode mode)
    {
      // The inverse of IntToRowMode, with Row written as 0.
      int value = 0;
      if (mode == RowMode.NonRow)
        value = 1;
      if (mode == RowMode.CustomMode)
        value = 2;
      return value;
    }

    public override string WindowTitle
    {
      get { return Resource1.AlarmWindowTitle; }
    }

    public override void MoveAllLayersToMainWindow()
    {
      // not needed here since we cannot move alarm window to main window anyway
    }

    internal override bool CloseLayerEnabled()
    {
      //  alarm window should not have 'close view' ... yet.
      return false;
    }

    internal override bool CloseAllLayersEnabled()
    {
      //  alarm window should not have 'close view' ... yet.
      return false;
    }

    internal override void CloseLayer()
    {
      // alarm window should not have 'close view' ... yet.
    }

    #endregion

    #region Update AlarmWindow 

    /// <summary>
    /// On Alarm Event
    /// </summary>
    /// <param name="evt">The event.</param>
    public void OnAlarmEvent(HeavyweightEvent evt)
    {
      // EventUsrLockStart places the triggered alarm's cameras. The four other listed types delete
      // the grid objects that carry the event's ID, and any other type is ignored.
      if (evt.Type == EventType.EventUsrLockStart)
      {
        UpdateAlarmCameras(InstallationManager.GetInstance().AlarmManager.GetTriggeredAlarm(evt.InstallationID, evt.EventID));
      }
      if (evt.Type == EventType.EventUsrLockStop 
        || evt.Type == EventType.EventUsrLockPerson 
        || evt.Type == EventType.EventMonGroup
        || evt.Type == EventType.EventLPRHit)
      {
        DeleteSpecificGridObjectForEvent(evt.EventID);
      }
    }

    /// <summary>
    /// Updates alarm cameras (for custom mode)
    /// </summary>
    /// <param name="alarm">The alarm.</param>
    public void UpdateAlarmCameras(TriggeredAlarm alarm)
    {
      // The visibility check comes before the thread check, so a hidden window drops the alarm on
      // every thread.
      if (!Visible) return;
      if (!DelegateUtils.CheckAccess())
      {
        DelegateUtils.Invoke(new Action<TriggeredAlarm>(UpdateAlarmCameras), alarm);
        return;
      }

      GridLayerViewModel gridlayer = null;

      // Only the first grid layer is used; with no layer nothing is placed and the index is
      // unchanged.
      if (SurveillenceModeGridLayers.GridLayerViewModels.Count > 0)
        gridlayer = SurveillenceModeGridLayers.GridLayerViewModels[0];
      if (gridlayer == null)
        return;

      foreach (ClientAction action in alarm.Alarm.ClientActions)
      {
        if (action.Mark)
        {
          // A marked action replaces the cell at the rotating index, so new alarms overwrite the
          // oldest cells once the grid is full.
          GridObjectHandling.ReplaceGridObjectForPosition(_currentAlarmCameraIndex, action.Cam, alarm, gridlayer);
          _currentAlarmCameraIndex++;
          if (_currentAlarmCameraIndex >= _rows * _columns)
            _currentAlarmCameraIndex = 0;
        }
      }
    }

    /// <summary>
    /// Updates alarm cameras for auto panel view mode.
    /// </summary>
    /// <param name="alarmList">The alarmlist.</param>
    public void UpdateAlarmCameras(ObservableCollection<AlarmViewModel> alarmList)
    {
      // In custom mode the list update returns at once and leaves _oldAlarmList unchanged.
      if (CustomModeActivated)
        return;

      try
      {
        // On the first call the old list is the new one, so no rows count as removed.
        if (_oldAlarmList == null) _oldAlarmList = alarmList;

        GridLayerViewModel gridlayer = null;

        if (SurveillenceModeGridLayers.GridLayerViewModels.Count > 0)
          gridlayer = SurveillenceModeGridLayers.GridLayerViewModels[0];
        if (gridlayer != null)
        {
          if (Visible)
          {
            if (alarmList.Count > 0)
            {
              if (CurrentRowMode == RowMode.Row)
              {
                int row = 0;

                // Rows 
                foreach (AlarmViewModel alarm in alarmList)
                {
                  // Alarms beyond _rows are not shown.
                  if (row == this._rows) //rows
                    break;

                  AddRow(row, alarm.TriggeredAlarm.Alarm, gridlayer);

                  row++;
                }
                gridlayer.LayerShow();

                if (alarmList.Count != _oldAlarmList.Count)
                {
                  // Example: an old count of 3 and a new count of 1 delete rows 2 and then 1,
                  // shortening _oldAlarmList each time.
                  while (_oldAlarmList.Count > alarmList.Count)
                  {
                    DeleteSpecificRow(_oldAlarmList.Count - 1, gridlayer);
                    _oldAlarmList.RemoveAt(_oldAlarmList.Count - 1);
                  }
                }
              }
              else
              {
                int gridobjectid = 0;
                foreach (AlarmViewModel alarm in alarmList)
                {
                  // The limit is checked only before each alarm, not between the cameras of one
                  // alarm.
                  if (gridobjectid >= _rows * _columns)
                    break;

                  foreach (ClientAction action in alarm.TriggeredAlarm.Alarm.ClientActions)
                  {
                    if (action.Mark)
                    {
                      GridObjectHandling.SetGridObjectForPosition(gridobjectid, action.Cam, alarm.TriggeredAlarm.Alarm, gridlayer);
                      gridobjectid++;
                    }
                  }
                }

                gridlayer.LayerShow();
                // The loop deletes from the first unused index through _rows * _columns inclusive;
                // with a 2 by 2 grid and three placed cameras, cells 3 and 4 are deleted.
                for (; gridobjectid <= _rows * _columns; gridobjectid++)
                {
                  gridlayer.DeleteGridObject(gridobjectid);
                }
              }

              // Double-click is turned off on every camera cell of the layer.
              foreach (GridObjectViewModel gridObjectViewModel in gridlayer.GridObjects)
              {
                if (gridObjectViewModel is CameraGridObjectViewModel)
                  (gridObjectViewModel as CameraGridObjectViewModel).DisableDoubleClick = true;
              }
            }
            else
            {
              // An empty alarm list clears the grid through DeleteAllRows.
              DeleteAllRows();
            }
          }
        }

        // The list is remembered even when the window is hidden or has no layer; after an
        // exception it is not updated.
        _oldAlarmList = alarmList;
      }
      catch (Exception e)
      {
        _log.Warn(nameof(UpdateAlarmCameras), " exception updating alarm cameras: " + e.Message);
      }
    }

    /// <summary>
    /// Add row to sequentialalarmwindow
    /// </summary>
    /// <param name="row"></param>
    private void AddRow(int row, Alarm alarm, GridLayerViewModel gridlayer)
    {
      // Takes the first _columns marked actions into cells row * _columns + col and deletes the
      // rest of the row. With 3 columns, row 1 uses cells 3, 4 and 5.
      int col = 0;
      foreach (ClientAction action in alarm.ClientActions)
      {
        if (action.Mark)
        {
          if (col == this._columns)
            break;

          var rowCol = row * _columns + col;
          GridObjectHandling.SetGridObjectForPosition(rowCol, action.Cam, alarm, gridlayer);

          col++;
        }
      }

      // Fill free cells
      while (col < _columns)
      {
        gridlayer.DeleteGridObject(row * _columns + col);
        col++;
      }

      foreach (GridObjectViewModel gridObjectViewModel in gridlayer.GridObjects)
      {
        if (gridObjectViewModel is CameraGridObjectViewModel)
          (gridObjectViewModel as CameraGridObjectViewModel).DisableDoubleClick = true;
      }

    }

    private void DeleteSpecificRow(int row, GridLayerViewModel gridlayer)
    {
      // Removes the _columns cells of one row by their computed indices.
      for (int i = 0; i < _columns; i++)
      {
        gridlayer.DeleteGridObject(row * _columns + i);
      }
    }

    private void DeleteSpecificGridObjectForEvent(long eventID)
    {
      // Alarm events arrive off the UI thread, and grid objects are view-bound.
      if (!DelegateUtils.CheckAccess())
      {
        DelegateUtils.Invoke(new Action<long>(DeleteSpecificGridObjectForEvent), eventID);
        return;
      }

      // Deletes by event ID on the selected layer, which can differ from the first layer used for
      // placement.
      if (SurveillenceModeGridLayers != null && SurveillenceModeGridLayers.SelectedGridLayerViewModel != null)
      {
        SurveillenceModeGridLayers.SelectedGridLayerViewModel.DeleteGridObjects(eventID);
      }
    }


    /// <summary>
    /// Deletes all alarm windows rows.
    /// </summary>
    public bool DeleteAllRows()
    {
      // The grid objects are copied first because deleting them changes the layer's collection;
      // each is then disposed. _oldAlarmList is cleared, and the method always returns true.
      if (SurveillenceModeGridLayers != null && SurveillenceModeGridLayers.SelectedGridLayerViewModel != null)
      {
        ObservableCollection<GridObjectViewModel> gridObjects = new ObservableCollection<GridObjectViewModel>(SurveillenceModeGridLayers.SelectedGridLayerViewModel.GridObjects);

        foreach (GridObjectViewModel viewmodel in gridObjects)
          SurveillenceModeGridLayers.SelectedGridLayerViewModel.DeleteGridObject(viewmodel);

        foreach (var viewmodel in gridObjects)
          viewmodel.Dispose();

        gridObjects.Clear();
        _oldAlarmList.Clear();
      }
      return true;
    }

    /// <summary>
    /// Deregisters for the AlarmEvent.
    /// </summary>
    public void DeregisterAlarmEvents()
    {
      // Unsubscribes only in custom mode, matching the condition under which RegisterAlarmEvents
      // subscribes.
      if (CustomModeActivated)
      {
        InstallationManager.GetInstance().AlarmManager.AlarmEvent -= OnAlarmEvent;
      }
    }

    /// <summary>
    /// Registers for the AlarmEvent.
    /// </summary>
    public void RegisterAlarmEvents()
    {
      if (CustomModeActivated && Visible)
      {
        // Removing the handler before adding it keeps repeated calls from subscribing twice.
        InstallationManager.GetInstance().AlarmManager.AlarmEvent -= OnAlarmEvent;
        InstallationManager.GetInstance().AlarmManager.AlarmEvent += OnAlarmEvent;
      }
    }

    public void ResetAlarmCameraIndex()
    {
      // Lets the next custom-mode alarm start again at cell 0.
      _currentAlarmCameraIndex = 0;
    }

    #endregion
  }
}
