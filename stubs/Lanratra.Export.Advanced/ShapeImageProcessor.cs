// Stand-in for ShapeImageProcessor of Lanratra's advanced export library: it draws a sequence's masking shapes onto
// an image. Each shape shows from its PaintStart to its PaintStop; each of its points stands where its last keyframe
// at or before the image's time put it (its first keyframe before that), in coordinates relative to the image size.
// A shape is filled with its background (outside the shape when inverted) and outlined in its border colour; a
// blurred background is drawn as that fill.
using System;
using System.Drawing;
using System.Linq;
using Lanratra.Export.Advanced.Contract.Export.Interfaces;
using Lanratra.Export.Advanced.Contract.Processors.Interfaces;
using Lanratra.Export.Advanced.Contract.Shapes.Interfaces;
using Lanratra.Media.Contract.DataClasses;
using MediaColor = System.Windows.Media.Color;

namespace Lanratra.Export.Advanced.Processors
{
    public class ShapeImageProcessor : IImageProcessor
    {
        public bool ApplyOnCanvas => false;

        public Image ProcessImage(Image image, DateTime imageTimestamp, ISequence sequence)
        {
            using (var graphics = Graphics.FromImage(image))
            {
                foreach (var shape in sequence.Shapes.Where(s => s.PaintStart <= imageTimestamp && imageTimestamp <= s.PaintStop)
                             .OrderBy(s => s.ZIndex))
                {
                    var points = Enumerable.Range(0, shape.PointCount).Where(shape.Points.ContainsKey)
                        .Select(index => PointAt(shape, index, imageTimestamp, image.Size)).ToArray();
                    if (points.Length < 2)
                        continue;
                    if (shape.Fill || shape.BlurBackground)
                    {
                        using (var brush = new SolidBrush(ToDrawing(shape.Background)))
                        using (var region = new Region(new RectangleF(0, 0, image.Width, image.Height)))
                        using (var path = new System.Drawing.Drawing2D.GraphicsPath())
                        {
                            path.AddPolygon(points);
                            if (shape.Inverted)
                                region.Exclude(path);
                            else
                                region.Intersect(path);
                            graphics.FillRegion(brush, region);
                        }
                    }
                    if (shape.BorderThickness > 0)
                    {
                        using (var pen = new Pen(ToDrawing(shape.BorderColor), shape.BorderThickness))
                            graphics.DrawPolygon(pen, points);
                    }
                }
            }
            return image;
        }

        public Padding GetPaddingForFrame(ISequence sequence, DateTime time, int imageWidth, int imageHeight)
        {
            return new Padding();
        }

        private static PointF PointAt(IGeometricalShape shape, int index, DateTime time, Size size)
        {
            var keyframes = shape.Points[index].OrderBy(keyframe => keyframe.Key).ToList();
            var point = keyframes.LastOrDefault(keyframe => keyframe.Key <= time).Value ?? keyframes[0].Value;
            return new PointF((float)(point.X * size.Width), (float)(point.Y * size.Height));
        }

        private static Color ToDrawing(MediaColor color) => Color.FromArgb(color.A, color.R, color.G, color.B);
    }
}
