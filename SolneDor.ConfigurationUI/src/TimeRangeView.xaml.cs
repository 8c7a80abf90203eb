/*
 * Turns mouse gestures on a grid of labels into edits of the TimeRangeViewModel found in the
 * DataContext. A press picks the action: the "all" label toggles every slot, a day or time header
 * toggles its row or column, and a cell starts a rectangle drag whose fill is the inverse of that
 * cell's state. While the button is held, moves either extend the rectangle or copy the header's
 * new state onto other headers of the same kind. Mouse up resets all drag state. With no button
 * held, moves show a tooltip for the set range under the pointer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolneDor.ConfigurationUI
{
  /// <summary>
  /// Interaction logic for TimeRangeView.xaml
  /// </summary>
  public partial class TimeRangeView
  {
    /// <summary>
    /// Grid index of the cell where a drag started, as returned by GetIndexPoint; (-1, -1) marks
    /// that no cell drag is active, and OnMouseMove checks for it before extending a rectangle.
    /// </summary>
    private Point _mouseDownPoint = new Point(-1, -1);

    /// <summary>
    /// Grid index of the cell under the pointer during a drag, kept so the view model is updated
    /// only when the pointer enters a different cell.
    /// </summary>
    private Point _currentMousePoint = new Point(-1, -1);

    /// <summary>
    /// A label's position in this list is the day index passed to ToggleDay, SetDay and ClearDay,
    /// so the order must match the view model's day order.
    /// </summary>
    private List<Label> _dayLabels;

    /// <summary>
    /// A label's position in this list is the slot index passed to ToggleSlot, SetSlot and
    /// ClearSlot; the 96 entries give indexes 0 to 95.
    /// </summary>
    private List<Label> _timeLabels;

    /// <summary>
    /// New state of the day header toggled at the last press, applied to further day headers while
    /// dragging; null outside such a drag, so moves over day headers then change nothing.
    /// </summary>
    private bool? _newDayState;

    /// <summary>
    /// Same as the day state, but for time headers.
    /// </summary>
    private bool? _newSlotState;

    /// <summary>
    /// Set by a press on any label and cleared on mouse up; selects between tooltip mode and
    /// editing mode in OnMouseMove.
    /// </summary>
    private bool _isMouseDown;

    /// <summary>
    /// The state applied to the slots while dragging.
    /// </summary>
    private bool _newState;

    /// <summary>Initializes a new instance of the <see cref="TimeRangeView"/> class. </summary>
    public TimeRangeView()
    {
      this.InitializeComponent();
      // Handlers are attached to the control itself, so presses, releases and moves over the child
      // labels all arrive here as routed events.
      this.AddHandler(UserControl.MouseDownEvent, new MouseButtonEventHandler(this.OnMouseDown));
      this.AddHandler(UserControl.MouseUpEvent, new MouseButtonEventHandler(this.OnMouseUp));
      this.AddHandler(UserControl.MouseMoveEvent, new MouseEventHandler(this.OnMouseMove));

      this._dayLabels = new List<Label>()
      {
        this.LabelMonday,
        this.LabelTuesday,
        this.LabelWednesday,
        this.LabelThursday,
        this.LabelFriday,
        this.LabelSaturday,
        this.LabelSonday,
        this.LabelHoliday,
      };
      this._timeLabels = new List<Label>()
      {
        this.LabelTime0,
        this.LabelTime1,
        this.LabelTime2,
        this.LabelTime3,
        this.LabelTime4,
        this.LabelTime5,
        this.LabelTime6,
        this.LabelTime7,
        this.LabelTime8,
        this.LabelTime9,
        this.LabelTime10,
        this.LabelTime11,
        this.LabelTime12,
        this.LabelTime13,
        this.LabelTime14,
        this.LabelTime15,
        this.LabelTime16,
        this.LabelTime17,
        this.LabelTime18,
        this.LabelTime19,
        this.LabelTime20,
        this.LabelTime21,
        this.LabelTime22,
        this.LabelTime23,
        this.LabelTime24,
        this.LabelTime25,
        this.LabelTime26,
        this.LabelTime27,
        this.LabelTime28,
        this.LabelTime29,
        this.LabelTime30,
        this.LabelTime31,
        this.LabelTime32,
        this.LabelTime33,
        this.LabelTime34,
        this.LabelTime35,
        this.LabelTime36,
        this.LabelTime37,
        this.LabelTime38,
        this.LabelTime39,
        this.LabelTime40,
        this.LabelTime41,
        this.LabelTime42,
        this.LabelTime43,
        this.LabelTime44,
        this.LabelTime45,
        this.LabelTime46,
        this.LabelTime47,
        this.LabelTime48,
        this.LabelTime49,
        this.LabelTime50,
        this.LabelTime51,
        this.LabelTime52,
        this.LabelTime53,
        this.LabelTime54,
        this.LabelTime55,
        this.LabelTime56,
        this.LabelTime57,
        this.LabelTime58,
        this.LabelTime59,
        this.LabelTime60,
        this.LabelTime61,
        this.LabelTime62,
        this.LabelTime63,
        this.LabelTime64,
        this.LabelTime65,
        this.LabelTime66,
        this.LabelTime67,
        this.LabelTime68,
        this.LabelTime69,
        this.LabelTime70,
        this.LabelTime71,
        this.LabelTime72,
        this.LabelTime73,
        this.LabelTime74,
        this.LabelTime75,
        this.LabelTime76,
        this.LabelTime77,
        this.LabelTime78,
        this.LabelTime79,
        this.LabelTime80,
        this.LabelTime81,
        this.LabelTime82,
        this.LabelTime83,
        this.LabelTime84,
        this.LabelTime85,
        this.LabelTime86,
        this.LabelTime87,
        this.LabelTime88,
        this.LabelTime89,
        this.LabelTime90,
        this.LabelTime91,
        this.LabelTime92,
        this.LabelTime93,
        this.LabelTime94,
        this.LabelTime95,
      };
    }

    /// <summary>
    /// Walks up the visual tree from the element that first received the event until it meets a
    /// Label, so a hit on an inner text or border element still resolves to its label; returns null
    /// when there is no Label ancestor.
    /// </summary>
    private Label GetClickedLabel(RoutedEventArgs e)
    {
      DependencyObject dependencyObject = e.OriginalSource as DependencyObject;
      while (dependencyObject != null)
      {
        if (dependencyObject is Label)
        {
          return (Label)dependencyObject;
        }
        dependencyObject = System.Windows.Media.VisualTreeHelper.GetParent(dependencyObject);
      }

      return null;
    }

    /// <summary>
    /// Ends any gesture: releases capture, puts both points back to the (-1, -1) marker and clears
    /// both header states, so moves do nothing until the next press.
    /// </summary>
    private void OnMouseUp(object sender, MouseButtonEventArgs e)
    {
      this._isMouseDown = false;
      this.ReleaseMouseCapture();
      this._mouseDownPoint = new Point(-1, -1);
      this._currentMousePoint = new Point(-1, -1);
      this._newSlotState = null;
      this._newDayState = null;
      if (this.TimeRangeToolTip != null)
      {
        this.TimeRangeToolTip.IsOpen = false;
      }
    }

    private void OnMouseDown(object sender, MouseButtonEventArgs e)
    {
      var label = this.GetClickedLabel(e);
      this.LabelClicked(label);
    }

    /// <summary>
    /// Checks run in a fixed order, the "all" label, then day headers, then time headers, then
    /// cells, and each branch returns, so one press performs exactly one action; a null label is
    /// ignored.
    /// </summary>
    private void LabelClicked(Label clickedLabel)
    {
      if (clickedLabel != null)
      {
        this._isMouseDown = true;
        // Capturing the subtree keeps move and up events coming to this control even if the
        // pointer leaves it mid-drag, so the resetting mouse up is still received.
        Mouse.Capture(this, CaptureMode.SubTree);

        if (clickedLabel == this.LabelAll)
        {
          this.ToggleAll();
          this.RaiseTimeRangeChanged();
          return;
        }

        if (this._dayLabels.Contains(clickedLabel))
        {
          this.ToggleDay(this._dayLabels.IndexOf(clickedLabel));
          this.RaiseTimeRangeChanged();
          return;
        }

        if (this._timeLabels.Contains(clickedLabel))
        {
          this.ToggleSlot(this._timeLabels.IndexOf(clickedLabel));
          this.RaiseTimeRangeChanged();
          return;
        }

        var viewModel = this.DataContext as TimeRangeViewModel;
        var slotViewModel = clickedLabel.DataContext as TimeSlotViewModel;

        if (slotViewModel != null && viewModel != null)
        {
          // The drag fills with the opposite of the pressed cell: pressing a set cell clears the
          // dragged rectangle, pressing an empty cell sets it.
          this._newState = !slotViewModel.IsSet;

          this._mouseDownPoint = viewModel.GetIndexPoint(slotViewModel);
          // Start and current are the same point, so the first update covers only the pressed cell
          // as a one-cell rectangle.
          this._currentMousePoint = this._mouseDownPoint;
          this.UpdateViewModel();
          this.RaiseTimeRangeChanged();
        }
      }
    }

    #region Events

    /// <summary>Raises the time range changed notification. </summary>
    public void RaiseTimeRangeChanged()
    {
      // Forwards to the view model; without a TimeRangeViewModel as DataContext no notification is
      // raised.
      var vm = this.DataContext as TimeRangeViewModel;
      
      if (vm != null)
      {
        vm.RaiseTimeRangeChanged();
      }
    }

    #endregion Events
    #region Methods

    #region Private members

    /// <summary> The on mouse move. </summary>
    /// <param name="sender"> The sender. </param>
    /// <param name="e"> The e. </param>
    private void OnMouseMove(object sender, MouseEventArgs e)
    {
      // Moves that are not over a label are ignored entirely.
      Label mouseLabel = this.GetClickedLabel(e);

      if (mouseLabel == null)
      {
        return;
      }

      // Update the tool tip while no mouse button is pressed,
      // otherwise update the time range.
      if (!this._isMouseDown)
      {
        this.UpdateTooltip(mouseLabel);
        return;
      }

      TimeRangeViewModel viewModel = this.DataContext as TimeRangeViewModel;
      TimeSlotViewModel slotViewModel = mouseLabel.DataContext as TimeSlotViewModel;

      // The rectangle is extended only after a press on a cell has set the start point; after a
      // header press the start stays at (-1, -1) and control falls through to the header branches.
      if (slotViewModel != null && viewModel != null && !this._mouseDownPoint.Equals(new Point(-1, -1)))
      {
        Point newPoint = viewModel.GetIndexPoint(slotViewModel);

        // The rectangle is recomputed from the fixed start to the new cell, e.g. a start of (1, 2)
        // and a move to (3, 5) spans columns 1 to 3 and rows 2 to 5 as the view model interprets
        // them.
        if (!this._currentMousePoint.Equals(newPoint))
        {
          this._currentMousePoint = newPoint;
          this.UpdateViewModel();
        }
      }
      else if (this._dayLabels.Contains(mouseLabel))
      {
        // A drag begun on a day header copies that header's new state to each day header passed
        // over: toggling Monday on and moving over Tuesday sets Tuesday, and a change notification
        // is raised on every move event over a header.
        if (this._newDayState.HasValue)
        {
          if (this._newDayState.Value)
          {
            var vm = this.DataContext as TimeRangeViewModel;
            
            if (vm != null)
            {
              vm.SetDay(this._dayLabels.IndexOf(mouseLabel));
            }

            this.RaiseTimeRangeChanged();
          }
          else
          {
            var vm = this.DataContext as TimeRangeViewModel;
            if (vm != null)
            {
              vm.ClearDay(this._dayLabels.IndexOf(mouseLabel));
            }
            this.RaiseTimeRangeChanged();
          }
        }
      }
      else if (this._timeLabels.Contains(mouseLabel))
      {
        // Same pattern as the day headers, driven by the state left by the last time-header
        // toggle.
        if (this._newSlotState.HasValue)
        {
          if (this._newSlotState.Value)
          {
            var vm = this.DataContext as TimeRangeViewModel;
            
            if (vm != null)
            {
              vm.SetSlot(this._timeLabels.IndexOf(mouseLabel));
            }
            this.RaiseTimeRangeChanged();
          }
          else
          {
            var vm = this.DataContext as TimeRangeViewModel;
            
            if (vm != null)
            {
              vm.ClearSlot(this._timeLabels.IndexOf(mouseLabel));
            }
            this.RaiseTimeRangeChanged();
          }
        }
      }
    }

    /// <summary> The update tooltip. </summary>
    /// <param name="mouseLabel"> The mouse label. </param>
    private void UpdateTooltip(Label mouseLabel)
    {
      // Only a set cell shows a tooltip; hovering over an empty cell clears and hides it.
      if (mouseLabel == null)
      {
        return;
      }
      TimeRangeViewModel viewModel = this.DataContext as TimeRangeViewModel;
      TimeSlotViewModel slotViewModel = mouseLabel.DataContext as TimeSlotViewModel;

      if (slotViewModel != null && viewModel != null)
      {
        if (slotViewModel.IsSet)
        {
          DateTime startTime;
          DateTime endTime;
          // The view model returns the start and end of the range containing the hovered cell;
          // both are shown with the short time format, separated by a space.
          viewModel.GetContainingTimeRange(viewModel.GetIndexPoint(slotViewModel), out startTime, out endTime);
          string tooltipString = string.Format("{0:t} {1:t}", startTime, endTime);

          // The tooltip is reopened and refilled only when its text changes, so moving within the
          // same range leaves it as it is.
          if (!Equals(this.TimeRangeToolTip.Content, tooltipString))
          {
            this.TimeRangeToolTip.IsOpen = true;
            this.TimeRangeToolTip.Content = tooltipString;
          }
        }
        else
        {
          this.TimeRangeToolTip.Content = string.Empty;
          this.TimeRangeToolTip.IsOpen = false;
        }
      }
    }

    /// <summary> The update view model. </summary>
    private void UpdateViewModel()
    {
      // Applies the drag fill chosen at the press to every cell in the rectangle between the start
      // and current points; does nothing without a TimeRangeViewModel.
      var vm = this.DataContext as TimeRangeViewModel;

      if (vm == null)
      {
        return;
      }

      if (this._newState)
      {
        vm.SetSlotsInRectangle(this._mouseDownPoint, this._currentMousePoint);
      }
      else
      {
        vm.ClearSlotsInRectangle(this._mouseDownPoint, this._currentMousePoint);
      }
    }

    /// <summary> Toggles all slots. </summary>
    private void ToggleAll()
    {
      TimeRangeViewModel vm = this.DataContext as TimeRangeViewModel;
      
      if (vm != null)
      {
        vm.ToggleAll();
      }
    }

    /// <summary> Toggles a day. </summary>
    /// <param name="index"> The day index. </param>
    private void ToggleDay(int index)
    {
      // Stores the state returned by the view model's toggle so a following drag can repeat it on
      // other day headers; without a view model false is stored.
      TimeRangeViewModel vm = this.DataContext as TimeRangeViewModel;
      this._newDayState = vm != null && vm.ToggleDay(index);
    }

    private void ToggleSlot(int index)
    {
      TimeRangeViewModel vm = this.DataContext as TimeRangeViewModel;
      // Same as ToggleDay, for a time header; the result feeds drags across time headers.
      this._newSlotState = vm != null && vm.ToggleSlot(index);
    }

    /// <summary> The on mouse leave. </summary>
    /// <param name="sender"> The sender. </param>
    /// <param name="e"> The e. </param>
    private void UserControl_MouseLeave(object sender, MouseEventArgs e)
    {
      // Hides the hover tooltip when the pointer leaves the control.
      if (this.TimeRangeToolTip != null)
      {
        this.TimeRangeToolTip.IsOpen = false;
      }
    }

    #endregion Private members

    #endregion Methods
  }
}
