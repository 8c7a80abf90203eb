/*
 * Routes mouse input on a canvas of tracking regions into the Click2TrackViewModel held in
 * DataContext. Mouse down on the canvas passes the pointer position to the view model, or finishes
 * the selected polygon on a double click in drawing mode. Mouse move passes positions only in
 * drawing mode and switches between cross and arrow cursor. A preview mouse down on a region gives
 * that region focus when not drawing. Region view models are found through an element's
 * DataContext of type Click2TrackPolygonViewModel. A flag set on any mouse down and cleared on
 * left mouse up keeps canvas leave events from reaching the view model while a button is held.
 */
#pragma warning disable 1591 //XML documentation for public members
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Click2Track;

namespace SolneDor.Controls.Click2Track
{
	public partial class Click2TrackView : UserControl
	{
		#region members
		/// <summary>
		/// Set by OnMouseDown and cleared by OnLeftMouseUp; while true, OnMouseLeave returns early
		/// when the sender is a Canvas.
		/// </summary>
		private bool _mouseButtonWasPressed = false;
		#endregion

		#region constructor

		public Click2TrackView()
		{
			InitializeComponent();

			// Needed for the Focus() calls in the mouse handlers to take keyboard focus.
			Focusable = true;

			// Only the 16-bit colour depth setting changes the background; otherwise the XAML
			// value stays.
			SetBackgroundOpacity(ConfigurationManager.Conf.ColorDepthMode16Bit);
		}
		#endregion

		#region methods and eventhandlers

		private void OnLeftMouseUp(object sender, MouseButtonEventArgs e)
		{
			Focus();
			_mouseButtonWasPressed = false;
		}

		private void OnItemPreviewMouseDown(object sender, MouseButtonEventArgs mouseEvent)
		{
			// Left unhandled so the bubbling MouseDown still reaches OnMouseDown after this
			// preview handler.
			mouseEvent.Handled = false;

			var click2TrackRegionViewModel = GetClick2TrackRegionViewModelFromElement(sender as IInputElement);
			if (click2TrackRegionViewModel == null)
				return;

			Click2TrackViewModel viewModel = (Click2TrackViewModel)DataContext;

			// Acts only on a single click outside drawing mode, and only if the clicked region is
			// an instance in the view model's collection.
			if (mouseEvent.ClickCount == 1 &&
				!viewModel.IsDrawingModeEnabled)
			{
				foreach (Click2TrackRegionViewModel regionViewModel in viewModel.Click2TrackRegionViewModels)
				{
					if (regionViewModel == click2TrackRegionViewModel)
					{
						viewModel.OnObjectGotFocus(regionViewModel);
					}
				}
			}
		}

		private void OnMouseDown(object sender, MouseButtonEventArgs mouseEvent)
		{
			Focus();

			// Set for any button, not just left, so a right press also suppresses canvas leave
			// handling until the next left mouse up.
			_mouseButtonWasPressed = true;
			if (mouseEvent.MouseDevice.LeftButton == MouseButtonState.Pressed)
			{
				var canvas = sender as FrameworkElement;

				if (canvas == null)
					return;

				Click2TrackViewModel viewModel = (Click2TrackViewModel)DataContext;
				// A double click outside drawing mode takes the else branch and is passed on as a
				// normal mouse down with its position.
				if (mouseEvent.ClickCount >= 2 && viewModel.IsDrawingModeEnabled)
				{
					OnLeftMouseButtonDoubleClick(viewModel);
				}
				else
				{
					viewModel.OnMouseDown(mouseEvent.GetPosition(canvas));
				}
			}
		}

		/// <summary>
		/// WPF places its disconnected-item placeholder, of type MS.Internal.NamedObject, in
		/// DataContext when an item container is detached; a null item counts as connected.
		/// </summary>
		private bool IsItemDisconnected(object item)
		{
			if (item == null)
				return false;

			var itemType = item.GetType();

			return itemType.FullName != null && itemType.FullName.Equals("MS.Internal.NamedObject");
		}

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			var canvas = sender as Canvas;
			if (canvas == null || IsItemDisconnected(canvas.DataContext))
			{
				return;
			}

