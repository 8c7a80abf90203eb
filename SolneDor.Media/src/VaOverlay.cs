/*
 * Draws a text string over an image. The font shrinks until the text fits a box whose sides are
 * the image sides scaled by the square root of percentFill. The text is then placed at one of the
 * content alignments, can be faded by text length and can get a half-transparent shadow. The Image
 * overload draws on the passed image and returns that same object, while the Graphics overload
 * draws on the caller's surface using an explicit width and height. Both run the same measure,
 * shrink, position and draw steps, and neither draws when the text is null or empty or percentFill
 * is not positive.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace SolneDor.Media
{

    public class VaOverlay
    {

        /// <summary>
        /// img must be a Bitmap for the cast below to succeed, and it is drawn on and returned.
        /// When there is nothing to draw, a new Bitmap copied from img is returned and img stays
        /// unchanged.
        /// </summary>
        public static Bitmap TextOverlay(Image img, String OverlayText, Font overlayFont, Color overlayColor, bool addAlpha, bool addShadow, ContentAlignment position, float percentFill, float posX, float posY)
        {
            if (OverlayText != null && OverlayText.Length > 0 && percentFill > 0)
            {
                Bitmap bmpText = (Bitmap)img;

                Graphics g = Graphics.FromImage(bmpText);
                g.DrawImage(img, 0, 0);


                int alpha = 255;

                if (addAlpha)
                {
                    // Example: 20 characters give 90 + 40 = 130, and text of 83 or more characters
                    // reaches 255, where it is capped.
                    alpha = 90 + (OverlayText.Length * 2);
                    if (alpha >= 255)
                        alpha = 255;
                }

                SolidBrush brush = new SolidBrush(Color.FromArgb(alpha, overlayColor));

                // GenericTypographic is a shared instance, so a copy is taken before FormatFlags
                // and Trimming are set on it below.
                StringFormat sf = (StringFormat)StringFormat.GenericTypographic.Clone();

                SizeF strSize = g.MeasureString(OverlayText, overlayFont, 100000, sf);
                float emSize = 1.0f;
                FontStyle fontStyle = overlayFont.Style;
                // calcFont starts with overlayFont's family, size and style and is replaced each
                // time the loop shrinks the size.
                emSize = (float)overlayFont.Size * emSize;
                Font calcFont = new Font(overlayFont.FontFamily, emSize, fontStyle);

                int charactersFitOnImage;
                int lineFilled;

                // calculate correct font size for the image
                sf.FormatFlags = StringFormatFlags.NoClip;
                sf.Trimming = StringTrimming.Word;

                // The square root spreads percentFill over the area: 0.25 gives a fill of 0.5, so
                // the box is half the width and half the height, a quarter of the image.
                float fill = (float)Math.Sqrt(percentFill);

                // The measuring box is 1.5 image heights tall, more than the fit limit of
                // img.Height * fill, so the measured height can exceed that limit and trigger
                // shrinking.
                SizeF ImgSize = new SizeF(img.Width * fill, img.Height * 1.5f);
                strSize = g.MeasureString(OverlayText, calcFont, ImgSize, sf, out charactersFitOnImage, out lineFilled);

                // Shrinking runs only when the text at its starting size is taller than img.Height
                // * fill or wider than the box.
                if ((strSize.Height > img.Height * fill) || (strSize.Width > (ImgSize.Width)))
                {
                    // periphery algorithm :)
                    do
                    {
                        // calculates zoom
                        emSize = Math.Max(strSize.Height / img.Height * fill, strSize.Width / (ImgSize.Width));
                        // apply zoom to the font size
                        emSize = calcFont.Size / emSize;

                        // now limit the size maximum in some steps
                        if (emSize > 16)
                            emSize = (float)Math.Floor(emSize);

                        // Example: text 400 wide in a 200-wide box with a 24-point font gives a
                        // zoom of 2 and a new size of 12. The height term is evaluated as
                        // (strSize.Height / img.Height) * fill. When the zoom is 1 or less the
                        // size would not drop, so one point is subtracted to make each pass shrink
                        // the font. The loop ends once the text fits or the size is 1 or below.
                        if (emSize >= calcFont.Size)
                            emSize -= 1;

                        // The text is measured again with the same box and format, so the loop
                        // condition tests the new size.
                        calcFont = new Font(overlayFont.FontFamily, emSize, fontStyle);
                        strSize = g.MeasureString(OverlayText, calcFont, ImgSize, sf, out charactersFitOnImage, out lineFilled);
                    }
                    while (((emSize > 1f) && ((strSize.Height > img.Height * fill) || (strSize.Width > ImgSize.Width))));
                }

                // Position of overlayed text
                RectangleF overlayRect;
                // Margins come from the final font size. Left edges sit 0.15 font sizes in and top
                // edges sit 0.1 font sizes down, while right and bottom placements subtract the
                // measured text size and 0.1 font sizes. Each rectangle is as wide as the
                // measuring box, so wrapping matches the measurement. Example: TopRight with a
                // 640-wide image, 200-wide text and a 20-point font starts at x = 640 - 200 - 2 =
                // 438.
                switch (position)
                {
                    case ContentAlignment.TopLeft:
                        overlayRect = new RectangleF(calcFont.Size * 0.15f, calcFont.Size * 0.1f, ImgSize.Width, img.Height * fill);
                        break;
                    case ContentAlignment.TopCenter:
                        overlayRect = new RectangleF((bmpText.Width - strSize.Width) / 2, calcFont.Size * 0.1f, ImgSize.Width, img.Height * fill);
                        break;
                    case ContentAlignment.TopRight:
                        overlayRect = new RectangleF(bmpText.Width - strSize.Width - (calcFont.Size * 0.1f), calcFont.Size * 0.1f, ImgSize.Width, img.Height * fill);
                        break;
                    case ContentAlignment.MiddleLeft:
                        overlayRect = new RectangleF(calcFont.Size * 0.15f, (bmpText.Height - strSize.Height) / 2, ImgSize.Width, img.Height * fill);
                        break;
                    case ContentAlignment.MiddleCenter:
                        // MiddleCenter is the only case that uses posX and posY: the text goes at
                        // that point in a fixed 300 by 70 box instead of being centred.
                        overlayRect = new RectangleF(posX, posY, 300, 70);
                        break;
                    case ContentAlignment.MiddleRight:
                        overlayRect = new RectangleF(bmpText.Width - strSize.Width - (calcFont.Size * 0.1f), (bmpText.Height - strSize.Height) / 2, ImgSize.Width, img.Height * fill);
                        break;
                    case ContentAlignment.BottomLeft:
                        overlayRect = new RectangleF(calcFont.Size * 0.15f, bmpText.Height - strSize.Height - (calcFont.Size * 0.1f), ImgSize.Width, img.Height * fill);
                        break;
                    case ContentAlignment.BottomCenter:
                        overlayRect = new RectangleF((bmpText.Width - strSize.Width) / 2, bmpText.Height - strSize.Height - (calcFont.Size * 0.1f), ImgSize.Width, img.Height * fill);
                        break;
                    case ContentAlignment.BottomRight:
                        overlayRect = new RectangleF(bmpText.Width - strSize.Width - (calcFont.Size * 0.1f), bmpText.Height - strSize.Height - (calcFont.Size * 0.1f), ImgSize.Width, img.Height * fill);
                        break;
                    // Values outside the nine named alignments centre the text both ways.
                    default: // default center 
                        overlayRect = new RectangleF((bmpText.Width - strSize.Width) / 2, (bmpText.Height - strSize.Height) / 2, ImgSize.Width, img.Height * fill);
                        break;
                }
                g.TextRenderingHint = TextRenderingHint.AntiAlias;

                if (addShadow)
                {
                    // The shadow uses half the text alpha, so 130 gives 65, and is offset 0.1 font
                    // sizes up and left. It is drawn first so the main text lands on top.
                    SolidBrush shadowBrush = new SolidBrush(Color.FromArgb((int)(alpha / 2.0), overlayColor));

                    RectangleF shadowRect = new RectangleF((overlayRect.X - calcFont.Size * 0.1f), (overlayRect.Y - calcFont.Size * 0.1f), overlayRect.Width, overlayRect.Height);
                    g.DrawString(OverlayText, calcFont, shadowBrush, shadowRect, sf);
                }
                g.DrawString(OverlayText, calcFont, brush, overlayRect, sf);

                // The Graphics, the brush and the final font are released here. The returned
                // bitmap is img itself, now carrying the text.
                g.Dispose();
                brush.Dispose();
                calcFont.Dispose();

                return bmpText;
            }
            // new Bitmap(img) copies the image.
            return new Bitmap(img);
        }




        /// <summary>
        /// Uses the same fitting and placement as the Image overload, but measures against the
        /// given width and height and draws on the caller's Graphics. Nothing is returned, and
        /// nothing is drawn when the text is empty or percentFill is not positive.
        /// </summary>
        public static void TextOverlay(Graphics g, int width, int height, String OverlayText, Font overlayFont, Color overlayColor, bool addAlpha, bool addShadow, ContentAlignment position, float percentFill, float posX, float posY)
        {
            if (OverlayText != null && OverlayText.Length > 0 && percentFill > 0)
            {
                int alpha = 255;

                if (addAlpha)
                {
                    alpha = 90 + (OverlayText.Length * 2);
                    if (alpha >= 255)
                        alpha = 255;
                }

                SolidBrush brush = new SolidBrush(Color.FromArgb(alpha, overlayColor));

                StringFormat sf = StringFormat.GenericTypographic;

                SizeF strSize = g.MeasureString(OverlayText, overlayFont, 100000, sf);
                float emSize = 1.0f;
                FontStyle fontStyle = overlayFont.Style;
                emSize = (float)overlayFont.Size * emSize;
                Font calcFont = new Font(overlayFont.FontFamily, emSize, fontStyle);

                int charactersFitOnImage;
                int lineFilled;

                // calculate correct font size for the image
                sf.FormatFlags = StringFormatFlags.NoClip;
                sf.Trimming = StringTrimming.Word;

                // Example: percentFill 0.64 gives a fill of 0.8, so with width 800 the text box is
                // 640 wide and the text may be at most 0.8 of the height tall.
                float fill = (float)Math.Sqrt(percentFill);

                SizeF ImgSize = new SizeF(width * fill, height * 1.5f);
                strSize = g.MeasureString(OverlayText, calcFont, ImgSize, sf, out charactersFitOnImage, out lineFilled);

                if ((strSize.Height > height * fill) || (strSize.Width > (ImgSize.Width)))
                {
                    // periphery algorithm :)
                    do
                    {
                        // calculates zoom
                        emSize = Math.Max(strSize.Height / height * fill, strSize.Width / (ImgSize.Width));
                        // apply zoom to the font size
                        emSize = calcFont.Size / emSize;

                        // now limit the size maximum in some steps
                        if (emSize > 16)
                            emSize = (float)Math.Floor(emSize);

                        // This makes every pass lower the size by at least one point: after a zoom
                        // of 1, a size of 10 would stay 10 but becomes 9.
                        if (emSize >= calcFont.Size)
                            emSize -= 1;

                        calcFont = new Font(overlayFont.FontFamily, emSize, fontStyle);
                        strSize = g.MeasureString(OverlayText, calcFont, ImgSize, sf, out charactersFitOnImage, out lineFilled);
                    }
                    while (((emSize > 1f) && ((strSize.Height > height * fill) || (strSize.Width > ImgSize.Width))));
                }

                // Position of overlayed text
                RectangleF overlayRect;
                // Centring here uses the width and height parameters. Example: BottomCenter with
                // width 800, height 600, text 300 wide and 150 tall and a 20-point font gives x =
                // 250 and y = 600 - 150 - 2 = 448.
                switch (position)
                {
                    case ContentAlignment.TopLeft:
                        overlayRect = new RectangleF(calcFont.Size * 0.15f, calcFont.Size * 0.1f, ImgSize.Width, height * fill);
                        break;
                    case ContentAlignment.TopCenter:
                        overlayRect = new RectangleF((width - strSize.Width) / 2, calcFont.Size * 0.1f, ImgSize.Width, height * fill);
                        break;
                    case ContentAlignment.TopRight:
                        overlayRect = new RectangleF(width - strSize.Width - (calcFont.Size * 0.1f), calcFont.Size * 0.1f, ImgSize.Width, height * fill);
                        break;
                    case ContentAlignment.MiddleLeft:
                        overlayRect = new RectangleF(calcFont.Size * 0.15f, (height - strSize.Height) / 2, ImgSize.Width, height * fill);
                        break;
                    case ContentAlignment.MiddleCenter:
                        // posX and posY take effect only in this case.
                        overlayRect = new RectangleF(posX, posY, 300, 70);
                        break;
                    case ContentAlignment.MiddleRight:
                        overlayRect = new RectangleF(width - strSize.Width - (calcFont.Size * 0.1f), (height - strSize.Height) / 2, ImgSize.Width, height * fill);
                        break;
                    case ContentAlignment.BottomLeft:
                        overlayRect = new RectangleF(calcFont.Size * 0.15f, height - strSize.Height - (calcFont.Size * 0.1f), ImgSize.Width, height * fill);
                        break;
                    case ContentAlignment.BottomCenter:
                        overlayRect = new RectangleF((width - strSize.Width) / 2, height - strSize.Height - (calcFont.Size * 0.1f), ImgSize.Width, height * fill);
                        break;
                    case ContentAlignment.BottomRight:
                        overlayRect = new RectangleF(width - strSize.Width - (calcFont.Size * 0.1f), height - strSize.Height - (calcFont.Size * 0.1f), ImgSize.Width, height * fill);
                        break;
                    default: // default center 
                        overlayRect = new RectangleF((width - strSize.Width) / 2, (height - strSize.Height) / 2, ImgSize.Width, height * fill);
                        break;
                }
                g.TextRenderingHint = TextRenderingHint.AntiAlias;

                // The shadow is built and offset as in the Image overload and drawn before the
                // main text.
                if (addShadow)
                {
                    SolidBrush shadowBrush = new SolidBrush(Color.FromArgb((int)(alpha / 2.0), overlayColor));

                    RectangleF shadowRect = new RectangleF((overlayRect.X - calcFont.Size * 0.1f), (overlayRect.Y - calcFont.Size * 0.1f), overlayRect.Width, overlayRect.Height);
                    g.DrawString(OverlayText, calcFont, shadowBrush, shadowRect, sf);
                }
                g.DrawString(OverlayText, calcFont, brush, overlayRect, sf);

                // The Graphics belongs to the caller, so it is not disposed here.
                brush.Dispose();
            }

        }
    }
}
