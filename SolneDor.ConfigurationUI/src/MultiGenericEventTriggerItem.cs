/*
 * Holds one generic event trigger's settings as WPF dependency properties, so the configuration UI
 * can bind to them. Every property is registered with the same static change callback. That
 * callback casts the source back to this type and raises PropertyChangedEvent with the changed
 * item, so one owner can react to edits of any field. Visible starts as true, and the other
 * properties start at their type defaults: null strings, false and zero.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using GalaSoft.MvvmLight;

using GalaSoft.MvvmLight.Command;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    public class MultiGenericEventTriggerItem : DependencyObject
    {
        /// <summary>
        /// Invoked with the item whose property changed; while it is null, changes go unreported
        /// because the call uses the null-conditional operator.
        /// </summary>
        public Action<MultiGenericEventTriggerItem> PropertyChangedEvent;

        /// <summary>
        /// Not set or read here, so it stays null until a caller assigns a list.
        /// </summary>
        public List<GenericEventTriggerInput> GenericEventTriggerEntity;

        /// <summary>
        /// Shared callback for all seven dependency properties. WPF calls it only when a property's
        /// effective value actually changes, so assigning an equal value raises nothing.
        /// </summary>
        public static void OnItemPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((MultiGenericEventTriggerItem)source).OnItemPropertyChanged();
        }

        /// <summary>
        /// Public, so a caller can also raise the notification directly without changing any
        /// property.
        /// </summary>
        public void OnItemPropertyChanged()
        {
            PropertyChangedEvent?.Invoke(this);
        }

        /// <summary>
        /// Registered under the name of the Name property, which is declared further down; like the
        /// others, it notifies on every change of value.
        /// </summary>
        private static readonly DependencyProperty TriggerNameProperty =
            DependencyProperty.Register(nameof(Name),
                typeof(string),
                typeof(MultiGenericEventTriggerItem),
                new UIPropertyMetadata(OnItemPropertyChanged));

        public string GenericTriggerType
        {
            get
            {
                return (string)GetValue(TriggerTypeProperty);
            }

            set
            {
                SetValue(TriggerTypeProperty, value);
            }
        }


        private static readonly DependencyProperty TriggerTypeProperty =
          DependencyProperty.Register(nameof(GenericTriggerType),
              typeof(string),
              typeof(MultiGenericEventTriggerItem),
              new UIPropertyMetadata(OnItemPropertyChanged));

        public bool Enabled
        {
            get
            {
                return (bool)GetValue(TriggerEnabledProperty);
            }

            set
            {
                SetValue(TriggerEnabledProperty, value);
            }
        }

        private static readonly DependencyProperty TriggerEnabledProperty =
           DependencyProperty.Register(nameof(Enabled),
               typeof(bool),
               typeof(MultiGenericEventTriggerItem),
               new UIPropertyMetadata(OnItemPropertyChanged));

        public bool RecordOnMotion
        {
            get
            {
                return (bool)GetValue(RecordOnMotionProperty);
            }
            set
            {
                SetValue(RecordOnMotionProperty, value);
            }
        }

        private static readonly DependencyProperty RecordOnMotionProperty =
          DependencyProperty.Register(nameof(RecordOnMotion),
              typeof(bool),
              typeof(MultiGenericEventTriggerItem),
              new UIPropertyMetadata(OnItemPropertyChanged));

        public string Name
        {
            get
            {
                return (string)GetValue(TriggerNameProperty);
            }

            set
            {
                SetValue(TriggerNameProperty, value);
            }
        }

        /// <summary>
        /// Registered as long, so a raw SetValue with a boxed int fails WPF's type check; assigning
        /// through this property converts an int argument to long first.
        /// </summary>
        public long DeadTime
        {
            get
            {
                return (long)GetValue(TriggerDeadTimeProperty);
            }

            set
            {
                SetValue(TriggerDeadTimeProperty, value);
            }
        }

        private static readonly DependencyProperty TriggerDeadTimeProperty =
          DependencyProperty.Register(nameof(DeadTime),
              typeof(long),
              typeof(MultiGenericEventTriggerItem),
              new UIPropertyMetadata(OnItemPropertyChanged));

        public int SourceNumber
        {
            get
            {
                return (int)GetValue(TriggerSourceNumberProperty);
            }

            set
            {
                SetValue(TriggerSourceNumberProperty, value);
            }
        }

        private static readonly DependencyProperty TriggerSourceNumberProperty =
          DependencyProperty.Register(nameof(SourceNumber),
              typeof(int),
              typeof(MultiGenericEventTriggerItem),
              new UIPropertyMetadata(OnItemPropertyChanged));

        public bool Visible
        {
            get
            {
                return (bool)GetValue(TriggerVisibleProperty);
            }
            set
            {
                SetValue(TriggerVisibleProperty, value);
            }
        }

        /// <summary>
        /// Unlike the other registrations, this one supplies an explicit default of true, so a new
        /// item reads as visible before anything is assigned.
        /// </summary>
        private static readonly DependencyProperty TriggerVisibleProperty =
           DependencyProperty.Register(nameof(Visible),
               typeof(bool),
               typeof(MultiGenericEventTriggerItem),
               new UIPropertyMetadata(true, OnItemPropertyChanged));
    }
}
