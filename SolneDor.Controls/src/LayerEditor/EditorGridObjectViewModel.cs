/*
 * Holds one cell of the layer editor grid: its row and column position, its spans, a background
 * image, and a border thickness that also acts as the selection flag. Positions and spans are
 * stored as doubles but set from ints. Each change raises PropertyChanged through MvvmLight's Set,
 * which skips unchanged values. Mouse calls pass the cell itself to the owning
 * EditorGridLayerViewModel.
 */
using SolneDor.ImageResources;
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace SolneDor.Controls.LayerEditor
{
    public class EditorGridObjectViewModel : GalaSoft.MvvmLight.ObservableObject
    {
        #region Properties

        private ImageIdentifier _backgroundImageID = ImageIdentifier.Empty;

        public ImageIdentifier BackgroundImageID
        {
            get { return _backgroundImageID; }
            set { Set(ref _backgroundImageID, value, "BackgroundImageID"); }
        }

        private double _rowIndex;

        public double RowIndex
        {
            get { return _rowIndex; }
            set { Set(ref _rowIndex, value, "RowIndex"); }
        }

        private double _columIndex;

        public double ColumIndex
        {
            get { return _columIndex; }
            set { Set(ref _columIndex, value, "ColumIndex"); }
        }

        private double _columSpan;

        public double ColumSpan
        {
            get { return _columSpan; }
            set { Set(ref _columSpan, value, "ColumSpan"); }
        }

        private double _rowSpan;

        public double RowSpan
        {
            get { return _rowSpan; }
            set { Set(ref _rowSpan, value, "RowSpan"); }
        }

        private double _borderThickness;

        public double BorderThickness
        {
            get { return _borderThickness; }
            set
            {
                Set(ref _borderThickness, value, "BorderThickness");
            }
        }

        /// <summary>
        /// Selection is derived from BorderThickness rather than stored. Setting true gives a
        /// border of 5 and false gives 0, and any positive thickness reads back as selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                if (BorderThickness > 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    BorderThickness = 5;
                }
                else
                {
                    BorderThickness = 0;
                }
            }
        }


        #endregion //Properties

        #region Attributes

        private EditorGridLayerViewModel _layerViewModel;

        #endregion

        #region Constructor and Window Loaded

        /// <summary>
        /// Parameter order is row index, column index, row span, column span. The layer view model
        /// is kept so that mouse calls can reach it.
        /// </summary>
        public EditorGridObjectViewModel(int rowIndex, int columIndex, int rowSpan, int columSpan, EditorGridLayerViewModel layerViewModel)
        {

            RowIndex = rowIndex;
            ColumIndex = columIndex;
            ColumSpan = columSpan;
            RowSpan = rowSpan;
            _layerViewModel = layerViewModel;
            BackgroundImageID = new ImageIdentifier() {InstallationID = Guid.Empty, MediaID = 11004, Size = 800};
        }

        #endregion //Constructor and Window Loaded

        #region MouseFunctions

        /// <summary>
        /// Each handler passes this cell so the layer view model knows which cell started the drag
        /// or is under the pointer.
        /// </summary>
        public void OnMouseDown()
        {
            _layerViewModel.OnMouseDown(this);
        }

        public void OnMouseMove()
        {
            _layerViewModel.OnMouseMove(this);
        }

        public void OnMouseUp()
        {
            _layerViewModel.OnMouseUp(this);
        }

        #endregion //MouseFunctions
    }
}
