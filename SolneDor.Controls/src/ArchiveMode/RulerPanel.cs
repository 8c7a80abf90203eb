/*
 * Draws a horizontal time ruler across the control's width, centered on CurrentTime and spanning
 * VisibleDuration. It shows labeled large ticks and shorter, unlabeled small ticks. The first
 * layout pass and the two property setters call Update, which works out milliseconds per pixel and
 * the pixel slot holding the current time, then asks the delayed executor to run AsyncRender;
 * OnRender only makes the same request. AsyncRender moves to the dispatcher thread and redraws one
 * child DrawingVisual. Tick spacing is chosen from the visible duration. The first tick is aligned
 * to the local time of day, or, for spacings over a day, to a reference kept between renders.
 */
using System;
using System.Windows;
using System.Windows.Media;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;

namespace SolneDor.Controls.ArchiveMode
{
    // Renders a ruler with tick marks
    public class RulerPanel : FrameworkElement, IDisposable
    {
        /// <summary>
        /// 86,400,000 ms; FindFirstTick treats only spacings strictly greater than this as long
        /// distances.
        /// </summary>
        private const long MillisecondsPerDay = 24 * 60 * 60 * 1000;

        /// <summary>
        /// Holds at most one DrawingVisual, created by the first AsyncRender and redrawn by every
        /// later one; constructing it with this makes its members visual children of the panel.
        /// </summary>
        readonly VisualCollection _visuals;

        readonly IDelayedExecution _delayedExecution;

        /// <summary>
        /// Last value given to CurrentTime; Update aligns it to a pixel boundary.
        /// </summary>
        long _currentTimeProperty;
        /// <summary>
        /// Start of the one-pixel time slot that held CurrentTime at the last Update; the ruler is
        /// centered on it, and RenderRuler draws nothing while it is 0.
        /// </summary>
        long _currentPixelLeftTime;
        /// <summary>
        /// End of that slot; CurrentTime only triggers Update when it moves outside the range from
        /// left to right.
        /// </summary>
        long _currentPixelRightTime;
        /// <summary>
        /// Milliseconds per pixel, truncated: 3,600,000 ms visible over 800 px gives 4500.
        /// </summary>
        long _onePixelOfTime;

        long _visibleDuration;

        /// <summary>
        /// Gets or sets visible duration in milliseconds
        /// </summary>
        public long VisibleDuration
        {
            get { return _visibleDuration; }
            set
            {
                // Equal values are ignored, so setting the same duration queues no extra render.
                if (_visibleDuration != value)
                {
                    _visibleDuration = value;
                    Update();
                }
            }
        }

        /// <summary>
        /// Gets or sets current time
        /// </summary>
        public long CurrentTime
        {
            get { return _currentTimeProperty; }
            set
            {
                // The value is always stored, but Update runs only when it leaves the current
                // slot: with 4500 ms per pixel and a left edge of 999,000, values up to 1,003,500
                // redraw nothing.
                _currentTimeProperty = value;
                if (value < _currentPixelLeftTime || value > _currentPixelRightTime)
                {
                    Update();
                }
            }
        }

        /// <summary>
        /// Value from the last Update that got past its guards; 0 before that.
        /// </summary>
        public long OnePixelOfTime
        {
            get { return _onePixelOfTime; }
        }

        /// <summary>
        /// Tick time that ticks spaced over a day are stepped from, so they keep their positions
        /// across renders; while it is not above 0, FindFirstTick derives the first tick from the
        /// time of day.
        /// </summary>
        private long _firstTickReferenceForLongTickDistances = -1;

        public RulerPanel()
        {
            _visuals = new VisualCollection(this);
            // Rendering runs through this executor, which Update and OnRender only ask to run
            // AsyncRender.
            _delayedExecution = new DelayedExecutionWithTimer(AsyncRender, 2, 40);

            // Layout passes keep retrying Update because ActualWidth stays 0 until the panel has
            // been laid out.
            LayoutUpdated += OnLayoutUpdated;
        }

        public void Dispose()
        {
            // The executor is held by its interface type, so it is disposed through a cast.
            LayoutUpdated -= OnLayoutUpdated;
            ((IDisposable)_delayedExecution).Dispose();
        }

