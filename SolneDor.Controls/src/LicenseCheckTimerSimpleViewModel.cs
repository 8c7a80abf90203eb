/*
 * Holds a two-option dialog's title, message, captions and result as dependency properties for
 * binding. Either command records which option was chosen in SelectedOption and then sets
 * DialogResult to true. Subclasses can override OnOption1 and OnOption2 to change that.
 */
using System.Windows;
using SolneDor.Base;

namespace SolneDor.Controls
{
    public class LicenseCheckTimerSimpleViewModel : DependencyObject
    {
        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(LicenseCheckTimerSimpleViewModel), new UIPropertyMetadata(string.Empty));

        public string Message { get { return (string)GetValue(MessageProperty); } set { SetValue(MessageProperty, value); } }
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(LicenseCheckTimerSimpleViewModel), new UIPropertyMetadata(string.Empty));

        public string Option1Caption { get { return (string)GetValue(Option1CaptionProperty); } set { SetValue(Option1CaptionProperty, value); } }
        public static readonly DependencyProperty Option1CaptionProperty =
            DependencyProperty.Register("Option1Caption", typeof(string), typeof(LicenseCheckTimerSimpleViewModel), new UIPropertyMetadata(string.Empty));

        public string Option2Caption { get { return (string)GetValue(Option2CaptionProperty); } set { SetValue(Option2CaptionProperty, value); } }
        public static readonly DependencyProperty Option2CaptionProperty =
            DependencyProperty.Register("Option2Caption", typeof(string), typeof(LicenseCheckTimerSimpleViewModel), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Defaults to false. Nothing in this class reads it, and the Option2 command has no
        /// can-execute check tied to it.
        /// </summary>
        public bool Option2Available { get { return (bool)GetValue(Option2AvailableProperty); } set { SetValue(Option2AvailableProperty, value); } }
        public static readonly DependencyProperty Option2AvailableProperty =
            DependencyProperty.Register("Option2Available", typeof(bool), typeof(LicenseCheckTimerSimpleViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// No default metadata is given, so the value starts as null; this class only ever sets it
        /// to true.
        /// </summary>
        public bool? DialogResult { get { return (bool?)GetValue(DialogResultProperty); } set { SetValue(DialogResultProperty, value); } }
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register("DialogResult", typeof(bool?), typeof(LicenseCheckTimerSimpleViewModel));


        /// <summary>
        /// Stays 0 until an option runs; the protected setter lets subclasses record their own
        /// choice.
        /// </summary>
        public int SelectedOption { get; protected set; }

        public RelayCommand Option1 { get; private set; }

        /// <summary>
        /// SelectedOption is set before DialogResult, so anything reacting to DialogResult already
        /// sees the chosen option.
        /// </summary>
        protected virtual void OnOption1()
        {
            SelectedOption = 1;
            DialogResult = true;
        }

        public RelayCommand Option2 { get; private set; }

        protected virtual void OnOption2()
        {
            SelectedOption = 2;
            DialogResult = true;
        }

        /// <summary>
        /// Neither command has a can-execute predicate, so both can always run.
        /// </summary>
        public LicenseCheckTimerSimpleViewModel()
        {
            Option1 = new RelayCommand((param) => OnOption1());
            Option2 = new RelayCommand((param) => OnOption2());
        }
    }
}
