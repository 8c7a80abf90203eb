/*
 * Draws a horizontal time ruler centred on CurrentTime: white tick marks along the bottom edge and
 * time or date labels along the top, on a black background. Setting VisibleDuration or CurrentTime
 * calls Update, which works out the milliseconds per pixel and the span of the pixel that holds
 * CurrentTime, then asks the delayed executor to run AsyncRender. AsyncRender moves itself onto
 * the UI thread, redraws the one DrawingVisual child, and calls RenderRuler, RenderTicks and
 * FindFirstTick. All three read the per-pixel fields that Update left behind. Tick spacing depends
 * only on VisibleDuration, and the phase of ticks spaced more than a day apart is remembered
 * between renders.
 */
using System;
using System.Windows;
using System.Windows.Media;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using System.Reflection;

namespace SolneDor.Controls.ArchiveMode
{
    public class RulerPanelWPF : FrameworkElement, IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly VisualCollection _visuals;

        private readonly IDelayedExecution _delayedExecution;

        /// <summary>
        /// Backing field of CurrentTime, in milliseconds on the same scale as the long values
        /// TimeConversion converts.
        /// </summary>
        private long _currentTimeProperty;
        public long VisibleDuration
        {
            get { return _visibleDuration; }
            set
            {
                // Redraws only on an actual change, so assigning the same duration again does
                // nothing.
                if (_visibleDuration != value)
                {
                    _visibleDuration = value;
                    Update();
                }
            }
        }

        public long CurrentTime
        {
            get { return _currentTimeProperty; }
            set
            {
                // Stored before the check because Update reads the field to snap the new pixel
                // bounds; until the first successful Update both bounds are 0, so any positive
                // time triggers it.
                _currentTimeProperty = value;
                // Only redraw completely if we are outside the current pixel
                if (value < _currentPixelLeftTime || value > _currentPixelRightTime)
                {
                    Update();
                }
            }
        }

        /// <summary>
        /// Start and end, in milliseconds, of the pixel-wide span holding CurrentTime; the left
        /// edge is also the centre of the drawn window.
        /// </summary>
        private long _currentPixelLeftTime;
        private long _currentPixelRightTime;

        /// <summary>
        /// Milliseconds per pixel, truncated; while it is 0, rendering draws no ticks.
        /// </summary>
        private long _onePixelOfTime;

        public long OnePixelOfTime
        {
            get { return _onePixelOfTime; }
        }

        private long _visibleDuration;

        /// <summary>
        /// Phase of the first labelled tick when spacing exceeds a day; -1 means none yet, and it
        /// is kept across renders so those ticks don't shift with each new window.
        /// </summary>
        private long _firstTickReferenceForLongTickDistances = -1;

        public RulerPanelWPF()
        {
            _visuals = new VisualCollection(this);
            // Redraw requests go through this executor, which calls AsyncRender; AsyncRender
            // marshals itself to the UI thread, so the callback thread does not matter.
            _delayedExecution = new DelayedExecutionWithTimer(AsyncRender, 2, 40);
            // Gives the element an initial 420 by 35 layout before any host arranges it; the
            // Update that follows returns at once because VisibleDuration is still 0.
            Measure(new Size(420, 35));
            Arrange(new Rect(0, 0, 420, 35));
            Update();
        }


        public void Dispose()
        {
            // Releases the executor created in the constructor, the only disposable object this
            // control creates.
            _delayedExecution.Dispose();
        }

        internal void Update()
        {
            // Nothing is computed until a duration and a width exist, since both are used as
            // divisors below.
            if (_visibleDuration == 0)
            {
                return;
            }
            if (ActualWidth == 0)
            {
                return;
            }

            // Example: 3,600,000 ms over 420 px gives 8571 ms per pixel after truncation; a
            // duration shorter than the width in pixels gives 0 and stops here.
            _onePixelOfTime = (long)(_visibleDuration / ActualWidth);
            if (_onePixelOfTime == 0)
            {
                return;
            }
            // Snaps CurrentTime down to a multiple of the pixel span: with 8571 ms per pixel,
            // 100,000 becomes 94,281, and the span ends at 102,852.
            _currentPixelLeftTime = _currentTimeProperty - (_currentTimeProperty % _onePixelOfTime);
            _currentPixelRightTime = _currentPixelLeftTime + _onePixelOfTime;
            _delayedExecution.RequestExecution();
        }