        internal void Update()
        {
            // Without a duration or a width there is no scale, so nothing is computed or queued.
            if (_visibleDuration == 0)
            {
                return;
            }

            if (ActualWidth == 0)
            {
                return;
            }

            // ActualWidth is a double, so the division is done in floating point before
            // truncation; a duration shorter than the width in milliseconds gives 0 and the next
            // guard returns.
            _onePixelOfTime = (long)(_visibleDuration / ActualWidth);

            if (_onePixelOfTime == 0)
            {
                return;
            }

            // Rounds CurrentTime down to a multiple of the pixel time: with 4500 ms per pixel,
            // 1,000,002 becomes 999,000, and the right edge becomes 1,003,500.
            _currentPixelLeftTime = _currentTimeProperty - (_currentTimeProperty % _onePixelOfTime);
            _currentPixelRightTime = _currentPixelLeftTime + _onePixelOfTime;

            _delayedExecution.RequestExecution();

            // no more loading needed for this visual
            LayoutUpdated -= OnLayoutUpdated;
        }

        private void RenderRuler(DrawingContext drawingContext, Rect rect)
        {
            // A left edge of 0 is read as Update not having run yet.
            if (_onePixelOfTime == 0 || (_currentPixelLeftTime == 0))
            {
                return;
            }

            // Half the width on each side of the current pixel: 800 px at 4500 ms gives 1,800,000
            // ms before and after the left edge.
            long earliestVisibleTime = (long)(_currentPixelLeftTime - ((ActualWidth / 2) * _onePixelOfTime));
            long latestVisibleTime = (long)(_currentPixelLeftTime + ((ActualWidth / 2) * _onePixelOfTime));

            RenderTicks(drawingContext, rect, earliestVisibleTime, latestVisibleTime);
        }

        private void CalculateTicks(out long largeTicksMilliSeconds, out long smallTicksMilliseconds)
        {
            // The first threshold the duration strictly exceeds wins. For example, 8 hours is over
            // 2 h but not over 12 h, giving 1 h large and 15 min small ticks. Ten minutes or less
            // falls through to 1 min and 10 s.
            var visibleDuration = TimeSpan.FromMilliseconds(VisibleDuration);

            if (visibleDuration > TimeSpan.FromDays(360))
            {
                largeTicksMilliSeconds = (long)TimeSpan.FromDays(180).TotalMilliseconds;
                smallTicksMilliseconds = (long)TimeSpan.FromDays(30).TotalMilliseconds;
            }
            else if (visibleDuration > TimeSpan.FromDays(60))
            {
                largeTicksMilliSeconds = (long)TimeSpan.FromDays(30).TotalMilliseconds;
                smallTicksMilliseconds = (long)TimeSpan.FromDays(5).TotalMilliseconds;
            }
            else if (visibleDuration > TimeSpan.FromDays(10))
            {
                largeTicksMilliSeconds = (long)TimeSpan.FromDays(5).TotalMilliseconds;
                smallTicksMilliseconds = (long)TimeSpan.FromDays(1).TotalMilliseconds;
            }
            else if (visibleDuration > TimeSpan.FromDays(2))
            {
                largeTicksMilliSeconds = (long)TimeSpan.FromDays(1).TotalMilliseconds;
                smallTicksMilliseconds = (long)TimeSpan.FromHours(6).TotalMilliseconds;
            }
            else if (visibleDuration > TimeSpan.FromHours(12))
            {
                largeTicksMilliSeconds = (long)TimeSpan.FromHours(6).TotalMilliseconds;
                smallTicksMilliseconds = (long)TimeSpan.FromHours(1).TotalMilliseconds;
            }
            else if (visibleDuration > TimeSpan.FromHours(2))
            {
                largeTicksMilliSeconds = (long)TimeSpan.FromHours(1).TotalMilliseconds;
                smallTicksMilliseconds = (long)TimeSpan.FromMinutes(15).TotalMilliseconds;
            }
            else if (visibleDuration > TimeSpan.FromMinutes(30))
            {
                largeTicksMilliSeconds = (long)TimeSpan.FromMinutes(15).TotalMilliseconds;
                smallTicksMilliseconds = (long)TimeSpan.FromMinutes(5).TotalMilliseconds;
            }
            else if (visibleDuration > TimeSpan.FromMinutes(10))
            {
                largeTicksMilliSeconds = (long)TimeSpan.FromMinutes(5).TotalMilliseconds;
                smallTicksMilliseconds = (long)TimeSpan.FromMinutes(1).TotalMilliseconds;
            }
            else
            {
                largeTicksMilliSeconds = (long)TimeSpan.FromMinutes(1).TotalMilliseconds;
                smallTicksMilliseconds = (long)TimeSpan.FromSeconds(10).TotalMilliseconds;
            }
        }

