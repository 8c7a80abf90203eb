/*
 * Feeds a scrolling bar chart of motion-detection values: each result becomes a RectangleViewModel
 * in ElementsToBeDrawn, and UpdateRectangles recomputes size, position and colour of every bar.
 * Results arrive through AddNewResult, which moves itself onto the dispatcher thread. A redraw
 * also runs when CurrentWidth, CurrentHeight or Threshold change. Bar heights use either a linear
 * scale or a base-2 logarithmic one, chosen by the flag of the latest result, and are stretched by
 * 100/MaxThresh. A Threshold change also refreshes AbsoluteThreshold and invokes OnModified.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.ConfigurationUI;
using SolneDor.Media;

namespace SolneDor.ConfigurationUI
{
    public class MotionDetectionControlViewModel : DependencyObject
    {
        private const double LOG_BASE = 2;
        private const double LOG_RANGE = 200;


        /// <summary>
        /// log2(200) ≈ 7.64, the log of LOG_RANGE in LOG_BASE; dividing by it makes
        /// LogarithmicFunction(1) equal 1.
        /// </summary>
        private double _logMax = Math.Log(200, 2);
        private bool _isGaussFilterActivated = false;
        private double _absoluteThreshold = -1;
        private int _numberOfResultsProperty = 100;

        public Action OnModified;

        public double MaxThresh
        {
            get { return (double)GetValue(MaxThreshProperty); }
            set { SetValue(MaxThreshProperty, value); }
        }

        /// <summary>
        /// No change callback is registered, so a new MaxThresh rescales the bars only at the next
        /// redraw.
        /// </summary>
        public static readonly DependencyProperty MaxThreshProperty =
            DependencyProperty.Register("MaxThresh", typeof (double), typeof(MotionDetectionControlViewModel), new UIPropertyMetadata(60.0));


        public static readonly DependencyProperty CurrentWidthProperty =
            DependencyProperty.Register("CurrentWidth", typeof(double), typeof (MotionDetectionControlViewModel),
                                        new UIPropertyMetadata(0.0, new PropertyChangedCallback(OnControlDimensionsChanged)));

        public static readonly DependencyProperty CurrentHeightProperty =
            DependencyProperty.Register("CurrentHeight", typeof (double), typeof (MotionDetectionControlViewModel),
                                        new UIPropertyMetadata(0.0, new PropertyChangedCallback(OnControlDimensionsChanged)));

        public static readonly DependencyProperty ThresholdProperty =
            DependencyProperty.Register("Threshold", typeof (double), typeof (MotionDetectionControlViewModel),
                                        new UIPropertyMetadata(50.0, new PropertyChangedCallback(OnThresholdChanged)));

        private static void OnControlDimensionsChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var source1 = source as MotionDetectionControlViewModel;
            if(source1 != null)
            {
                source1.UpdateRectangles();
            }
        }

        /// <summary>
        /// Unlike a resize, a threshold change also invokes OnModified, after the bars are
        /// recoloured.
        /// </summary>
        private static void OnThresholdChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var source1 = source as MotionDetectionControlViewModel;
            if (source1 != null)
            {
                source1.UpdateRectangles();
                source1.FireOnModified();
            }
        }
      

        public double CurrentWidth
        {
            get { return (double)GetValue(CurrentWidthProperty); }
            set { SetValue(CurrentWidthProperty, value); }
        }


        public double CurrentHeight
        {
            get { return (double)GetValue(CurrentHeightProperty); }
            set { SetValue(CurrentHeightProperty, value); }
        }

        public double Threshold
        {
            get { return (double) GetValue(ThresholdProperty); }
            set { SetValue(ThresholdProperty, value); }
        }

        /// <summary>
        /// The setter only stores the field; the next UpdateRectangles overwrites it from
        /// Threshold.
        /// </summary>
        public double AbsoluteThreshold
        {
            get { return _absoluteThreshold; }
            set { _absoluteThreshold = value; }
        }

        public ObservableCollection<RectangleViewModel> ElementsToBeDrawn { get; protected set; }

        /// <summary>
        /// Maximum number of bars kept, applied at the next redraw. Zero gives an infinite bar
        /// width, but the trimming loop then empties the list.
        /// </summary>
        public int NumberOfResults
        {
            get 
            {
                return _numberOfResultsProperty;
            }
            set
            {
                _numberOfResultsProperty = value;
            }
        }


        public MotionDetectionControlViewModel()
        {
            ElementsToBeDrawn = new ObservableCollection<RectangleViewModel>();
        }
     
        public void AddNewResult(MotionDetectionResult result, bool isTracking, bool isGaussFilterActivated)
        {
            // The collection and bar properties belong to the dispatcher's thread. A call from
            // another thread therefore re-runs synchronously there and returns, so the work is not
            // done twice.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke((Action<MotionDetectionResult, bool, bool>) AddNewResult, result, isTracking, isGaussFilterActivated);
                return;
            }

            RectangleViewModel rect = new RectangleViewModel(result.Value);

            if (isTracking)
                rect.IsTrackingData = true;

            // A single flag covers the whole chart: the value passed with the latest result
            // decides the scale of every bar, older ones included.
            this._isGaussFilterActivated = isGaussFilterActivated;

            ElementsToBeDrawn.Add(rect);
            UpdateRectangles();
        }

        /// <summary>
        /// Calculates new rectangles depending on the threshold, input and diagram size.
        /// </summary>
        private void UpdateRectangles()
        {
            _absoluteThreshold = ExponantialFunction(Threshold / 100.0);

            double distance = CurrentWidth / NumberOfResults;

            // Index 0 holds the oldest bar, because AddNewResult appends.
            while (ElementsToBeDrawn.Count > NumberOfResults)
                ElementsToBeDrawn.RemoveAt(0);

            int j = 0;
            int i = ElementsToBeDrawn.Count;

            foreach (var rectangle in ElementsToBeDrawn)
            {
                double actualResult;
                if (_isGaussFilterActivated)
                {
                    actualResult = rectangle.CorrespondingResult;
                    // Linear scale: the value divided by MaxThresh, so with MaxThresh 60 a value
                    // of 60 fills the full height.
                    actualResult = (actualResult / 100.0) * (100.0 / MaxThresh);

                }
                else
                {
                    // Log scale: e.g. 0.0707 gives 0.5, times 100/60 ≈ 0.83 of the height. An
                    // input of 0 gives negative infinity, which is clamped to 0 below.
                    actualResult = LogarithmicFunction(rectangle.CorrespondingResult);
                    actualResult *= (100 / MaxThresh);
                }
                    

                if (actualResult > 1)
                    actualResult = 1;
                if (actualResult < 0)
                    actualResult = 0;

                double newHeight = actualResult * CurrentHeight;

                rectangle.Height = newHeight;
                rectangle.Width = distance;

                // Bars are right-aligned, newest last. With CurrentWidth 200, NumberOfResults 100
                // and three bars, distance is 2 and the lefts are 194, 196 and 198, so the last
                // bar ends at 200. top puts each bar on the bottom edge, growing upward.
                double left = this.CurrentWidth - (i - j) * distance;
                double top = this.CurrentHeight - newHeight;

                rectangle.CanvasLeft = left;
                rectangle.CanvasTop = top;

                Color color;

                if (rectangle.IsTrackingData)
                    color = Colors.Black;
                else
                    color = Colors.DarkGray;

                // Both sides carry the factor 100/MaxThresh, so in linear mode this reduces to
                // value >= Threshold, and in log mode to value >= AbsoluteThreshold. Because
                // actualResult is clamped to 1, a Threshold above MaxThresh is never reached.
                if ((actualResult * 100) >= Threshold * (100 / MaxThresh))
                {
                    if (rectangle.IsTrackingData)
                        color = SolneDorColors.Green;
                    else
                        color = SolneDorColors.Red;
                }

                rectangle.Fill = new SolidColorBrush(color);
                j++;
            }
        }

        private void FireOnModified()
        {
            if (this.OnModified != null)
                OnModified();
        }

        public void Clear()
        {
            ElementsToBeDrawn.Clear();
        }

        // Calculate log with given input, to stretch lows.
        public double LogarithmicFunction(double input)
        {
            // Inverse of ExponantialFunction: maps 0.005 to 0 and 1 to 1, stretching small values,
            // e.g. 0.0707 becomes 0.5.
            double result = Math.Log(input * LOG_RANGE, LOG_BASE);
            return result * (1 / _logMax);
        }

        // nessesary because exponantial calculation is old process and 
        //can not use latest test persistance
        public double ExponantialFunctionForOnssiBackwardCompatibility(double input)
        {
            double result = input * _logMax;
            result = Math.Pow(LOG_BASE, result);
            result /= LOG_RANGE;
            return result;
        }
        public double ExponantialFunction(double input)
        {
            // Maps 0..1 onto 0.005..1: 2 to the power of input times log2(200), divided by 200.
            // For example, 0.5 gives sqrt(200)/200 ≈ 0.0707, the AbsoluteThreshold for the default
            // Threshold of 50.
            double result = input * _logMax;
            result = Math.Pow(LOG_BASE, result);
            result /= LOG_RANGE;
            return result;
        }
    }
}
