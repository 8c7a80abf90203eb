/*
 * Hides moving content in packed 3-bytes-per-pixel video frames by comparing each frame with a
 * background image. BlurMotionOptimizedOffice picks and caches that background: a decoded
 * reference image from the privacy mask, or else a copy of the first frame seen. It sizes the work
 * buffers on first use and calls the two-argument Motion3b. That overload marks 3x3-pixel blocks
 * that differ from the background in OMPrivacyMask and writes a frame with those blocks set to
 * black. The Width, Height and PixelSensitivity fields and the buffers from InitMotion3b must be
 * set before either Motion3b overload runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SolneDor.Media
{
    /// <summary>
    /// This class is implementing the Privacy Office mode for the existing privacy feature.
    /// </summary>
    public partial class PrivacyOfficeMode
    {
        /// <summary>
        /// Threshold compared with averaged channel differences on the 0-255 scale.
        /// BlurMotionOptimizedOffice overwrites it with 10 on every call, so the default of 80 only
        /// applies when Motion3b is called before that method has run.
        /// </summary>
        public int PixelSensitivity = 80;
        /// <summary>
        /// Frame size in pixels; both Motion3b overloads use Width * 3 as the byte length of one
        /// row, so rows must have no padding. The entry method sets both on every call.
        /// </summary>
        public int Width;
        public int Height;
        public byte[] ImageReferenceImage;
        public byte[] ImageLastFrame;
        public byte[] ImageActualFrame;
        public byte[] ImageResultImage;
        /// <summary>
        /// ValidFrom of the privacy mask that the cached reference image was built from. Starting
        /// at -1 makes the first call load a reference.
        /// </summary>
        public long PMvalidFrom = -1;
        public long Oldtime;
        /// <summary>
        /// Per-byte mask with the same layout as the frame. When the output is built, only the
        /// first byte of each pixel is read, and 255 there means the pixel is hidden.
        /// </summary>
        byte[] OMPrivacyMask;
        /// <summary>
        /// Output buffer that Motion3b returns. It is the same array on every call, so a caller
        /// that keeps a result sees it overwritten by the next frame.
        /// </summary>
        byte[] OMnew;
        byte[] OMold;

        /// <summary>
        /// Initializes the Office Mode motion detection.
        /// </summary>
        /// <param name="BackgroundFrame">Initial background frame</param>
        public void InitMotion3b(byte[] BackgroundFrame)
        {
            // Only the length of the argument is used. The entry method calls this only while the
            // mask is null, so the buffers keep the size of the first frame and later frames must
            // have the same length.
            OMPrivacyMask = new byte[BackgroundFrame.Length];
            OMnew = new byte[BackgroundFrame.Length];
            OMold = new byte[BackgroundFrame.Length];
        }

        /// <summary>
        /// This is the entry for Office Mode and passed as external parameters. Using this call
        /// the background will be updated if necessary and the actual scene activity
        /// will be hidden.
        /// </summary>
        public byte[] BlurMotionOptimizedOffice(byte[] data, long time, int width, int height, SolneDor.Base.VsPrivacyMask MyPrivacyMask, bool FlipReferenceImage)
        {
            PixelSensitivity = 10;

            Width = width;
            Height = height;

            // A new ValidFrom on the mask drops the cached reference so that it is rebuilt below
            // from the current mask or frame.
            if (PMvalidFrom != MyPrivacyMask.ValidFrom)
            {
                ImageReferenceImage = null;
                ImageLastFrame = null;
            }

            // Used defined reference image. If no reference image is set the current frame is used.
            if (ImageReferenceImage == null)
            {
                // A null or empty ReferenceImage falls through to the else branch, which uses the
                // current frame as the background.
                if (MyPrivacyMask.ReferenceImage != null && MyPrivacyMask.ReferenceImage.Length > 0)
                {
                    if (MyPrivacyMask.ReferenceImage.Length > 0)
                    {
                        System.IO.MemoryStream ms = new System.IO.MemoryStream(MyPrivacyMask.ReferenceImage);
                        Image image = Image.FromStream(ms);
                        if (FlipReferenceImage)
                        {
                            // Rotating 180 degrees and then flipping horizontally gives a
                            // top-to-bottom mirror of the reference image.
                            image.RotateFlip(RotateFlipType.Rotate180FlipX);
                        }
                        ImageReferenceImage = ImageProcessing.ImageToArray(image);
                        // Recording ValidFrom keeps this decoded image in use until the mask
                        // changes.
                        PMvalidFrom = MyPrivacyMask.ValidFrom;
                    }
                }
                else
                {
                    // Cloning keeps the background fixed even if the caller later reuses or
                    // changes its data buffer.
                    ImageReferenceImage = (byte[])data.Clone();
                    PMvalidFrom = MyPrivacyMask.ValidFrom;
                }
            }

            ImageActualFrame = (byte[])data.Clone();

            if (OMPrivacyMask == null)
            {
                this.InitMotion3b(ImageActualFrame);
            }

            // The result is the shared OMnew buffer, or null if Motion3b hit any exception.
            ImageResultImage = this.Motion3b(ImageActualFrame, ImageReferenceImage);

            return ImageResultImage;
        }

        /// <summary>
        /// Variant that hides a block only when it differs from both the background and the
        /// previous frame. Hidden pixels are filled with grey noise instead of black.
        /// </summary>
        public byte[] Motion3b(byte[] frame, byte[] backgroundFrame, byte[] lastFrame)
        {
            try
            {
                // The fixed seed 23 restarts the same random sequence on every call.
                System.Random MyRandom = new System.Random(23);

                int position = 0;
                int zwischen1 = 0;
                int zwischen2 = 0;
                int zwischen3 = 0;
                int zwischen1G = 0;
                int zwischen1R = 0;
                int zwischen2G = 0;
                int zwischen1B = 0;
                int zwischen2B = 0;
                int zwischen3B = 0;
                int Faktor = 5;

                // Centres step by 3 pixels, so each test covers its own 3x3 block and the blocks
                // tile without overlap. Example: Width 10 gives x = 1, 4, 7, covering columns 0 to
                // 8. Column 9 is never tested and always keeps the frame's pixel.
                for (int x = 1; x < Width - 1; x += 3)
                {
                    for (int y = 1; y < Height - 1; y += 3)
                    {
                        // Byte offset of the pixel's first channel. Example: Width 640, x = 1, y =
                        // 1 gives 1 * 3 * 640 + 1 * 3 = 1923.
                        position = (y * 3 * Width + x * 3);

                        // Sum of one channel over a cross of five pixels: the centre, left and
                        // right neighbours, and the pixels one row (Width * 3 bytes) above and
                        // below. The maximum is 5 * 255 = 1275.
                        zwischen1 = (frame[position]) +
                                   ((frame[position - 3])) +
                                   ((frame[position + 3])) +
                                   ((frame[position - Width * 3])) +
                                   ((frame[position + Width * 3]));

                        zwischen2 = (backgroundFrame[position]) +
                                   ((backgroundFrame[position - 3])) +
                                   ((backgroundFrame[position + 3])) +
                                   ((backgroundFrame[position - Width * 3])) +
                                   ((backgroundFrame[position + Width * 3]));

                        zwischen3 = (lastFrame[position]) +
                           ((lastFrame[position - 3])) +
                           ((lastFrame[position + 3])) +
                           ((backgroundFrame[position - Width * 3])) +
                           ((backgroundFrame[position + Width * 3]));

                        zwischen1G = (frame[position + 1]) +
                                    ((frame[position + 1 - 3])) +
                                    ((frame[position + 1 + 3])) +
                                    ((frame[position - Width * 3 + 1])) +
                                    ((frame[position + Width * 3 + 1]));

                        zwischen1R = (backgroundFrame[position + 1]) +
                                    ((backgroundFrame[position + 1 - 3])) +
                                    ((backgroundFrame[position + 1 + 3])) +
                                    ((backgroundFrame[position - Width * 3 + 1])) +
                                    ((backgroundFrame[position + Width * 3 + 1]));

                        zwischen2G = (lastFrame[position + 1]) +
                                    ((lastFrame[position + 1 - 3])) +
                                    ((lastFrame[position + 1 + 3])) +
                                    ((lastFrame[position - Width * 3 + 1])) +
                                    ((lastFrame[position + Width * 3 + 1]));

                        zwischen1B = (frame[position + 2]) +
                                    ((frame[position + 2 - 3])) +
                                    ((frame[position + 2 + 3])) +
                                    ((frame[position - Width * 3 + 2])) +
                                    ((frame[position + Width * 3 + 2]));

                        zwischen2B = (backgroundFrame[position + 2]) +
                                    ((backgroundFrame[position + 2 - 3])) +
                                    ((backgroundFrame[position + 2 + 3])) +
                                    ((backgroundFrame[position - Width * 3 + 2])) +
                                    ((backgroundFrame[position + Width * 3 + 2]));

                        zwischen3B = (lastFrame[position + 2]) +
                                    ((lastFrame[position + 2 - 3])) +
                                    ((lastFrame[position + 2 + 3])) +
                                    ((lastFrame[position - Width * 3 + 2])) +
                                    ((lastFrame[position + Width * 3 + 2]));

                        // Integer division by 5 turns each sum into a truncated mean from 0 to
                        // 255. Example: 603 / 5 = 120.
                        zwischen1 = zwischen1 / Faktor;
                        zwischen2 = zwischen2 / Faktor;
                        zwischen3 = zwischen3 / Faktor;

                        zwischen1G = zwischen1G / Faktor;
                        zwischen1R = zwischen1R / Faktor;
                        zwischen2G = zwischen2G / Faktor;

                        zwischen1B = zwischen1B / Faktor;
                        zwischen2B = zwischen2B / Faktor;
                        zwischen3B = zwischen3B / Faktor;

                        // The three channel differences are summed, and both sums must exceed the
                        // threshold. Example with threshold 10: differences of 6, 3 and 4 from the
                        // background (sum 13) and 5, 5 and 2 from the last frame (sum 12) mark the
                        // block. The non-short-circuit & evaluates both sides.
                        if (((Math.Abs(zwischen1 - zwischen2) + Math.Abs(zwischen1G - zwischen1R) + Math.Abs(zwischen1B - zwischen2B)) > PixelSensitivity) &
                            ((Math.Abs(zwischen1 - zwischen3) + Math.Abs(zwischen1G - zwischen2G) + Math.Abs(zwischen1B - zwischen3B)) > PixelSensitivity))
                        {
                            // The drawn value is discarded, but it advances the random sequence,
                            // so the noise below depends on how many blocks were marked.
                            MyRandom.Next(0, 255);

                            // Marks all three bytes of the nine pixels around the centre: the
                            // centre row, then the column to the right, then the column to the
                            // left.
                            OMPrivacyMask[position] = 255;
                            OMPrivacyMask[position + 1] = 255;
                            OMPrivacyMask[position + 2] = 255;
                            OMPrivacyMask[position - Width * 3] = 255;
                            OMPrivacyMask[position - Width * 3 + 1] = 255;
                            OMPrivacyMask[position - Width * 3 + 2] = 255;
                            OMPrivacyMask[position + Width * 3] = 255;
                            OMPrivacyMask[position + Width * 3 + 1] = 255;
                            OMPrivacyMask[position + Width * 3 + 2] = 255;

                            OMPrivacyMask[position + 3] = 255;
                            OMPrivacyMask[position + 1 + 3] = 255;
                            OMPrivacyMask[position + 2 + 3] = 255;
                            OMPrivacyMask[position - Width * 3 + 3] = 255;
                            OMPrivacyMask[position - Width * 3 + 1 + 3] = 255;
                            OMPrivacyMask[position - Width * 3 + 2 + 3] = 255;
                            OMPrivacyMask[position + Width * 3 + 3] = 255;
                            OMPrivacyMask[position + Width * 3 + 1 + 3] = 255;
                            OMPrivacyMask[position + Width * 3 + 2 + 3] = 255;

                            OMPrivacyMask[position - 3] = 255;
                            OMPrivacyMask[position + 1 - 3] = 255;
                            OMPrivacyMask[position + 2 - 3] = 255;
                            OMPrivacyMask[position - Width * 3 - 3] = 255;
                            OMPrivacyMask[position - Width * 3 + 1 - 3] = 255;
                            OMPrivacyMask[position - Width * 3 + 2 - 3] = 255;
                            OMPrivacyMask[position + Width * 3 - 3] = 255;
                            OMPrivacyMask[position + Width * 3 + 1 - 3] = 255;
                            OMPrivacyMask[position + Width * 3 + 2 - 3] = 255;
                        }
                        else
                        {
                            // Clearing the whole block means marks from an earlier call do not
                            // carry over for any pixel that was tested.
                            OMPrivacyMask[position] = 0;
                            OMPrivacyMask[position + 1] = 0;
                            OMPrivacyMask[position + 2] = 0;
                            OMPrivacyMask[position - Width * 3] = 0;
                            OMPrivacyMask[position - Width * 3 + 1] = 0;
                            OMPrivacyMask[position - Width * 3 + 2] = 0;
                            OMPrivacyMask[position + Width * 3] = 0;
                            OMPrivacyMask[position + Width * 3 + 1] = 0;
                            OMPrivacyMask[position + Width * 3 + 2] = 0;

                            OMPrivacyMask[position + 3] = 0;
                            OMPrivacyMask[position + 1 + 3] = 0;
                            OMPrivacyMask[position + 2 + 3] = 0;
                            OMPrivacyMask[position - Width * 3 + 3] = 0;
                            OMPrivacyMask[position - Width * 3 + 1 + 3] = 0;
                            OMPrivacyMask[position - Width * 3 + 2 + 3] = 0;
                            OMPrivacyMask[position + Width * 3 + 3] = 0;
                            OMPrivacyMask[position + Width * 3 + 1 + 3] = 0;
                            OMPrivacyMask[position + Width * 3 + 2 + 3] = 0;

                            OMPrivacyMask[position - 3] = 0;
                            OMPrivacyMask[position + 1 - 3] = 0;
                            OMPrivacyMask[position + 2 - 3] = 0;
                            OMPrivacyMask[position - Width * 3 - 3] = 0;
                            OMPrivacyMask[position - Width * 3 + 1 - 3] = 0;
                            OMPrivacyMask[position - Width * 3 + 2 - 3] = 0;
                            OMPrivacyMask[position + Width * 3 - 3] = 0;
                            OMPrivacyMask[position + Width * 3 + 1 - 3] = 0;
                            OMPrivacyMask[position + Width * 3 + 2 - 3] = 0;
                        }
                    }
                }


                // Builds the output one pixel (3 bytes) at a time. It tests only the first mask
                // byte and copies frame pixels that are not marked.
                for (int i = 0; i < OMPrivacyMask.Length; i += 3)
                {
                    if (OMPrivacyMask[i] == 0)
                    {
                        OMnew[i] = frame[i];
                        OMnew[i + 1] = frame[i + 1];
                        OMnew[i + 2] = frame[i + 2];
                    }
                    else
                    {
                        // Grey level is the integer channel sum divided by 32, times 16, minus a
                        // random 0 to 127. Example: sum 300 gives 300 / 32 = 9, 9 * 16 = 144,
                        // minus 100 gives 44. In an unchecked context a negative value wraps on
                        // the byte cast, so 0 - 50 gives 206.
                        OMnew[i + 2] = (byte)((frame[i] + frame[i + 1] + frame[i + 2]) / 1 / (32) * (16) - MyRandom.Next(128));
                        OMnew[i + 1] = OMnew[i + 2];
                        // Copying the same value to all three bytes makes the hidden pixel grey.
                        OMnew[i] = OMnew[i + 2];
                    }
                }
                return OMnew;
            }
            catch
            {
                // Any exception, such as an index outside a frame shorter than Width * Height * 3
                // or buffers not yet created, makes the caller get null.
                return null;
            }
        }

        /// <summary>
        /// Overload used by the entry method. It hides a 3x3 block when its cross averages differ
        /// from the background, and hidden pixels become black.
        /// </summary>
        public byte[] Motion3b(byte[] frame, byte[] backgroundFrame)
        {
            try
            {
                // The generator is only advanced here. The output of this overload contains no
                // noise.
                System.Random MyRandom = new System.Random(23);

                int position = 0;
                int zwischen1 = 0;
                int zwischen2 = 0;
                int zwischen1G = 0;
                int zwischen2G = 0;
                int zwischen1B = 0;
                int zwischen2B = 0;
                int Faktor = 5;

                for (int x = 1; x < Width - 1; x += 3)
                {
                    for (int y = 1; y < Height - 1; y += 3)
                    {
                        position = (y * 3 * Width + x * 3);

                        zwischen1 = (frame[position]) +
                                   ((frame[position - 3])) +
                                   ((frame[position + 3])) +
                                   ((frame[position - Width * 3])) +
                                   ((frame[position + Width * 3]));

                        zwischen2 = (backgroundFrame[position]) +
                                   ((backgroundFrame[position - 3])) +
                                   ((backgroundFrame[position + 3])) +
                                   ((backgroundFrame[position - Width * 3])) +
                                   ((backgroundFrame[position + Width * 3]));

                        zwischen1G = (frame[position + 1]) +
                                    ((frame[position + 1 - 3])) +
                                    ((frame[position + 1 + 3])) +
                                    ((frame[position - Width * 3 + 1])) +
                                    ((frame[position + Width * 3 + 1]));

                        zwischen2G = (backgroundFrame[position + 1]) +
                                    ((backgroundFrame[position + 1 - 3])) +
                                    ((backgroundFrame[position + 1 + 3])) +
                                    ((backgroundFrame[position - Width * 3 + 1])) +
                                    ((backgroundFrame[position + Width * 3 + 1]));

                        zwischen1B = (frame[position + 2]) +
                                    ((frame[position + 2 - 3])) +
                                    ((frame[position + 2 + 3])) +
                                    ((frame[position - Width * 3 + 2])) +
                                    ((frame[position + Width * 3 + 2]));

                        zwischen2B = (backgroundFrame[position + 2]) +
                                    ((backgroundFrame[position + 2 - 3])) +
                                    ((backgroundFrame[position + 2 + 3])) +
                                    ((backgroundFrame[position - Width * 3 + 2])) +
                                    ((backgroundFrame[position + Width * 3 + 2]));

                        zwischen1 = zwischen1 / Faktor;
                        zwischen2 = zwischen2 / Faktor;

                        zwischen1G = zwischen1G / Faktor;
                        zwischen2G = zwischen2G / Faktor;

                        zwischen1B = zwischen1B / Faktor;
                        zwischen2B = zwischen2B / Faktor;

                        // Each channel must differ on its own. With threshold 10, averages of
                        // 120/100, 90/75 and 60/48 (differences 20, 15, 12) mark the block. A
                        // difference only in red, such as 120/100, 80/80, 60/60, leaves it
                        // visible.
                        if (Math.Abs(zwischen1 - zwischen2) > PixelSensitivity &&
                            Math.Abs(zwischen1G - zwischen2G) > PixelSensitivity &&
                            Math.Abs(zwischen1B - zwischen2B) > PixelSensitivity)
                        {
                            MyRandom.Next(0, 255);
                            OMPrivacyMask[position] = 255;
                            OMPrivacyMask[position + 1] = 255;
                            OMPrivacyMask[position + 2] = 255;
                            OMPrivacyMask[position - Width * 3] = 255;
                            OMPrivacyMask[position - Width * 3 + 1] = 255;
                            OMPrivacyMask[position - Width * 3 + 2] = 255;
                            OMPrivacyMask[position + Width * 3] = 255;
                            OMPrivacyMask[position + Width * 3 + 1] = 255;
                            OMPrivacyMask[position + Width * 3 + 2] = 255;

                            OMPrivacyMask[position + 3] = 255;
                            OMPrivacyMask[position + 1 + 3] = 255;
                            OMPrivacyMask[position + 2 + 3] = 255;
                            OMPrivacyMask[position - Width * 3 + 3] = 255;
                            OMPrivacyMask[position - Width * 3 + 1 + 3] = 255;
                            OMPrivacyMask[position - Width * 3 + 2 + 3] = 255;
                            OMPrivacyMask[position + Width * 3 + 3] = 255;
                            OMPrivacyMask[position + Width * 3 + 1 + 3] = 255;
                            OMPrivacyMask[position + Width * 3 + 2 + 3] = 255;

                            OMPrivacyMask[position - 3] = 255;
                            OMPrivacyMask[position + 1 - 3] = 255;
                            OMPrivacyMask[position + 2 - 3] = 255;
                            OMPrivacyMask[position - Width * 3 - 3] = 255;
                            OMPrivacyMask[position - Width * 3 + 1 - 3] = 255;
                            OMPrivacyMask[position - Width * 3 + 2 - 3] = 255;
                            OMPrivacyMask[position + Width * 3 - 3] = 255;
                            OMPrivacyMask[position + Width * 3 + 1 - 3] = 255;
                            OMPrivacyMask[position + Width * 3 + 2 - 3] = 255;
                        }
                        else
                        {
                            // Only the centre byte is written here, because the output loop below
                            // clears every pixel's first byte before the next call.
                            OMPrivacyMask[position] = 0;
                        }
                    }
                }


                for (int i = 0; i < OMPrivacyMask.Length; i += 3)
                {
                    if (OMPrivacyMask[i] == 0)
                    {
                        OMnew[i] = frame[i];
                        OMnew[i + 1] = frame[i + 1];
                        OMnew[i + 2] = frame[i + 2];
                    }
                    else
                    {
                        // Hidden pixels are set to black, 0 in all three bytes.
                        OMnew[i + 2] = 0;
                        OMnew[i + 1] = OMnew[i + 2];
                        OMnew[i] = OMnew[i + 2];
                    }

                    // Resetting the first byte, which is the only byte tested, lets each call
                    // start with nothing marked.
                    OMPrivacyMask[i] = 0;
                }
                return OMnew;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Collection that keeps at most size byte arrays and drops the oldest first.
        /// </summary>
        public class ByteArrayArray : System.Collections.CollectionBase
        {
            private int size;

            public ByteArrayArray(int size)
                : base()
            {
                this.size = size;
            }

            /// <summary>
            /// Appends at the end, so index 0 always holds the oldest array still kept.
            /// </summary>
            public void Add(byte[] barray)
            {
                this.List.Add(barray);
                // Trimming happens after the add. Example: with size 3, a fourth Add removes the
                // first array and leaves 3. With size 0, every added array is removed at once.
                if (this.Count > size)
                {
                    this.RemoveAt(0);
                }
            }

            public byte[] Item(int index)
            {
                // Returns the stored array itself, cast back from object. An index outside 0 to
                // Count - 1 throws from the underlying list.
                return (byte[])List[index];
            }
        }
    }
}
