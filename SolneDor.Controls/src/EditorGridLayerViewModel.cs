/*
 * Holds the editable cell layout of an editor grid. NumRows and NumColums fix the base grid, and
 * each cell is an EditorGridObjectView whose EditorGridObjectViewModel records its row, column and
 * spans; the views sit in EditorGridObjectViews for display. Each cell's view model forwards mouse
 * down, move and up to this class. A drag from one cell to another selects every cell overlapping
 * the rectangle they span, and widens it to take in joined cells that reach past it.
 * JoinSelectedGrids replaces the selection with one cell over the bounds left by the last drag,
 * SplitJoinedGrid breaks one selected cell back into 1×1 cells, and GetGridLayerLayoutDefinition
 * exports all cells as a GridLayerEntity.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ImageResources;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
	public class EditorGridLayerViewModel : DependencyObject
	{
		#region Internal -----------------------------------------------------------------------------------------------

		/// <summary>
		/// Cell where the current drag began and the cell the mouse is over now; both are set only
		/// between OnMouseDown and OnMouseUp and are read by MarkAndAddGridObjectsIntersect.
		/// </summary>
		private EditorGridObjectViewModel _startModel;
		private EditorGridObjectViewModel _mouseOverModel;

		/// <summary>
		/// Selection bounds in grid units, kept as the smallest index and the exclusive end (index
		/// plus span). MarkAndAddGridObjectsIntersect writes them and JoinSelectedGrids reads them,
		/// so a join uses the values left by the last drag.
		/// </summary>
		private double _smallestRowIndex;
		private double _smallestColumnIndex;

		private double _biggestRowIndex;
		private double _biggestColumnIndex;

		#endregion

		#region public -------------------------------------------------------------------------------------------------

		#region Constants

		/// <summary>
		/// Upper limit on NumRows times NumColums; each change callback shrinks the property just
		/// set until the product fits.
		/// </summary>
		private const int MAX_GRID_NUMBERS = 100;

		#endregion

		#region Fields

		/// <summary>
		/// Compared with NumRows times NumColums at the start of each change callback; when they
		/// are equal, the callback returns without rebuilding.
		/// </summary>
		private int _lastNumberOfGrids;
		/// <summary>
		/// True from OnMouseDown until OnMouseUp; OnMouseMove does nothing while it is false.
		/// </summary>
		private bool _isDrag;

		#endregion

		#region Properties

		/// <summary>
		/// AddControls fills this row by row, but join and split remove views and append new ones
		/// at the end, so list order need not match grid position.
		/// </summary>
		public ObservableCollection<UserControl> EditorGridObjectViews { get; set; }

		public static readonly DependencyProperty NumRowsProperty = DependencyProperty.Register("NumRows", typeof (int),
																								typeof (
																									EditorGridLayerViewModel),
																								new UIPropertyMetadata(OnNumRowsPropertyChanged));

		public int NumRows
		{
			get
			{
				return (int)GetValue(NumRowsProperty);
			}
			set
			{
				SetValue(NumRowsProperty, value);
			}
		}

		public static readonly DependencyProperty NumColumsProperty = DependencyProperty.Register("NumColums", typeof (int),
																								  typeof (
																									  EditorGridLayerViewModel),
																								  new UIPropertyMetadata(OnNumColumsPropertyChanged));

		public int NumColums
		{
			get
			{
				return (int)GetValue(NumColumsProperty);
			}
			set
			{
				SetValue(NumColumsProperty, value);
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Columns are set first while NumRows still has its default of 0, so that callback sees a
		/// product of 0, equal to _lastNumberOfGrids, and returns. Setting NumRows to 1 then gives
		/// a product of 1 and builds the single starting cell.
		/// </summary>
		public EditorGridLayerViewModel()
		{
			EditorGridObjectViews = new ObservableCollection<UserControl>();
			NumColums = 1;
			NumRows = 1;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Clamps NumRows so that NumColums times NumRows stays at or below MAX_GRID_NUMBERS. If
		/// clamping changes the value, setting NumRows again re-enters this callback with the
		/// fitted value, and that call rebuilds; otherwise it rebuilds now. Example: with 20
		/// columns, asking for 10 rows gives 200, the loop stops at 5 rows (100), and the re-entry
		/// with 5 calls AddControls.
		/// </summary>
		private static void OnNumRowsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			var layerViewModel = source as EditorGridLayerViewModel;

			if (layerViewModel._lastNumberOfGrids == layerViewModel.NumColums * layerViewModel.NumRows)
			{
				return;
			}

			var maxPossibleRows = Math.Min(layerViewModel.NumRows, MAX_GRID_NUMBERS);

			// Reduce numRows, till we are in range so that we do not get any exception.
			while (layerViewModel.NumColums * maxPossibleRows > MAX_GRID_NUMBERS)
			{
				maxPossibleRows--;
			}

			if (maxPossibleRows != layerViewModel.NumRows)
			{
				layerViewModel.NumRows = maxPossibleRows;
			}
			else
			{
				layerViewModel.AddControls();
			}
		}

		/// <summary>
		/// Same clamping for columns: with 4 rows, asking for 30 columns is cut to 25 (4 × 25 =
		/// 100), and the re-entry with 25 rebuilds the cells.
		/// </summary>
		private static void OnNumColumsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			var layerViewModel = source as EditorGridLayerViewModel;

			if (layerViewModel._lastNumberOfGrids == layerViewModel.NumColums * layerViewModel.NumRows)
			{
				return;
			}

			var maxPossibleColums = Math.Min(layerViewModel.NumColums, MAX_GRID_NUMBERS);

			// Reduce numColums, till we are in range, so that we do not get any exception.
			while (maxPossibleColums * layerViewModel.NumRows > MAX_GRID_NUMBERS)
			{
				maxPossibleColums--;
			}

			if (maxPossibleColums != layerViewModel.NumColums)
			{
				layerViewModel.NumColums = maxPossibleColums;
			}
			else
			{
				layerViewModel.AddControls();
			}
		}

		/// <summary>
		/// Add controls based on the specified rows and columns.
		/// </summary>
		public void AddControls()
		{
			// Discards every cell, joined ones and the selection included, then creates NumRows ×
			// NumColums cells of span 1. Each view gets its view model through the constructor,
			// for mouse forwarding, and as DataContext, which the other methods cast back.
			this.EditorGridObjectViews.Clear();

			for (var row = 0; row < NumRows; row++)
			{
				for (var column = 0; column < NumColums; column++)
				{
					var viewModel = new EditorGridObjectViewModel(row, column, 1, 1, this);

					var view = new EditorGridObjectView(viewModel) { DataContext = viewModel };

					this.EditorGridObjectViews.Add(view);
				}
			}
		}

		/// <summary>
		/// Join all selected grids and create one single grid.
		/// </summary>
		public void JoinSelectedGrids()
		{
			// Get all selected grids.
			var grids = new List<EditorGridObjectView>();

			foreach (var item in EditorGridObjectViews)
			{
				// Selection is read through each view's DataContext, so every item must carry an
				// EditorGridObjectViewModel or the cast throws.
				if (((EditorGridObjectViewModel)item.DataContext).IsSelected)
				{
					grids.Add((EditorGridObjectView)item);
				}
			}

			// Join them if there are more than one.
			if (grids.Count > 1)
			{
				// Remove all grids.
				foreach (var grid in grids)
				{
					this.EditorGridObjectViews.Remove(grid);
				}

				// Create single grid.
				var viewModel = new EditorGridObjectViewModel((int)_smallestRowIndex, (int)_smallestColumnIndex, (int)_biggestRowIndex - (int)_smallestRowIndex, (int)_biggestColumnIndex - (int)_smallestColumnIndex, this);
				// The merged cell runs from the smallest index to the exclusive end of the last
				// drag. Example: a selection over rows 1–2 and columns 0–2 has bounds row 1..3 and
				// column 0..3, so it gives row 1, column 0, row span 2 and column span 3.
				var view = new EditorGridObjectView(viewModel) { DataContext = viewModel };
				this.EditorGridObjectViews.Add(view);
			}
		}

		/// <summary>
		/// Split selected grid into single ones again.
		/// </summary>
		public void SplitJoinedGrid()
		{
			// Get selected grid.
			var grids = new List<EditorGridObjectView>();
			foreach (var item in EditorGridObjectViews)
			{
				if (((EditorGridObjectViewModel)item.DataContext).IsSelected)
				{
					grids.Add((EditorGridObjectView)item);
				}
			}

			// Invalid if not only one selection.
			if (grids.Count == 1)
			{
				// Its RowSpan × ColumSpan area is refilled with 1×1 cells. Example: a cell at row
				// 2, column 1 with spans 2 and 3 becomes six cells covering rows 2–3 and columns
				// 1–3. A 1×1 cell is just replaced by an equal one.
				var viewModel = (EditorGridObjectViewModel)grids[0].DataContext;

				// Remove the selected one.
				this.EditorGridObjectViews.Remove(grids[0]);

				// Iterate over all columns / rows.
				for (var i = 0; i < viewModel.RowSpan; i++)
				{
					for (var j = 0; j < viewModel.ColumSpan; j++)
					{
						// Create new grid.
						var objectViewModel = new EditorGridObjectViewModel((int)viewModel.RowIndex + i, (int)viewModel.ColumIndex + j, 1, 1, this);
						var objectView = new EditorGridObjectView(objectViewModel) { DataContext = objectViewModel };
						this.EditorGridObjectViews.Add(objectView);
					}
				}
			}
		}

		/// <summary>
		/// Exports each cell as a GridElement in EditorGridObjectViews order, together with the
		/// base row and column counts. GridElement takes the column before the row and the column
		/// span before the row span.
		/// </summary>
		public GridLayerEntity GetGridLayerLayoutDefinition()
		{
			const int galleryViewID = 10050;

			var gridRow = NumRows;
			var gridColums = NumColums;
			var gridElements = new List<GridElement>();

			foreach (EditorGridObjectView element in EditorGridObjectViews)
			{
				var gridElement = new GridElement(Guid.Empty,
												  0,
												  (int)((EditorGridObjectViewModel)element.DataContext).ColumIndex,
												  (int)((EditorGridObjectViewModel)element.DataContext).RowIndex,
												  (int)((EditorGridObjectViewModel)element.DataContext).ColumSpan,
												  (int)((EditorGridObjectViewModel)element.DataContext).RowSpan);
				gridElements.Add(gridElement);
			}

			return new GridLayerEntity(-1, Resource1.CustomGrid, galleryViewID, gridElements, gridRow, gridColums);
		}

		public void OnMouseMove(EditorGridObjectViewModel gridObjectViewModel)
		{
			// Moves without a prior OnMouseDown are ignored; during a drag, the hovered cell is
			// marked and the whole selection is recomputed from the drag start to it.
			if (_isDrag)
			{
				gridObjectViewModel.IsSelected = true;
				_mouseOverModel = gridObjectViewModel;

				MarkAndAddGridObjectsIntersect();
			}
		}

		public void OnMouseDown(EditorGridObjectViewModel gridObjectViewModel)
		{
			// Clears any earlier selection so a new drag starts from just the pressed cell.
			foreach (EditorGridObjectView item in EditorGridObjectViews)
			{
				((EditorGridObjectViewModel)item.DataContext).IsSelected = false;
			}

			_startModel = gridObjectViewModel;
			_isDrag = true;
			gridObjectViewModel.IsSelected = true;
		}

		public void OnMouseUp(EditorGridObjectViewModel gridObjectViewModel)
		{
			// Ends the drag but leaves the selection and the stored bounds in place for
			// JoinSelectedGrids and SplitJoinedGrid to act on.
			_isDrag = false;
			_startModel = null;
			_mouseOverModel = null;
		}

		/// <summary>
		/// Checks, if the specific rect contains or interacts with the grid model.
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="viewModel"></param>
		/// <returns></returns>
		private bool GridObjectContainsPoint(Rect rect, EditorGridObjectViewModel viewModel)
		{
			// Default
			if (rect.Width == 0 || rect.Height == 0)
			{
				return false;
			}

			// Define rect.
			var gridObjectRect = new Rect(viewModel.ColumIndex, viewModel.RowIndex, viewModel.ColumSpan, viewModel.RowSpan);

			// Reduce rect by 0.2 for rendering purpose.
			rect.X += 0.2;
			rect.Y += 0.2;
			// After the 0.2 shift, width and height shrink by 0.3, so the right and bottom edges
			// end 0.1 inside: bounds 1..3 become 1.2..2.9. Rect.IntersectsWith also reports
			// rectangles that only share an edge, so without this a cell starting at 3 would be
			// selected too.
			rect.Width -= 0.3;
			rect.Height -= 0.3;

			// Check if enclosed.
			var intersects = rect.IntersectsWith(gridObjectRect);

			// Check if one contains the other.
			if (!intersects)
			{
				intersects = rect.Contains(gridObjectRect);
			}

			return intersects;
		}

		/// <summary>
		/// Select all grid objects which shall be selected when dragging from case A to case B.
		/// </summary>
		private void MarkAndAddGridObjectsIntersect()
		{
			// Starts from the start cell's box and widens it to include the hovered cell, so a
			// drag in any direction covers the same area.
			_smallestRowIndex = _startModel.RowIndex;
			_smallestColumnIndex = _startModel.ColumIndex;

			_biggestRowIndex = _startModel.RowIndex + _startModel.RowSpan;
			_biggestColumnIndex = _startModel.ColumIndex + _startModel.ColumSpan;

			// Update start and end points.
			if (_mouseOverModel.ColumIndex <= _smallestColumnIndex)
			{
				_smallestColumnIndex = _mouseOverModel.ColumIndex;
			}

			if (_mouseOverModel.RowIndex <= _smallestRowIndex)
			{
				_smallestRowIndex = _mouseOverModel.RowIndex;
			}

			if ((_mouseOverModel.ColumIndex + _mouseOverModel.ColumSpan) > _biggestColumnIndex)
			{
				_biggestColumnIndex = _mouseOverModel.ColumSpan + _mouseOverModel.ColumIndex;
			}

			if ((_mouseOverModel.RowIndex + _mouseOverModel.RowSpan) > _biggestRowIndex)
			{
				_biggestRowIndex = _mouseOverModel.RowIndex + _mouseOverModel.RowSpan;
			}

			// First select all interacting grids.
			foreach (EditorGridObjectView control in EditorGridObjectViews)
			{
				var viewModel = (EditorGridObjectViewModel)control.DataContext;

				// This first pass also deselects cells outside the area, so the selection shrinks
				// again when the mouse moves back.
				if (GridObjectContainsPoint(
					new Rect(_smallestColumnIndex, _smallestRowIndex, _biggestColumnIndex - _smallestColumnIndex,
							 _biggestRowIndex - _smallestRowIndex), viewModel))
				{
					viewModel.IsSelected = true;
				}
				else
				{
					viewModel.IsSelected = false;
				}
			}

			// Further iterations and expand selection.
			for (var i = 0; i <= 2; i++)
			{
				// Reset
				_smallestRowIndex = int.MaxValue;
				// Each of the three passes takes the box of all selected cells and then adds every
				// cell overlapping it, so a joined cell reaching past the drag area pulls the area
				// wider. These passes only add to the selection and never remove from it.
				_smallestColumnIndex = int.MaxValue;

				_biggestRowIndex = 0;
				_biggestColumnIndex = 0;

				// Check interacting grids.
				foreach (EditorGridObjectView control in EditorGridObjectViews)
				{
					var viewModel = (EditorGridObjectViewModel)control.DataContext;

					if (viewModel.IsSelected)
					{
						// Update start and end points.
						if (viewModel.ColumIndex <= _smallestColumnIndex)
						{
							_smallestColumnIndex = viewModel.ColumIndex;
						}

						if (viewModel.RowIndex <= _smallestRowIndex)
						{
							_smallestRowIndex = viewModel.RowIndex;
						}

						if ((viewModel.ColumIndex + viewModel.ColumSpan) > _biggestColumnIndex)
						{
							_biggestColumnIndex = viewModel.ColumSpan + viewModel.ColumIndex;
						}

						if ((viewModel.RowIndex + viewModel.RowSpan) > _biggestRowIndex)
						{
							_biggestRowIndex = viewModel.RowIndex + viewModel.RowSpan;
						}
					}
				}

				foreach (EditorGridObjectView control in EditorGridObjectViews)
				{
					var viewModel = (EditorGridObjectViewModel)control.DataContext;

					if (GridObjectContainsPoint(
						new Rect(_smallestColumnIndex, _smallestRowIndex, _biggestColumnIndex - _smallestColumnIndex,
								_biggestRowIndex - _smallestRowIndex), viewModel))
					{
						viewModel.IsSelected = true;
					}
				}
			}
		}

		#endregion

		#endregion
	}
}
