/*
 * Draws an archive timeline strip in a window centred on the current playback time. It shows
 * recording ranges, alarm ranges coloured per alarm, bookmark flags, export spans with end
 * markers, and extra coloured ranges. Setters and the Set/Add/Clear methods store their data and
 * call Update. Update derives how much time one pixel covers and which pixel span holds
 * CurrentTime, then asks the delayed executor to run AsyncRender. AsyncRender redraws everything
 * into a single DrawingVisual child on the dispatcher thread, in a fixed back-to-front order. The
 * drawing helpers share the scale fields and the last-drawn rectangle fields, and each helper
 * returns early while the scale is zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls.ArchiveMode
{
    public class RecordingsPanel : FrameworkElement, IDisposable
    {
        /// <summary>
        /// Fixed colours set in the constructor: the default brushes for normal ranges, alarm
        /// ranges and bookmark flags.
        /// </summary>
        private Color _normalColor;
        private Color _alarmColor;
        private Color _bookmarkColor;

        private long _currentTimeProperty;
        /// <summary>
        /// Start and end time of the pixel column that contains CurrentTime. Both are set by
        /// Update, and every drawing helper centres the visible window on the left bound.
        /// </summary>
        private long _currentPixelLeftTime;
        private long _currentPixelRightTime;
        /// <summary>
        /// Time units covered by one horizontal pixel. It stays zero until Update runs with a
        /// non-zero duration and width, and every drawing helper bails out while it is zero.
        /// </summary>
        private long _onePixelOfTimeProperty;
        private long _visibleDurationProperty;

        /// <summary>
        /// Maps alarm IDs to brushes for alarms that have a non-default background colour.
        /// SetRanges adds or overwrites entries and nothing here removes them.
        /// </summary>
        private Dictionary<long, Brush> _alarmColorMap = new Dictionary<long, Brush>();

        /// <summary>
        /// These lists stay null until their setter runs. The render helpers treat null and empty
        /// alike and draw nothing.
        /// </summary>
        private List<Range> _normalRanges;
        private List<Range> _alarmRanges;
        private List<Range> _exportRanges;        
        private List<Range> _coloredRanges;
        private List<Bookmark> _bookmarkRanges;

        /// <summary>
        /// Runs AsyncRender when a redraw is requested, so repeated requests from setters, layout
        /// passes and OnRender go through one place.
        /// </summary>
        private readonly IDelayedExecution _delayedExecution;

        public long VisibleDuration
        {
            get
            {
                return _visibleDurationProperty;
            }

            set
            {
                // Assigning the same duration again does not trigger a recalculation or a redraw.
                if (_visibleDurationProperty != value)
                {
                    _visibleDurationProperty = value;
                    Update();
                }
            }
        }

        public long CurrentTime
        {
            get
            {
                return _currentTimeProperty;
            }

            set
            {
                // The value is always stored, but a redraw is only requested once the time leaves
                // the current pixel span. Moves inside one pixel would not shift anything on
                // screen.
                _currentTimeProperty = value;
                if (value < _currentPixelLeftTime || value > _currentPixelRightTime)
                {
                    Update();
                }
            }
        }

        /// <summary>
        /// Read-only scale computed by Update. RenderExportRanges uses it to pull export spans in
        /// by two pixels at each end.
        /// </summary>
        public long OnePixelOfTime
        {
            get
            {
                return _onePixelOfTimeProperty;
            }
        }


        public RecordingsPanel()
        {
            // Holds the single DrawingVisual that AsyncRender creates on first use and reuses
            // afterwards.
            _visuals = new VisualCollection(this);

            _normalColor = ConvertColor(System.Drawing.Color.DarkGreen);
            _alarmColor = ConvertColor(System.Drawing.Color.DarkRed);
            _bookmarkColor = ConvertColor(System.Drawing.Color.White);
            // Layout passes keep calling Update until it first succeeds, which is the point where
            // ActualWidth is known. Update then unsubscribes this handler.
            LayoutUpdated += new EventHandler(OnLayoutUpdated);
            _delayedExecution = new DelayedExecutionWithTimer(AsyncRender, 2, 40);
        }

        private static Color ConvertColor(System.Drawing.Color color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Recomputes the scale and the current pixel span, then requests an asynchronous redraw.
        /// It returns silently when nothing sensible can be derived yet.
        /// </summary>
        private void Update()
        {
            if (_visibleDurationProperty == 0)
            {
                return;
            }

            // Before the first layout pass the width is zero, and dividing by it would give an
            // infinite scale.
            if (ActualWidth == 0)
            {
                return;
            }


            // Truncates to whole time units. For example, a duration of 60000 over 600 pixels
            // gives 100, while a duration of 500 over 600 pixels gives 0 and the method stops
            // below.
            _onePixelOfTimeProperty = (long)(_visibleDurationProperty / ActualWidth);
            if (_onePixelOfTimeProperty == 0)
            {
                return;
            }

            // Snaps CurrentTime down to its pixel boundary. With a scale of 100, a time of 12345
            // gives a span from 12300 to 12400.
            _currentPixelLeftTime = _currentTimeProperty - (_currentTimeProperty % _onePixelOfTimeProperty);
            _currentPixelRightTime = _currentPixelLeftTime + _onePixelOfTimeProperty;

            _delayedExecution.RequestExecution();
            // Removes the layout hook once a scale exists. After this, a later width change only
            // rescales when some other member calls Update.
            LayoutUpdated -= new EventHandler(OnLayoutUpdated);
        }

        /// <summary>
        /// Creates the list on first use, so adding works whether or not an export list was set
        /// before.
        /// </summary>
        internal void AddExportRange(Range r)
        {
            if (_exportRanges == null)
            {
                _exportRanges = new List<Range>();
            }
            _exportRanges.Add(r);
            Update();
        }

        internal void ClearExportRanges()
        {
            if (_exportRanges != null)
            {
                _exportRanges.Clear();
            }
            Update();
        }

        /// <summary>
        /// Replaces any existing export ranges. A null range leaves an empty list, which renders
        /// nothing.
        /// </summary>
        internal void SetExportRange(Range r)
        {
            _exportRanges = new List<Range>();
            if (r != null)
            {
                _exportRanges.Add(r);
            }

            Update();
        }

        internal void SetExportRanges(IEnumerable<Range> ranges)
        {
            _exportRanges = new List<Range>(ranges);  
            Update();
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, and it is null until an export method has
        /// run. Changes made through it appear only on the next redraw.
        /// </summary>
        internal List<Range> GetExportRanges()
        {
            return _exportRanges;
        }
        
        /// <summary>
        /// Copies and sorts the ranges, because RenderRanges stops at the first range that starts
        /// past the visible window.
        /// </summary>
        public void SetColoredRanges(IEnumerable<Range> ranges)
        {
            _coloredRanges = new List<Range>(ranges);    
            _coloredRanges.Sort();
            Update();
        }

        public void ClearColoredRanges()
        {
            // Does nothing, and requests no redraw, if colored ranges were never set.
            if (_coloredRanges != null)
            {
                _coloredRanges.Clear();
                Update();
            }
        }

        /// <summary>
        /// Detaches the layout handler and disposes the executor so no further AsyncRender calls
        /// are scheduled.
        /// </summary>
        public void Dispose()
        {
            this.LayoutUpdated -= OnLayoutUpdated;
            _delayedExecution.Dispose();
        }

        /// <summary>
        /// Replaces the normal, alarm and bookmark data with copies of the arguments, so later
        /// changes to the caller's lists do not affect drawing. A null argument makes the List
        /// constructor throw.
        /// </summary>
        internal void SetRanges(IList<Range> normalRanges, IList<Range> alarmRanges,IList<Bookmark> bookmarkRanges)
        {
            _normalRanges = new List<Range>(normalRanges);
            _alarmRanges = new List<Range>(alarmRanges);
            _bookmarkRanges = new List<Bookmark>(bookmarkRanges);

            if (alarmRanges.Count > 0)
            {
                // Only the installation of the first alarm range is used to look up alarm colours
                // for all alarm ranges.
                Guid installationID = alarmRanges[0].InstallationID;

                foreach (Alarm alarm in AlarmManager.GetConfigurationInstance().GetAlarms())
                {
                    if (alarm.InstallationID.Equals(installationID))
                    {
                        // Alarms that use the default background colour get no entry, so their
                        // segments fall back to the alarm layer's default brush.
                        if (!alarm.HasDefaultBackgroundColor)
                        {
                            _alarmColorMap[alarm.ID] = new SolidColorBrush(ConvertColor(alarm.BackgroundColor));
                        }
                    }
                }
            }

            Update();
        }

        /// <summary>
        /// Draws a one-pixel vertical line at the given time with a radius-3 dot at its foot.
        /// Negative times are treated as "no marker".
        /// </summary>
        private void RenderMarker(DrawingContext drawingContext,long time, Color defaultColor,Rect rect)
        {
            if (time < 0)
            {
                return;
            }

            if (_onePixelOfTimeProperty == 0)
            {
                return;
            }

            // Shortens the surface by 5 pixels so the dot sits below the line. For a rect 26
            // pixels high, the line is 21 pixels tall and the dot is centred at y = 21.
            Rect surface = new Rect(rect.Location, new Size(rect.Width, rect.Height - 5));
            Brush defaultBrush = new SolidColorBrush(defaultColor);

            // The visible window spans half the control width on each side of the current pixel.
            // With a width of 600, a scale of 100 and a left bound of 12300, it runs from -17700
            // to 42300.
            long earliestVisibleTime = (long)(_currentPixelLeftTime - ((ActualWidth / 2) * _onePixelOfTimeProperty));

            long latestVisibleTime = (long)(_currentPixelLeftTime + ((ActualWidth / 2) * _onePixelOfTimeProperty));

            RenderSolidRectangle(drawingContext, surface, earliestVisibleTime, latestVisibleTime, time, time, defaultBrush);
            RenderSolidCircle(drawingContext, surface, earliestVisibleTime, latestVisibleTime, time, 3, defaultBrush);            
            
        }

        /// <summary>
        /// Variant marker for zero-length ranges flagged with DrawExportMarker. It draws a line
        /// across the top 20 pixels and a dot centred on the top edge, because the bottom of the
        /// drop rect is y = 0.
        /// </summary>
        private void RenderBviMarker(DrawingContext drawingContext, long time, Brush brush)
        {
            if (time < 0)
            {
                return;
            }

            if (_onePixelOfTimeProperty == 0)
            {
                return;
            }
          
            Rect square = new Rect(0, 0, ActualWidth, 20);
            Rect drop = new Rect(0, -50, ActualWidth, 50);

            long earliestVisibleTime = (long)(_currentPixelLeftTime - ((ActualWidth / 2) * _onePixelOfTimeProperty));

            long latestVisibleTime = (long)(_currentPixelLeftTime + ((ActualWidth / 2) * _onePixelOfTimeProperty));

            RenderSolidRectangle(drawingContext, square, earliestVisibleTime, latestVisibleTime, time, time, brush);
            RenderSolidCircle(drawingContext, drop, earliestVisibleTime, latestVisibleTime, time, 3, brush);
           
        }

        /// <summary>
        /// Draws nothing when the time lies outside the visible window. The circle is centred
        /// horizontally at the time's pixel and vertically on the rect's bottom edge.
        /// </summary>
        private void RenderSolidCircle(DrawingContext drawingContext, Rect rect, long earliestVisibleTime, long latestVisibleTime, long time, int radius,
          Brush brush)
        {
            if (time < earliestVisibleTime || time > latestVisibleTime)
            {
                return;
            }

            int x = (int)((time - earliestVisibleTime) / _onePixelOfTimeProperty);


            drawingContext.DrawEllipse(brush, new Pen(), new System.Windows.Point(x, rect.Bottom), radius, radius);
        }

        /// <summary>
        /// Draws a flag for each visible bookmark, walking them in timestamp order so the loop can
        /// stop at the first one past the window.
        /// </summary>
        private void RenderBookmark(DrawingContext drawingContext, List<Bookmark> bookmarks, Color defaultColor, Rect rect)
        {
            if (bookmarks == null || bookmarks.Count == 0)
            {
                return;
            }

            if (_onePixelOfTimeProperty == 0)
            {
                return;
            }

            long earliestVisibleTime = (long)(_currentPixelLeftTime - ((ActualWidth / 2) * _onePixelOfTimeProperty));

            long latestVisibleTime = (long)(_currentPixelLeftTime + ((ActualWidth / 2) * _onePixelOfTimeProperty));

            Brush defaultBrush = new SolidColorBrush(defaultColor);

            // Resets the last-drawn rectangle state so a flag is not suppressed by a rectangle
            // drawn earlier in this render pass.
            _oldrectX = -1;
            _oldrectW = -1;
            _oldrectHatchedW = -1;
            _oldrectHatchedX = -1;

            foreach (var bookmark in bookmarks.OrderBy(x => x.Timestamp))
            {
                long start = TimeConversion.DateTimeToLong(bookmark.Timestamp);

                // Gives each bookmark a one-unit span so it can go through the same clipping as
                // ranges.
                long stop = start + 1;

                if (start < earliestVisibleTime)
                {
                    continue;
                }

                // Sorting by timestamp guarantees that every later bookmark is also beyond the
                // window.
                if (stop > latestVisibleTime)
                {
                    break;
                }

                long clippedStart = Math.Max(start, earliestVisibleTime);

                long clippedStop = Math.Min(stop, latestVisibleTime);

                RenderBookmarkFlag(drawingContext, rect, earliestVisibleTime, latestVisibleTime, clippedStart, clippedStop, defaultBrush);
            }

        }

        /// <summary>
        /// Draws a 15-pixel-wide flag whose left edge is at the bookmark's pixel. Several bookmarks
        /// that fall on the same pixel produce only one flag.
        /// </summary>
        private void RenderBookmarkFlag(DrawingContext drawingContext, Rect rect, long earliestVisibleTime,
  long latestVisibleTime, long start, long stop, Brush brush)
        {
            if (stop < earliestVisibleTime || start > latestVisibleTime)
            {
                return;
            }

            int x = (int)((start - earliestVisibleTime) / _onePixelOfTimeProperty);
            int width = (int)15;

            // This shares _oldrectX and _oldrectW with RenderSolidRectangle, so a flag at the same
            // x and width as the previous drawing is skipped.
            if ((_oldrectX == x) && (_oldrectW == width))
            {
                return;
            }
            _oldrectX = x;
            _oldrectW = width;

            // Vertical offset, in pixels, of each 8-pixel-tall flag column, keyed by the column
            // index from 3 to 14.
            System.Collections.Generic.Dictionary<int, double> dict = new System.Collections.Generic.Dictionary<int, double>()
            {
                { 3, 0 },
                { 4, 0.5 },
                { 5, 1 },
                { 6, 1.5 },
                { 7, 2 },
                { 8, 2 },
                { 9, 1.5},
                { 10, 1 },
                { 11, 0.5 },
                { 12, 0 },
                { 13, 0.5 },
                { 14, 1 }
            };

            if (rect.Height >= 0)
            {
                for (int i = 0; i < 15; i++)
                {
                    // Column 0 is the full-height pole, columns 1 and 2 are transparent, and
                    // columns 3 to 14 are the offset flag cells.
                    if(i == 0)
                    {
                        drawingContext.DrawRectangle(brush, new Pen(), new System.Windows.Rect(x + i, rect.Top, 1d, rect.Height));
                    }
                    else if(i == 1 || i == 2)
                    {
                        drawingContext.DrawRectangle(new SolidColorBrush(ConvertColor(System.Drawing.Color.Transparent)), new Pen(), new System.Windows.Rect(x + i, rect.Top, 1d, rect.Height));
                    }
                    else
                    {
                        drawingContext.DrawRectangle(brush, new Pen(), new System.Windows.Rect(x + i, rect.Top + dict[i], 1D, 8D));
                    }
                }
            }
        }

        /// <summary>
        /// Draws each range that overlaps the visible window, clipped to the window. It picks plain
        /// colouring or per-alarm colouring for each range.
        /// </summary>
        private void RenderRanges(DrawingContext drawingContext, List<Range> ranges, Color defaultColor,
  Rect rect)
        {
            if (ranges == null || ranges.Count == 0)
            {
                return;
            }

            if (_onePixelOfTimeProperty == 0)
            {
                return;
            }

            long earliestVisibleTime = (long)(_currentPixelLeftTime - ((ActualWidth / 2) * _onePixelOfTimeProperty));

            long latestVisibleTime = (long)(_currentPixelLeftTime + ((ActualWidth / 2) * _onePixelOfTimeProperty));

            Brush defaultBrush = new SolidColorBrush(defaultColor);

            RenderRangesInfo renderRangesInfo = new RenderRangesInfo()
            {
                DrawingContext = drawingContext,
                Rect = rect,
                DefaultBrush = defaultBrush,
                EarliestVisibleTime = earliestVisibleTime,
                LatestVisibleTime = latestVisibleTime
            };

            // Clears the duplicate-suppression state so the first rectangle of this list is always
            // drawn.
            _oldrectX = -1;
            _oldrectW = -1;
            _oldrectHatchedW = -1;
            _oldrectHatchedX = -1;


            foreach (Range r in ranges)
            {
                if (r.Stop < earliestVisibleTime)
                {
                    continue;
                }

                // Assumes the ranges are ordered by start. Once a range starts past the window, no
                // later range can be visible.
                if (r.Start > latestVisibleTime)
                {
                    break;
                }
                long clippedStart = Math.Max(r.Start, earliestVisibleTime);

                long clippedStop = Math.Min(r.Stop, latestVisibleTime);

                // The shared info object is reused across ranges; Start and Stop are reset here
                // because the alarm-colour path overwrites them.
                renderRangesInfo.Range = r;
                renderRangesInfo.Start = clippedStart;
                renderRangesInfo.Stop = clippedStop;

                // Per-alarm colouring is only worth doing when the range carries alarm infos and
                // at least one alarm has a custom colour.
                if (r.AlarmRecordingInfos.Count == 0 || _alarmColorMap.Count == 0)
                {
                    RenderRangesWithOnlyDefaultColor(renderRangesInfo);
                }
                else
                {
                    RenderRangesWithAlarmColors(renderRangesInfo);
                }
                
            }

        }

        /// <summary>
        /// Splits the range at every alarm start and stop. Each piece is then coloured by the
        /// alarms covering its midpoint: the default brush for none, one brush for one alarm, and a
        /// hatched fill for several.
        /// </summary>
        private void RenderRangesWithAlarmColors(RenderRangesInfo renderRangesInfo)
        {
            List<long> timestamps = CreateTimestamps(renderRangesInfo.Range, renderRangesInfo.Start, renderRangesInfo.Stop);
            for (int i = 0; i < timestamps.Count - 1; i++)
            {
                long start = timestamps[i];
                long stop = timestamps[i + 1];

                // The midpoint is taken before clamping, so an alarm counts as active for the
                // piece if it covers the piece's centre.
                long rangeCenter = start + ((stop - start) / 2);

                if (start < renderRangesInfo.Range.Start)
                {
                    start = renderRangesInfo.Range.Start;
                }

                // Timestamps from alarms outside the window are clamped here. Pieces that end up
                // with zero or negative length fail the check below and are skipped.
                renderRangesInfo.Start = Math.Max(start, renderRangesInfo.EarliestVisibleTime);
                renderRangesInfo.Stop = Math.Min(stop, renderRangesInfo.LatestVisibleTime);

                if (renderRangesInfo.Stop > renderRangesInfo.Start)
                {
                    var currentInfos = renderRangesInfo.Range.AlarmRecordingInfos.Where(ari => ari.Start <= rangeCenter && ari.Stop >= rangeCenter);

                    if (currentInfos.Count() == 0)
                    {
                        RenderSolidRectangle(renderRangesInfo.DrawingContext, renderRangesInfo.Rect, renderRangesInfo.EarliestVisibleTime,
                            renderRangesInfo.LatestVisibleTime,
                            renderRangesInfo.Start, renderRangesInfo.Stop, renderRangesInfo.DefaultBrush);
                    }
                    else if (currentInfos.Count() == 1)
                    {
                        RenderRangesWithOneAlarmColor(renderRangesInfo, currentInfos);
                    }
                    else
                    {
                        RenderRangesWithMultipleAlarmColors(renderRangesInfo, currentInfos);
                    }                    
                }
            }
        }

        /// <summary>
        /// Collects one brush per overlapping alarm, in the order the infos appear. Alarms without
        /// a custom colour use the default brush.
        /// </summary>
        private void RenderRangesWithMultipleAlarmColors(RenderRangesInfo renderRangesInfo, IEnumerable<AlarmRecordingInfo> currentInfos)
        {
            List<Brush> reversedBrushes = new List<Brush>();
            foreach (AlarmRecordingInfo ari in currentInfos)
            {
                Brush brush;
                if (!_alarmColorMap.TryGetValue(ari.ID, out brush))
                {
                    brush = renderRangesInfo.DefaultBrush;
                }
                reversedBrushes.Add(brush);
            }
            this.RenderHatchedRectangle(renderRangesInfo.DrawingContext, renderRangesInfo.Rect, renderRangesInfo.EarliestVisibleTime, renderRangesInfo.Start, renderRangesInfo.Stop, reversedBrushes.ToArray());
        }

        private void RenderRangesWithOneAlarmColor(RenderRangesInfo renderRangesInfo, IEnumerable<AlarmRecordingInfo> currentInfos)
        {
            Brush brush;
            if (!_alarmColorMap.TryGetValue(currentInfos.Single().ID, out brush))
            {
                brush = renderRangesInfo.DefaultBrush;
            }

            RenderSolidRectangle(renderRangesInfo.DrawingContext, renderRangesInfo.Rect, renderRangesInfo.EarliestVisibleTime,
                renderRangesInfo.LatestVisibleTime, renderRangesInfo.Start, renderRangesInfo.Stop, brush);
        }

        /// <summary>
        /// Builds the sorted cut points for a range. For a range from 0 to 100 with alarms at 20–60
        /// and 40–80, visible from 0 to 100, it gives 0, 20, 40, 60, 80, 100. Only start and stop
        /// are de-duplicated, so repeated alarm bounds produce zero-length pieces that the caller
        /// skips.
        /// </summary>
        private static List<long> CreateTimestamps(Range r, long start, long stop)
        {
            List<long> rangeTimestamps = new List<long>();

            rangeTimestamps.AddRange(r.AlarmRecordingInfos.Select(ari => Math.Max(r.Start, ari.Start)));
            rangeTimestamps.AddRange(r.AlarmRecordingInfos.Select(ari => Math.Min(r.Stop, ari.Stop)));            

            if (!rangeTimestamps.Contains(start))
            {
                rangeTimestamps.Add(start);
            }

            if (!rangeTimestamps.Contains(stop))
            {
                rangeTimestamps.Add(stop);
            }

            rangeTimestamps.Sort();
            return rangeTimestamps;
        }

        /// <summary>
        /// A range's own Brush, when set, replaces the default colour. This is how colored ranges
        /// get their individual colours.
        /// </summary>
        private void RenderRangesWithOnlyDefaultColor(RenderRangesInfo renderRangesInfo)
        {
            Brush brush = renderRangesInfo.DefaultBrush;
            if (renderRangesInfo.Range.Brush != null)
            {
                brush = renderRangesInfo.Range.Brush;
            }

            // A zero-length export-flagged range also gets the top marker, on top of its one-pixel
            // bar.
            if (renderRangesInfo.Range.DrawExportMarker && renderRangesInfo.Range.Start == renderRangesInfo.Range.Stop)
            {
                this.RenderBviMarker(renderRangesInfo.DrawingContext, renderRangesInfo.Range.Start, brush);
            }
            RenderSolidRectangle(renderRangesInfo.DrawingContext, renderRangesInfo.Rect, renderRangesInfo.EarliestVisibleTime,
                renderRangesInfo.LatestVisibleTime, renderRangesInfo.Start, renderRangesInfo.Stop, brush);
        }

        /// <summary>
        /// Maps a time span to whole pixel columns inside the rect's vertical band, and skips spans
        /// wholly outside the window.
        /// </summary>
        private void RenderSolidRectangle(DrawingContext drawingContext, Rect rect, long earliestVisibleTime, long latestVisibleTime, long start, long stop,
  Brush brush)
        {
            if (stop < earliestVisibleTime || start > latestVisibleTime)
            {
                return;
            }

            int x = (int)((start - earliestVisibleTime) / _onePixelOfTimeProperty);
            // The width includes the stop pixel, so even start == stop yields one pixel. With a
            // scale of 100 and the window starting at 0, a span from 250 to 749 gives x = 2 and
            // width = 6.
            int width = (int)((stop - earliestVisibleTime) / _onePixelOfTimeProperty) - x + 1;

            // Skips a rectangle identical to the last one drawn. This happens when neighbouring
            // short ranges collapse into the same pixels.
            if ((_oldrectX == x) && (_oldrectW == width))
            {
                return;
            }
            _oldrectX = x;
            _oldrectW = width;

            if (width >= 0)
            {
                if (rect.Height >= 0)
                {
                    drawingContext.DrawRectangle(brush, new Pen(), new System.Windows.Rect(x, rect.Top, width, rect.Height));
                }
            }
        }

        /// <summary>
        /// Fills the span with the first brush, then overlays 2-pixel-wide diagonal stripes that
        /// cycle through the remaining brushes.
        /// </summary>
        private void RenderHatchedRectangle(DrawingContext drawingContext, Rect rect, long earliestVisibleTime, long start, long stop,
  Brush[] brushes)
        {
            int x = (int)((start - earliestVisibleTime) / _onePixelOfTimeProperty);
            // This is an exclusive right edge, one pixel past the stop time's column.
            int x2 = (int)((stop - earliestVisibleTime) / _onePixelOfTimeProperty) + 1;
            int width = (x2 - x);

            if ((_oldrectHatchedX == x) && (_oldrectHatchedW == width))
            {
                return;
            }
            _oldrectHatchedX = x;
            _oldrectHatchedW = width;

            Pen[] pens = new Pen[brushes.Length];
            // pens[0] stays unset because stripes with index 0 are skipped and let the fill show
            // through.
            for (int i = 1; i < pens.Length; i++)
            {
                pens[i] = new Pen(brushes[i], 1);
            }

            drawingContext.DrawRectangle(brushes[0], new Pen(), new System.Windows.Rect(x, rect.Top, width, rect.Height));

            // Starts the stripes one rect height to the left, so 45-degree lines that begin before
            // x still cross into the rectangle.
            int offset = x - (int)rect.Height;

            // Each iteration advances by two pixel columns. With two brushes, odd iterations draw
            // in the second colour and even ones leave the fill, giving alternating stripes.
            for (int i = 0; i < ((width + rect.Height) / 2); i++)
            {
                int index = i % pens.Length;

                if (index != 0)
                {
                    int x1 = offset + 2 * i + 1;
                    int y1 = (int)(rect.Bottom - 1);
                    int x2b = (int)(x1 + rect.Height - 1);
                    int y2 = (int)rect.Top;

                    // Clips both ends of the 45-degree line to the range from x to x2, moving y by
                    // the same amount as x so the slope is kept.
                    int _x1 = Math.Max(x1, x);
                    int _y1 = y1 - (_x1 - x1);
                    int _x2 = Math.Min(x2b, x2);
                    int _y2 = y2 + (x2b - _x2);

                    drawingContext.DrawLine(pens[index], new System.Windows.Point(_x1, _y1), new System.Windows.Point(_x2, _y2));

                    x1 = offset + 2 * i;
                    y1 = (int)(rect.Bottom - 1);
                    x2b = (int)(x1 + rect.Height - 1);
                    y2 = (int)rect.Top;

                    _x1 = Math.Max(x1, x);
                    _y1 = y1 - (_x1 - x1);
                    _x2 = Math.Min(x2b, x2);
                    _y2 = y2 + (x2b - _x2);

                    drawingContext.DrawLine(pens[index], new System.Windows.Point(_x1, _y1), new System.Windows.Point(_x2, _y2));
                }
            }
        }

        /// <summary>
        /// Bundles the per-range drawing context so the colouring helpers share one set of
        /// arguments. Start and Stop hold the current clipped piece.
        /// </summary>
        private class RenderRangesInfo
        {
            internal DrawingContext DrawingContext { get; set; }
            internal Rect Rect { get; set; }
            internal Brush DefaultBrush { get; set; }
            internal Range Range { get; set; }
            internal long EarliestVisibleTime { get; set; }
            internal long LatestVisibleTime { get; set; }
            internal long Start { get; set; }
            internal long Stop { get; set; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visuals[index];
        }

        /// <summary>
        /// Exposing the collection is what lets WPF show the DrawingVisual that AsyncRender fills.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return _visuals.Count;
            }
        }

        /// <summary>
        /// Does not draw into this context itself. It only queues a redraw of the visual child.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            _delayedExecution.RequestExecution();
        }

        /// <summary>
        /// Last drawn x and width, which suppress duplicate rectangles. Solid rectangles and
        /// bookmark flags share one pair and hatched fills use the other.
        /// </summary>
        private int _oldrectX = -1;
        private int _oldrectW = -1;
        private int _oldrectHatchedX = -1;
        private int _oldrectHatchedW = -1;

        #region Drawing
        private VisualCollection _visuals;

        /// <summary>
        /// Rebuilds the whole strip into the single visual child. Drawing order sets overlap:
        /// background, normal, alarm, bookmarks, export ranges, then colored ranges on top.
        /// </summary>
        private void AsyncRender()
        {
            // The executor may call in from another thread, so the work is re-entered
            // synchronously on the dispatcher thread that owns the visual.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(() => { AsyncRender(); }));
                return;
            }

            DrawingVisual visual;
            if (VisualChildrenCount == 0)
            {
                visual = new DrawingVisual();
                _visuals.Add(visual);
            }
            else
            {
                visual = (DrawingVisual)GetVisualChild(0);
            }

            if (visual != null)
            {
                // RenderOpen replaces the visual's previous content, so each pass starts from an
                // empty drawing.
                using (DrawingContext dc = visual.RenderOpen())
                {
                    // The Exporter product uses a thinner band at y 6–14 and no bookmarks. Other
                    // products use a band at y 4–21 with bookmark flags.
                    if (ProductInfo.CurrentProduct == Product.Exporter)
                    {
                        dc.DrawRectangle(new SolidColorBrush(Colors.Black), new Pen(), new System.Windows.Rect(new System.Windows.Point(0, 6), new System.Windows.Point(ActualWidth, 14)));
                        RenderRanges(dc, _normalRanges, _normalColor, new System.Windows.Rect(0, 6, ActualWidth, 8));
                        RenderRanges(dc, _alarmRanges, _alarmColor,
                          new System.Windows.Rect(0, 6, ActualWidth, 8));
                    }
                    else
                    {

                    dc.DrawRectangle(new SolidColorBrush(Colors.Black), new Pen(), new System.Windows.Rect(new System.Windows.Point(0, 4), new System.Windows.Point(ActualWidth, 21)));
                    RenderRanges(dc, _normalRanges, _normalColor, new System.Windows.Rect(0, 4, ActualWidth, 17));
                    RenderRanges(dc, _alarmRanges, _alarmColor,
                      new System.Windows.Rect(0, 4, ActualWidth, 17));
                    RenderBookmark(dc, _bookmarkRanges, _bookmarkColor,
                      new System.Windows.Rect(0, 1, 15, 23));


                    }
                    RenderExportRanges(dc);
                    RenderRanges(dc, _coloredRanges, System.Windows.Media.Colors.White,
                      new System.Windows.Rect(0, 6, ActualWidth, 8));
                }
            }
        }


        /// <summary>
        /// Draws each export range as a start marker and, when Stop is positive, a span plus a stop
        /// marker. The colours and band sizes depend on the current product.
        /// </summary>
        private void RenderExportRanges(DrawingContext drawingContext)
        {
            if (_exportRanges != null)
            {
                if (_exportRanges.Count > 0)
                {
                    Color markerColor;
                    Color defaultColor;

                    if (ProductInfo.CurrentProduct == Product.Exporter)
                    {
                        defaultColor = ConvertColor(System.Drawing.Color.FromArgb(128, 190, 55));
                        markerColor = defaultColor;
                    }
                    else
                    {
                        // The span colour is the marker colour at alpha 75, so recordings drawn
                        // under the span stay visible.
                        markerColor = ConvertColor(System.Drawing.Color.FromArgb(202, 203, 204));   // Marker color
                        defaultColor = ConvertColor(System.Drawing.Color.FromArgb(75, 202, 203, 204)); // Span color
                    }

                    foreach (Range r in _exportRanges)
                    {
                        RenderMarker(drawingContext, r.Start, markerColor, new System.Windows.Rect(0, 0, ActualWidth, 26));

                        // A Stop of zero or less means only the start has been chosen, so only the
                        // start marker is drawn.
                        if (r.Stop > 0)                        
                        {
                            if (ProductInfo.CurrentProduct == Product.Exporter)
                            {
                                if (r.Stop - r.Start == 0)
                                {
                                    RenderMarker(drawingContext, r.Start, defaultColor, new System.Windows.Rect(0, 0, ActualWidth, 26));
                                }
                                else
                                {
                                    RenderRanges(drawingContext, new List<Range>() { r }, defaultColor, new System.Windows.Rect(0, 6, ActualWidth, 8));
                                    // The taller rect places this stop dot lower than the start
                                    // dot. With a height of 40, the surface is 35 and the dot sits
                                    // at y = 35.
                                    RenderMarker(drawingContext, r.Stop, markerColor, new System.Windows.Rect(0, 0, ActualWidth, 40));
                                }
                            }
                            else
                            {
                                // Pulls the span in by two pixels of time at each end so it does
                                // not cover the start and stop markers.
                                Range start2StopExportRange = new Range(r.Start + OnePixelOfTime * 2, r.Stop - OnePixelOfTime * 2);
                                RenderRanges(drawingContext, new List<Range>() { start2StopExportRange }, defaultColor, new System.Windows.Rect(0, 0, ActualWidth, 22));
                                RenderMarker(drawingContext, r.Stop, markerColor, new System.Windows.Rect(0, 0, ActualWidth, 26));
                            }
                        }
                    }
                }

            }

            #endregion

        }

        /// <summary>
        /// Stays subscribed only until Update succeeds for the first time.
        /// </summary>
        private void OnLayoutUpdated(object sender, EventArgs eventArgs)
        {
            Update();
        }
    }
}
