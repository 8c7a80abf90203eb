/*
 * Keeps a decimal up-down in step with the view model's list of allowed integers, scaled by 1000.
 * When the box changes to a value that is not allowed, slider1 jumps to the nearest allowed value
 * past the old one in the direction of the change. Key releases other than decimal separators
 * commit the typed text by faking an Enter key-down on the focused element.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.BusinessLogic;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interactionlogic for MultiConfigNumericUpDownMilliIntWithSlider.xaml
    /// </summary>
    public partial class MultiConfigNumericUpDownMilliIntWithSlider
    {
        public MultiConfigNumericUpDownMilliIntWithSlider()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Compares the old and new box values as thousandths against SupportedValues, then
        /// corrects the value through slider1 rather than the box.
        /// </summary>
        private void DecimalUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Snapping is skipped when either value is null.
            if (e.OldValue != null && e.NewValue != null)
            {
                var viewmodel = DataContext as MultiConfigViewModel<int>;

                if (viewmodel != null)
                {
                    // A null or empty SupportedValues list accepts any typed value.
                    if (viewmodel.SupportedValues != null && viewmodel.SupportedValues.Count > 0)
                    {
                        // Scales by 1000 and rounds, so 0.25 becomes 250.
                        var intOldValue = (int)Math.Round(double.Parse(e.OldValue.ToString()) * 1000);
                        var intNewValue = (int)Math.Round(double.Parse(e.NewValue.ToString()) * 1000);

                        // A new value already in the list is kept as typed.
                        if (viewmodel.SupportedValues.Contains(intNewValue))
                        {
                            return;
                        }

                        // If the old and new values round to the same integer, neither branch
                        // runs.
                        if (intOldValue < intNewValue)
                        {
                            // looking for the smallest supported value that is bigger than intOldValue

                            var smallestOfBigger = viewmodel.SupportedValues.Last();

                            // Starting from the last entry, this keeps the smallest value above
                            // the old one. With allowed {100, 250, 500}, old 0.1 (100) and new 0.2
                            // (200), the result is 250. With nothing above, the last entry stays.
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

                            // Starting from the first entry, this keeps the largest value below
                            // the old one. With allowed {100, 250, 500}, old 0.5 (500) and new 0.3
                            // (300), the result is 250.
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

        private void DecimalUpDownWithIntMilliToBaseConverter_KeyUp(object sender, KeyEventArgs e)
        {
            // Decimal separators are let through uncommitted, so a fraction can still be typed
            // after them.
            if (e.Key == Key.Decimal || e.Key == Key.OemPeriod || e.Key == Key.OemComma)
            {
                return;
            }

            // Raising Enter as a KeyDown on the focused element commits the text typed so far.
            Keyboard.FocusedElement.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, e.InputSource, 0, Key.Return)
            {
                RoutedEvent = Keyboard.KeyDownEvent
            });
        }
    }
}
