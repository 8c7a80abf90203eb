/*
 * Code-behind for a WPF window that holds five Xceed ColorPickers named Color1 to Color5. The
 * constructor builds the XAML tree and then gives every picker the same palette and display
 * settings. Mouse handlers let the user move the window by dragging with the left button. Both
 * button handlers only close the window, and the chosen colors are not read anywhere in this
 * class.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;

namespace SolneDor.Controls
{
    public partial class ColorConfigDialog : Window
    {
        /// <summary>
        /// In the xml only the nessecary values are set. The rest is identically for all instances set 
        /// here.
        /// </summary>
        public ColorConfigDialog()
        {
            // InitializeComponent must run first, because it creates the Color1..Color5 pickers
            // declared in XAML; before it runs, those fields are null.
            InitializeComponent();
            // Each of the five pickers gets the identical setup, so a palette change in
            // SetStyleForColorPicker reaches all of them at once.
            SetStyleForColorPicker(Color1);
            SetStyleForColorPicker(Color2);
            SetStyleForColorPicker(Color3);
            SetStyleForColorPicker(Color4);
            SetStyleForColorPicker(Color5);
        }

        private void SetStyleForColorPicker(ColorPicker colorPicker)
        {
            // Clearing first makes the palette exactly the twelve unnamed entries below, in this
            // order, instead of appending them to the picker's built-in list.
            colorPicker.AvailableColors.Clear();
            colorPicker.AvailableColors.Add(new ColorItem(Color.FromRgb(128, 190, 55), ""));
            colorPicker.AvailableColors.Add(new ColorItem(Color.FromRgb(204, 7, 30), ""));
            colorPicker.AvailableColors.Add(new ColorItem(Color.FromRgb(66, 143, 199), ""));
            colorPicker.AvailableColors.Add(new ColorItem(Color.FromRgb(204, 108, 35), ""));
            colorPicker.AvailableColors.Add(new ColorItem(Color.FromRgb(250, 180, 82), ""));
            colorPicker.AvailableColors.Add(new ColorItem(Color.FromRgb(173, 219, 219), ""));
            colorPicker.AvailableColors.Add(new ColorItem(Color.FromRgb(41, 144, 156), ""));
            colorPicker.AvailableColors.Add(new ColorItem(Color.FromRgb(219, 189, 173), ""));
            colorPicker.AvailableColors.Add(new ColorItem(Color.FromRgb(143, 118, 113), ""));
            colorPicker.AvailableColors.Add(new ColorItem(Color.FromRgb(255, 141, 235), ""));
            colorPicker.AvailableColors.Add(new ColorItem(Color.FromRgb(149, 47, 168), ""));
            colorPicker.AvailableColors.Add(new ColorItem(Color.FromRgb(255, 38, 143), ""));
            // With the standard colors hidden, the twelve entries above are the only preset
            // swatches the popup offers.
            colorPicker.ShowStandardColors = false;
            //Background is necessary as colorPicker seems to use it as a default value for the popup
            Brush background = new SolidColorBrush(Color.FromRgb(200, 200, 200));
            colorPicker.Background = background;
            //Otherwise using alpha channel seems to be broken so leave it white/rgb format
            colorPicker.DisplayColorAndName = false;
            colorPicker.UsingAlphaChannel = false;
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left button is down (WPF throws otherwise), which is
            // why it is guarded here. It returns once the button is released, and the size-all
            // cursor marks the drag while it lasts.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                Cursor = Cursors.SizeAll;
                DragMove();
            }
        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            // The arrow is restored only when the button is up, so the size-all cursor set in Drag
            // stays for as long as a drag is in progress.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Cursor = Cursors.Arrow;
            }
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting the window's DialogResult, so nothing is saved by this
            // handler.
            Close();
        }

        private void Abort_Click(object sender, RoutedEventArgs e)
        {
            // Behaves exactly like ButtonClose_Click: it only closes the window.
            Close();
        }
    }
}
