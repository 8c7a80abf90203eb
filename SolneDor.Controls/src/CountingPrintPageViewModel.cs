/*
 * Holds the values a counting print page binds to: an image, channel, rule and date texts, a
 * margin, and a flag that decides whether labels are shown. Every value is a WPF dependency
 * property, so bindings see changes without extra notification code, and each CLR property only
 * wraps GetValue and SetValue on its registered field. Setting PrintInfo runs a static change
 * callback, which calls into the instance to set ShowLabel to Visible for true and Collapsed for
 * false. As a DependencyObject, an instance is tied to the thread that created it, so its
 * properties should be read and set from that thread.
 */
namespace SolneDor.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using SolneDor.TextResources;

    /// <summary>View Model (MVVM) for Counting Printing</summary>
    public class CountingPrintPageViewModel : DependencyObject
    {
        /// <summary>
        /// The image has no default, so PrintImage reads null until a caller assigns one.
        /// </summary>
        public static readonly DependencyProperty PrintImageProperty = DependencyProperty.Register("PrintImage", typeof(BitmapSource), typeof(CountingPrintPageViewModel), new UIPropertyMetadata(null));
        /// <summary>
        /// Changing PrintInfo updates ShowLabel through the change callback, so the two stay in
        /// step whenever PrintInfo changes.
        /// </summary>
        public static readonly DependencyProperty PrintInfoProperty = DependencyProperty.Register("PrintInfo", typeof(bool), typeof(CountingPrintPageViewModel), new UIPropertyMetadata(false, OnPropertyChangedPrintInfo));
        /// <summary>
        /// Channel, rule and date texts default to localized resource strings read once when the
        /// type is registered.
        /// </summary>
        public static readonly DependencyProperty ChannelNameProperty = DependencyProperty.Register("ChannelName", typeof(string), typeof(CountingPrintPageViewModel), new UIPropertyMetadata(Resource1.CountingPrintPageViewModel_Channel));
        public static readonly DependencyProperty RuleNameProperty = DependencyProperty.Register("RuleName", typeof(string), typeof(CountingPrintPageViewModel), new UIPropertyMetadata(Resource1.CountingPrintPageViewModel_Rule));
        public static readonly DependencyProperty StartDateProperty = DependencyProperty.Register("StartDate", typeof(string), typeof(CountingPrintPageViewModel), new UIPropertyMetadata(Resource1.CountingPrintPageViewModel_StartTime));
        public static readonly DependencyProperty EndDateProperty = DependencyProperty.Register("EndDate", typeof(string), typeof(CountingPrintPageViewModel), new UIPropertyMetadata(Resource1.CountingPrintPageViewModel_EndTime));
        /// <summary>
        /// Labels start collapsed, matching the false default of PrintInfo; no callback runs for
        /// the default value.
        /// </summary>
        public static readonly DependencyProperty ShowLabelProperty = DependencyProperty.Register("ShowLabel", typeof(Visibility), typeof(CountingPrintPageViewModel), new UIPropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// The default is a zero Thickness, since the metadata default of this value type
        /// property must match the property type.
        /// </summary>
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(CountingPrintPageViewModel), new UIPropertyMetadata(new Thickness()));

        // Properties
        #region ViewModel Properties
        public BitmapSource PrintImage
        {
            get
            {
                return (BitmapSource)GetValue(PrintImageProperty);
            }
            set
            {
                this.SetValue(PrintImageProperty, value);
            }
        }

        /// <summary>
        /// The change callback fires only when the stored value actually changes, so assigning
        /// false to a fresh instance leaves ShowLabel untouched; it is already Collapsed by
        /// default.
        /// </summary>
        public bool PrintInfo
        {
            get
            {
                return (bool)GetValue(PrintInfoProperty);
            }
            set
            {
                this.SetValue(PrintInfoProperty, value);
            }
        }

        public string ChannelName
        {
            get
            {
                return (string)GetValue(ChannelNameProperty);
            }
            set
            {
                this.SetValue(ChannelNameProperty, value);
            }
        }

        public string RuleName
        {
            get
            {
                return (string)GetValue(RuleNameProperty);
            }

            set
            {
                this.SetValue(RuleNameProperty, value);
            }
        }

        public string StartDate
        {
            get
            {
                return (string)this.GetValue(StartDateProperty);
            }

            set
            {
                this.SetValue(StartDateProperty, value);
            }
        }

        public string EndDate
        {
            get
            {
                return (string)this.GetValue(EndDateProperty);
            }

            set
            {
                this.SetValue(EndDateProperty, value);
            }
        }

        /// <summary>
        /// ShowLabel can also be set on its own, and such a value stays until the next change of
        /// PrintInfo overwrites it.
        /// </summary>
        public Visibility ShowLabel
        {
            get
            {
                return (Visibility)this.GetValue(ShowLabelProperty);
            }

            set
            {
                this.SetValue(ShowLabelProperty, value);
            }
        }

        /// <summary>
        /// Thickness is a struct, so the getter hands out a copy; change the margin by assigning a
        /// whole new Thickness, since editing fields of the returned copy does not reach the stored
        /// value.
        /// </summary>
        public Thickness Margin
        {
            get
            {
                return (Thickness)this.GetValue(MarginProperty);
            }

            set
            {
                this.SetValue(MarginProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Dependency property change callbacks are static, so this one receives the changed object
        /// and routes the work to the instance method.
        /// </summary>
        private static void OnPropertyChangedPrintInfo(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // The as cast yields null for any other object type, so the callback does nothing for
            // such a source rather than throwing.
            CountingPrintPageViewModel viewModel = source as CountingPrintPageViewModel;
            if (viewModel != null)
            {
                viewModel.ChangeShowLabel();
            }
        }

        // Change Label Visibility
        // Set to CollApsed if labels should be invisible.
        private void ChangeShowLabel()
        {
            // Example: setting PrintInfo from false to true reaches this method through the
            // callback and sets ShowLabel to Visible; setting it back to false sets Collapsed
            // again.
            if (this.PrintInfo)
            {
                this.ShowLabel = Visibility.Visible;
            }
            else
            {
                this.ShowLabel = Visibility.Collapsed;
            }
        }
    }
}
