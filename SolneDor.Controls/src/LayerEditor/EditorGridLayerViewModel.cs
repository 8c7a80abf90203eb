/*
 * Models an editable layout grid. The user sets row and column counts, drag-selects a rectangle of
 * cells, then merges it into one spanning cell or splits a merged cell back into single cells.
 * Changing NumRows or NumColumns caps the cell count at 100 and rebuilds every cell, which drops
 * any merges. Cell view models route mouse events here: OnMouseDown starts a drag, OnMouseMove
 * grows the selection and its bounding box, and OnMouseUp ends the drag but keeps both for
 * JoinSelectedGrids. GetGridLayerLayoutDefinition converts the cells into a GridLayerEntity.
 */
using SolneDor.BusinessLogic.HeavyweightEntities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using SolneDor.ImageResources;

namespace SolneDor.Controls.LayerEditor
{
    public class EditorGridLayerViewModel : GalaSoft.MvvmLight.ObservableObject
    {
        #region Properties

        /// <summary>
        /// Every entry added is an EditorGridObjectView, which the loops below rely on when
        /// casting.
        /// </summary>
        public ObservableCollection<UserControl> EditorGridObjectViews { get; set; }

        private int _numRows;

        public int NumRows
        {
            get
            {
                return _numRows;
            }
            set
            {
                if (Set(ref _numRows, value, "NumRows"))
                {
                    OnNumRowsPropertyChanged();
                }
            }
        }

        private int _numColumns;

        public int NumColumns
        {
            get
            {
                return _numColumns;
            }
            set
            {
                if(Set(ref _numColumns, value, "NumColumns"))
                {
                    OnNumColumsPropertyChanged();
                } 
            }
        }

        #endregion //Properties

        #region Attributes

        private EditorGridObjectViewModel _startModel;
        private EditorGridObjectViewModel _mouseOverModel;
        /// <summary>
        /// Bounding box of the selection in grid units. The biggest values are one past the last
        /// row or column, and they outlive OnMouseUp because JoinSelectedGrids reads them.
        /// </summary>
        private double _smallestRowIndex;
        private double _smallestColumnIndex;
        private double _biggestRowIndex;
        private double _biggestColumnIndex;

        private const int MAX_GRID_NUMBERS = 100;
        private int _lastNumberOfGrids;
        private bool _isDrag = false;

        #endregion //Attributes

        #region Constructor and Window Loaded

        /// <summary>
        /// Columns are set first. NumRows is still 0 at that point, so 1 × 0 equals the initial
        /// _lastNumberOfGrids of 0 and the column handler returns. Setting NumRows to 1 then gives
        /// 1 × 1, so AddControls builds the single starting cell.
        /// </summary>
        public EditorGridLayerViewModel()
        {
            EditorGridObjectViews = new ObservableCollection<UserControl>();
            NumColumns = 1;
            NumRows = 1;
        }

        #endregion ///Constructor and Window Loaded

        #region PropertyChanged

        /// <summary>
        /// Caps rows so that rows × columns stays at or below MAX_GRID_NUMBERS. Example: with 10
        /// columns, asking for 15 rows gives 150, so numRows drops to 10 and is written back. That
        /// re-enters this handler through the setter with 10 rows, which fits, and only that second
        /// call runs AddControls.
        /// </summary>
        private void OnNumRowsPropertyChanged()
        {
            if(_lastNumberOfGrids == NumColumns* NumRows)
            {
                return;
            }

            //NumRows has been changed
            int numRows = NumRows;
            numRows = (numRows > MAX_GRID_NUMBERS) ? MAX_GRID_NUMBERS : numRows;
            while (NumColumns * numRows > MAX_GRID_NUMBERS)
            {
                --numRows;
            }

            //Set NumRow b
            if (numRows != NumRows)
            {
                NumRows = numRows;
            }
            else
            {
                AddControls();
            }
        }

        /// <summary>
        /// Mirrors the row handler. With 4 rows, a request for 30 columns is cut to 25 before the
        /// re-entrant call runs AddControls.
        /// </summary>
        private void OnNumColumsPropertyChanged()
        {
            //NumColumns has been changed.
            if (_lastNumberOfGrids == NumColumns * NumRows)
            {
                return;
            }

            int numColumns = NumColumns;
            numColumns = (numColumns > MAX_GRID_NUMBERS) ? MAX_GRID_NUMBERS : numColumns;
            while (numColumns * NumRows > MAX_GRID_NUMBERS)
            {
                --numColumns;
            }

            //Set Column b
            if (numColumns != NumColumns)
            {
                NumColumns = numColumns;
            }
            else
            {
                AddControls();
            }
        }

        #endregion //PropertyChanged

        #region HelpFunctions