        private void RenderRuler(DrawingContext drawingContext, Rect rect)
        {
            if (_onePixelOfTime == 0)
            {
                return;
            }

            // The window is ActualWidth pixel spans centred on the snapped time: at 420 px and
            // 8571 ms that is 1,799,910 ms on each side.
            long earliestVisibleTime = (long)(_currentPixelLeftTime - (ActualWidth / 2 * _onePixelOfTime));
            long latestVisibleTime = (long)(_currentPixelLeftTime + (ActualWidth / 2 * _onePixelOfTime));

            RenderTicks(drawingContext, rect, earliestVisibleTime, latestVisibleTime);
        }

        /// <summary>
        /// Calculates the tick distances based on the zoom level
        /// </summary>
        private void CalculateTicks(out long largeTicksMilliSeconds, out long smallTicksMilliseconds)
        {
            var visibleDuration = TimeSpan.FromMilliseconds(VisibleDuration);

            // Thresholds are strict, so exactly 2 hours takes the 15 and 5 minute branch; a 1 hour
            // window gets large ticks every 15 minutes and small ones every 5.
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

        private void RenderTicks(DrawingContext drawingContext, Rect rect, long earliestVisibleTime, long latestVisibleTime)
        {
            long largeTicksMilliSeconds;
            long smallTicksMilliseconds;
            CalculateTicks(out largeTicksMilliSeconds, out smallTicksMilliseconds);

            // Large ticks are drawn first, so a small tick at the same x is drawn over the lower
            // part of the large one.
            RenderLargeTicks(drawingContext, rect, earliestVisibleTime, latestVisibleTime, largeTicksMilliSeconds);
            RenderSmallTicks(drawingContext, rect, earliestVisibleTime, latestVisibleTime, smallTicksMilliseconds);
        }

        private void RenderLargeTicks(DrawingContext drawingContext, Rect rect, long earliestVisibleTime, long latestVisibleTime, long largeTicksMilliseconds)
        {
            RenderTicks(drawingContext, rect, earliestVisibleTime, latestVisibleTime, largeTicksMilliseconds, 10, true);
        }

        private void RenderSmallTicks(DrawingContext drawingContext, Rect rect, long earliestVisibleTime, long latestVisibleTime, long smallTicksMilliseconds)
        {
            RenderTicks(drawingContext, rect, earliestVisibleTime, latestVisibleTime, smallTicksMilliseconds, 5, false);
        }

        private void RenderTicks(DrawingContext drawingContext, Rect rect, long earliestVisibleTime, long latestVisibleTime, long ticksMilliseconds, int height, bool showTime)
        {
            // 86,400,000 ms is one day: spacings below a day use the short time pattern for
            // labels, spacings of a day or more use the short date pattern.
            string tickStringFormat = ticksMilliseconds < 86400000L ? "t" : "d";
            // Only large ticks pass showTime, so only they get labels and only they store the
            // long-spacing reference.
            long currentTime = FindFirstTick(earliestVisibleTime, ticksMilliseconds, showTime, TimeZoneInfo.Local);

            while (currentTime <= latestVisibleTime)
            {
                // Pixel offset from the window's left edge; a tick before that edge gets a
                // negative x.
                int startX = (int)((currentTime - earliestVisibleTime) / _onePixelOfTime);

                drawingContext.DrawRectangle(
                    new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),
                    new System.Windows.Media.Pen(),
                    new Rect(startX, rect.Bottom - height, 1, height)
                );

                if (showTime)
                    RenderTickTime(drawingContext, rect, earliestVisibleTime, currentTime, tickStringFormat);

                currentTime += ticksMilliseconds;
            }
        }

