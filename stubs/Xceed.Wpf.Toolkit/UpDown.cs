// Stand-ins for the Extended WPF Toolkit's value editors (Xceed.Wpf.Toolkit.IntegerUpDown, DoubleUpDown, DecimalUpDown,
// TimePicker and DateTimePicker). The up-downs and the time picker are text boxes that hold a typed Value: Enter or
// leaving the box takes the typed text, the Up/Down keys and the mouse wheel step the value, and each change of Value
// raises ValueChanged. The date-time picker is WPF's date picker over its Value; the callers pair it with a time picker.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    public abstract class UpDownTextBox<T> : TextBox
        where T : struct
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(T?), typeof(UpDownTextBox<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(ValueChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(UpDownTextBox<T>));

        public T? Value
        {
            get { return (T?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        protected abstract bool TryParse(string text, out T value);

        protected abstract string Format(T value);

        protected abstract T Step(T value, int direction);

        // Enter comes as a plain key-down too: the callers raise one to make a box take its text.
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TakeText();
                e.Handled = true;
            }

            base.OnKeyDown(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                TakeText();
                Value = Step(Value ?? default(T), e.Key == Key.Up ? 1 : -1);
                e.Handled = true;
            }

            base.OnPreviewKeyDown(e);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (IsKeyboardFocusWithin)
            {
                TakeText();
                Value = Step(Value ?? default(T), Math.Sign(e.Delta));
                e.Handled = true;
            }

            base.OnMouseWheel(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            TakeText();
            base.OnLostKeyboardFocus(e);
        }

        // Empty text clears the value; text that does not parse gives way to the value's own text again.
        private void TakeText()
        {
            if (string.IsNullOrWhiteSpace(Text))
            {
                Value = null;
            }
            else if (TryParse(Text, out T parsed))
            {
                Value = parsed;
            }

            Text = Value.HasValue ? Format(Value.Value) : string.Empty;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (UpDownTextBox<T>)d;
            box.Text = e.NewValue == null ? string.Empty : box.Format((T)e.NewValue);
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }
    }

    public class IntegerUpDown : UpDownTextBox<int>
    {
        protected override bool TryParse(string text, out int value) => int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);

        protected override string Format(int value) => value.ToString(CultureInfo.CurrentCulture);

        protected override int Step(int value, int direction) => value + direction;
    }

    public class DoubleUpDown : UpDownTextBox<double>
    {
        protected override bool TryParse(string text, out double value) => double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);

        protected override string Format(double value) => value.ToString(CultureInfo.CurrentCulture);

        protected override double Step(double value, int direction) => value + direction;
    }

    public class DecimalUpDown : UpDownTextBox<decimal>
    {
        protected override bool TryParse(string text, out decimal value) => decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);

        protected override string Format(decimal value) => value.ToString(CultureInfo.CurrentCulture);

        protected override decimal Step(decimal value, int direction) => value + direction;
    }

    /// <summary>A time of day; typed text is read as a time on the value's own day (today when empty), a step is a minute.</summary>
    public class TimePicker : UpDownTextBox<DateTime>
    {
        protected override bool TryParse(string text, out DateTime value)
        {
            bool parsed = DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out value);
            value = (Value ?? DateTime.Today).Date + value.TimeOfDay;
            return parsed;
        }

        protected override string Format(DateTime value) => value.ToString("t", CultureInfo.CurrentCulture);

        protected override DateTime Step(DateTime value, int direction) => (value == default(DateTime) ? DateTime.Today : value).AddMinutes(direction);
    }

    /// <summary>A date and time: picking another day keeps the Value's time of day.</summary>
    public class DateTimePicker : DatePicker
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(DateTime?), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => d.SetCurrentValue(SelectedDateProperty, e.NewValue)));

        public DateTimePicker()
        {
            SelectedDateChanged += (sender, e) =>
            {
                if (SelectedDate?.Date != Value?.Date)
                {
                    SetCurrentValue(ValueProperty, SelectedDate?.Date + Value?.TimeOfDay ?? SelectedDate);
                }
            };
        }

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
