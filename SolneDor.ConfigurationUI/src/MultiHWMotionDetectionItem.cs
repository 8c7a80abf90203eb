/*
 * Holds one hardware motion detection input as WPF dependency properties so it can be bound in the
 * configuration UI. All five registered properties share one static change callback. That callback
 * casts the sender back to this class and invokes the PropertyChangedEvent delegate with the item.
 * The delegate is a public field set from outside, and the constructor only prepares an empty
 * OnvifTypes list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using SolneDor.BusinessLogic.HeavyweightEntities;


namespace SolneDor.ConfigurationUI
{
    public class MultiHWMotionDetectionItem : DependencyObject
    {
        #region OnPropertyChanged

        /// <summary>
        /// Candidate values for SelectedOnvifType, starting empty. Replacing the whole collection
        /// through this plain CLR setter raises no change notification; only changes inside the
        /// collection do.
        /// </summary>
        public ObservableCollection<string> OnvifTypes { get; set; }

        public List<HWMotionDetectionInput> HWMotionDetectionInputEntities;

        /// <summary>
        /// WPF calls this shared callback only when a property's effective value changes, so
        /// setting a property to its current value reports nothing. The cast holds because every
        /// property here is registered with this class as owner.
        /// </summary>
        public static void OnItemPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((MultiHWMotionDetectionItem)source).OnItemPropertyChanged();
        }

        public void OnItemPropertyChanged()
        {
            // With no delegate assigned, the null-conditional call drops the change silently.
            PropertyChangedEvent?.Invoke(this);
        }

        /// <summary>
        /// This is a delegate field, not an event, so assigning a handler with = replaces any
        /// earlier one.
        /// </summary>
        public System.Action<MultiHWMotionDetectionItem> PropertyChangedEvent;

        #endregion

        #region DependencyProperty

        /// <summary>
        /// The metadata gives no default value, so InputNumber starts at 0, Enabled at false and
        /// Name at null. The registered name string must match the CLR wrapper for bindings to
        /// resolve.
        /// </summary>
        private static readonly DependencyProperty InputNumberProperty =
            DependencyProperty.Register("InputNumber", typeof(long), typeof(MultiHWMotionDetectionItem),
                new UIPropertyMetadata(OnItemPropertyChanged));

        private static readonly DependencyProperty EnabledProperty =
          DependencyProperty.Register("Enabled", typeof(bool), typeof(MultiHWMotionDetectionItem),
          new UIPropertyMetadata(OnItemPropertyChanged));

        private static readonly DependencyProperty NameProperty =
          DependencyProperty.Register("Name", typeof(string), typeof(MultiHWMotionDetectionItem),
          new UIPropertyMetadata(OnItemPropertyChanged));

        public long InputNumber
        {
            get { return (long)GetValue(InputNumberProperty); }
            set { SetValue(InputNumberProperty, value); }
        }

        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        #endregion

        #region vMS-3179

        /// <summary>
        /// DeadTime defaults to 0 and SelectedOnvifType to null. Nothing here ties
        /// SelectedOnvifType to the entries of OnvifTypes.
        /// </summary>
        private static readonly DependencyProperty DeadTimeProperty =
          DependencyProperty.Register("DeadTime", typeof(long), typeof(MultiHWMotionDetectionItem),
              new UIPropertyMetadata(OnItemPropertyChanged));

        public long DeadTime
        {
            get { return (long)GetValue(DeadTimeProperty); }
            set { SetValue(DeadTimeProperty, value); }
        }

        private static readonly DependencyProperty SelectedOnvifTypeProperty =
            DependencyProperty.Register("SelectedOnvifType", typeof(string), typeof(MultiHWMotionDetectionItem),
                new UIPropertyMetadata(OnItemPropertyChanged));

        public string SelectedOnvifType
        {
            get { return (string)GetValue(SelectedOnvifTypeProperty); }
            set { SetValue(SelectedOnvifTypeProperty, value); }
        }

        #endregion

        public MultiHWMotionDetectionItem()
        {
            OnvifTypes = new ObservableCollection<string>();
        }
    }
}