        internal long FindFirstTick(long earliestVisibleTime, long tickDistanceMilliseconds, bool showTime, TimeZoneInfo timezone)
        {
            // Strictly more than a day, so one-day spacing still aligns to midnight of each
            // window's own date.
            bool displayLongTicks = tickDistanceMilliseconds > 86400000L;
            long currentTime;
            // Large and small ticks both read the stored reference, so small ticks spaced more
            // than a day apart stay in phase with the large ones.
            if (displayLongTicks && _firstTickReferenceForLongTickDistances > 0)
            {
                //Re-use firstTickReference
                currentTime = _firstTickReferenceForLongTickDistances;
                // Steps back until at or before the window start, or forward until at or after it,
                // in whole spacings, so the reference phase is kept.
                if (currentTime > earliestVisibleTime)
                {
                    // Find Tick left
                    while (currentTime > earliestVisibleTime)
                    {
                        currentTime -= tickDistanceMilliseconds;
                    }
                }
                else
                {
                    while (currentTime < earliestVisibleTime)
                    {
                        currentTime += tickDistanceMilliseconds;
                    }
                }
            }
            else
            {
                try
                {
                    DateTime earliestTime = TimeConversion.LongToDateTime(earliestVisibleTime, timezone);

                    long millisecondsOfCurrentDay = (long)earliestTime.TimeOfDay.TotalMilliseconds;

                    // Rounds the time of day up to the next multiple of the spacing, and moves a
                    // full step if it is already on one: at 10:07 with 15 minutes, 36,420,000
                    // becomes 36,900,000, which is 10:15. For spacings over a day the result is
                    // that date's midnight plus one spacing.
                    long remainingTime = millisecondsOfCurrentDay + (tickDistanceMilliseconds - (millisecondsOfCurrentDay % tickDistanceMilliseconds));

                    currentTime = TimeConversion.DateTimeToLong(earliestTime.Date + TimeSpan.FromMilliseconds(remainingTime), timezone);
                }
                catch (Exception)
                {
                    // Falls back to a tick at the window start itself, not aligned to the spacing.
                    currentTime = earliestVisibleTime;
                }
            }
            // Stored only for long spacing with labels, and kept until a later labelled
            // long-spacing pass replaces it.
            if (displayLongTicks && showTime)
                _firstTickReferenceForLongTickDistances = currentTime;
            return currentTime;
        }

        private void RenderTickTime(DrawingContext drawingContext, Rect rect, long earliestVisibleTime, long tickTime, string tickStringFormat)
        {
            try
            {
                // Same x as the tick mark; the label is centred on it by subtracting half the text
                // width.
                int startX = (int)((tickTime - earliestVisibleTime) / _onePixelOfTime);

                var typeface = new Typeface(new FontFamily("Segoe UI"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
                // The colour comes from the Color1 configuration string; if conversion fails, the
                // catch below skips only this label.
                SolidColorBrush colorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ConfigurationManager.Conf.Color1));

                var formattedText = new System.Windows.Media.FormattedText(TimeConversion.LongToDateTime(tickTime).ToString(tickStringFormat),
                                                                           System.Globalization.CultureInfo.CurrentUICulture,
                                                                           System.Windows.FlowDirection.LeftToRight,
                                                                          typeface,
                                                                          10,
                                                                          colorBrush,
                                                                          96);

                System.Windows.Point point = new System.Windows.Point(startX - formattedText.Width / 2, rect.Top + 1);
                drawingContext.DrawText(formattedText, point);
            }
            catch (Exception ex)
            {
                // Failures are logged at info level, and the loop in RenderTicks carries on with
                // the next tick.
                Log.Info("RulerPanelWPF", ex.ToString());
            }
        }

        #region Overrides of Visual
        /// <summary>
        /// Exposes the DrawingVisual held in _visuals to WPF; the ruler reaches the screen only
        /// through this child.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return _visuals[index];
        }

        protected override int VisualChildrenCount
        {
            get { return _visuals.Count; }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Drawing goes into the child visual, not this context; a layout pass recomputes the
            // time per pixel for the current width and schedules a redraw.
            Update();
            // Requested even when Update returned early, so the background is still repainted at
            // the current size.
            _delayedExecution.RequestExecution();
        }

        private void AsyncRender()
        {
            // Render on the UI thread only
            if (!Dispatcher.CheckAccess())
            {
                // Invoke blocks the calling thread until the UI thread has finished the redraw.
                Dispatcher.Invoke(() => AsyncRender());
                return;
            }

            DrawingVisual drawingVisual;
            // One DrawingVisual is created on the first render and reused after that; RenderOpen
            // replaces its earlier content.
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
                using (DrawingContext dc = drawingVisual.RenderOpen())
                {
                    // The black fill covers the full size first; when RenderRuler draws nothing,
                    // only this background shows.
                    dc.DrawRectangle(new SolidColorBrush(System.Windows.Media.Colors.Black), new System.Windows.Media.Pen(), new Rect(new System.Windows.Point(0, 0), new System.Windows.Point(ActualWidth, ActualHeight)));

                    RenderRuler(dc, new Rect(0, 0, ActualWidth, ActualHeight));
                }
            }
        }

        #endregion
    }
}
