/*
 * Bindable integer with fixed bounds, a title and a description for a generic number input; Value
 * notifies through MvvmLight's Set.
 */
using GalaSoft.MvvmLight;

namespace SolneDor.Controls.ViewModels
{
    public class IntegerViewModel : ObservableObject
    {
        private int _value;

        public int Value
        {
            get { return _value; }
            set { Set(nameof(Value), ref _value, value); }
        }

        public int Minimum { get; }
        public int Maximum { get; }
        public string Title { get; }
        public string Description { get; }

        public IntegerViewModel(int initialValue, int minimum, int maximum, string title, string description)
        {
            // Value is stored as given; nothing here clamps it to Minimum and Maximum, which only
            // describe the range.
            Value = initialValue;
            Minimum = minimum;
            Maximum = maximum;
            Title = title;
            Description = description;
        }
    }
}
