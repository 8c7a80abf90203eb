/*
 * Drawing surface interface that uses System.Drawing types for text, outlines, fills, images and
 * regions, so shape-drawing code calls these methods rather than a concrete graphics object.
 * Overloads take integer Point, float or int coordinates, depending on the operation.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Lanratra.Export.Advanced.Contract.Utils.Interfaces
{
    public interface IGraphicsAdapter
    {
        /// <summary>
        /// Current System.Drawing transform matrix; ResetTransform is the separate call that clears
        /// it.
        /// </summary>
        Matrix Transform { get; set; }

        void ResetTransform();

        SizeF MeasureString(string text, Font font);

        void DrawString(string name, Font font, Brush brush, PointF pos);

        void DrawRectangle(Pen pen, float posX, float posY, float width, float height);

        void DrawEllipse(Pen pen, float x, float y, float width, float height);

        void FillPolygon(Brush brush, Point[] points);

        void DrawPolygon(Pen pen, Point[] points);

        void DrawImage(Bitmap bitmap, Point point);

        void DrawImage(Bitmap bitmap, float x, float y, float width, float height);

        void FillRectangle(Brush brush, int x, int y, int width, int height);

        void DrawLine(Pen pen, Point p1, Point p2);

        void FillEllipse(Brush brush, int absP0X, int absP0Y, int width, int height);

        void FillRegion(Brush brush, Region fillRegion);

        /// <summary>
        /// Horizontal resolution of the drawing surface, in dots per inch.
        /// </summary>
        float DpiX { get; }
    }
}
