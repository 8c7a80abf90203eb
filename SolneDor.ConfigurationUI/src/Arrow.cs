/*
 * Draws a filled arrow as a WPF Shape: a shaft LineThickness wide from (X1,Y1) to (X2,Y2), and a
 * triangular head whose tip lies HeadHeight beyond (X2,Y2) along the shaft. Seven double
 * dependency properties hold the geometry. Changing any of them marks the shape for new measure
 * and render passes, after which WPF reads DefiningGeometry again. That getter turns the shaft
 * angle into perpendicular offsets, builds a seven-point closed polygon and returns it as a new
 * PathGeometry on every read.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Shapes;
using System.ComponentModel;

namespace SolneDor.ConfigurationUI
{
    public sealed class Arrow : Shape
    {
        /// <summary>
        /// Every geometry property below is registered the same way: default 0.0, plus
        /// AffectsRender and AffectsMeasure, so moving an end point or changing a size both re-lays
        /// out and redraws the shape. With all defaults, every corner falls on (0,0) and nothing
        /// visible is drawn.
        /// </summary>
        public static readonly DependencyProperty X1Property =
               DependencyProperty.Register("X1", typeof(double),
                typeof(Arrow), new FrameworkPropertyMetadata((double)0.0,
                    (FrameworkPropertyMetadataOptions.AffectsRender |
                     FrameworkPropertyMetadataOptions.AffectsMeasure)));

        public static readonly DependencyProperty Y1Property =
               DependencyProperty.Register("Y1", typeof(double),
                typeof(Arrow), new FrameworkPropertyMetadata((double)0.0,
                    (FrameworkPropertyMetadataOptions.AffectsRender |
                     FrameworkPropertyMetadataOptions.AffectsMeasure)));

        public static readonly DependencyProperty X2Property =
           DependencyProperty.Register("X2", typeof(double),
            typeof(Arrow), new FrameworkPropertyMetadata((double)0.0,
                (FrameworkPropertyMetadataOptions.AffectsRender |
                 FrameworkPropertyMetadataOptions.AffectsMeasure)));

        public static readonly DependencyProperty Y2Property =
               DependencyProperty.Register("Y2", typeof(double),
                typeof(Arrow), new FrameworkPropertyMetadata((double)0.0,
                    (FrameworkPropertyMetadataOptions.AffectsRender |
                     FrameworkPropertyMetadataOptions.AffectsMeasure)));

        public static readonly DependencyProperty HeadWidthProperty =
               DependencyProperty.Register("HeadWidth", typeof(double),
                typeof(Arrow), new FrameworkPropertyMetadata((double)0.0,
                    (FrameworkPropertyMetadataOptions.AffectsRender |
                     FrameworkPropertyMetadataOptions.AffectsMeasure)));

        public static readonly DependencyProperty HeadHeightProperty =
               DependencyProperty.Register("HeadHeight", typeof(double),
                typeof(Arrow), new FrameworkPropertyMetadata((double)0.0,
                    (FrameworkPropertyMetadataOptions.AffectsRender |
                     FrameworkPropertyMetadataOptions.AffectsMeasure)));

        public static readonly DependencyProperty LineThicknessProperty =
            DependencyProperty.Register("LineThickness", typeof(double),
            typeof(Arrow), new FrameworkPropertyMetadata((double)0.0,
                (FrameworkPropertyMetadataOptions.AffectsRender |
                 FrameworkPropertyMetadataOptions.AffectsMeasure)));

        /// <summary>
        /// LengthConverter lets XAML give these values as strings with units such as in, cm or pt,
        /// which are converted to device-independent pixels.
        /// </summary>
        [TypeConverter(typeof(LengthConverter))]
        public double X1
        {
            get { return (double)GetValue(X1Property); }
            set { SetValue(X1Property, value); }
        }

        [TypeConverter(typeof(LengthConverter))]
        public double Y1
        {
            get { return (double)GetValue(Y1Property); }
            set { SetValue(Y1Property, value); }
        }

        [TypeConverter(typeof(LengthConverter))]
        public double X2
        {
            get { return (double)GetValue(X2Property); }
            set { SetValue(X2Property, value); }
        }

        [TypeConverter(typeof(LengthConverter))]
        public double Y2
        {
            get { return (double)GetValue(Y2Property); }
            set { SetValue(Y2Property, value); }
        }

        [TypeConverter(typeof(LengthConverter))]
        public double HeadWidth
        {
            get { return (double)GetValue(HeadWidthProperty); }
            set { SetValue(HeadWidthProperty, value); }
        }

        [TypeConverter(typeof(LengthConverter))]
        public double HeadHeight
        {
            get { return (double)GetValue(HeadHeightProperty); }
            set { SetValue(HeadHeightProperty, value); }
        }

        [TypeConverter(typeof(LengthConverter))]
        public double LineThickness
        {
            get { return (double)GetValue(LineThicknessProperty); }
            set { SetValue(LineThicknessProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                // The shaft angle is measured with y pointing up, hence Y1 - Y2, because screen y
                // grows downward. beta = PI/2 minus that angle, so (cos beta, sin beta) is the
                // unit vector perpendicular to the shaft in screen coordinates, and (sin beta,
                // -cos beta) points along the shaft toward (X2,Y2).
                double tan = Math.Atan2(Y1 - Y2, X2 - X1);
                double beta = Math.PI - tan - (Math.PI / 2);

                // Half the shaft width, split into x and y parts; adding or subtracting them moves
                // a point onto either edge of the shaft.
                double sinOmegaLineThicknessHalf = (Math.Sin(beta) * LineThickness) / 2;
                double cosOmegaLineKickness = (Math.Cos(beta) * LineThickness) / 2;

                // Same split for the head's half width, which is half the shaft width plus
                // HeadWidth, so each head corner sticks out HeadWidth past the shaft edge. The
                // HeadHeight pair below places the tip.
                double sinOmegaLineThicknessHeadWidthHalfTwice = Math.Sin(beta) * ((LineThickness / 2) + HeadWidth);
                double cosOmegaLineThicknessHeadWidthHalfTwice = Math.Cos(beta) * ((LineThickness / 2) + HeadWidth);
                double cosOmegaLineHeadHeight = Math.Cos(beta) * HeadHeight;
                double sinOmegaLineHeadHeight = Math.Sin(beta) * HeadHeight;

                // Example: (0,0) to (100,0) with LineThickness 4, HeadWidth 6 and HeadHeight 10
                // gives beta = PI/2. The points are then (100,-8), (100,-2), (0,-2), (0,2),
                // (100,2), (100,8) and the tip (110,0).
                PointCollection pointCollection = new PointCollection();
                PathFigure pathFigure = new PathFigure();

                // left line intersection
                pointCollection.Add(new Point(X2 - cosOmegaLineThicknessHeadWidthHalfTwice, Y2 - sinOmegaLineThicknessHeadWidthHalfTwice));
                // left line
                pointCollection.Add(new Point(X2 - cosOmegaLineKickness, Y2 - sinOmegaLineThicknessHalf));
                // left line origin
                pointCollection.Add(new Point(X1 - cosOmegaLineKickness, Y1 - sinOmegaLineThicknessHalf));
                // right line origin
                pointCollection.Add(new Point(X1 + cosOmegaLineKickness, Y1 + sinOmegaLineThicknessHalf));
                // right line 
                pointCollection.Add(new Point(X2 + cosOmegaLineKickness, Y2 + sinOmegaLineThicknessHalf));
                // right line intersection 
                pointCollection.Add(new Point(X2 + cosOmegaLineThicknessHeadWidthHalfTwice, Y2 + sinOmegaLineThicknessHeadWidthHalfTwice));
                // top of arrow
                pointCollection.Add(new Point(X2 + sinOmegaLineHeadHeight, Y2- cosOmegaLineHeadHeight));

                pathFigure.StartPoint = pointCollection[0];

                // The segment visits the seven points in order, and the true flag makes it
                // stroked. IsClosed then joins the tip back to the first head corner, so the
                // outline runs from one head corner, along both shaft edges and the other head
                // corner, to the tip.
                PolyLineSegment polyLineSegment = new PolyLineSegment(pointCollection, true);
                pathFigure.Segments.Add(polyLineSegment);

                pathFigure.IsClosed = true;

                return new PathGeometry(new PathFigure[]
               {
                    pathFigure
               });
            }
        }
    }
}
