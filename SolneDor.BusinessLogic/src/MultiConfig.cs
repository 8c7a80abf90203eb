/*
 * Wraps one configurable setting of type T in WPF dependency properties. It pairs the value with
 * flags for availability, multi-configuration and an undefined state, plus optional bounds and a
 * list of allowed values. Changes to Value, IsUndefined and ChangeOnMultiConfig run static
 * callbacks that pass the change on to the public Action fields, so subscribers hear of edits made
 * from code or through bindings. Assigning Value clears IsUndefined, so the constructors set
 * IsUndefined last to keep the state they compute.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using System.Windows.Controls.Primitives;
using System.Windows;

namespace SolneDor.BusinessLogic
{
    public class MultiConfig<T> : DependencyObject
    {
        public static DependencyProperty IsAvailableProperty = System.Windows.DependencyProperty.Register("IsAvailable",
                typeof(bool), typeof(MultiConfig<T>));

        public static DependencyProperty ValueProperty = System.Windows.DependencyProperty.Register("Value",
                typeof(T), typeof(MultiConfig<T>), new UIPropertyMetadata(new PropertyChangedCallback(OnValueChanged)));

        public static DependencyProperty IsUndefinedProperty = System.Windows.DependencyProperty.Register("IsUndefined",
                typeof(bool), typeof(MultiConfig<T>), new UIPropertyMetadata(new PropertyChangedCallback(OnIsUndefinedChanged)));

        public static DependencyProperty ChangeOnMultiConfigProperty = System.Windows.DependencyProperty.Register("ChangeOnMultiConfig",
                typeof(bool), typeof(MultiConfig<T>), new UIPropertyMetadata(new PropertyChangedCallback(OnChangeOnMultiConfigChanged)));

        public static DependencyProperty IsMultiConfigProperty = System.Windows.DependencyProperty.Register("IsMultiConfig",
                typeof(bool), typeof(MultiConfig<T>));

        public static DependencyProperty MinValueProperty = System.Windows.DependencyProperty.Register("MinValue",
                typeof(T), typeof(MultiConfig<T>));

        public static DependencyProperty MaxValueProperty = System.Windows.DependencyProperty.Register("MaxValue",
                typeof(T), typeof(MultiConfig<T>));

        /// <summary>
        /// MinValue, MaxValue and SupportedValues have no change callback, and nothing here checks
        /// Value against them.
        /// </summary>
        public static DependencyProperty SupportedValuesProperty = System.Windows.DependencyProperty.Register("SupportedValues",
                typeof(List<T>), typeof(MultiConfig<T>));
        /// <summary>
        /// Callers assign these actions directly, and each callback checks for null before invoking
        /// one, so an unassigned action is skipped.
        /// </summary>
        public Action ValueChanged;
        public Action IsUndefinedChanged;
        public Action ChangeOnMultiConfigChanged;
        public bool IsAvailable
        {
            set { SetValue(IsAvailableProperty, value); }
            get { return (bool)GetValue(IsAvailableProperty); }
        }
        public bool IsUndefined
        {
            set { SetValue(IsUndefinedProperty, value); }
            get { return (bool)GetValue(IsUndefinedProperty); }
        }

        public bool IsMultiConfig
        {
            set { SetValue(IsMultiConfigProperty, value); }
            get { return (bool)GetValue(IsMultiConfigProperty); }
        }

        public bool ChangeOnMultiConfig
        {
            set { SetValue(ChangeOnMultiConfigProperty, value); }
            get { return (bool)GetValue(ChangeOnMultiConfigProperty); }
        }

        public T Value
        {
            set { SetValue(ValueProperty, value); }
            get { return (T)GetValue(ValueProperty); }
        }

        public T MinValue
        {
            set { SetValue(MinValueProperty, value); }
            get { return (T)GetValue(MinValueProperty); }
        }

        public T MaxValue
        {
            set { SetValue(MaxValueProperty, value); }
            get { return (T)GetValue(MaxValueProperty); }
        }

        public List<T> SupportedValues
        {
            set { SetValue(SupportedValuesProperty, value); }
            get { return (List<T>)GetValue(SupportedValuesProperty); }
        }

        /// <summary>
        /// Value is set before IsUndefined because the Value callback forces IsUndefined to false,
        /// and the null test then decides the final state. For a value type the test is always
        /// true, so MultiConfig&lt;int&gt;(false, true, 5) ends with ChangeOnMultiConfig true,
        /// IsMultiConfig false and IsUndefined false. The actions are still null at this point, so
        /// any callbacks raised during construction notify no one.
        /// </summary>
        public MultiConfig(bool isMultiConfig, bool isAvailable, T value)
        {
            ChangeOnMultiConfig = !isMultiConfig;
            IsMultiConfig = isMultiConfig;
            IsAvailable = isAvailable;
            Value = value;
            if (value != null)
            {
                IsUndefined = false;
            }
            else
            {
                IsUndefined = true;
            }
        }

        /// <summary>
        /// Runs the same steps as the first constructor, but the closing assignment makes the
        /// isUndefined argument the final IsUndefined, whatever the null test chose.
        /// </summary>
        public MultiConfig(bool isMultiConfig, bool isAvailable, T value, bool isUndefined)
        {
            ChangeOnMultiConfig = !isMultiConfig;
            IsMultiConfig = isMultiConfig;
            IsAvailable = isAvailable;
            Value = value;
            if (value != null)
            {
                IsUndefined = false;
            }
            else
            {
                IsUndefined = true;
            }
            IsUndefined = isUndefined;
        }

        /// <summary>
        /// Runs after Value changes. When the old value was a string and the instance was
        /// undefined, Value is set to an empty string, which can raise this callback again. If the
        /// flag was true, clearing IsUndefined raises IsUndefinedChanged first, and ValueChanged
        /// fires after it.
        /// </summary>
        public static void OnValueChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is string && ((MultiConfig<T>)source).IsUndefined)
            {
                ((MultiConfig<string>)(object)source).Value = "";
            }
            ((MultiConfig<T>)source).IsUndefined = false;
            if (((MultiConfig<T>)source).ValueChanged != null)
            {
                ((MultiConfig<T>)source).ValueChanged();
            }
        }

        /// <summary>
        /// Also invokes ValueChanged after ChangeOnMultiConfigChanged, so value subscribers hear of
        /// this flag switch too.
        /// </summary>
        public static void OnChangeOnMultiConfigChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (((MultiConfig<T>)source).ChangeOnMultiConfigChanged != null)
            {
                ((MultiConfig<T>)source).ChangeOnMultiConfigChanged();
            }

            if (((MultiConfig<T>)source).ValueChanged != null)
            {
                ((MultiConfig<T>)source).ValueChanged();
            }
        }

        /// <summary>
        /// Only passes the change on; WPF calls it when IsUndefined actually changes, so setting
        /// the same value twice does not notify.
        /// </summary>
        public static void OnIsUndefinedChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (((MultiConfig<T>)source).IsUndefinedChanged != null)
            {
                ((MultiConfig<T>)source).IsUndefinedChanged();
            }
        }
    }
}
