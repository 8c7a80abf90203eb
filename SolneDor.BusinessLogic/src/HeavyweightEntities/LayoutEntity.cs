using System;
using System.Web;
using SolneDor.Base;
using System.Collections;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Entity for jpg polygon layouts with arbitrary covered camera fields of view
    /// </summary>
    [Serializable]
    public class LayoutEntity : HeavyweightEntity
    {
        /// <summary>
        /// Standard ctor
        /// </summary>
        public LayoutEntity()
            : base(-1, "Layout", EntityType.Layout, Convert.ToInt32(FeatureID.Layouts))
        {
            // Default bitmap is 1x1 pixel blank (gray)
            Bitmap image = new Bitmap(1, 1);
            image.SetPixel(0, 0, System.Drawing.Color.DarkGray);
            MemoryStream ms = new MemoryStream();
            // Saved as JPEG, so the stored bytes are a compressed image rather than a raw pixel.
            image.Save(ms, ImageFormat.Jpeg);
            ImageData = new byte[ms.Length];
            // GetBuffer returns the whole internal buffer, which can be longer than the written
            // data, so only the first ms.Length bytes are copied.
            Array.Copy(ms.GetBuffer(), 0, ImageData, 0, ms.Length);
            image.Dispose(); ms.Close();

            // A new layout shows camera fields of view but hides custom icons until changed.
            ShowFieldOfView = true;
            ShowCustomIcons = false;

            // Starts empty so DoCopy can add copied elements to it.
            LayoutElements = new ArrayList();
        }

        /// <summary>
        /// Standard ctor with specific EntityType
        /// </summary>
        public LayoutEntity(EntityType type)
            : base(-1, "Layout", type, Convert.ToInt32(FeatureID.Layouts))
        {
            // Default bitmap is 1x1 pixel blank (gray)
            Bitmap image = new Bitmap(1, 1);
            image.SetPixel(0, 0, System.Drawing.Color.DarkGray);
            MemoryStream ms = new MemoryStream();
            image.Save(ms, ImageFormat.Jpeg);
            ImageData = new byte[ms.Length];
            Array.Copy(ms.GetBuffer(), 0, ImageData, 0, ms.Length);
            image.Dispose(); ms.Close();

            ShowFieldOfView = true;
            ShowCustomIcons = false;

            LayoutElements = new ArrayList();
        }

        /// <summary>
        /// Ctor with already given ArrayList
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="layoutName"></param>
        /// <param name="imageData"></param>
        /// <param name="layoutElements"></param>
        public LayoutEntity(long ID, string layoutName, byte[] imageData, ArrayList layoutElements)
            : base(ID, layoutName, EntityType.Layout, Convert.ToInt32(FeatureID.Layouts))
        {
            // The image bytes are cloned, so later changes to the caller's array do not reach this
            // entity; a null imageData throws here.
            ImageData = (byte[])imageData.Clone();
            // The element list is stored by reference, so the caller and this entity share the
            // same ArrayList.
            LayoutElements = layoutElements;
        }

        /// <summary>
        /// Ctor with already given ArrayList with specific EntityType
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="layoutName"></param>
        /// <param name="imageData"></param>
        /// <param name="layoutElements"></param>
        protected LayoutEntity(long ID, string layoutName, EntityType type, byte[] imageData, ArrayList layoutElements)
            : base(ID, layoutName, type, Convert.ToInt32(FeatureID.Layouts))
        {
            ImageData = (byte[])imageData.Clone();
            LayoutElements = layoutElements;
        }

        /// <summary>
        /// Ctor using an image
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="layoutName"></param>
        /// <param name="image"></param>
        /// <param name="layoutElements"></param>
        public LayoutEntity(long ID, string layoutName, System.Drawing.Image image, ArrayList layoutElements)
            : base(ID, layoutName, EntityType.Layout, Convert.ToInt32(FeatureID.Layouts))
        {
            MemoryStream ms = new MemoryStream();
            // RawFormat keeps the image's own encoding instead of converting it to JPEG.
            image.Save(ms, image.RawFormat);
            ImageData = new byte[ms.Length];
            // Copies only the written length, since the buffer from GetBuffer may hold unused
            // trailing bytes.
            Array.Copy(ms.GetBuffer(), 0, ImageData, 0, ms.Length);
            ms.Close();
            LayoutElements = layoutElements;
        }

        /// <summary>
        /// Ctor using an image with specific EntityType
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="layoutName"></param>
        /// <param name="image"></param>
        /// <param name="layoutElements"></param>
        protected LayoutEntity(long ID, string layoutName, EntityType type, System.Drawing.Image image, ArrayList layoutElements)
            : base(ID, layoutName, type, Convert.ToInt32(FeatureID.Layouts))
        {
            MemoryStream ms = new MemoryStream();
            image.Save(ms, image.RawFormat);
            ImageData = new byte[ms.Length];
            Array.Copy(ms.GetBuffer(), 0, ImageData, 0, ms.Length);
            ms.Close();
            LayoutElements = layoutElements;
        }



        /// <summary>
        /// Background image
        /// </summary>
        public byte[] ImageData;

        /// <summary>
        /// Added layout elements
        /// </summary>
        [XmlElement(typeof(LayoutElement))]
        public ArrayList LayoutElements;

        /// <summary>
        /// If field of view of cameras is visible in layout
        /// </summary>
        public bool ShowFieldOfView { get; set; }

        /// <summary>
        /// If custom icons are visible in layout
        /// </summary>
        public bool ShowCustomIcons { get; set; }

        /// <summary>
        /// Create copy of me for correct postprocessing
        /// </summary>
        /// <returns></returns>
        protected override HeavyweightEntity CreateCopy()
        {
            // Returns an empty layout whose elements are filled in by DoCopy; the copy's entity
            // type is always Layout.
            return new LayoutEntity();
        }

        /// <summary>
        /// Copy all fields for correct postprocessing
        /// </summary>
        /// <param name="copy"></param>
        protected override void DoCopy(ref HeavyweightEntity copy)
        {
            if (copy is LayoutEntity)
            {
                LayoutEntity c = (LayoutEntity)copy;
                // The copy starts with the default gray image, which is replaced here by a clone
                // of this image.
                c.ImageData = (byte[])this.ImageData.Clone();
                // Each element is rebuilt field by field, so the copy does not share element
                // objects with this layout.
                foreach (LayoutElement elem in this.LayoutElements)
                {
                    c.LayoutElements.Add(new LayoutElement(elem.ID, elem.X, elem.Y, elem.Size, elem.RotationAngle, elem.CustomIconRotationAngle, elem.FieldOfView, elem.ShowFieldOfView, elem.ShowCustomIcons)
                        { Mirrored = elem.Mirrored, ShowLabelAlways = elem.ShowLabelAlways, PolygonPoints = elem.PolygonPoints?.ToList(), TransparencyLevel = elem.TransparencyLevel, PolygonColor = elem.PolygonColor });
                }
            }

            // Base fields are copied last, after the layout-specific state.
            base.DoCopy(ref copy);
        }

        /// <summary>
        /// Is my layout affected by a configuration change?
        /// </summary>
        /// <param name="entityID"></param>
        /// <returns></returns>
        public override bool IsAffectedBy(long entityID)
        {
            //Check if this layout is affected
            if (base.IsAffectedBy(entityID))
            {
                return true;
            }

            // Check if your added layout elements were affected
            foreach (LayoutElement layEnt in this.LayoutElements)
            {
                // A layout counts as affected when any placed element refers to the changed entity
                // ID, even if several elements share that ID.
                if (layEnt.ID == entityID)
                {
                    return true;
                }
            }
            // An empty element list makes only the base check decide.
            return false;
        }

        /// <summary>
        /// Factory method to create a demo entity
        /// </summary>
        /// <param name="layoutID">Virtual layout ID to be used</param>
        /// <param name="camID">Camera ID to be used in layout element, must be valid ID</param>
        /// <returns></returns>
        public static LayoutEntity CreateDemoEntity(long layoutID, long camID)
        {
            LayoutElement elem;
            ArrayList layouts = new ArrayList();
            // All four demo elements use the same camera ID, each with a 90 field of view and
            // custom icons hidden.
            elem = new LayoutElement(camID, 10.0f, 10.0f, 5.0f, 0.0f, 0f, 90.0f, true, false); layouts.Add(elem);
            elem = new LayoutElement(camID, 20.0f, 50.0f, 5.0f, 0.0f, 0f, 90.0f, true, false); layouts.Add(elem);
            elem = new LayoutElement(camID, 80.0f, 90.0f, 8.0f, 0.0f, 0f, 90.0f, true, false); layouts.Add(elem);
            elem = new LayoutElement(camID, 50.0f, 50.0f, 8.0f, 0.0f, 0f, 90.0f, true, false); layouts.Add(elem);

            Bitmap image = new Bitmap(1, 1);
            image.SetPixel(0, 0, System.Drawing.Color.Gray);
            MemoryStream ms = new MemoryStream();
            image.Save(ms, ImageFormat.Jpeg);

            // GetBuffer is passed whole, so the image bytes can include unused trailing bytes
            // beyond the written length; the constructor clones them.
            return new LayoutEntity(layoutID, @"Test Layout", ms.GetBuffer(), layouts);
        }
    }
}
