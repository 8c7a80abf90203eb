using System;
using System.Windows;

namespace SolneDor.VcaApi
{
    /// <summary>
    /// Rectangular region of a frame in which an LPR channel looks for plates. It raises Changed
    /// when it is edited, so listeners can pass the change on to the plugin.
    /// </summary>
    public interface IImageArea
    {
        /// <summary>
        /// ID of image area
        /// </summary>
        string ID { get; }

        /// <summary>
        /// Name of image area
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The image area in System.Windows.Rect format.
        /// Image area can overlap with frame borders.
        /// </summary>
        Rect Area { get; set; }

        /// <summary>
        /// Flag to indicate if the channel plugin should detect and handle licences plates which are recognized in this image area.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Event raised if Name, area or Enabled changed
        /// </summary>
        event EventHandler Changed;
    }
}
