/*
 * Holds the view-model state for one tire marker on a calibration canvas. The state covers its
 * wheel-position choice, its square size, and a line from a position-selection box to the tire's
 * center. The constructor fills the four selectable positions and selects the first one. Positions
 * can later be chosen by value through SetTireType. The owning vehicle view model assigns
 * RemoveCallback, and RemoveCommand invokes it when the user removes the tire.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class CalibrationItemTireControlViewModel : CalibrationItemControlViewModel
    {
        #region Dependency properties
        /// <summary>
        /// SelectedTireType and the two TypeSelectionCanvas properties register the shared
        /// OnPropertyChanged callback, while the four Line properties register none.
        /// </summary>
        public static readonly DependencyProperty SelectedTireTypeProperty =
            DependencyProperty.Register("SelectedTireType", typeof(Tuple<VcaCarTire, string>), typeof(CalibrationItemTireControlViewModel), new UIPropertyMetadata(null, OnPropertyChanged));

        public static readonly DependencyProperty TypeSelectionCanvasLeftProperty =
            DependencyProperty.Register("TypeSelectionCanvasLeft", typeof(double), typeof(CalibrationItemTireControlViewModel), new UIPropertyMetadata(10.0, OnPropertyChanged));

        public static readonly DependencyProperty TypeSelectionCanvasTopProperty =
            DependencyProperty.Register("TypeSelectionCanvasTop", typeof(double), typeof(CalibrationItemTireControlViewModel), new UIPropertyMetadata(10.0, OnPropertyChanged));

        /// <summary>
        /// These defaults for the line end points stay in place only until
        /// UpdateTireCalibrationLine overwrites all four.
        /// </summary>
        public static readonly DependencyProperty LineX1Property =
            DependencyProperty.Register("LineX1", typeof(double), typeof(CalibrationItemTireControlViewModel), new UIPropertyMetadata(75.0));

        public static readonly DependencyProperty LineX2Property =
            DependencyProperty.Register("LineX2", typeof(double), typeof(CalibrationItemTireControlViewModel), new UIPropertyMetadata(86.0));

        public static readonly DependencyProperty LineY1Property =
            DependencyProperty.Register("LineY1", typeof(double), typeof(CalibrationItemTireControlViewModel), new UIPropertyMetadata(15.0));

        public static readonly DependencyProperty LineY2Property =
            DependencyProperty.Register("LineY2", typeof(double), typeof(CalibrationItemTireControlViewModel), new UIPropertyMetadata(59.0));

        public Tuple<VcaCarTire, string> SelectedTireType
        {
            get { return (Tuple<VcaCarTire, string>)GetValue(SelectedTireTypeProperty); }
            set { SetValue(SelectedTireTypeProperty, value); }
        }

        public double TypeSelectionCanvasLeft
        {
            get { return (double) GetValue(TypeSelectionCanvasLeftProperty); }
            set { SetValue(TypeSelectionCanvasLeftProperty, value); }
        }

        public double TypeSelectionCanvasTop
        {
            get { return (double) GetValue(TypeSelectionCanvasTopProperty); }
            set { SetValue(TypeSelectionCanvasTopProperty, value); }
        }

        public double LineX1
        {
            get { return (double) GetValue(LineX1Property); }
            set { SetValue(LineX1Property, value); }
        }

        public double LineX2
        {
            get { return (double) GetValue(LineX2Property); }
            set { SetValue(LineX2Property, value); }
        }

        public double LineY1
        {
            get { return (double) GetValue(LineY1Property); }
            set { SetValue(LineY1Property, value); }
        }

        public double LineY2
        {
            get { return (double) GetValue(LineY2Property); }
            set { SetValue(LineY2Property, value); }
        }
        #endregion

        #region Tire View Model vars
        /// <summary>
        /// The owning vehicle view model assigns this when the tire is added. Until then,
        /// RemoveCommand does nothing.
        /// </summary>
        public Action<CalibrationItemTireControlViewModel> RemoveCallback;
        public double SizeOfTire { get; protected set; }

        public double WidthOfCombobox { get; protected set; }

        public double HeightOfCombobox { get; protected set; }

        /// <summary>
        /// Converts between the tire's center and the top-left corner stored in
        /// CanvasLeft/CanvasTop by shifting half of SizeOfTire. With the size of 20, setting the
        /// center to (50, 50) stores (40, 40), and reading returns (50, 50) again.
        /// </summary>
        public Point TireCenterPoint
        {
            get
            {
                var xPosition = CanvasLeft + SizeOfTire / 2;
                var yPosition = CanvasTop + SizeOfTire / 2;
                return new Point(xPosition, yPosition);
            }
            set
            {
                var point = value;
                CanvasLeft = point.X - SizeOfTire / 2;
                CanvasTop = point.Y - SizeOfTire / 2;
            }
        }

        public System.Windows.Input.ICommand RemoveCommand { get; protected set; }

        public ObservableCollection<Tuple<VcaCarTire, string>> TirePositionsBinding { get; protected set; }
        #endregion

        /// <summary>
        /// The collection must exist before InitTirePositionsBinding fills it. The control's Width
        /// and Height are set equal to SizeOfTire, so the marker is square.
        /// </summary>
        public CalibrationItemTireControlViewModel()
        {
            TirePositionsBinding = new ObservableCollection<Tuple<VcaCarTire, string>>();
            InitTirePositionsBinding();
            SizeOfTire = 20.0;
            WidthOfCombobox = 90.0;
            HeightOfCombobox = 20.0;
            Width = SizeOfTire;
            Height = SizeOfTire;

            RemoveCommand = new RelayCommand(p => RemoveCommandHandler());
        }

        /// <summary>
        /// Clears the list first, so calling this again never leaves duplicate entries. It then
        /// selects FrontLeft as the initial position.
        /// </summary>
        private void InitTirePositionsBinding()
        {
            TirePositionsBinding.Clear();
            TirePositionsBinding.Add(new Tuple<VcaCarTire, string>(VcaCarTire.FrontLeft, Resource1.VcaCalibrationTire_FrontLeft)); // Front Left
            TirePositionsBinding.Add(new Tuple<VcaCarTire, string>(VcaCarTire.FrontRight, Resource1.VcaCalibrationTire_FrontRight));  // Front Right
            TirePositionsBinding.Add(new Tuple<VcaCarTire, string>(VcaCarTire.RearLeft, Resource1.VcaCalibrationTire_RearLeft)); // Rear Left
            TirePositionsBinding.Add(new Tuple<VcaCarTire, string>(VcaCarTire.RearRight, Resource1.VcaCalibrationTire_RearRight)); // Rear Right
            SelectedTireType = TirePositionsBinding[0];
        }

        /// <summary>
        /// Draws the connector from the center of the selection box to the center of the tire. It
        /// assumes the box measures WidthOfCombobox by HeightOfCombobox. For example, a box at (10,
        /// 10) gives (55, 20), and a tire at (40, 40) gives (50, 50).
        /// </summary>
        public void UpdateTireCalibrationLine()
        {
            var typeSelectionTopLeftX = TypeSelectionCanvasLeft;
            var typeSelectionTopLeftY = TypeSelectionCanvasTop;
            LineX1 = typeSelectionTopLeftX + WidthOfCombobox / 2;
            LineY1 = typeSelectionTopLeftY + HeightOfCombobox / 2;
            LineX2 = CanvasLeft + SizeOfTire / 2;
            LineY2 = CanvasTop + SizeOfTire / 2;
        }

        /// <summary>
        /// Selects the first entry whose position matches. For a value that is not in the list, the
        /// current selection stays unchanged.
        /// </summary>
        public void SetTireType(VcaCarTire type)
        {
            foreach (var item in TirePositionsBinding)
            {
                if (item.Item1 == type)
                {
                    SelectedTireType = item;
                    return;
                }
            }
        }

        /// <summary>
        /// Passes this instance to the callback so the owner can find and remove the matching
        /// control.
        /// </summary>
        private void RemoveCommandHandler()
        {
            if (RemoveCallback == null)
            {
                return;
            }

            RemoveCallback(this);
        }
    }
}
