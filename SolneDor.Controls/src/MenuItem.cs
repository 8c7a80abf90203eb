using SolneDor.BusinessLogic;
using SolneDor.ImageResources;
using System.Windows.Input;

namespace SolneDor.Controls
{
    /// <summary>
    /// Simple Menuelement class
    /// </summary>
    public class MenuItem
    {
        /// <summary>
        /// Text to display
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Command to execute when selected
        /// </summary>
        public ICommand Command { get; set; }

        /// <summary>
        /// ImageIdentifier of the Menuelement
        /// </summary>
        public ImageIdentifier ImageIdentifier { get; set; }

        /// <summary>
        /// Associated layer, needed for NonVMS Systems
        /// </summary>
        public HeavyweightEntity Layer { get; set; }

        /// <summary>
        /// Constuctor
        /// </summary>
        /// <param name="item">Text to display</param>
        /// <param name="imageIdentifier">ImageIdentifier of the Menuelement</param>
        public MenuItem(string item, ImageIdentifier imageIdentifier)
        {
            // Command and Layer stay null until set by the caller.
            this.Text = item;
            this.ImageIdentifier = imageIdentifier;
        }
    }
}
