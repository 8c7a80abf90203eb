/*
 * Describes one analysis region as dependency properties the UI can bind to, together with a list
 * of outline points. Only changes of Name or ShapeType call the RegionChanged handler. A full
 * frame region gets a closed unit square outline at construction, and DeepCopy builds a separate
 * copy through the same constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    public class RegionViewModel : DependencyObject
    {
        /// <summary>
        /// Registered with OnPropertyChanged, like ShapeType, so edits of either reach
        /// RegionChanged; the other properties change without notification.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string),
            typeof(RegionViewModel), new UIPropertyMetadata("", OnPropertyChanged));

        public static readonly DependencyProperty ShapeTypeProperty = DependencyProperty.Register("ShapeType", typeof(ShapeType),
            typeof(RegionViewModel), new UIPropertyMetadata(ShapeType.None, OnPropertyChanged));

        public static readonly DependencyProperty SensitivityProperty = DependencyProperty.Register("Sensitivity",
            typeof(double), typeof(RegionViewModel), new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty DeadTimeProperty = DependencyProperty.Register("DeadTime",
           typeof(long), typeof(RegionViewModel), new UIPropertyMetadata(0L));

        public static readonly DependencyProperty ThresholdProperty = DependencyProperty.Register("Threshold",
           typeof(double), typeof(RegionViewModel), new UIPropertyMetadata(50.0));

        public static readonly DependencyProperty AbsoluteThresholdProperty = DependencyProperty.Register("AbsoluteThresholdProperty",
           typeof(double), typeof(RegionViewModel), new UIPropertyMetadata(-1.0));

        /// <summary>
        /// Regions start read-only unless a caller clears this flag.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly",
            typeof(Boolean), typeof(RegionViewModel), new UIPropertyMetadata(true));



        public Boolean IsReadOnly
        {
            get { return (Boolean)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public double Sensitivity
        {
            get { return (double)GetValue(RegionViewModel.SensitivityProperty); }
            set { SetValue(RegionViewModel.SensitivityProperty, value); }
        }

        public long DeadTime
        {
            get { return (long)GetValue(RegionViewModel.DeadTimeProperty); }
            set { SetValue(RegionViewModel.DeadTimeProperty, value); }
        }

        public double Threshold
        {
            get { return (double)GetValue(RegionViewModel.ThresholdProperty); }
            set { SetValue(RegionViewModel.ThresholdProperty, value); }
        }

        public double AbsoluteThreshold
        {
            get { return (double)GetValue(RegionViewModel.AbsoluteThresholdProperty); }
            set { SetValue(RegionViewModel.AbsoluteThresholdProperty, value); }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public ShapeType ShapeType
        {
            get { return (ShapeType)GetValue(ShapeTypeProperty); }
            set { SetValue(ShapeTypeProperty, value); }
        }

        /// <summary>
        /// Plain property, so changing it raises no RegionChanged.
        /// </summary>
        public long TriggerId { get; set; }        
        /// <summary>
        /// Public field that the constructors reset to false; nothing in this class sets it to
        /// true.
        /// </summary>
        public Boolean IsModified;

        /// <summary>
        /// A public delegate field rather than an event, so any caller can replace or clear it. It
        /// is still null while a constructor runs, so the constructors' Name and ShapeType writes
        /// notify nobody.
        /// </summary>
        public Action<RegionViewModel> RegionChanged;

        private static void OnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            RegionViewModel viewModel = source as RegionViewModel;

            if (viewModel != null)
            {
                viewModel.FireRegionChanged();
            }
        }

        /// <summary>
        /// Points are not passed to the constructors, so callers fill them after construction
        /// unless the full frame constructor is used with isFullFrame true.
        /// </summary>
        public ObservableCollection<Point> Points = new ObservableCollection<Point>();

        /// <summary>
        /// Leaves Points empty and IsFullFrame false.
        /// </summary>
        public RegionViewModel(string name, ShapeType type, long triggerID, double threshold, double absoluteThreshold, long deadTime, double sensitivity)
        {
            Name = name;
            ShapeType = type;
            TriggerId = triggerID;
            Threshold = threshold;
            DeadTime = deadTime;
            Sensitivity = sensitivity;
            AbsoluteThreshold = absoluteThreshold;
            IsFullFrame = false;
            IsModified = false;
        }

        public RegionViewModel(string name, ShapeType type, long triggerID, double threshold, double absoluteThreshold, long deadTime, double sensitivity, bool isFullFrame)
        {
            Name = name;
            ShapeType = type;
            TriggerId = triggerID;
            Threshold = threshold;
            DeadTime = deadTime;
            Sensitivity = sensitivity;
            AbsoluteThreshold = absoluteThreshold;
            IsFullFrame = isFullFrame;
            // Only a full frame region starts with the unit square outline.
            if (isFullFrame)
            {
                SetPoints2FullFrame();
            }
            IsModified = false;
        }

        /// <summary>
        /// Leaves every dependency property at its registered default, such as Threshold 50,
        /// AbsoluteThreshold -1 and IsReadOnly true, with an empty outline and TriggerId 0.
        /// </summary>
        public RegionViewModel()
        {
            IsModified = false;
        }

        /// <summary>
        /// Appends rather than replaces: the five points form a closed square from (0,0) to (1,1),
        /// with the last repeating the first, so calling this on a filled list would add a second
        /// outline.
        /// </summary>
        private void SetPoints2FullFrame()
        {
            Points.Add(new Point(0, 0));
            Points.Add(new Point(1, 0));
            Points.Add(new Point(1, 1));
            Points.Add(new Point(0, 1));
            Points.Add(new Point(0, 0));            
        }

        private void FireRegionChanged()
        {
            if (RegionChanged != null)
            {
                RegionChanged(this);
            }
        }

        /// <summary>
        /// Only recorded; changing it later does not alter Points.
        /// </summary>
        public Boolean IsFullFrame { get; set; }

        /// <summary>
        /// Goes through the full frame constructor, then the copy's points are replaced with this
        /// region's Points; IsModified and the RegionChanged handler are not copied.
        /// </summary>
        public RegionViewModel DeepCopy()
        {
            // For a full frame region this constructor adds the square first, and the Clear below
            // discards it.
            RegionViewModel copy = new RegionViewModel(Name, ShapeType, TriggerId, Threshold, AbsoluteThreshold, DeadTime, Sensitivity, IsFullFrame);
            copy.Points.Clear();
            // Point is a value type, so each added point is an independent copy and edits to one
            // region's outline never show in the other.
            foreach (Point point in Points)
            {
                copy.Points.Add(point);
            }
            return copy;
        }
    }
}
