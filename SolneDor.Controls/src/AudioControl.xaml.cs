/*
 * Keeps the microphone toggle in step with the push-to-talk button, so the microphone is checked
 * while the button is held and unchecked when it is released.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;
using Lanratra.Export;
using System.Reflection.Emit;
using System.Windows.Controls.Primitives;
using System.ComponentModel;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaktionslogik für AudioControl.xaml
    /// </summary>
    public partial class AudioControl : UserControl
    {
        public AudioControl()
        {
            InitializeComponent();
            // IsPressed raises no event of its own, so a property-descriptor callback reports each
            // change of it.
            DependencyPropertyDescriptor.FromProperty(Button.IsPressedProperty, typeof(Button)).AddValueChanged(PushToTalkButton, ButtonPropertyChanged);
            // Stops the button from taking keyboard focus.
            PushToTalkButton.Focusable = false;
        }
        private void ButtonPropertyChanged(object sender, EventArgs e)
        {
            EnableMicrophone.IsChecked = this.PushToTalkButton.IsPressed;
        }

    }
}
