using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// This class represents the main viewmodel for the ClientConfigAnalyticsView
    /// </summary>
    public class ClientConfigAnalyticsViewModel : DependencyObject
    {
        #region Dependency properties
        /// <summary>
        /// Property for the DependencyProperty "ShowObjects"
        /// </summary>
        public static readonly DependencyProperty ShowObjectsProperty
            = DependencyProperty.Register("ShowObjects", typeof(bool), typeof(ClientConfigAnalyticsViewModel),
                                          new UIPropertyMetadata(false));

        /// <summary>
        /// Property for displaying the objects
        /// </summary>
        public bool ShowObjects
        {
            // Each display option is a dependency property defaulting to false, so every overlay
            // starts hidden until it is set.
            get
            {
                return (bool)GetValue(ShowObjectsProperty);
            }
            set
            {
                SetValue(ShowObjectsProperty, value);
            }
        }

        /// <summary>
        /// Property for the DependencyProperty "ShowClassification"
        /// </summary>
        public static readonly DependencyProperty ShowClassificationProperty
            = DependencyProperty.Register("ShowClassification", typeof(bool), typeof(ClientConfigAnalyticsViewModel),
                                          new UIPropertyMetadata(false));

        /// <summary>
        /// Property for displaying the classification
        /// </summary>
        public bool ShowClassification
        {
            // Defaults to false, like the other display options.
            get
            {
                return (bool)GetValue(ShowClassificationProperty);
            }
            set
            {
                SetValue(ShowClassificationProperty, value);
            }
        }

        /// <summary>
        /// Property for the DependencyProperty "ShowCounts"
        /// </summary>
        public static readonly DependencyProperty ShowCountsProperty
            = DependencyProperty.Register("ShowCounts", typeof(bool), typeof(ClientConfigAnalyticsViewModel),
                                          new UIPropertyMetadata(false));

        /// <summary>
        /// Property for displaying the counts
        /// </summary>
        public bool ShowCounts
        {
            // Defaults to false, like the other display options.
            get
            {
                return (bool)GetValue(ShowCountsProperty);
            }
            set
            {
                SetValue(ShowCountsProperty, value);
            }
        }

        /// <summary>
        /// Property for the DependencyProperty "ShowObjectPath"
        /// </summary>
        public static readonly DependencyProperty ShowObjectPathProperty
            = DependencyProperty.Register("ShowObjectPath", typeof(bool), typeof(ClientConfigAnalyticsViewModel),
                                          new UIPropertyMetadata(false));

        /// <summary>
        /// Property for displaying the object path
        /// </summary>
        public bool ShowObjectPath
        {
            // Defaults to false, like the other display options.
            get
            {
                return (bool)GetValue(ShowObjectPathProperty);
            }
            set
            {
                SetValue(ShowObjectPathProperty, value);
            }
        }

        /// <summary>
        /// Property for the DependencyProperty "ShowRules"
        /// </summary>
        public static readonly DependencyProperty ShowRulesProperty
            = DependencyProperty.Register("ShowRules", typeof(bool), typeof(ClientConfigAnalyticsViewModel),
                                          new UIPropertyMetadata(false));

        /// <summary>
        /// Property for displaying the rules
        /// </summary>
        public bool ShowRules
        {
            // Defaults to false, like the other display options.
            get
            {
                return (bool)GetValue(ShowRulesProperty);
            }
            set
            {
                SetValue(ShowRulesProperty, value);
            }
        }
        #endregion
    }
}
