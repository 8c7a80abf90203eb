/*
 * Code-behind for a user control holding six toolkit color pickers, each limited to one shared
 * palette of fixed colors. The constructor loads the markup first, because the picker fields come
 * from it, and then passes each picker to SetStyleForColorPicker.
 */
namespace SolneDor.Controls
{
    using System.Windows;
    using System.Windows.Media;
    using System.Xml.Serialization;
    using System.Windows.Controls;

    public partial class ClientConfigColorView : UserControl
    {
        public ClientConfigColorView()
        {
            InitializeComponent();
            this.SetStyleForColorPicker(this.GridObjectBackgroundColorInput);
            this.SetStyleForColorPicker(this.FontColor1Input);
            this.SetStyleForColorPicker(this.FontColor2Input);
            this.SetStyleForColorPicker(this.FontColor3Input);
            this.SetStyleForColorPicker(this.FontColor4Input);
            this.SetStyleForColorPicker(this.FontColor5Input);
        }

        /// <summary>
        /// Clearing first makes the thirteen entries below replace the picker's default list
        /// instead of adding to it; each entry gets an empty name.
        /// </summary>
        private void SetStyleForColorPicker(Xceed.Wpf.Toolkit.ColorPicker colorPicker)
        {
            colorPicker.AvailableColors.Clear();
            colorPicker.AvailableColors.Add(new Xceed.Wpf.Toolkit.ColorItem(Color.FromRgb(0xCC, 0xCC, 0xCC), ""));
            colorPicker.AvailableColors.Add(new Xceed.Wpf.Toolkit.ColorItem(Color.FromRgb(0x19, 0x19, 0x19), ""));
            colorPicker.AvailableColors.Add(new Xceed.Wpf.Toolkit.ColorItem(Color.FromRgb(0xCC, 0x07, 0x1E), ""));
            colorPicker.AvailableColors.Add(new Xceed.Wpf.Toolkit.ColorItem(Color.FromRgb(0x42, 0x8F, 0xC7), ""));
            colorPicker.AvailableColors.Add(new Xceed.Wpf.Toolkit.ColorItem(Color.FromRgb(0xCC, 0x6C, 0x23), ""));
            colorPicker.AvailableColors.Add(new Xceed.Wpf.Toolkit.ColorItem(Color.FromRgb(0xFA, 0xB4, 0x52), ""));
            colorPicker.AvailableColors.Add(new Xceed.Wpf.Toolkit.ColorItem(Color.FromRgb(0xAD, 0xDB, 0xDB), ""));
            colorPicker.AvailableColors.Add(new Xceed.Wpf.Toolkit.ColorItem(Color.FromRgb(0x29, 0x90, 0x9C), ""));
            colorPicker.AvailableColors.Add(new Xceed.Wpf.Toolkit.ColorItem(Color.FromRgb(0xDB, 0xBD, 0xAD), ""));
            colorPicker.AvailableColors.Add(new Xceed.Wpf.Toolkit.ColorItem(Color.FromRgb(0x8F, 0x76, 0x71), ""));
            colorPicker.AvailableColors.Add(new Xceed.Wpf.Toolkit.ColorItem(Color.FromRgb(0xFF, 0x8D, 0xEB), ""));
            colorPicker.AvailableColors.Add(new Xceed.Wpf.Toolkit.ColorItem(Color.FromRgb(0x95, 0x2F, 0xA8), ""));
            colorPicker.AvailableColors.Add(new Xceed.Wpf.Toolkit.ColorItem(Color.FromRgb(0xFF, 0x26, 0x8F), ""));

            // Hiding the standard colors leaves the fixed palette as the only preset choice, and
            // the alpha setting below removes alpha editing from the picker.
            colorPicker.ShowStandardColors = false;
            // A new brush is created for each picker.
            var brush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xC8, 0xC8, 0xC8));
            colorPicker.Background = brush;
            colorPicker.DisplayColorAndName = false;
            colorPicker.UsingAlphaChannel = false;
        }
    }
}
