/*
 * Keeps a reference image as JPEG bytes so it can be serialized. ReferenceImage decodes the bytes
 * on read and re-encodes them on write. XML serialization stores only the byte array.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Reference image, stored JPEG compressed.
    /// </summary>
    [Serializable]
    public class VsCPA_ReferenceImage
    {

        #region Members
        public byte[] ImageCompressed;
        public long Time = -1;

        #endregion
        [XmlIgnore]
        public Image ReferenceImage
        {
            get
            {
                Image image = null;
                // An empty array yields null instead of a decode attempt. The constructor sets an
                // empty array, so this is the state before any image is assigned.
                if (ImageCompressed.Length > 0)
                {
                    Stream stream = new MemoryStream(ImageCompressed);
                    // Images created by Image.FromStream need their stream to stay open for as
                    // long as the image is used.
                    image = Image.FromStream(stream);

                }
                return image;
            }
            set
            {
                MemoryStream stream = new MemoryStream();
                // Each assignment re-encodes the image as JPEG, which is lossy, so reading and
                // writing it back repeatedly can degrade the image.
                value.Save(stream, ImageFormat.Jpeg);
                ImageCompressed = stream.ToArray();
                stream.Close();
            }
        }
        #region Constructors and Destructors

        public VsCPA_ReferenceImage()
        {
            ImageCompressed = new byte[0];
        }
        #endregion

    }
}
