/*
 * Holds one detection region's settings and its polygon points as dependency properties that a
 * view can bind to. Only changes to Name and ShapeType go through OnPropertyChanged and invoke
 * RegionChanged. Sensitivity, DeadTime, the thresholds, IsReadOnly and edits to Points raise
 * nothing here. Points can be preset to a unit-square outline, and DeepCopy builds a separate
 * instance with the same settings and points.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    public class RegionViewModel : DependencyObject
    {
        #region Members/Properties/Delegates

        /// <summary>
        /// Every constructor leaves this false, and nothing in this class sets it to true.
        /// </summary>
        public bool IsModified = false;

        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(RegionViewModel), new UIPropertyMetadata("", OnPropertyChanged));

        public static readonly DependencyProperty ShapeTypeProperty =
            DependencyProperty.Register("ShapeType", typeof(SolneDor.Base.ShapeType), typeof(RegionViewModel), new UIPropertyMetadata(ShapeType.UNKNOWN, OnPropertyChanged));

        public static readonly DependencyProperty SensitivityProperty =
          DependencyProperty.Register("Sensitivity", typeof(double), typeof(RegionViewModel), new UIPropertyMetadata((double)0));

        public static readonly DependencyProperty DeadTimeProperty =
            DependencyProperty.Register("DeadTime", typeof(long), typeof(RegionViewModel), new UIPropertyMetadata((long)0));

        public static readonly DependencyProperty ThresholdProperty =
            DependencyProperty.Register("Threshold", typeof(double), typeof(RegionViewModel), new UIPropertyMetadata(50.0));

        public static readonly DependencyProperty AbsoluteThresholdProperty =
            DependencyProperty.Register("AbsoluteThresholdProperty", typeof(double), typeof(RegionViewModel), new UIPropertyMetadata(-1.0));

        /// <summary>
        /// Defaults to true and no constructor changes it, so a new region is read-only until a
        /// caller sets it otherwise.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(RegionViewModel), new UIPropertyMetadata(true));

        /// <summary>
        /// A public field that this class never listens to, so adding or removing points raises no
        /// RegionChanged.
        /// </summary>
        public ObservableCollection<Point> Points = new ObservableCollection<Point>();

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public double Sensitivity
        {
            get { return (double)GetValue(SensitivityProperty); }
            set { SetValue(SensitivityProperty, value); }
        }

        public long DeadTime
        {
            get { return (long)GetValue(DeadTimeProperty); }
            set { SetValue(DeadTimeProperty, value); }
        }

        public double Threshold
        {
            get { return (double)GetValue(ThresholdProperty); }
            set { SetValue(ThresholdProperty, value); }
        }

        public double AbsoluteThreshold
        {
            get { return (double)GetValue(AbsoluteThresholdProperty); }
            set { SetValue(AbsoluteThresholdProperty, value); }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public ShapeType ShapeType
        {
            get { return (SolneDor.Base.ShapeType)GetValue(ShapeTypeProperty); }
            set { SetValue(ShapeTypeProperty, value); }
        }

        /// <summary>
        /// A plain property, not a dependency property, so setting it notifies no one.
        /// </summary>
        public long TriggerId { get; set; }

        public Action<RegionViewModel> RegionChanged;
        #endregion

        #region Constructor
     
        /// <summary>
        /// Points stay empty here. RegionChanged is still null while these setters run, so building
        /// a region notifies no listener.
        /// </summary>
        public RegionViewModel(string name, SolneDor.Base.ShapeType type, long triggerID,
                                    double threshold, double absoluteThreshold, long deadTime,
                                    double sensitivity)
        {
            Name = name;
            ShapeType = type;
            TriggerId = triggerID;
            Threshold = threshold;
            DeadTime = deadTime;
            Sensitivity = sensitivity;
            AbsoluteThreshold = absoluteThreshold;
            IsFullFrame = false;
            this.IsModified = false;
        }

        /// <summary>
        /// Points are filled with the full-frame square only when isFullFrame is true.
        /// </summary>
        public RegionViewModel(string name, SolneDor.Base.ShapeType type, long triggerID,
                                    double threshold, double absoluteThreshold, long deadTime,
                                    double sensitivity, bool isFullFrame)
        {
            Name = name;
            ShapeType = type;
            TriggerId = triggerID;
            Threshold = threshold;
            DeadTime = deadTime;
            Sensitivity = sensitivity;
            AbsoluteThreshold = absoluteThreshold;
            IsFullFrame = isFullFrame;
            if (isFullFrame)
            {
                // The helper appends without clearing, and it is called only from here, while
                // Points is still empty.
                SetPoints2FullFrame();
            }
            this.IsModified = false;
        }

        public RegionViewModel()
        {
            this.IsModified = false;
        }

        /// <summary>
        /// Unit square from (0,0) to (1,1), with the first corner repeated last to close the ring:
        /// five points in all.
        /// </summary>
        private void SetPoints2FullFrame()
        {
            Points.Add(new Point(0, 0));
            Points.Add(new Point(1, 0));
            Points.Add(new Point(1, 1));
            Points.Add(new Point(0, 1));
            Points.Add(new Point(0, 0));

        }

        #endregion
   
        /// <summary>
        /// Shared change callback of NameProperty and ShapeTypeProperty; WPF invokes it only when
        /// the effective value changes.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var view = source as RegionViewModel;

            if(view != null)
            {
                view.FireRegionChanged();
            }
        }
   
        private void FireRegionChanged()
        {
            if(this.RegionChanged != null)
            {
                RegionChanged(this);
            }
        }

        #region Properties
        public bool IsFullFrame { get; set; }

        #endregion

        /// <summary>
        /// Performs a deep copy of this object
        /// </summary>
        /// <returns></returns>
        public RegionViewModel DeepCopy()
        {
            // Uses the constructor without isFullFrame, so no square is added, then copies
            // IsFullFrame and the source points; the full-frame constructor would double the
            // outline. Point is a struct, so each copied point is independent. IsReadOnly,
            // IsModified and RegionChanged listeners are not carried over: the copy is read-only,
            // unmodified and has no listeners.
            var copy = new RegionViewModel(this.Name, this.ShapeType, this.TriggerId, this.Threshold, this.AbsoluteThreshold, this.DeadTime, this.Sensitivity);
            copy.IsFullFrame = this.IsFullFrame;
            foreach (Point p in this.Points)
            {
                copy.Points.Add(p);
            }
            return copy;
        }

    }
}
