using SolneDor.Base;
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class AdvancedMapEntity : HeavyweightEntity
    {
        /// <summary>
        /// The Uri of the advanced map file
        /// </summary>
        public string MapUrl { get; set; }

        /// <summary>
        /// The x coordinate to look at
        /// </summary>
        public double CoordinateX { get; set; }

        /// <summary>
        /// The y coordinate to look at
        /// </summary>
        public double CoordinateY { get; set; }

        /// <summary>
        /// The scale to use
        /// </summary>
        public int Scale { get; set; }

        /// <summary>
        /// Controls the display, whether or not to show a field of view
        /// </summary>
        public bool ShowFieldOfView { get; set; }

        /// <summary>
        /// ID starts at -1. Every other member keeps its default (null, 0, false) except
        /// ShowFieldOfView.
        /// </summary>
        public AdvancedMapEntity() : base(-1, "AdvancedMap", EntityType.ADVANCED_MAP, 10071)
        {
            // Field of view is shown unless it is switched off explicitly.
            ShowFieldOfView = true;
        }
    }
}
