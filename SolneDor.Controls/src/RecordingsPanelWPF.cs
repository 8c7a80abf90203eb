/*
 * Draws a horizontal recording timeline centred on the current time, showing normal and alarm
 * ranges, bookmark flags, export ranges with start and stop markers, and extra coloured ranges.
 * Setters and the Set methods store data and then call Update. Update works out how much time one
 * pixel covers and which pixel bucket holds the current time, then asks the delayed executor to
 * run AsyncRender. AsyncRender runs on the dispatcher thread and redraws the whole strip into a
 * single DrawingVisual, which the element exposes as its only visual child. The render helpers
 * share the pixel scale and the _oldrect fields, and those fields skip a draw that matches the
 * previous one in position and width.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SolneDor.Controls
{
    /// <summary>
    /// Implements IDisposable so the LayoutUpdated subscription and the delayed executor can be
    /// released when the panel is no longer used.
    /// </summary>
    public class RecordingsPanelWPF : FrameworkElement, System.IDisposable
    {
        /// <summary>
        /// Default fill colours for normal ranges, alarm ranges and bookmark flags, converted from
        /// System.Drawing colours in the constructor.
        /// </summary>
        Color _normalColor;
        Color _alarmColor;
        Color _bookmarkColor;

        /// <summary>
        /// Update and OnRender never draw directly; they only request execution through this
        /// object, which runs AsyncRender.
        /// </summary>
        readonly IDelayedExecution _delayedExecution;

        /// <summary>
        /// Time shown at the centre of the strip; only a move out of the bucket from
        /// _currentPixelLeftTime to _currentPixelRightTime triggers Update.
        /// </summary>
        long _currentTimeProperty;
        /// <summary>
        /// Bounds of the one-pixel bucket holding the current time. All visible-window limits are
        /// computed from the left bound rather than the exact current time, so drawing stays
        /// aligned to whole pixels.
        /// </summary>
        long _currentPixelLeftTime;
        long _currentPixelRightTime;
        /// <summary>
        /// Time units per horizontal pixel, equal to VisibleDuration divided by ActualWidth and
        /// truncated; at zero, every render helper that checks it returns without drawing.
        /// </summary>
        long _onePixelOfTimeProperty;
        long _visibleDurationProperty;
        /// <summary>
        /// Range lists drawn by RenderRanges. Each is a private copy made by its setter and stays
        /// null until first set, and the renderers treat null as empty.
        /// </summary>
        List<Range> _normalRanges;
        List<Range> _alarmRanges;
        List<Range> _exportRanges;
        List<Range> _coloredRanges;
        /// <summary>
        /// Bookmarks drawn as flags; RenderBookmark sorts them by timestamp itself, so they can be
        /// stored in any order.
        /// </summary>
        List<Bookmark> _bookmarkRanges;
        /// <summary>
        /// Brushes for alarms with a non-default background colour, keyed by alarm ID and filled by
        /// SetRanges; an alarm missing here is drawn with the default brush of the layer.
        /// </summary>
        Dictionary<long, Brush> _alarmColorMap = new Dictionary<long, Brush>();

        /// <summary>
        /// Holds the single DrawingVisual that AsyncRender draws into; it is parented to this
        /// element and exposed through GetVisualChild and VisualChildrenCount.
        /// </summary>
        VisualCollection _visuals;

        /// <summary>
        /// Last drawn x and width: one pair shared by RenderSolidRectangle and RenderBookmarkFlag,
        /// and a separate pair for RenderHatchedRectangle. A draw matching the stored pair is
        /// skipped, and RenderRanges and RenderBookmark reset all four to -1 before their loops.
        /// </summary>
        int _oldrectX = -1;
        int _oldrectW = -1;
        int _oldrectHatchedX = -1;
        int _oldrectHatchedW = -1;

        public long VisibleDuration
        {
            get { return _visibleDurationProperty; }
            set
            {
                // Only a real change recomputes the scale, so assigning the same duration again
                // schedules no redraw.
                if (_visibleDurationProperty != value)
                {
                    _visibleDurationProperty = value;
                    Update();
                }
            }
        }

        public long CurrentTime
        {
            get { return _currentTimeProperty; }
            set
            {
                // The value is always stored, but Update runs only when the value leaves the
                // current pixel bucket. Example: with 5 units per pixel and the bucket 1000..1005,
                // setting 1003 or 1005 only stores the value, while 1006 moves the bucket to
                // 1005..1010 and redraws.
                _currentTimeProperty = value;

                if (value < _currentPixelLeftTime || value > _currentPixelRightTime)
                {
                    Update();
                }
            }
        }

        /// <summary>
        /// Read-only. It is meaningful only after Update has run with a non-zero duration and
        /// width.
        /// </summary>
        public long OnePixelOfTime
        {
            get { return _onePixelOfTimeProperty; }
        }

        public RecordingsPanelWPF()
        {
            // The collection takes this element as its parent, so visuals added to it join the
            // visual tree under the panel.
            _visuals = new VisualCollection(this);

            _normalColor = ConvertColor(System.Drawing.Color.DarkGreen);
            _alarmColor = ConvertColor(System.Drawing.Color.DarkRed);
            _bookmarkColor = ConvertColor(System.Drawing.Color.White);

            // Layout changes such as a resize alter ActualWidth, so each layout pass goes through
            // Update to rescale the strip and request a render.
            LayoutUpdated += OnLayoutUpdated;

            _delayedExecution = new DelayedExecutionWithTimer(AsyncRender, 2, 40);
        }

        /// <summary>
        /// Copies the alpha, red, green and blue channels unchanged from a System.Drawing colour
        /// into a WPF colour.
        /// </summary>
        private static Color ConvertColor(System.Drawing.Color color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Derives the pixel scale and the current pixel bucket, then requests a render. It
        /// schedules nothing while the duration or the width is zero, or when the duration is
        /// shorter than the width so the truncated scale is zero. Example: a duration of 1000 over
        /// 200 pixels gives 5 per pixel, and a current time of 1003 gives the bucket 1000..1005.
        /// </summary>
        private void Update()
        {
            if (_visibleDurationProperty == 0)
            {
                return;
            }

            if (ActualWidth == 0)
            {
                return;
            }

            _onePixelOfTimeProperty = (long)(_visibleDurationProperty / ActualWidth);

            if (_onePixelOfTimeProperty == 0)
            {
                return;
            }

            // Rounds the current time down to a multiple of the pixel scale, so the centre of the
            // strip moves in whole-pixel steps.
            _currentPixelLeftTime = _currentTimeProperty - (_currentTimeProperty % _onePixelOfTimeProperty);
            _currentPixelRightTime = _currentPixelLeftTime + _onePixelOfTimeProperty;

            _delayedExecution.RequestExecution();
        }

        /// <summary>
        /// Appends to the export list, creating the list on first use.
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
        /// Replaces the whole export list. A null range leaves the list empty, so no export markers
        /// are drawn on the next render.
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
            // Copies the sequence, so later changes to the caller's collection do not affect
            // drawing.
            _exportRanges = new List<Range>(ranges);

            Update();
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so changes made through it show up on the
        /// next render. It is null until one of the export methods above has run.
        /// </summary>
        internal List<Range> GetExportRanges()
        {
            return _exportRanges;
        }

        public void SetColoredRanges(IEnumerable<Range> ranges)
        {
            _coloredRanges = new List<Range>(ranges);
            // Sorted by the Range type's own ordering, because RenderRanges stops at the first
            // range that starts past the right edge of the window.
            _coloredRanges.Sort();

            Update();
        }

        public void ClearColoredRanges()
        {
            // Without a prior SetColoredRanges call this does nothing, not even a redraw.
            if (_coloredRanges != null)
            {
                _coloredRanges.Clear();
                Update();
            }
        }

        public void Dispose()
        {
            // Removes the LayoutUpdated subscription made in the constructor, then disposes the
            // delayed executor.
            LayoutUpdated -= OnLayoutUpdated;
            _delayedExecution.Dispose();
        }

        /// <summary>
        /// Copies all three lists, then builds alarm brushes only for alarms whose InstallationID
        /// equals that of the first alarm range and whose background colour is not the default. Map
        /// entries are added or overwritten here but never removed, so brushes from earlier calls
        /// remain.
        /// </summary>
        internal void SetRanges(IList<Range> normalRanges, IList<Range> alarmRanges, IList<Bookmark> bookmarkRanges)
        {
            _normalRanges = new List<Range>(normalRanges);
            _alarmRanges = new List<Range>(alarmRanges);
            _bookmarkRanges = new List<Bookmark>(bookmarkRanges);

            if (alarmRanges.Count > 0)
            {
                Guid installationId = alarmRanges[0].InstallationID;

                foreach (Alarm alarm in AlarmManager.GetConfigurationInstance().GetAlarms())
                {
                    if (alarm.InstallationID.Equals(installationId) && alarm.HasDefaultBackgroundColor == false)
                    {
                        _alarmColorMap[alarm.ID] = new SolidColorBrush(ConvertColor(alarm.BackgroundColor));
                    }
                }
            }

            Update();
        }

        /// <summary>
        /// Draws an export marker at one time: a one-pixel vertical line over rect shortened by 5
        /// at the bottom, plus a dot of radius 3 centred on the bottom edge of the shortened rect.
        /// The rect height therefore sets where the dot sits: 26 puts it at y 21 and 40 at y 35.
        /// Negative times are skipped.
        /// </summary>
        void RenderMarker(DrawingContext drawingContext, long time, Color defaultColor, Rect rect)
        {
            if (time < 0)
            {
                return;
            }

            if (_onePixelOfTimeProperty == 0)
            {
                return;
            }

            Rect cropedRect = new Rect(rect.Location, new Size(rect.Width, rect.Height - 5));
            Brush brush = new SolidColorBrush(defaultColor);
            // The visible window spans half the width in pixels on each side of the current
            // pixel's left edge. Example: width 200, scale 5 and left edge 1000 give 500..1500.
            long earliestVisibleTime = (long)(_currentPixelLeftTime - (ActualWidth / 2 * _onePixelOfTimeProperty));
            long latestVisibleTime = (long)(_currentPixelLeftTime + (ActualWidth / 2 * _onePixelOfTimeProperty));

            //Line
            RenderSolidRectangle(drawingContext, cropedRect, earliestVisibleTime, latestVisibleTime, time, time, brush);

            //circle
            RenderSolidCircle(drawingContext, cropedRect, earliestVisibleTime, latestVisibleTime, time, 3, brush);
        }

        /// <summary>
        /// Marker for a zero-length range flagged with DrawExportMarker: a line over the top 20
        /// pixels and a dot centred on y 0, because circleRect ends at 0.
        /// </summary>
        void RenderBviMarker(DrawingContext drawingContext, long time, Brush brush)
        {
            if (time < 0)
            {
                return;
            }

            if (_onePixelOfTimeProperty == 0)
            {
                return;
            }

            Rect markerRect = new Rect(0, 0, ActualWidth, 20);
            Rect circleRect = new Rect(0, -50, ActualWidth, 50);
            long earliestVisibleTime = (long)(_currentPixelLeftTime - (ActualWidth / 2 * _onePixelOfTimeProperty));
            long latestVisibleTime = (long)(_currentPixelLeftTime + (ActualWidth / 2 * _onePixelOfTimeProperty));

            //Line
            RenderSolidRectangle(drawingContext, markerRect, earliestVisibleTime, latestVisibleTime, time, time, brush);

            //circle
            RenderSolidCircle(drawingContext, circleRect, earliestVisibleTime, latestVisibleTime, time, 3, brush);
        }

        /// <summary>
        /// Maps time to x by counting pixels from the window start; for example, time 750 with a
        /// window start of 500 and scale 5 gives x 50. Times outside the window are not drawn, and
        /// the empty Pen means only the fill is painted.
        /// </summary>
        void RenderSolidCircle(DrawingContext drawingContext, Rect rect, long earliestVisibleTime, long latestVisibleTime, long time, int radius, Brush brush)
        {
            if (time < earliestVisibleTime || time > latestVisibleTime)
            {
                return;
            }

            int x = (int)((time - earliestVisibleTime) / _onePixelOfTimeProperty);

            drawingContext.DrawEllipse(brush, new Pen(), new Point(x, rect.Bottom), radius, radius);
        }

        void RenderCurrentTime(DrawingContext drawingContext, Rect rect)
        {
            long earliestVisibleTime = (long) (_currentPixelLeftTime - (ActualWidth / 2 * _onePixelOfTimeProperty));
            long latestVisibleTime = (long) (_currentPixelLeftTime + (ActualWidth / 2 * _onePixelOfTimeProperty));

            RenderSolidRectangle(drawingContext, rect, earliestVisibleTime, latestVisibleTime, CurrentTime - OnePixelOfTime, CurrentTime + OnePixelOfTime, new SolidColorBrush(Colors.Cyan));
        }

        /// <summary>
        /// Draws a flag for each bookmark in timestamp order, treating each bookmark as a one-unit
        /// span from its timestamp. Only the Top and Height of rect are used, because x comes from
        /// the timestamp.
        /// </summary>
        void RenderBookmark(DrawingContext drawingContext, List<Bookmark> bookmarks, Color defaultColor, Rect rect)
        {
            if (bookmarks == null || bookmarks.Count == 0)
            {
                return;
            }

            if (_onePixelOfTimeProperty == 0)
            {
                return;
            }

            long earliestVisibleTime = (long)(_currentPixelLeftTime - (ActualWidth / 2 * _onePixelOfTimeProperty));
            long latestVisibleTime = (long)(_currentPixelLeftTime + (ActualWidth / 2 * _onePixelOfTimeProperty));
            Brush brush = new SolidColorBrush(defaultColor);
            //do not draw same rect
            _oldrectX = -1;
            _oldrectW = -1;
            _oldrectHatchedW = -1;
            _oldrectHatchedX = -1;

            foreach (Bookmark bookmark in bookmarks.OrderBy(x => x.Timestamp))//Sad Background needs to be ordered
            {
                long start = TimeConversion.DateTimeToLong(bookmark.Timestamp);
                long stop = start + 1;

                // Bookmarks before the window start are skipped, and because the list is ordered,
                // the loop ends at the first one whose end lies past the window end.
                if (start >= earliestVisibleTime)
                {
                    if (stop > latestVisibleTime)
                    {
                        break;
                    }

                    long croppedStart = Math.Max(start, earliestVisibleTime);
                    long croppedStop = Math.Min(stop, latestVisibleTime);

                    RenderBookmarkFlag(drawingContext, rect, earliestVisibleTime, latestVisibleTime, croppedStart, croppedStop, brush);
                }
            }
        }

        /// <summary>
        /// Draws a flag 15 pixels wide whose left edge sits at the bookmark's pixel. Column 0 is a
        /// full-height pole, columns 1 and 2 are filled transparent, and columns 3 to 14 are
        /// 8-pixel-tall strips pushed down by their flagMap offset to form a wave. A bookmark
        /// landing on the same pixel as the previous draw is skipped through the shared _oldrect
        /// fields.
        /// </summary>
        void RenderBookmarkFlag(DrawingContext drawingContext, Rect rect, long earliestVisibleTime, long latestVisibleTime, long start, long stop, Brush brush)
        {
            if (stop < earliestVisibleTime || start > latestVisibleTime)
            {
                return;
            }

            int x = (int)((start - earliestVisibleTime) / _onePixelOfTimeProperty);
            int width = 15;

            if (_oldrectX == x && _oldrectW == width)
            {
                return;
            }

            _oldrectX = x;
            _oldrectW = width;

            // Vertical offset in pixels for each cloth column; its keys 3 to 14 are exactly the
            // columns that read it in the loop below.
            Dictionary<int, double> flagMap = new Dictionary<int, double>
            {
                {3, 0},
                {4, 0.5},
                {5, 1},
                {6, 1.5},
                {7, 2},
                {8, 2},
                {9, 1.5},
                {10, 1},
                {11, 0.5},
                {12, 0},
                {13, 0.5},
                {14, 1}
            };

            if (width >= 0 && rect.Height >= 0)
            {
                for (int i = 0; i < 15; i++)
                {
                    if (i == 0)
                    {
                        drawingContext.DrawRectangle(brush, new Pen(), new Rect(x + i, rect.Top, 1, rect.Height));
                    }
                    else if (i == 1 || i == 2)
                    {
                        drawingContext.DrawRectangle(new SolidColorBrush(ConvertColor(System.Drawing.Color.Transparent)), new Pen(), new Rect(x + i, rect.Top, 1, rect.Height));
                    }
                    else
                    {
                        drawingContext.DrawRectangle(brush, new Pen(), new Rect(x + i, rect.Top + flagMap[i], 1, 8));
                    }
                }
            }
        }

        /// <summary>
        /// Draws each range that overlaps the visible window, cropped to it, within the vertical
        /// band of rect. The list must be in ascending order of start, because the loop breaks at
        /// the first range starting after the window end. A range without alarm info, or any range
        /// while no custom alarm brushes exist, gets one solid bar in its own brush or the default.
        /// Otherwise the range is split at alarm boundaries and each piece is coloured by the
        /// alarms covering it.
        /// </summary>
        void RenderRanges(DrawingContext drawingContext, List<Range> ranges, Color defaultColor, Rect rect)
        {
            if (ranges == null || ranges.Count == 0)
            {
                return;
            }

            if (_onePixelOfTimeProperty == 0)
            {
                return;
            }

            long earliestVisibleTime = (long)(_currentPixelLeftTime - (ActualWidth / 2 * _onePixelOfTimeProperty));
            long latestVisibleTime = (long)(_currentPixelLeftTime + (ActualWidth / 2 * _onePixelOfTimeProperty));
            Brush brush = new SolidColorBrush(defaultColor);

            //do not draw same rect
            _oldrectX = -1;
            _oldrectW = -1;
            _oldrectHatchedW = -1;
            _oldrectHatchedX = -1;

            foreach (Range r in ranges)
            {
                if (r.Stop >= earliestVisibleTime)
                {
                    if (r.Start > latestVisibleTime)
                    {
                        break;
                    }

                    long croppedStart = Math.Max(r.Start, earliestVisibleTime);
                    long croppedStop = Math.Min(r.Stop, latestVisibleTime);

                    if (r.AlarmRecordingInfos.Count == 0 || _alarmColorMap.Count == 0)
                    {
                        Brush b = brush;
                        if (r.Brush != null)
                        {
                            b = r.Brush;
                        }

                        // A zero-length range marked for export also gets a line-and-dot marker on
                        // top of its one-pixel bar.
                        if (r.DrawExportMarker && r.Start == r.Stop)
                        {
                            RenderBviMarker(drawingContext, r.Start, b);
                        }
                        RenderSolidRectangle(drawingContext, rect, earliestVisibleTime, latestVisibleTime, croppedStart, croppedStop, b);
                    }
                    else
                    {
                        // Split points are every alarm's start and stop clipped to the range, plus
                        // the visible ends of the range. Alarms sharing a boundary add duplicate
                        // points, which make zero-length pieces that the croppedStop >
                        // croppedStart test skips. Example: range 100..200 with alarm A at
                        // 120..160 and B at 150..250 gives 100, 120, 150, 160, 200, and the pieces
                        // get the default brush, A's brush, a hatch of A and B, then B's brush.
                        List<long> hatchStops = new List<long>();
                        hatchStops.AddRange(r.AlarmRecordingInfos.Select(ari => Math.Max(r.Start, ari.Start)));
                        hatchStops.AddRange(r.AlarmRecordingInfos.Select(ari => Math.Min(r.Stop, ari.Stop)));

                        if (!hatchStops.Contains(croppedStart))
                        {
                            hatchStops.Add(croppedStart);
                        }

                        if (!hatchStops.Contains(croppedStop))
                        {
                            hatchStops.Add(croppedStop);
                        }

                        hatchStops.Sort();

                        for (int i = 0; i < hatchStops.Count - 1; i++)
                        {
                            long croppedAlarmStart = hatchStops[i];
                            long croppedAlarmStop = hatchStops[i + 1];
                            // The midpoint decides which alarms cover a piece, because each piece
                            // lies between two neighbouring alarm boundaries and so is wholly
                            // inside or wholly outside each alarm.
                            long rangeCenter = croppedAlarmStart + (croppedAlarmStop - croppedAlarmStart) / 2;

                            if (croppedAlarmStart < r.Start)
                            {
                                croppedAlarmStart = r.Start;
                            }

                            croppedStart = Math.Max(croppedAlarmStart, earliestVisibleTime);
                            croppedStop = Math.Min(croppedAlarmStop, latestVisibleTime);

                            if (croppedStop > croppedStart)
                            {
                                List<AlarmRecordingInfo> alarms = r.AlarmRecordingInfos.Where(ari => ari.Start <= rangeCenter && ari.Stop >= rangeCenter).ToList();

                                if (alarms.Count == 0)
                                {
                                    RenderSolidRectangle(drawingContext, rect, earliestVisibleTime, latestVisibleTime, croppedStart, croppedStop, brush);
                                }
                                else if (alarms.Count == 1)
                                {
                                    Brush b;

                                    if (_alarmColorMap.TryGetValue(alarms[0].ID, out b) == false)
                                    {
                                        b = brush;
                                    }

                                    RenderSolidRectangle(drawingContext, rect, earliestVisibleTime, latestVisibleTime, croppedStart, croppedStop, b);
                                }
                                else
                                {
                                    List<Brush> foundBrushes = new List<Brush>();

                                    foreach (AlarmRecordingInfo alarm in alarms)
                                    {
                                        Brush tmp;

                                        if (_alarmColorMap.TryGetValue(alarm.ID, out tmp) == false)
                                        {
                                            tmp = brush;
                                        }

                                        foundBrushes.Add(tmp);
                                    }

                                    // When two or more alarms overlap, the first brush found fills
                                    // the piece and the others are striped over it.
                                    RenderHatchedRectangle(drawingContext, rect, earliestVisibleTime, croppedStart, croppedStop, foundBrushes.ToArray());
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the pixels from start through stop inclusive: the width is the stop pixel minus
        /// the start pixel plus one, so a zero-length span still gets one pixel. Example: start
        /// 750, stop 760, window start 500 and scale 5 give x 50 and width 3. The draw is skipped
        /// when the span lies wholly outside the window or repeats the last x and width.
        /// </summary>
        void RenderSolidRectangle(DrawingContext drawingContext, Rect rect, long earliestVisibleTime, long latestVisibleTime, long start, long stop, Brush brush)
        {
            if (stop < earliestVisibleTime || start > latestVisibleTime)
            {
                return;
            }

            int x = (int)((start - earliestVisibleTime) / _onePixelOfTimeProperty);
            int width = (int)((stop - earliestVisibleTime) / _onePixelOfTimeProperty) + 1 - x;

            if (_oldrectX == x && _oldrectW == width)
            {
                return;
            }

            _oldrectX = x;
            _oldrectW = width;

            if (width >= 0 && rect.Height >= 0)
            {
                drawingContext.DrawRectangle(brush, new Pen(), new Rect(x, rect.Top, width, rect.Height));
            }
        }

        /// <summary>
        /// Fills the span with brushes[0], then paints 45-degree stripes that rise to the right in
        /// the other brushes. Stripe slots are two pixels wide and cycle through the brushes by
        /// count; slot 0 of each cycle is left as the fill, so with two brushes every other slot is
        /// striped and pens[0] is never needed.
        /// </summary>
        void RenderHatchedRectangle(DrawingContext drawingContext, Rect rect, long earliestVisibleTime, long start, long stop, Brush[] brushes)
        {
            int x = (int)((start - earliestVisibleTime) / _onePixelOfTimeProperty);
            int stopX = (int)((stop - earliestVisibleTime) / _onePixelOfTimeProperty) + 1;
            int width = stopX - x;

            if (_oldrectHatchedX == x && _oldrectHatchedW == width)
            {
                return;
            }

            _oldrectHatchedX = x;
            _oldrectHatchedW = width;

            Pen[] pens = new Pen[brushes.Length];

            for (int brushIndex = 1; brushIndex < pens.Length; brushIndex++)
            {
                pens[brushIndex] = new Pen(brushes[brushIndex], 1d);
            }

            drawingContext.DrawRectangle(brushes[0], new Pen(), new Rect(x, rect.Top, width, rect.Height));

            // Stripes start as far left as x minus the height, so their upper parts still cross
            // the left edge. The loop runs (width + height) / 2 times because each slot advances
            // two pixels over that span.
            int diagonalBorder = (int) (x - rect.Height);

            for (int count = 0; count < (width + rect.Height) / 2; count++)
            {
                int penIndex = count % pens.Length;

                if (penIndex == 0)
                {
                    continue;
                }

                // Each line runs from the bottom row to the top, moving one pixel right per pixel
                // up. Clipping to x..stopX slides an endpoint along the same diagonal, raising the
                // start and lowering the end by the amount cut. Example: x 10 and a rect from 0 to
                // 8 give diagonalBorder 2, and count 1 starts a line at 5 that is clipped to run
                // from (10, 2) to (12, 0).
                int linestart = diagonalBorder + (2 * count + 1);
                int y1 = (int)(rect.Bottom - 1);
                int stop1 = (int)(linestart + (rect.Height - 1));
                int stopY1 = (int) (rect.Top);
                int lineCroppedStart = Math.Max(linestart, x);
                int croppedStartY = y1 - (lineCroppedStart - linestart);
                int croppedStop = Math.Min(stop1, stopX);
                int croppedStopY = (int) (stopY1 + (stop1 - croppedStop));

                drawingContext.DrawLine(pens[penIndex], new Point(lineCroppedStart, croppedStartY), new Point(croppedStop, croppedStopY));

                // The second line sits one pixel to the left of the first, which makes each slot
                // two pixels wide.
                linestart = (diagonalBorder + 2 * count);
                int y2 = (int)(rect.Bottom - 1);
                int stop2 = (int)(linestart + (rect.Height - 1));
                int stopY2 = (int)(rect.Top);
                lineCroppedStart = Math.Max(linestart, x);

                int croppedStartY2 = y2 - (lineCroppedStart - linestart);
                int croppedStop2 = Math.Min(stop2, stopX);
                int croppedStopY2 = (int)(stopY2 + (stop2 - croppedStop2));

                drawingContext.DrawLine(pens[penIndex], new Point(lineCroppedStart, croppedStartY2), new Point(croppedStop2, croppedStopY2));
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            // Index 0 is the only child that AsyncRender ever adds.
            return _visuals[index];
        }

        protected override int VisualChildrenCount
        {
            get { return _visuals.Count; }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Nothing is drawn here, because the strip lives in the child DrawingVisual; a render
            // pass only asks for AsyncRender to run again.
            base.OnRender(drawingContext);

            _delayedExecution.RequestExecution();
        }

        /// <summary>
        /// Redraws the whole strip. When called off the UI thread, it re-invokes itself
        /// synchronously on the dispatcher and returns. RenderOpen replaces all previous content of
        /// the visual, so every layer is drawn again in order: black band, normal ranges, alarm
        /// ranges over them, bookmarks, export markers, and coloured ranges last.
        /// </summary>
        void AsyncRender()
        {
            if (Dispatcher.CheckAccess() == false)
            {
                Dispatcher.Invoke(AsyncRender);
                return;
            }

            DrawingVisual drawingVisual;

            // The visual is created on the first render and reused afterwards.
            if (VisualChildrenCount==0)
            {
                drawingVisual = new DrawingVisual();
                _visuals.Add(drawingVisual);
            }
            else
            {
                drawingVisual = (DrawingVisual) GetVisualChild(0);
            }

            if (drawingVisual != null)
            {
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    // The layout depends on the current product. This branch uses an 8-pixel band
                    // at y 6 and draws no bookmarks; the other uses a 17-pixel band at y 4 with
                    // bookmark flags over it.
                    if (ProductInfo.CurrentProduct == Product.Lanratra360Ultra)
                    {
                        drawingContext.DrawRectangle(new SolidColorBrush(Colors.Black), new Pen(), new Rect(new Point(0, 6), new Point(ActualWidth, 14)));
                        RenderRanges(drawingContext, _normalRanges, _normalColor, new Rect(0, 6, ActualWidth, 8));
                        RenderRanges(drawingContext, _alarmRanges, _alarmColor, new Rect(0, 6, ActualWidth, 8));
                    }
                    else
                    {
                        drawingContext.DrawRectangle(new SolidColorBrush(Colors.Black), new Pen(), new Rect(new Point(0, 4), new Point(ActualWidth, 21)));
                        RenderRanges(drawingContext, _normalRanges, _normalColor, new Rect(0, 4, ActualWidth, 17));
                        RenderRanges(drawingContext, _alarmRanges, _alarmColor, new Rect(0, 4, ActualWidth, 17));
                        RenderBookmark(drawingContext, _bookmarkRanges, _bookmarkColor, new Rect(0, 1, 15, 23));
                    }

                    // Each export range gets a start marker; a stop marker and a shaded span are
                    // added only when Stop is above zero.
                    if (_exportRanges != null && _exportRanges.Count > 0)
                    {
                        Color markerColor;
                        Color markerColor50;

                        if (ProductInfo.CurrentProduct == Product.Lanratra360Ultra)
                        {
                            // In this branch the shade and the marker share one opaque colour; the
                            // other branch uses the same RGB for both, with alpha 75 for the
                            // shade.
                            markerColor50 = markerColor = ConvertColor(System.Drawing.Color.FromArgb(128, 190, 55));
                        }
                        else
                        {
                            markerColor = ConvertColor(System.Drawing.Color.FromArgb(202, 203, 204));
                            markerColor50 = ConvertColor(System.Drawing.Color.FromArgb(75, 202, 203, 204));
                        }

                        foreach (Range range in _exportRanges)
                        {
                            RenderMarker(drawingContext, range.Start, markerColor, new Rect(0, 0, ActualWidth, 26));

                            if (range.Stop > 0)
                            {
                                if (ProductInfo.CurrentProduct == Product.Lanratra360Ultra)
                                {
                                    // A zero-length export gets a second marker at its start
                                    // instead of a span.
                                    if (range.Stop - range.Start == 0)
                                    {
                                        RenderMarker(drawingContext, range.Start, markerColor50, new Rect(0, 0, ActualWidth, 26));
                                    }
                                    else
                                    {
                                        RenderRanges(drawingContext, new List<SolneDor.Base.Range> { range }, markerColor50, new Rect(0, 6, ActualWidth, 8));
                                        // A rect height of 40 puts this stop marker's dot at y 35,
                                        // below the start marker's dot at y 21.
                                        RenderMarker(drawingContext, range.Stop, markerColor, new Rect(0, 0, ActualWidth, 40));
                                    }
                                }
                                else
                                {
                                    // The shade is shrunk by two pixels of time at each end so it
                                    // stays clear of the marker lines. Example: with scale 5, the
                                    // range 1000..2000 is shaded from 1010 to 1990.
                                    Range stopMarkerRange = new Range(range.Start + (OnePixelOfTime * 2), range.Stop - (OnePixelOfTime * 2));
                                    RenderRanges(drawingContext, new List<SolneDor.Base.Range> { stopMarkerRange }, markerColor50, new Rect(0, 0, ActualWidth, 22));
                                    RenderMarker(drawingContext, range.Stop, markerColor, new Rect(0, 0, ActualWidth, 26));
                                }
                            }
                        }
                    }

                    // Coloured ranges are drawn last, in the 8-pixel band at y 6 for every
                    // product, so they sit on top of all other layers.
                    RenderRanges(drawingContext, _coloredRanges, Colors.White, new Rect(0, 6, ActualWidth, 8));
                }
            }
        }

        /// <summary>
        /// Runs after every layout pass, so width changes rescale the strip and schedule a render.
        /// </summary>
        private void OnLayoutUpdated(object sender, System.EventArgs eventArgs)
        {
            Update();
        }
    }
}
