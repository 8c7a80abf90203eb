/*
 * Code-behind for an integer up-down paired with a slider. Every key release commits the typed
 * text through a synthetic Enter key-down.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interactionlogic for MultiConfigNumericUpDownWithSlider.xaml
    /// </summary>
    public partial class MultiConfigNumericUpDownWithSlider
    {
        public MultiConfigNumericUpDownWithSlider()
        {
            InitializeComponent();
        }

        private void IntegerUpDown_KeyUp(object sender, KeyEventArgs e)
        {
            // Unlike the decimal editors, no key is skipped here.
            Keyboard.FocusedElement.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, e.InputSource, 0, Key.Return)
            {
                RoutedEvent = Keyboard.KeyDownEvent
            });
        }
    }
}
