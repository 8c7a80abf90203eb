/*
 * Dependency-object view model for a name-entry dialog. It holds the window position, both titles,
 * a message and the entered name, and derives whether the OK button is enabled. Any change to Name
 * or Message goes through the static OnPropertyChanged callback, which sets ButtonOKEnabled from
 * CalculateButtonOKEnabled. Both of those methods are virtual, so a subclass can change the rule.
 */
using System.Windows;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// ViewModel for the Get Name Screen.
    /// </summary>
    public class AlarmManagerExtensionGetNameViewModel : DependencyObject
    {
        #region DependencyProperties Declarations
        /// <summary>
        /// Top and Left default to 0, and the two titles default to localized name texts.
        /// </summary>
        public static readonly DependencyProperty TopProperty = DependencyProperty.Register("Top", typeof(int), typeof(AlarmManagerExtensionGetNameViewModel), new UIPropertyMetadata(0));
        public static readonly DependencyProperty LeftProperty = DependencyProperty.Register("Left", typeof(int), typeof(AlarmManagerExtensionGetNameViewModel), new UIPropertyMetadata(0));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(AlarmManagerExtensionGetNameViewModel), new UIPropertyMetadata(Resource1.Name));
        public static readonly DependencyProperty TitleWithColonProperty = DependencyProperty.Register("TitleWithColon", typeof(string), typeof(AlarmManagerExtensionGetNameViewModel), new UIPropertyMetadata(Resource1.NameWithColon));
        /// <summary>
        /// Only Message and Name register the change callback. Name defaults to an empty string and
        /// ButtonOKEnabled to false, so OK stays disabled until Name is set to something that is
        /// not blank.
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(AlarmManagerExtensionGetNameViewModel), new UIPropertyMetadata(string.Empty, new PropertyChangedCallback(OnPropertyChanged)));
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(AlarmManagerExtensionGetNameViewModel), new UIPropertyMetadata(string.Empty, new PropertyChangedCallback(OnPropertyChanged)));
        public static readonly DependencyProperty ButtonOKEnabledProperty = DependencyProperty.Register("ButtonOKEnabled", typeof(bool), typeof(AlarmManagerExtensionGetNameViewModel), new UIPropertyMetadata(false));

        #region Properties
        /// <summary>
        /// Positon of the Window.
        /// </summary>
        public int Top
        {
            get { return (int)this.GetValue(TopProperty); }
            set { this.SetValue(TopProperty, value); }
        }

        /// <summary>
        /// Positon of the Window.
        /// </summary>
        public int Left
        {
            get { return (int)this.GetValue(LeftProperty); }
            set { this.SetValue(LeftProperty, value); }
        }

        /// <summary>
        /// Title of the Window.
        /// </summary>
        public string Title
        {
            get { return (string)this.GetValue(TitleProperty); }
            set { this.SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Title of the textblock.
        /// </summary>
        public string TitleWithColon
        {
            get { return (string)this.GetValue(TitleWithColonProperty); }
            set { this.SetValue(TitleWithColonProperty, value); }
        }

        /// <summary>
        /// Entered name.
        /// </summary>
        public string Name
        {
            get { return (string)this.GetValue(NameProperty); }
            // WPF does not raise the change callback when the new value equals the current one, so
            // setting the same name again does not recompute the button.
            set { this.SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Additional Message.
        /// </summary>
        public string Message
        {
            get { return (string)this.GetValue(MessageProperty); }
            set { this.SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// If OK Button is enabled.
        /// </summary>
        public bool ButtonOKEnabled
        {
            get { return (bool)this.GetValue(ButtonOKEnabledProperty); }
            set { this.SetValue(ButtonOKEnabledProperty, value); }
        }
        #endregion
        #endregion

        #region Methods

        /// <summary>
        /// If a Property was changed.
        /// </summary>
        protected static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The pattern match skips any DependencyObject that is not this view model, so the
            // callback does nothing for other types.
            if (d is AlarmManagerExtensionGetNameViewModel viewModel)
                viewModel.UpdateButtonOKEnabled();
        }

        /// <summary>
        /// Update the OK Button.
        /// </summary>
        protected virtual void UpdateButtonOKEnabled()
        {
            this.ButtonOKEnabled = this.CalculateButtonOKEnabled();
        }

        /// <summary>
        /// Check if name is empty.
        /// </summary>
        /// <returns></returns>
        protected virtual bool CalculateButtonOKEnabled()
        {
            // Null, "" and "   " give false; " A " gives true, because surrounding spaces are
            // allowed as long as some other character is present.
            return !string.IsNullOrWhiteSpace(this.Name);
        }
        #endregion
    }
}