        /// <summary>
        /// Discards all cells, merged ones included, and creates NumRows × NumColumns single cells.
        /// The outer loop value becomes the row index and the inner one the column index, so 2 rows
        /// and 3 columns give cells (0,0) through (1,2).
        /// </summary>
        public void AddControls()
        {
            //First clear all old GridItems
            EditorGridObjectViews.Clear();

            for (int col = 0; col < NumRows; col++)
            {
                for (int row = 0; row < NumColumns; row++)
                {
                    EditorGridObjectViewModel viewModel = new EditorGridObjectViewModel(col, row, 1, 1, this);
                    System.Windows.Controls.UserControl newControl = new EditorGridObjectView(viewModel) { DataContext = viewModel };
                    EditorGridObjectViews.Add(newControl);
                }
            }
        }

        /// <summary>
        /// Runs only when more than one cell is selected. It removes the selected views and adds
        /// one cell built from the bounds left by the last MarkAndAddGridObjectsIntersect run.
        /// Example: rows 0 to 2 and columns 1 to 3 yield a cell at row 0, column 1, spanning 2 rows
        /// and 2 columns.
        /// </summary>
        public void JoinSelectedGrids()
        {
            List<EditorGridObjectView> selectedControls = new List<EditorGridObjectView>();
            foreach (EditorGridObjectView control in EditorGridObjectViews)
            {
                if (((EditorGridObjectViewModel)control.DataContext).IsSelected)
                {
                    selectedControls.Add(control);
                }
            }
            if (selectedControls.Count > 1)
            {
                foreach (var removeControl in selectedControls)
                {
                    EditorGridObjectViews.Remove(removeControl);
                }
                EditorGridObjectViewModel viewModel = new EditorGridObjectViewModel((int)_smallestRowIndex, (int)_smallestColumnIndex, (int)_biggestRowIndex - (int)_smallestRowIndex, (int)_biggestColumnIndex - (int)_smallestColumnIndex, this);
                System.Windows.Controls.UserControl newControl = new EditorGridObjectView(viewModel) { DataContext = viewModel };
                EditorGridObjectViews.Add(newControl);
            }
        }