        /// <summary>
        /// Large ticks go first; for long spacings that pass stores the reference that the small
        /// pass then steps from.
        /// </summary>
        private void RenderTicks(DrawingContext drawingContext, Rect rect, long earliestVisibleTime, long latestVisibleTime)
        {
            long largeTicksMilliseconds;
            long smallTicksMilliseconds;
            CalculateTicks(out largeTicksMilliseconds, out smallTicksMilliseconds);

            RenderLargeTicks(drawingContext, rect, earliestVisibleTime, latestVisibleTime, largeTicksMilliseconds);
            RenderSmallTicks(drawingContext, rect, earliestVisibleTime, latestVisibleTime, smallTicksMilliseconds);
        }

        /// <summary>
        /// Large ticks are 10 px tall and carry a time or date label.
        /// </summary>
        private void RenderLargeTicks(DrawingContext drawingContext, Rect rect, long earliestVisibleTime, long latestVisibleTime, long largeTicksMilliseconds)
        {
            RenderTicks(drawingContext, rect, earliestVisibleTime, latestVisibleTime, largeTicksMilliseconds, 10, true);
        }
        /// <summary>
        /// Small ticks are 5 px tall and unlabeled.
        /// </summary>
        private void RenderSmallTicks(DrawingContext drawingContext, Rect rect, long earliestVisibleTime, long latestVisibleTime, long smallTicksMilliseconds)
        {
            RenderTicks(drawingContext, rect, earliestVisibleTime, latestVisibleTime, smallTicksMilliseconds, 5, false);
        }

        private void RenderTicks(DrawingContext drawingContext, Rect rect, long earliestVisibleTime, long latestVisibleTime, long ticksMilliseconds, int height, bool showTime)
        {
            // use short time on small intervals
            string tickStringFormat = ticksMilliseconds < 24 * 60 * 60 * 1000 ? "t" : "d";

            // The loop steps from the first tick by the spacing until it passes latestVisibleTime,
            // drawing a 1 px wide white bar that rises height pixels from the bottom.
            for (long currentTime = FindFirstTick(earliestVisibleTime, ticksMilliseconds, showTime, TimeZoneInfo.Local); currentTime <= latestVisibleTime; currentTime += ticksMilliseconds)
            {
                // Offset from the left edge in whole pixels: a tick 450,000 ms after
                // earliestVisibleTime at 4500 ms per pixel lands at x = 100.
                int pixelPosition = (int)((currentTime - earliestVisibleTime) / _onePixelOfTime);

                drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)), new Pen(), new Rect(pixelPosition, rect.Bottom - height, 1, height));

