namespace SolneDor.Controls
{
    using System.Collections.ObjectModel;
    using System.Windows;

    using SolneDor.Base;
    using SolneDor.Base.Configuration;

    /// <summary>
    /// The joystick page of the client settings: the configured joysticks, and for the chosen one a row per button
    /// (its virtual buttons after the real ones) with the action assigned to it. OnOk stores the joysticks.
    /// </summary>
    public class JoystickControlViewModel : DependencyObject
    {
        public JoystickControlViewModel()
        {
            this.Joysticks = new ObservableCollection<JoystickConfiguration>(ConfigurationManager.Conf.JoystickConfigurations);
            this.Buttons = new ObservableCollection<ButtonConfig>();
            if (this.Joysticks.Count > 0)
            {
                this.SelectedJoystick = this.Joysticks[0];
            }
        }

        public ObservableCollection<JoystickConfiguration> Joysticks { get; set; }

        public ObservableCollection<ButtonConfig> Buttons { get; private set; }

        public static readonly DependencyProperty SelectedJoystickProperty =
            DependencyProperty.Register("SelectedJoystick", typeof(JoystickConfiguration), typeof(JoystickControlViewModel),
            new PropertyMetadata(null, (source, e) => ((JoystickControlViewModel)source).FillButtons()));

        public JoystickConfiguration SelectedJoystick
        {
            get { return (JoystickConfiguration)GetValue(SelectedJoystickProperty); }
            set { SetValue(SelectedJoystickProperty, value); }
        }

        public static readonly DependencyProperty SelectedButtonProperty =
            DependencyProperty.Register("SelectedButton", typeof(ButtonConfig), typeof(JoystickControlViewModel));

        public ButtonConfig SelectedButton
        {
            get { return (ButtonConfig)GetValue(SelectedButtonProperty); }
            set { SetValue(SelectedButtonProperty, value); }
        }

        private void FillButtons()
        {
            this.Buttons.Clear();
            if (this.SelectedJoystick == null)
            {
                return;
            }
            foreach (JoystickButtonConfiguration button in this.SelectedJoystick.ButtonConfigurations)
            {
                this.Buttons.Add(NewButtonConfig(button, false));
            }
            if (this.SelectedJoystick.VirtualButtonsAvailable)
            {
                foreach (JoystickButtonConfiguration button in this.SelectedJoystick.VirtualButtonConfigurations)
                {
                    this.Buttons.Add(NewButtonConfig(button, true));
                }
            }
        }

        private static ButtonConfig NewButtonConfig(JoystickButtonConfiguration button, bool virtualButton)
        {
            ButtonConfig row = new ButtonConfig(button, virtualButton);
            row.UpdateJoystickButtonConfiguration(button);
            return row;
        }

        public bool OnOk()
        {
            // store joysticks
            ConfigurationManager.Conf.JoystickConfigurations.Clear();

            foreach (JoystickConfiguration joystick in this.Joysticks)
            {
                ConfigurationManager.Conf.JoystickConfigurations.Add(joystick);
            }

            return false;
        }
    }
}
