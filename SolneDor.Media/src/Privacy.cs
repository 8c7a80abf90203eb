/*
 * Applies privacy masking to video frames. Scramble caches a masking mode chosen from the frame's
 * privacy-mask flags and rebuilds it when the mode reports itself out of date. ApplyStaticMask
 * blends a mask colour into a raw 24-bit pixel buffer wherever a precomputed static mask is
 * nonzero. CalculateMask draws shapes into the byte mask that a static mask can be built from.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using SolneDor.Base;
using System;

namespace SolneDor.Media
{
    public class Privacy
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(Privacy));

        /// <summary>
        /// Uses only the first three points, read in order: point 0 is the top-left corner, point 1
        /// sets the width and point 2 sets the height. Example: (0.1,0.2), (0.5,0.2), (0.5,0.7) at
        /// 640x480 give a rectangle at 64,96 of size 256x240.
        /// </summary>
        private static Rectangle CalculateScaledRectangle(UniversalShape shape, int width, int height)
        {
            var x = (int)(shape.Points[0].X * width);
            var y = (int)(shape.Points[0].Y * height);

            var w = (int)((shape.Points[1].X - shape.Points[0].X) * width);
            var h = (int)((shape.Points[2].Y - shape.Points[1].Y) * height);

            return new Rectangle(x, y, w, h);
        }

        private static Point[] CalculateScaledPoints(UniversalShape shape, int width, int height)
        {
            var result = new Point[shape.Points.Length];

            var i = 0;
            foreach (var point in shape.Points)
            {
                result[i] = new Point { X = (int)(point.X * width), Y = (int)(point.Y * height) };
                i++;
            }

            return result;
        }

        /// <summary>
        /// Cached between Scramble calls; it is null when the frame's mask enables neither mode.
        /// </summary>
        private PrivacyMotionScrambling _privacyMode;

        private void InitPrivacyMode(ref MediaFrame frame)
        {
            // Moving-objects mode is checked first and wins when both flags are set.
            var movingObjectsMode = (frame.PrivacyMask.Mode & WaveScriptModule.DV_DETECT) > 0;
            var officeMode = (frame.PrivacyMask.Mode & WaveScriptModule.DV_PERSMASK) > 0;

            if (movingObjectsMode)
            {
                _privacyMode = new PrivacyMovingObjectsMode(ref frame);
            } 
            else if (officeMode)
            {
                _privacyMode = new PrivacyOfficeMode(ref frame);
            }
            else
            {
                Log.Warn("Privacy Init", "Could not create new PrivacyMotionScrambling, because neither OfficeMode nor MovingObjectsMode was activated.");
                _privacyMode = null;
            }
        }

        // Only works with ByteArray Target format!
        public ErrorCode Scramble(ref MediaFrame frame)
        {
            if (frame.FrameType != FrameType.ByteArray)
            {
                return ErrorCode.MediaResult_InvalidArgument;
            }

            // The mode is rebuilt on the first call and whenever the cached one no longer matches
            // the frame.
            if (_privacyMode == null || !_privacyMode.IsUpToDate(ref frame))
            {
                InitPrivacyMode(ref frame);
            }

            _privacyMode?.ApplyPrivacyMasking(ref frame);

            // The masked result in DataArray becomes the frame's data, even when no mode could be
            // created.
            frame.FrameData = frame.DataArray;

            return ErrorCode.OK;
        }

        /// <summary>
        /// Walks the buffer row by row, three bytes per pixel. The mask is checked at the first
        /// byte of each pixel, and masked pixels are blended as (old*transparency +
        /// colour*(100-transparency))/100. Example: transparency 30, old byte 200 and colour 0 give
        /// 60.
        /// </summary>
        public static ErrorCode ApplyStaticMask(IntPtr pointerBuffer, int videoWidth, int videoHeight, VsPrivacyMask privacyMask, bool flip)
        {
            unsafe
            {
                var dataPointer = (byte*)(void*)pointerBuffer;

                var transparency = privacyMask.TransparencyLevel;
                var blue = privacyMask.MaskColor.B;
                var green = privacyMask.MaskColor.G;
                var red = privacyMask.MaskColor.R;
                var tMulBlue = blue * (100 - transparency);
                var tMulGreen = green * (100 - transparency);
                var tMulRed = red * (100 - transparency);
                // A mask of the wrong size is logged and an error code is returned without
                // touching the buffer.
                if (privacyMask.StaticMaskByteArray.Length == (videoWidth * videoHeight * 3))
                {
                    for (int y = 0; y < videoHeight; y++)
                    {
                        for (int x = 0; x < (videoWidth * 3); x = x + 3)
                        {
                            int idx = y;

                            if (!flip)
                            {
                                // Without flip the mask rows are read bottom to top against the
                                // buffer rows.
                                idx = (videoHeight - y - 1);
                            }

                            if (privacyMask.StaticMaskByteArray[(idx * (videoWidth * 3)) + x] != 0)
                            {
                                *(dataPointer) = (byte)(((*(dataPointer)) * transparency + tMulBlue) / 100);
                                *(dataPointer + 1) = (byte)(((*(dataPointer + 1)) * transparency + tMulGreen) / 100);
                                *(dataPointer + 2) = (byte)(((*(dataPointer + 2)) * transparency + tMulRed) / 100);
                                dataPointer = dataPointer + 3;

                            }
                            else
                            {
                                dataPointer = dataPointer + 3;
                            }
                        }

                        // The pointer is reset to the start of the next row, which assumes rows
                        // are packed at exactly width*3 bytes.
                        dataPointer = (byte*)(void*)pointerBuffer;
                        dataPointer += ((y + 1) * (videoWidth * 3));

                    }
                }
                else
                {
                    Log.Error("ApplyStaticMask", " Privacy Mask Byte Array has wrong length. Expected: " + (videoWidth * videoHeight * 3).ToString() + " Actual length: " +
                              privacyMask.StaticMaskByteArray.Length);
                    return ErrorCode.Lanratra_GenCP_Codec_InvalidFrameSize;
                }
            }

            return ErrorCode.OK;
        }

        /// <summary>
        /// Draws shapes in colour (1,1,1) on black, so covered bytes are 1 and the rest are 0. Fill
        /// adds the interior, otherwise only outlines are drawn.
        /// </summary>
        public static byte[] CalculateMask(
            UniversalShapeCollection shapeCollection,
            int width,
            int height,
            bool flip,
            bool fill)
        {
            if (shapeCollection.Count == 0)
            {
                // An empty collection returns an all-zero mask of the full size without drawing
                // anything.
                return new byte[width * height * 3];
            }

            Image maskImage = new Bitmap(width, height);
            Graphics maskImagePainter = Graphics.FromImage(maskImage);
            maskImagePainter.Clear(Color.Black);

            var c = Color.FromArgb(255, 1, 1, 1);
            SolidBrush b = new SolidBrush(c);

            for (int i = 0; i < shapeCollection.Count; i++)
            {
                try
                {
                    if (shapeCollection[i] == null)
                    {
                        continue;
                    }
                    UniversalShape shape = shapeCollection[i];
                    switch (shape.Type)
                    {
                        case ShapeType.Rectangle:
                            var sr = CalculateScaledRectangle(shape, width, height);
                            maskImagePainter.DrawRectangle(new Pen(c), sr);
                            if (fill)
                            {
                                maskImagePainter.FillRectangle(b, sr);
                            }

                            break;
                        case ShapeType.Ellipse:
                            var sr2 = CalculateScaledRectangle(shape, width, height);
                            maskImagePainter.DrawEllipse(new Pen(c), sr2);
                            if (fill)
                            {
                                maskImagePainter.FillEllipse(b, sr2);
                            }

                            break;
                        case ShapeType.Polygon:
                        case ShapeType.Polyline:
                            Point[] sp = CalculateScaledPoints(shape, width, height);
                            maskImagePainter.DrawPolygon(new Pen(c), sp);
                            if (fill)
                            {
                                maskImagePainter.FillPolygon(b, sp);
                            }

                            break;
                        case ShapeType.Line:
                            break;
                    }
                }
                catch (Exception exc)
                {
                    Log.Error("CalculateMask", exc.Message + exc.StackTrace);
                }
            }

            if (flip)
            {
                // Rotate180FlipX has the same effect as a vertical flip, so the row order is
                // reversed.
                maskImage.RotateFlip(RotateFlipType.Rotate180FlipX);
            }

            return ImageProcessing.ConvertBitmapToBgrByteArray(new Bitmap(maskImage));
        }
    }
}