			if (canvas.DataContext is Click2TrackViewModel click2TrackViewModel)
			{
				if (click2TrackViewModel.IsDrawingModeEnabled)
				{
					click2TrackViewModel.OnMouseMove(e.GetPosition(canvas));
				}

				// Updated on every move, so the cursor follows drawing mode even when no position
				// is forwarded.
				Cursor = click2TrackViewModel.IsDrawingModeEnabled ? Cursors.Cross : Cursors.Arrow;
			}
		}

		private void OnMouseLeave(object sender, MouseEventArgs e)
		{
			// Leaves raised by a region element always reach its view model; a canvas only
			// resolves one if its DataContext is a polygon view model.
			if (sender is Canvas)
			{
				if (_mouseButtonWasPressed)
				{
					return;
				}
			}

			var viewModel = GetClick2TrackRegionViewModelFromElement(sender as IInputElement);
			viewModel?.OnMouseLeave();
		}

		private void OnLeftMouseButtonDoubleClick(Click2TrackViewModel click2TrackViewModel)
		{
			// Without a selected object that has a polygon, the double click does nothing and
			// drawing mode stays on.
			if(click2TrackViewModel.SelectedObject != null && click2TrackViewModel.SelectedObject.HasPolygon)
			{
				click2TrackViewModel.IsDrawingModeEnabled = false;
				click2TrackViewModel.SelectedObject.OnPolygonFinished();
			}
		}

		private void OnPreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (!ConfigurationManager.Conf.EnablePreviewCameraGridObjectsInMaps)
				return;

			// Uses the element under the pointer rather than the sender, so any hovered polygon
			// element resolves its region.
			IInputElement directlyOver = e.MouseDevice.DirectlyOver;
			if (directlyOver == null)
				return;

			var clickRegionViewModel = GetClick2TrackRegionViewModelFromElement(directlyOver);
			if (clickRegionViewModel == null)
				return;

			if (clickRegionViewModel.Click2TrackViewModel.IsDrawingModeEnabled) //dont update preview window when drawing new polygon
				return;

			var click2TrackControl = clickRegionViewModel.Click2TrackViewModel.Click2TrackControl;

			// Preview playback uses the region's camera with the control's current stream mode,
			// speed and time.
			var navigation = new PlaybackSetting(clickRegionViewModel.Click2TrackRegion.CameraID, click2TrackControl.StreamMode, click2TrackControl.Speed, click2TrackControl.Time);

			// Pointer position is taken relative to Click2TrackView1, and the returned code is
			// stored on the hovered region.
			clickRegionViewModel.ErrorCode = ApplicationViewModel.ViewModel.PreviewWindowHandling
				.PreviewWindowMouseMove(navigation, e.GetPosition(Click2TrackView1), this).Code;
		}

		/// <summary>
		/// Returns null when the element is not a FrameworkElement or its DataContext is not a
		/// Click2TrackPolygonViewModel.
		/// </summary>
		private Click2TrackRegionViewModel GetClick2TrackRegionViewModelFromElement(IInputElement element)
		{
			Click2TrackRegionViewModel retRegionViewModel = null;
			var frameworkElement = element as FrameworkElement;
			if (frameworkElement != null)
			{
				var polyViewModel = frameworkElement.DataContext as Click2TrackPolygonViewModel;
				if (polyViewModel != null)
				{
					retRegionViewModel = polyViewModel.Click2TrackRegionViewModel;
				}
			}

			return retRegionViewModel;
		}

		private void SetBackgroundOpacity(bool colorDepth16Bit)
		{
			if(colorDepth16Bit)
			{
				var bc = new BrushConverter();
				// ARGB string: alpha 0x04 (4 of 255, about 1.6 %) over white, nearly transparent.
				Background = (Brush)bc.ConvertFrom("#04FFFFFF");
			}
		}

		#endregion
	}
}
