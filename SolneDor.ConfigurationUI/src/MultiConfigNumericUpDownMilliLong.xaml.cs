/*
 * Code-behind for a decimal up-down editing a long setting. Releasing any key other than a decimal
 * separator commits the typed text through a synthetic Enter key-down on the focused element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interactionlogic for MultiConfigNumericUpDownMilliLong.xaml
    /// </summary>
    public partial class MultiConfigNumericUpDownMilliLong
    {
        public MultiConfigNumericUpDownMilliLong()
        {
            InitializeComponent();
        }

        private void DecimalUpDownWithMilliToBaseConverter_KeyUp(object sender, KeyEventArgs e)
        {

            // Skipping separators keeps a partly typed fraction such as "0." from being committed.
            if (e.Key == Key.Decimal || e.Key == Key.OemPeriod || e.Key == Key.OemComma)
            {
                return;
            }

            Keyboard.FocusedElement.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, e.InputSource, 0, Key.Return)
            {
                RoutedEvent = Keyboard.KeyDownEvent
            });
        }
    }
}
