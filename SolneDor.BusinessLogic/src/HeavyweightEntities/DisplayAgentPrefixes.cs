/*
 * Name prefixes for each kind of display agent object, from video sources to web pages, with
 * defaults such as "CAM_" and "LAYER_".
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class DisplayAgentPrefixes
    {
        public string VideoSource { get; set; } = "CAM_";

        public string Layer { get; set; } = "LAYER_";

        public string Window { get; set; } = "WINDOW_";

        public string Tile { get; set; } = "TILE_";

        public string Patrol { get; set; } = "PATROL_";

        public string Map { get; set; } = "MAP_";

        public string Webpage { get; set; } = "WEB_";

        public DisplayAgentPrefixes()
        {
        }

        /// <summary>
        /// Every prefix is taken as given, so null or empty arguments replace the defaults.
        /// </summary>
        public DisplayAgentPrefixes(string videoSource, string layer, string window, string tile, string patrol, string map, string webpage)
        {
            VideoSource = videoSource;
            Layer = layer;
            Window = window;
            Tile = tile;
            Patrol = patrol;
            Map = map;
            Webpage = webpage;
        }

        /// <summary>
        /// Joins every prefix into one diagnostic line; a null prefix shows as nothing.
        /// </summary>
        public override string ToString()
        {
            return "[DisplayAgentPrefixes] VideoSource: " + VideoSource + ", Layer: " + Layer + ", Window: " + Window + ", Tile: " + Tile + ", Patrol: " + Patrol + " , Map: " + Map + " , Webpage: " + Webpage;
        }
    }
}
