/*
 * Holds the display text, image identifier, command and command parameter for one menu entry; the
 * constructor sets only the text and image, so Command and CommandParameter stay null until
 * assigned.
 */
using System;
using System.Windows.Input;
using SolneDor.ImageResources;

namespace SolneDor.Controls
{
    public class MenuItemViewModel
    {
        public String Text
        {
            get;
            set;
        }
        public ICommand Command
        {
            get;
            set;
        }
        public ImageIdentifier ImageIdentifier
        {
            get;
            set;
        }
        public object CommandParameter
        {
            get;
            set;
        }
        public MenuItemViewModel(String item, ImageIdentifier imageIdentifier)
        {
            Text = item;
            ImageIdentifier = imageIdentifier;
        }
    }
}
