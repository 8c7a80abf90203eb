/*
 * Holds the PTZ priority settings of one item: an enable flag, a priority and a timeout, each as a
 * dependency property. Every change calls RaiseValueChanged, which passes this instance to the
 * ValueChanged delegate. When the feature is enabled, missing values are first filled with
 * defaults. DataValid rejects non-positive values, but only while the feature is enabled.
 */
using SolneDor.Controls;
using SolneDor.TextResources;
using System;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    public class PTZPriorityViewModel : DependencyObject
    {
        #region dependency properties

        /// <summary>
        /// Only this property uses OnPTZPriorityEnabledChanged, so defaults are filled in only when
        /// the flag changes, and not when the other two properties are edited.
        /// </summary>
        public static readonly DependencyProperty PTZPriorityEnabledProperty = DependencyProperty.Register("PTZPriorityEnabled", typeof(bool), typeof(PTZPriorityViewModel), new UIPropertyMetadata(false, OnPTZPriorityEnabledChanged));
        public bool PTZPriorityEnabled
        {
            get { return (bool)GetValue(PTZPriorityEnabledProperty); }
            set { SetValue(PTZPriorityEnabledProperty, value); }
        }

        public static readonly DependencyProperty PTZPriorityProperty = DependencyProperty.Register("PTZPriority", typeof(long), typeof(PTZPriorityViewModel), new UIPropertyMetadata(0L, OnPropertyChanged));
        public long PTZPriority
        {
            get { return (long)GetValue(PTZPriorityProperty); }
            set { SetValue(PTZPriorityProperty, value); }
        }

        public static readonly DependencyProperty PTZPriorityTimeoutProperty = DependencyProperty.Register("PTZPriorityTimeout", typeof(long), typeof(PTZPriorityViewModel), new UIPropertyMetadata(0L, OnPropertyChanged));
        public long PTZPriorityTimeout
        {
            get { return (long)GetValue(PTZPriorityTimeoutProperty); }
            set { SetValue(PTZPriorityTimeoutProperty, value); }
        }
        #endregion

        #region properties

        /// <summary>
        /// A single delegate rather than an event, so assigning it replaces any earlier subscriber;
        /// while it is null, changes notify nobody.
        /// </summary>
        public Action<PTZPriorityViewModel> ValueChanged { get; set; }

        #endregion

        /// <summary>
        /// Defaults are applied before notifying. Each default assigned also raises ValueChanged
        /// through OnPropertyChanged, so enabling with priority 0 and timeout 0 notifies three
        /// times: once for the priority, once for the timeout, then once for the flag.
        /// </summary>
        private static void OnPTZPriorityEnabledChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PTZPriorityViewModel viewModel = source as PTZPriorityViewModel;
            if (viewModel != null)
            {
                viewModel.UpdatePTZPrioritySettings();
                viewModel.RaiseValueChanged();
            }
        }

        private static void OnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PTZPriorityViewModel viewModel = source as PTZPriorityViewModel;
            if (viewModel != null)
            {
                viewModel.RaiseValueChanged();
            }
        }

        /// <summary>
        /// Disabling changes nothing, so the values entered earlier stay when the feature is turned
        /// off.
        /// </summary>
        private void UpdatePTZPrioritySettings()
        {
            if (PTZPriorityEnabled)
            {
                // A zero or negative value is replaced with the default, while any positive value
                // is kept.
                if (PTZPriority <= 0L)
                {
                    PTZPriority = 64L;
                }

                if (PTZPriorityTimeout <= 0L)
                {
                    PTZPriorityTimeout = 10L;
                }
            }
        }

        private void RaiseValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged.Invoke(this);
            }
        }

        /// <summary>
        /// Only applies while enabled; the priority is checked first, so the timeout error appears
        /// only when the priority is positive. Values can turn non-positive through later edits
        /// after enabling, and this check catches them.
        /// </summary>
        public DataValidResult DataValid()
        {            
            if (this.PTZPriorityEnabled)
            {
                if (this.PTZPriority <= 0)
                {
                    return new DataValidResult(false, String.Format(Resource1.Common_InvalidEntry, Resource1.Configuration_Sequence_PTZPriority));
                }
                else if (this.PTZPriorityTimeout <= 0)
                {
                    return new DataValidResult(false, String.Format(Resource1.Common_InvalidEntry, Resource1.Configuration_Sequence_PTZPriorityTimeout));
                }
            }
            return new DataValidResult(true);
        }
    }
}