        /// <summary>
        /// Runs only when exactly one cell is selected and replaces it with RowSpan × ColumSpan
        /// single cells. A cell at row 1, column 0 spanning 2 rows and 3 columns becomes six cells
        /// covering rows 1 to 2 and columns 0 to 2. All the new cells start unselected.
        /// </summary>
        public void SplitJoinedGrid()
        {
            List<EditorGridObjectView> selectedControls = new List<EditorGridObjectView>();
            foreach (EditorGridObjectView control in EditorGridObjectViews)
            {
                if (((EditorGridObjectViewModel)control.DataContext).IsSelected)
                {
                    selectedControls.Add(control);
                }
            }
            if (selectedControls.Count == 1)
            {
                EditorGridObjectViewModel viewModel = (EditorGridObjectViewModel)selectedControls[0].DataContext;
                EditorGridObjectViews.Remove(selectedControls[0]);
                for (int row = 0; row < viewModel.RowSpan; row++)
                {
                    for (int col = 0; col < viewModel.ColumSpan; col++)
                    {
                        EditorGridObjectViewModel viewModelNew = new EditorGridObjectViewModel((int)viewModel.RowIndex + row, (int)viewModel.ColumIndex + col, 1, 1, this);
                        System.Windows.Controls.UserControl newControl = new EditorGridObjectView(viewModelNew) { DataContext = viewModelNew };
                        EditorGridObjectViews.Add(newControl);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one GridElement per current cell, passing column index, row index, column span
        /// and row span in that order, with the double values truncated to int.
        /// </summary>
        public GridLayerEntity GetGridLayerLayoutDefinition()
        {
            int rows = NumRows;
            int columns = NumColumns;

            List<GridElement> gridItems = new List<GridElement>();
            foreach (EditorGridObjectView control in EditorGridObjectViews)
            {
                GridElement item = new GridElement(Guid.Empty, 0, (int)(((EditorGridObjectViewModel)control.DataContext).ColumIndex), (int)(((EditorGridObjectViewModel)control.DataContext).RowIndex), (int)(((EditorGridObjectViewModel)control.DataContext).ColumSpan), (int)(((EditorGridObjectViewModel)control.DataContext).RowSpan));
                gridItems.Add(item);
            }
            return new GridLayerEntity(-1, SolneDor.TextResources.Resource1.CustomGrid, 10050, gridItems, rows, columns);
        }

        #endregion //HelpFunctions

        #region MouseFunctions

        /// <summary>
        /// Ignored unless a drag is running, so plain hovering selects nothing.
        /// </summary>
        public void OnMouseMove(EditorGridObjectViewModel gridObjectViewModel)
        {
            if (_isDrag)
            {
                gridObjectViewModel.IsSelected = true;
                _mouseOverModel = gridObjectViewModel;
                //Mark all selected GridObjectViewModels and remove the ones not selected
                MarkAndAddGridObjectsIntersect();
            }
        }

        /// <summary>
        /// Clears every selection first, so each drag starts a fresh rectangle at the pressed cell.
        /// </summary>
        public void OnMouseDown(EditorGridObjectViewModel gridObjectViewModel)
        {
            foreach (UserControl control in EditorGridObjectViews)
            {
                ((EditorGridObjectViewModel)((EditorGridObjectView)control).DataContext).IsSelected = false;
            }
            _startModel = gridObjectViewModel;
            this._isDrag = true;
            gridObjectViewModel.IsSelected = true;
        }

        /// <summary>
        /// Ends the drag but leaves the selected cells and bounding fields in place for
        /// JoinSelectedGrids and SplitJoinedGrid.
        /// </summary>
        public void OnMouseUp(EditorGridObjectViewModel gridObjectViewModel)
        {
            _isDrag = false;
            _startModel = null;
            _mouseOverModel = null;
        }

        #endregion //MouseFunctions

        #region HelperFunctions

        /// <summary>
        /// Shifts the rectangle by 0.2 and shrinks it by 0.3, so it spans X + 0.2 to X + Width −
        /// 0.1. This excludes cells that merely touch its edges, which Rect.IntersectsWith would
        /// otherwise count. Example: a selection of (0,0,1,1) becomes 0.2 to 0.9, so the cell at
        /// column 1 is not hit. A rectangle with zero width or height matches nothing.
        /// </summary>
        private bool GridObjectContainsPoint(Rect rect, EditorGridObjectViewModel viewModel)
        {
            if (rect.Width == 0 || rect.Height == 0)
            {
                return false;
            }
            Rect gridObjectRect = new Rect(viewModel.ColumIndex, viewModel.RowIndex, viewModel.ColumSpan, viewModel.RowSpan);
            rect.X = rect.X + 0.2;
            rect.Y = rect.Y + 0.2;
            rect.Width -= 0.3;
            rect.Height -= 0.3;
            bool isInRect = rect.IntersectsWith(gridObjectRect);
            if (!isInRect)
            {
                isInRect = rect.Contains(gridObjectRect);
            }
            return isInRect;
        }

        /// <summary>
        /// Selects every cell overlapping the box around the start cell and the hovered cell, and
        /// clears all others. A merged cell can reach outside that box, so the loop below rebuilds
        /// the box from all selected cells and adds any newly overlapping cells. It repeats this
        /// three times, letting the selection widen around such cells.
        /// </summary>
        private void MarkAndAddGridObjectsIntersect()
        {
            //Calculate maximal rect
            _smallestRowIndex = _startModel.RowIndex;
            _smallestColumnIndex = _startModel.ColumIndex;
            _biggestRowIndex = _startModel.RowIndex + _startModel.RowSpan;
            _biggestColumnIndex = _startModel.ColumIndex + _startModel.ColumSpan;

            SetSmallestAndBiggestIndices(_mouseOverModel);

            //First select all intersecting with the initial rect
            foreach (UserControl control in EditorGridObjectViews)
            {
                EditorGridObjectViewModel viewModel = (EditorGridObjectViewModel)((EditorGridObjectView)control).DataContext;
                //Calc rect for viewModel
                if (GridObjectContainsPoint(new Rect(_smallestColumnIndex, _smallestRowIndex, _biggestColumnIndex - _smallestColumnIndex, _biggestRowIndex - _smallestRowIndex), viewModel))
                {
                    viewModel.IsSelected = true;
                }
                else
                {
                    viewModel.IsSelected = false;
                }
            }

            for (int i = 0; i <= 2; ++i)
            {
                _smallestRowIndex = int.MaxValue;
                _smallestColumnIndex = int.MaxValue;
                _biggestRowIndex = 0;
                _biggestColumnIndex = 0;
                foreach (UserControl control in EditorGridObjectViews)
                {
                    EditorGridObjectViewModel viewModel = (EditorGridObjectViewModel)((EditorGridObjectView)control).DataContext;
                    if (viewModel.IsSelected)
                    {
                        SetSmallestAndBiggestIndices(viewModel);
                    }
                }
                //Recalculate rect
                foreach (UserControl control in EditorGridObjectViews)
                {
                    EditorGridObjectViewModel viewModel = (EditorGridObjectViewModel)((EditorGridObjectView)control).DataContext;
                    //Calc new rect for viewModel
                    if (GridObjectContainsPoint(new Rect(_smallestColumnIndex, _smallestRowIndex, _biggestColumnIndex - _smallestColumnIndex, _biggestRowIndex - _smallestRowIndex), viewModel))
                    {
                        viewModel.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Widens the box to include the model's cell, with exclusive upper edges. Example: a cell
        /// at column 2 spanning 2 columns pushes _biggestColumnIndex to 4.
        /// </summary>
        private void SetSmallestAndBiggestIndices(EditorGridObjectViewModel model)
        {
            if(model.ColumIndex <= _smallestColumnIndex)
            {
                _smallestColumnIndex = model.ColumIndex;
            }

            if(model.RowIndex <= _smallestRowIndex)
            {
                _smallestRowIndex = model.RowIndex;
            }

            if((model.ColumIndex + model.ColumSpan) > _biggestColumnIndex)
            {
                _biggestColumnIndex = model.ColumSpan + model.ColumIndex;
            }

            if((model.RowIndex + model.RowSpan) > _biggestRowIndex)
            {
                _biggestRowIndex = model.RowIndex + model.RowSpan;
            }
        }

        #endregion //HelperFunctions
    }
}
