namespace SolneDor.Base
{
    using System;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Windows;
    using System.Xml.Serialization;
    using Point = System.Windows.Point;

    /// <summary>
    /// This class represents a Video Analysis Motion Detection Region
    /// </summary>
    public class VideoAnalysisMotionDetectionRegion
    {
        #region Methods

        /// <summary>
        /// Set the values of the polygon to the points of the full frame.
        /// </summary>
        public void SetPoints2FullFrame()
        {
            // Clears first, so any earlier polygon is discarded. IsFullFrame is not changed here.
            this.points.Clear();
            // Relative corners, 0 to 1 on both axes. The first point is repeated at the end to
            // close the polygon, so a full frame has five points.
            this.points.Add(new Point(0.0d, 0.0d));
            this.points.Add(new Point(1.0d, 0.0d));
            this.points.Add(new Point(1.0d, 1.0d));
            this.points.Add(new Point(0.0d, 1.0d));
            this.points.Add(new Point(0.0d, 0.0d));
        }

        /// <summary>
        /// Returns a deep copy of the object
        /// </summary>
        /// <returns>
        /// <see cref="VideoAnalysisMotionDetectionRegion" />.
        /// </returns>
        public VideoAnalysisMotionDetectionRegion DeepCopy()
        {
            // The constructor may fill the full-frame points, but the object initializer runs
            // afterwards and replaces them with a copy of this region's points. Point is a value
            // type, so the copy is independent. LastAlert is not copied and resets to
            // DateTime.MinValue.
            return new VideoAnalysisMotionDetectionRegion(this.Name, this.TriggerId, this.Threshold, this.AbsoluteThreshold, this.DeadTimeSeconds, this.Sensitivity, this.IsFullFrame) { points = new ObservableCollection<Point>(this.points) };
        }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoAnalysisMotionDetectionRegion" /> class.
        /// </summary>
        public VideoAnalysisMotionDetectionRegion()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoAnalysisMotionDetectionRegion" /> class.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="triggerID">
        /// The trigger ID.
        /// </param>
        /// <param name="threshold">
        /// The threshold.
        /// </param>
        /// <param name="absoluteThreshold"> The absolute threshold</param>
        /// <param name="deadTime">
        /// The dead time.
        /// </param>
        /// <param name="sensitivity">
        /// The sensitivity.
        /// </param>
        /// <param name="isFullFrame">
        /// The is full frame.
        /// </param>
        public VideoAnalysisMotionDetectionRegion(string name, long triggerID, double threshold, double absoluteThreshold, long deadTime, double sensitivity, bool isFullFrame)
            : this(isFullFrame)
        {
            // Chaining to this(isFullFrame) sets IsFullFrame and the full-frame polygon before the
            // remaining fields are assigned.
            this.Name = name;
            this.TriggerId = triggerID;
            this.Threshold = threshold;
            this.DeadTimeSeconds = deadTime;
            this.Sensitivity = sensitivity;
            this.AbsoluteThreshold = absoluteThreshold;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoAnalysisMotionDetectionRegion" /> class.
        /// </summary>
        /// <param name="fullFrame">
        /// The full frame.
        /// </param>
        public VideoAnalysisMotionDetectionRegion(bool fullFrame)
        {
            // When fullFrame is false, points stays empty until set.
            this.IsFullFrame = fullFrame;
            if (fullFrame)
            {
                this.SetPoints2FullFrame();
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// The is full frame.
        /// </summary>
        public bool IsFullFrame;

        /// <summary>
        /// The points.
        /// </summary>
        public ObservableCollection<Point> points = new ObservableCollection<Point>();

        /// <summary>
        /// The name.
        /// </summary>
        public string Name = string.Empty;

        /// <summary>
        /// The threshold.
        /// </summary>
        public double Threshold = 0.5;
        
        /// <summary>The absolute threshold.</summary>
        public double AbsoluteThreshold = -1;

        /// <summary>
        /// The sensitivity.
        /// </summary>
        public double Sensitivity = 0.1;

        /// <summary>
        /// The dead time.
        /// </summary>
        public long DeadTimeSeconds = 15;

        /// <summary>
        /// The trigger id.
        /// </summary>
        public long TriggerId = -1;

        /// <summary>
        /// The last alert in UTC Time.
        /// </summary>
        [XmlIgnore]
        public DateTime LastAlert = DateTime.MinValue;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the points.
        /// </summary>
        /// <value>
        /// The points.
        /// </value>
        public System.Drawing.PointF[] Points
        {
            // Returns a new array on each call, so changing it does not affect the region. Double
            // coordinates are narrowed to float.
            get
            {
                var p = new PointF[this.points.Count];
                for (var i = 0; i < p.Length; i++)
                {
                    p[i] = new PointF((float)this.points[i].X, (float)this.points[i].Y);
                }

                return p;
            }

            // Replaces all points. Observers of points see a Reset notification followed by one
            // Add per point.
            set
            {
                this.points.Clear();
                for (var i = 0; i < value.Length; i++)
                {
                    this.points.Add(new Point(value[i].X, value[i].Y));
                }
            }
        }
        #endregion
    }
}
