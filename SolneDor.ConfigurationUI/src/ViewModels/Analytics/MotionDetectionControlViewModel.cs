/*
 * Draws a scrolling bar chart of motion detection values. Each result passed to AddNewResult
 * becomes a RectangleViewModel in ElementsToBeDrawn. UpdateRectangles then lays out every bar
 * again, setting its size, position and color from the control size, MaxThresh and Threshold.
 * Results are moved onto the dispatcher thread before the collection is touched. Changing
 * CurrentWidth, CurrentHeight or Threshold lays the bars out again, and a Threshold change also
 * calls OnModified.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using SolneDor.Base;
using SolneDor.Media;
using SolneDor.Media.ServerBasedMotionDetection;


namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    public class MotionDetectionControlViewModel : DependencyObject
    {
        #region DependencyProperty        
        /// <summary>
        /// Upper end of the displayed scale in percent: a bar reaches full height when its value,
        /// as a percent of the scale, reaches MaxThresh. It has no change callback, so a new value
        /// shows only at the next relayout.
        /// </summary>
        public static readonly DependencyProperty MaxThreshProperty = DependencyProperty.Register("MaxThresh",
            typeof(double), typeof(MotionDetectionControlViewModel), new UIPropertyMetadata(60d));
        public double MaxThresh
        {
            get { return (double)GetValue(MaxThreshProperty); }
            set { SetValue(MaxThreshProperty, value); }
        }
                
        public static readonly DependencyProperty CurrentWidthProperty =
           DependencyProperty.Register("CurrentWidth", typeof(double),
           typeof(MotionDetectionControlViewModel), new UIPropertyMetadata((double)0, OnControlDimensionsChanged));

        /// <summary>
        /// Shared by CurrentWidth and CurrentHeight; a size change lays out all bars again without
        /// firing OnModified.
        /// </summary>
        private static void OnControlDimensionsChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            MotionDetectionControlViewModel viewModel = source as MotionDetectionControlViewModel;

            if (viewModel != null)
            {
                viewModel.UpdateRectangles();
            }        
        }

        public double CurrentWidth
        {
            get { return (double)GetValue(CurrentWidthProperty); }
            set { SetValue(CurrentWidthProperty, value); }
        }

        public static readonly DependencyProperty CurrentHeightProperty =
            DependencyProperty.Register("CurrentHeight", typeof (double),
            typeof (MotionDetectionControlViewModel), new UIPropertyMetadata((double)0, OnControlDimensionsChanged));
        public double CurrentHeight
        {
            get { return (double) GetValue(CurrentHeightProperty); }
            set { SetValue(CurrentHeightProperty, value); }
        }

        /// <summary>
        /// Threshold in percent of the scale, default 50. Bars whose value reaches it are colored
        /// red, or green for tracking data, and UpdateRectangles converts it into
        /// _absoluteThreshold.
        /// </summary>
        public static readonly DependencyProperty ThresholdProperty =
            DependencyProperty.Register("Threshold", typeof (double),
            typeof (MotionDetectionControlViewModel), new UIPropertyMetadata((double) 50, OnThresholdChanged));
        public double Threshold
        {
            get { return (double) GetValue(ThresholdProperty); }
            set { SetValue(ThresholdProperty, value); }
        }
        /// <summary>
        /// Holds the value last computed by UpdateRectangles; a value written here is replaced at
        /// the next relayout.
        /// </summary>
        public double AbsoluteThreshold
        {
            get { return _absoluteThreshold; }
            set { _absoluteThreshold = value; }
        }

        private static void OnThresholdChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            MotionDetectionControlViewModel viewModel = source as MotionDetectionControlViewModel;

            if (viewModel != null)
            {
                viewModel.UpdateRectangles();
                viewModel.FireOnModified();
            }
        }
        #endregion

        public ObservableCollection<RectangleViewModel> ElementsToBeDrawn { get; protected set; }
        /// <summary>
        /// Log base 2 of 200, about 7.644; dividing by it makes an input of 1 map to 1. The
        /// constants below are compile-time values, so they can be used here before their
        /// declarations.
        /// </summary>
        private double _logMax = Math.Log(LOG_RANGE,LOG_BASE);
        private const double LOG_BASE = 2;
        private const double LOG_RANGE = 200;
        private bool _isGaussFilterActivated;
        public Action OnModified;
        /// <summary>
        /// Stays -1 until the first UpdateRectangles call.
        /// </summary>
        private double _absoluteThreshold = -1;

        /// <summary>
        /// Number of bars kept, and the divisor for the bar width; a value of 0 empties
        /// ElementsToBeDrawn at the next relayout.
        /// </summary>
        private int _numberOfResultsProperty = 100;
        public int NumberOfResults { get { return _numberOfResultsProperty; } set { _numberOfResultsProperty = value; } }


        public MotionDetectionControlViewModel()
        {
            ElementsToBeDrawn = new ObservableCollection<RectangleViewModel>();            

        }

        public void AddNewResult(MotionDetectionResult result, bool isTracking, bool isGaussFilterActivated)
        {
            // When called off the dispatcher thread, the call is repeated synchronously on it,
            // because a DependencyObject and its collection belong to that thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<MotionDetectionResult,bool, bool>(AddNewResult), result, isTracking, isGaussFilterActivated);
                return;
            }

            RectangleViewModel viewModel = new RectangleViewModel(result.Value);

            if(isTracking)
            {
                viewModel.IsTrackingData = true;
            }
            // The flag is stored for the whole view, so the latest result decides how every bar,
            // old or new, is scaled.
            _isGaussFilterActivated = isGaussFilterActivated;

            ElementsToBeDrawn.Add(viewModel);
           
            UpdateRectangles();       
        }

        private void UpdateRectangles()
        {
            // ExponantialFunction inverts LogarithmicFunction: a Threshold of 50 gives
            // 200^(0.5-1), about 0.0707.
            _absoluteThreshold = ExponantialFunction(Threshold/100);

            // The bar width depends on NumberOfResults, not on how many bars exist: CurrentWidth
            // 300 with 100 results gives 3 per bar.
            double width = CurrentWidth / NumberOfResults;

            // The oldest bars sit at index 0 and are dropped first.
            while (ElementsToBeDrawn.Count > NumberOfResults)
            {
                ElementsToBeDrawn.RemoveAt(0);
            }

            int i = 0;

            var count = ElementsToBeDrawn.Count;

            foreach (var rectangleViewModel in ElementsToBeDrawn)
            {
                double result;

                if (_isGaussFilterActivated)
                {
                    result = rectangleViewModel.CorrespondingResult;
                    // Reduces to value/MaxThresh: 30 with MaxThresh 60 gives 0.5.
                    result = (result/100d)*(100d/MaxThresh);
                }
                else
                {
                    // Log scale: 0.1 gives log2(20)/log2(200), about 0.565, which becomes about
                    // 0.94 after scaling by 100/60 with MaxThresh 60.
                    result = LogarithmicFunction(rectangleViewModel.CorrespondingResult);
                    result *= (100.0d / MaxThresh); 
                }

                // Clamped to 0..1 so that no bar exceeds CurrentHeight or goes negative; an input
                // of 0 yields -Infinity from the logarithm and ends up as 0 here.
                if (result > 1)
                {
                    result = 1;
                }

                if (result < 0)
                {
                    result = 0;
                }

                var height = result*CurrentHeight;
                
                rectangleViewModel.Height = height;
                rectangleViewModel.Width = width;

                // Bars are right-aligned, with the newest ending at CurrentWidth: with width 3 and
                // 10 bars, the first starts at 300-30 = 270 and the last at 297.
                double left = CurrentWidth - (count-i) * width;
                // Canvas y grows downward, so subtracting the height anchors each bar at the
                // bottom edge.
                double top = CurrentHeight - height;
                
                rectangleViewModel.CanvasLeft = left;
                rectangleViewModel.CanvasTop = top;

                
                Color color;

                if(rectangleViewModel.IsTrackingData)
                {
                    color = Colors.Black;
                }
                else
                {
                    color = Colors.DarkGray;
                }

                // Both sides carry the factor 100/MaxThresh. Before clamping, this compares the
                // log value with Threshold/100, or with the Gauss filter the raw value with
                // Threshold: a raw 55 against Threshold 50 passes.
                if ((result*100) >= Threshold*(100/MaxThresh))
                {
                    if (rectangleViewModel.IsTrackingData)
                    {
                        color = SolneDorColors.Green;
                    }
                    else
                    {
                        color = SolneDorColors.Red;
                    }
                }

                rectangleViewModel.Fill = new SolidColorBrush(color);

                i++;
            }

        }

        private void FireOnModified()
        {
            if (OnModified != null)
            {
                OnModified.Invoke();
            }
        }

        /// <summary>
        /// Empties the bars without a relayout; the Gauss flag and _absoluteThreshold keep their
        /// values.
        /// </summary>
        public void Clear()
        {
            ElementsToBeDrawn.Clear();
        }

        

        // Function is used if the gaussfilter is NOT active
        public double LogarithmicFunction(double input)
        {
            // Equals log base 200 of 200*input: 1 maps to 1, 0.005 maps to 0, and smaller positive
            // inputs map below 0.
            return (Math.Log(input*LOG_RANGE, LOG_BASE))*(1/_logMax);
        }

        /// <summary>
        /// Inverse of LogarithmicFunction: returns 200^(input-1), so 1 gives 1 and 0 gives 0.005.
        /// </summary>
        public double ExponantialFunction(double input)
        {
            double result = input * _logMax;
            result = Math.Pow(LOG_BASE, result);
            result /= LOG_RANGE;
            return result;
        }

        /// <summary>
        /// Computes the same value as ExponantialFunction.
        /// </summary>
        public double ExponantialFunctionForZaldaliaBackwardCompatibility(double input)
        {
            double result = input * _logMax;
            result = Math.Pow(LOG_BASE, result);
            result /= LOG_RANGE;
            return result;
        }
        
    }
}