                if (showTime)
                {
                    RenderTickTime(drawingContext, rect, earliestVisibleTime, currentTime, tickStringFormat);
                }
            }
        }

        /// <summary>
        /// Returns where ticks of the given spacing start near earliestVisibleTime, using the
        /// stored reference for long spacings and time-of-day rounding otherwise.
        /// </summary>
        internal long FindFirstTick(long earliestVisibleTime, long tickDistanceMilliseconds, bool showTime, TimeZoneInfo timezone)
        {
            // Exactly one day is not long; it takes the time-of-day branch, which lands on the
            // next midnight.
            var longTickDistance = tickDistanceMilliseconds > MillisecondsPerDay;
            var cacheFirstReference = longTickDistance && (_firstTickReferenceForLongTickDistances > 0);
            long firstTick;

            if (cacheFirstReference)
            {
                var calculatedFirstReference = _firstTickReferenceForLongTickDistances;
                // Moves the reference in whole spacings, backward until at or before the left edge
                // or forward until at or after it, so long ticks stay in phase with it.
                if (calculatedFirstReference > earliestVisibleTime) // start calculation from first visible tick to decrease overhead
                {
                    while (calculatedFirstReference > earliestVisibleTime)
                        calculatedFirstReference -= tickDistanceMilliseconds;
                }
                else
                {
                    // move to next tick
                    while (calculatedFirstReference < earliestVisibleTime)
                    {
                        calculatedFirstReference += tickDistanceMilliseconds;
                    }
                }
                firstTick = calculatedFirstReference;
            }
            else
            {
                try
                {
                    var currentVisibleDateTime = TimeConversion.LongToDateTime(earliestVisibleTime, timezone);

                    // Rounds the time of day up to the next multiple of the spacing, strictly
                    // later. With 1 h spacing, 10:20 (37,200,000 ms) plus 2,400,000 gives 11:00,
                    // and exactly 10:00 also gives 11:00. Spacings over a day always exceed the
                    // time of day, so the result is the date plus one spacing.
                    var ticksMillisecondsOfDay = (long)currentVisibleDateTime.TimeOfDay.TotalMilliseconds;

                    var timeOfTheDay = ticksMillisecondsOfDay + (tickDistanceMilliseconds - (ticksMillisecondsOfDay % tickDistanceMilliseconds));

                    firstTick = TimeConversion.DateTimeToLong(
                        currentVisibleDateTime.Date + TimeSpan.FromMilliseconds(timeOfTheDay), timezone);
                }
                catch (Exception)
                {
                    // Conversion failures fall back to the left edge itself.
                    firstTick = earliestVisibleTime;
                }
            }

            // Only the labeled pass stores the reference, so unlabeled long ticks, such as 5-day
            // ticks under 30-day ones, start from a large tick and stay aligned with it.
            if (longTickDistance && showTime)
            {
                _firstTickReferenceForLongTickDistances = firstTick;
            }

            return firstTick;
        }

        private void RenderTickTime(DrawingContext drawingContext, Rect rect, long earliestVisibleTime, long tickTime, string tickStringFormat)
        {
            try
            {
                // Same pixel as the tick bar; the text is centered on it and placed one pixel
                // below the top.
                int pixelPosition = (int)((tickTime - earliestVisibleTime) / _onePixelOfTime);

                var font = new Typeface(new FontFamily("Segoe UI"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
                // A configured color string that ColorConverter cannot parse throws and is caught
                // below.
                var fontdefaultcolor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ConfigurationManager.Conf.Color1));
                FormattedText text = new FormattedText(TimeConversion.LongToDateTime(tickTime).ToString(tickStringFormat), System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, font, 10, fontdefaultcolor, 96);
                Point textPosition = new Point(pixelPosition - (text.Width / 2), rect.Top + 1);

                drawingContext.DrawText(text, textPosition);
            }
            catch (Exception ex)
            {
                // A failure only drops this label; its tick bar has already been drawn.
                Log.Info("RulerPanel", ex.ToString());
            }
        }

        #region VisualProperties
        protected override Visual GetVisualChild(int index)
        {
            // The single DrawingVisual is the panel's only visual child.
            return _visuals[index];
        }

        protected override int VisualChildrenCount
        {
            get { return _visuals.Count; }
        }

        #endregion

        #region Overrides

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Drawing lives in the child visual, so a render pass only requests AsyncRender.
            _delayedExecution.RequestExecution();
        }

        private void AsyncRender()
        {
            // The executor may call this off the UI thread; a blocking Invoke re-enters it on the
            // dispatcher thread, where visuals may be touched.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => AsyncRender());
                return;
            }

            DrawingVisual drawingVisual;

            // Creates the child visual on first use; later calls reuse it, and RenderOpen replaces
            // its previous drawing.
            if (VisualChildrenCount == 0)
            {
                drawingVisual = new DrawingVisual();
                _visuals.Add(drawingVisual);
            }
            else
            {
                drawingVisual = (DrawingVisual)GetVisualChild(0);
            }

            if (drawingVisual != null)
            {
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    // blank background so we can click in area without clicking on lines
                    drawingContext.DrawRectangle(new SolidColorBrush(Colors.Black), new Pen(), new Rect(new Point(0, 0), new Point(ActualWidth, ActualHeight)));

                    RenderRuler(drawingContext, new Rect(0, 0, ActualWidth, ActualHeight));
                }
            }
        }
        #endregion

        #region Events
        private void OnLayoutUpdated(object sender, EventArgs eventArgs)
        {
            // Stays subscribed until an Update gets past its guards.
            Update();
        }

        #endregion

        /// <summary>
        /// Receives messages from RenderTickTime when a label fails.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
