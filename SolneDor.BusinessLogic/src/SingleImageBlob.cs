/*
 * Stores one encoded image as the single byte array of a SingleDataBlob. SetImage encodes an Image
 * into that slot, as JPEG unless a format is given, and GetImage decodes it back.
 * GetBytesOfDefaultBackgroundImage builds a one-pixel dark-gray JPEG and returns its bytes without
 * touching the stored data.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    public class SingleImageBlob : SingleDataBlob
    {
        public SingleImageBlob()
        {
        }

        public SingleImageBlob(Blob blob)
        {
            if (blob.Data != null && blob.Data.Count > 0)
            {
                Data.Clear();
                Data.Add(blob.Data[0]);
            }
        }

        public Image GetImage()
        {
            if (Data == null || Data.Count == 0)
            {
                return null;
            }

            // The MemoryStream is left open because a GDI+ image needs its source stream for as
            // long as the Image is used.
            return Image.FromStream(new MemoryStream(Data[0]));
        }

        public void SetImage(Image img)
        {
            SetImage(img, ImageFormat.Jpeg);
        }

        public void SetImage(Image img, ImageFormat format)
        {
            MemoryStream ms = new MemoryStream();
            img.Save(ms, format);
            byte[] bytes = ms.ToArray();
            // Unlike SetData, this recreates the list when it is null before storing the bytes.
            if (Data == null)
            {
                Data = new List<byte[]>();
            }
            Data.Clear();
            Data.Add(bytes);
        }

        public byte[] GetBytesOfDefaultBackgroundImage()
        {
            Bitmap img = new Bitmap(1, 1);
            img.SetPixel(0, 0, Color.DarkGray);
            MemoryStream ms = new MemoryStream();
            img.Save(ms, ImageFormat.Jpeg);
            byte[] buffer = new byte[ms.Length];
            // GetBuffer can be longer than the data written, so only ms.Length bytes are copied.
            Array.Copy(ms.GetBuffer(), 0, buffer, 0, ms.Length);
            img.Dispose();
            ms.Close();
            return buffer;
        }
    }
}
