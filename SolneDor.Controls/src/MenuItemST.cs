/*
 * Holds one menu entry: its display text, its image identifier, the command to run when selected
 * and an associated layer; the constructor sets only text and image.
 */
using SolneDor.BusinessLogic;
using SolneDor.ImageResources;
using System.Windows.Input;

namespace SolneDor.Controls
{
    public class MenuItemST
    {
        public string Text { get; set; }
        public ICommand Command { get; set; }
        public ImageIdentifier ImageIdentifier { get; set; }
        public HeavyweightEntity Layer { get; set; }

        public MenuItemST(string item, ImageIdentifier imageIdentifier)
        {
            this.Text = item;
            this.ImageIdentifier = imageIdentifier;
        }
    

}
}
