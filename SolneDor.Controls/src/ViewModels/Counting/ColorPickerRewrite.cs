/*
 * Extends the toolkit's ColorPicker so that, once its template is applied, the "_colorMode" toggle
 * button shows its own captions, which switch between two texts as the button is checked and
 * unchecked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Xceed.Wpf.Toolkit;

namespace SolneDor.Controls.ViewModels.Counting
{
    /// <summary>
    /// Small color picker rewrite
    /// </summary>
    public class ColorPickerRewrite : ColorPicker
    {
        private ToggleButton _advanced;

        /// <summary>
        /// Translating the buttons
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The "as" cast yields null if the template lacks a ToggleButton of that name; the
            // null check then leaves the captions untouched.
            this._advanced = GetTemplateChild("_colorMode") as ToggleButton;
            if (this._advanced != null)
            {
                _advanced.Content = "default/advanced";
                _advanced.Unchecked += (sender, e) => { this._advanced.Content = "default/advanced"; };
                _advanced.Checked += (sender, e) => { this._advanced.Content = "standard"; };
            }
        }
    }
}
