using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    [System.Xml.Serialization.XmlRootAttribute("LayoutEntity")]
    public class MapEntity : HeavyweightEntity
    {
        public byte[] ImageData;

        [System.Xml.Serialization.XmlElement(typeof(MapElement))]
        public ArrayList LayoutElements;

        public MapEntity() :
            base(-1, "Layout", EntityType.Map, (long)RuntimeFunctions.ICON)
        {
            ShowFieldOfView = true;
            LayoutElements = new ArrayList();
        }

        public MapEntity(SingleImageBlob singleImageBlob) :
            base(-1, "Layout", EntityType.Map, (long)RuntimeFunctions.ICON)
        {
            BackgroundImageBlobId = singleImageBlob.ID;
            ShowFieldOfView = true;
            LayoutElements = new ArrayList();
        }

        public MapEntity(EntityType entityType) :
            base(-1, "Layout", entityType, (long)RuntimeFunctions.ICON)
        {
            ShowFieldOfView = true;
            LayoutElements = new ArrayList();
        }

        public MapEntity(EntityType type, SingleImageBlob singleImageBlob) :
            base(-1, "Layout", type, (long)RuntimeFunctions.ICON)
        {
            BackgroundImageBlobId = singleImageBlob.ID;
            ShowFieldOfView = true;
            LayoutElements = new ArrayList();
        }

        protected MapEntity(long id, string layoutName, EntityType type, byte[] imageData, ArrayList layoutElements) :
            base(id, layoutName, type, (long)RuntimeFunctions.ICON)
        {
            ImageData = (byte[])imageData.Clone();
            LayoutElements = layoutElements;
        }

        protected MapEntity(long id, string layoutName, EntityType type, System.Drawing.Image image, ArrayList layoutElements) :
            base(id, layoutName, type, (long)RuntimeFunctions.ICON)
        {
            MemoryStream stream = new MemoryStream();
            image.Save(stream, image.RawFormat);
            ImageData = new byte[stream.Length];
            Array.Copy(stream.GetBuffer(), 0, ImageData, 0, stream.Length);

            stream.Close();
            LayoutElements = layoutElements;
        }

        /// <summary>
        /// True if the background image is a PDF.
        /// </summary>
        public bool IsPdfBackground { get; set; }

        /// <summary>
        /// The ID of the blob holding the background image of the map.
        /// </summary>
        public long BackgroundImageBlobId { get; set; }

        /// <summary>
        /// Show/hide field of views in the map.
        /// </summary>
        public bool ShowFieldOfView { get; set; }

        /// <summary>
        /// Returns the MapElements defined by <see cref="MapEntity.LayoutElements"/>.
        /// Changing the content of the returned list will NOT change this map's MapElements!
        /// To change the MapElements use <see cref="MapEntity.SetMapElements"/>.
        /// </summary>
        /// <returns>
        /// A regular list containing all the <see cref="MapElement"/>s held in <see cref="MapEntity.LayoutElements"/>.
        /// </returns>
        public List<MapElement> GetMapElements ()
        {
            return LayoutElements.Cast<MapElement>().ToList();
        }

        /// <summary>
        /// Set the MapElements defined by <see cref="MapEntity.LayoutElements"/>.
        /// </summary>
        /// <param name="mapElements">The new MapElements of this map.</param>
        public void SetMapElements (List<MapElement> mapElements)
        {
            LayoutElements.Clear();
            LayoutElements.AddRange(mapElements);
        }

        public void RemoveMapElements (Predicate<MapElement> predicate)
        {
            List<MapElement> newMapElements = GetMapElements();
            newMapElements.RemoveAll(predicate);
            SetMapElements(newMapElements);
        }

        public override bool IsAffectedBy (long entityID)
        {
            if (base.IsAffectedBy(entityID))
                return true;

            foreach (MapElement mapElement in LayoutElements)
            {
                if (mapElement.ID == entityID)
                    return true;
            }
            return false;
        }
    }
}
