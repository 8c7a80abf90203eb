/*
 * Keeps a decimal up-down in step with the view model's list of allowed integers. Each value
 * change is scaled by 1024 into the integer unit. A value that is not allowed moves slider1 to the
 * nearest allowed value in the direction of the change. Typed text is committed on each key
 * release except decimal separators.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.BusinessLogic;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interactionlogic for MultiConfigNumericUpDownBitWithSlider.xaml
    /// </summary>
    public partial class MultiConfigNumericUpDownBitWithSlider
    {
        public MultiConfigNumericUpDownBitWithSlider()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The box shows the stored integer divided by 1024. Any correction is written to slider1,
        /// not to the box.
        /// </summary>
        private void DecimalUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Snapping is skipped when either the old or the new value is null.
            if (e.OldValue != null && e.NewValue != null)
            {
                // Another DataContext type, or a view model with a null or empty SupportedValues,
                // leaves the typed value as it is.
                var viewmodel = DataContext as MultiConfigViewModel<int>;

                if (viewmodel != null)
                {
                    if (viewmodel.SupportedValues != null && viewmodel.SupportedValues.Count > 0)
                    {
                        // The cast truncates toward zero, so 1.9995 gives 2047.488, which becomes
                        // 2047, not 2048.
                        var intOldValue = (int)(double.Parse(e.OldValue.ToString()) * 1024);
                        var intNewValue = (int)(double.Parse(e.NewValue.ToString()) * 1024);

                        // An allowed new value is accepted unchanged.
                        if (viewmodel.SupportedValues.Contains(intNewValue))
                        {
                            return;
                        }

                        // Equal old and new integers fall through both branches and change
                        // nothing.
                        if (intOldValue < intNewValue)
                        {
                            // looking for the smallest supported value that is bigger than intOldValue

                            var smallestOfBigger = viewmodel.SupportedValues.Last();

                            // Starting from the last entry, this keeps the smallest value above
                            // the old one. With allowed {1024, 2048, 4096}, old 1.0 (1024) and new
                            // 1.5 (1536), the result is 2048. If nothing is above the old value,
                            // the last entry stays.
                            foreach (int supportedValue in viewmodel.SupportedValues)
                            {
                                if (supportedValue > intOldValue &&
                                    supportedValue < smallestOfBigger)
                                {
                                    smallestOfBigger = supportedValue;
                                }
                            }

                            slider1.Value = smallestOfBigger;
                        }
                        else if (intOldValue > intNewValue)
                        {
                            // looking for the biggest supported value that is smaller than intOldValue

                            int biggestOfSmaller = viewmodel.SupportedValues[0];

                            // Mirror of the upward case, starting from the first entry. With
                            // allowed {1024, 2048, 4096}, old 4.0 (4096) and new 3.5 (3584), it
                            // picks 2048.
                            foreach (int supportedValue in viewmodel.SupportedValues)
                            {
                                if (supportedValue < intOldValue &&
                                    supportedValue > biggestOfSmaller)
                                {
                                    biggestOfSmaller = supportedValue;
                                }
                            }

                            slider1.Value = biggestOfSmaller;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the typed text at each keystroke other than a decimal separator by raising an
        /// Enter key-down on the focused element.
        /// </summary>
        private void DecimalUpDownWithBitToKiloBitConverter_KeyUp(object sender, KeyEventArgs e)
        {
            // Skipping separators keeps a half-typed number such as "1." from being committed
            // before its fraction is entered.
            if (e.Key == Key.Decimal || e.Key == Key.OemComma || e.Key == Key.OemPeriod)
            {
                return;
            }
            // A synthetic Enter with timestamp 0 is raised as a KeyDown on whatever has focus,
            // which commits the text as a real Enter press would.
            Keyboard.FocusedElement.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, e.InputSource, 0, Key.Return)
            {
                RoutedEvent = Keyboard.KeyDownEvent
            });
        }
    }
}
