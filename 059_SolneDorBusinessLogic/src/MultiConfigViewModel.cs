using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// What a configuration page binds for one setting of one or several devices: it takes the state of a MultiConfigEx
    /// (UpdateViewModel), lets the page edit it, calls ValueChanged on each edit, and hands the edited state back as a
    /// new MultiConfigEx (GetMultiConfig) for the page to write to the devices.
    /// </summary>
    public class MultiConfigViewModel<T> : INotifyPropertyChanged
    {
        private T _value;
        private bool _isUndefined;
        private bool _isAvailable;
        private bool _isMultiConfig;
        private bool _changeOnMultiConfig;
        private T _minValue;
        private T _maxValue;
        private List<T> _supportedValues;

        /// <summary>
        /// Called after each change of Value or ChangeOnMultiConfig made through this view model; not on UpdateViewModel.
        /// </summary>
        public Action ValueChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public MultiConfigViewModel(MultiConfigEx<T> multiConfig)
        {
            UpdateViewModel(multiConfig);
        }

        public T Value
        {
            get { return _value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value) && !_isUndefined)
                {
                    return;
                }
                _value = value;
                OnPropertyChanged(nameof(Value));
                // An edited value is a defined one, as in MultiConfig.
                IsUndefined = false;
                ValueChanged?.Invoke();
            }
        }

        public bool IsUndefined
        {
            get { return _isUndefined; }
            set { Set(ref _isUndefined, value, nameof(IsUndefined)); }
        }

        public bool IsAvailable
        {
            get { return _isAvailable; }
            set { Set(ref _isAvailable, value, nameof(IsAvailable)); }
        }

        public bool IsMultiConfig
        {
            get { return _isMultiConfig; }
            set { Set(ref _isMultiConfig, value, nameof(IsMultiConfig)); }
        }

        /// <summary>
        /// Whether the value is written to all the devices edited together; switching it changes what is saved.
        /// </summary>
        public bool ChangeOnMultiConfig
        {
            get { return _changeOnMultiConfig; }
            set
            {
                if (Set(ref _changeOnMultiConfig, value, nameof(ChangeOnMultiConfig)))
                {
                    ValueChanged?.Invoke();
                }
            }
        }

        public T MinValue
        {
            get { return _minValue; }
            set { Set(ref _minValue, value, nameof(MinValue)); }
        }

        public T MaxValue
        {
            get { return _maxValue; }
            set { Set(ref _maxValue, value, nameof(MaxValue)); }
        }

        public List<T> SupportedValues
        {
            get { return _supportedValues; }
            set { Set(ref _supportedValues, value, nameof(SupportedValues)); }
        }

        /// <summary>
        /// False only for a defined value of an available setting that lies outside MinValue..MaxValue, where the page
        /// set a range (MinValue and MaxValue not both their default).
        /// </summary>
        public bool IsDataValid
        {
            get
            {
                if (!IsAvailable || IsUndefined || !(_value is IComparable))
                {
                    return true;
                }
                Comparer<T> comparer = Comparer<T>.Default;
                if (comparer.Compare(_minValue, default(T)) == 0 && comparer.Compare(_maxValue, default(T)) == 0)
                {
                    return true;
                }
                return comparer.Compare(_value, _minValue) >= 0 && comparer.Compare(_value, _maxValue) <= 0;
            }
        }

        /// <summary>
        /// Takes the state of multiConfig, as loaded from the devices, without calling ValueChanged.
        /// </summary>
        public void UpdateViewModel(MultiConfigEx<T> multiConfig)
        {
            _value = multiConfig.Value;
            _isUndefined = multiConfig.IsUndefined;
            _isAvailable = multiConfig.IsAvailable;
            _isMultiConfig = multiConfig.IsMultiConfig;
            _changeOnMultiConfig = multiConfig.ChangeOnMultiConfig;
            _minValue = multiConfig.MinValue;
            _maxValue = multiConfig.MaxValue;
            _supportedValues = multiConfig.SupportedValues;
            OnPropertyChanged(null);
        }

        /// <summary>
        /// The edited state, to be written to the devices.
        /// </summary>
        public MultiConfigEx<T> GetMultiConfig()
        {
            var multiConfig = new MultiConfigEx<T>(IsMultiConfig, IsAvailable, Value);
            multiConfig.MinValue = MinValue;
            multiConfig.MaxValue = MaxValue;
            multiConfig.SupportedValues = SupportedValues;
            multiConfig.ChangeOnMultiConfig = ChangeOnMultiConfig;
            multiConfig.IsUndefined = IsUndefined;
            return multiConfig;
        }

        private bool Set<TField>(ref TField field, TField value, string propertyName)
        {
            if (EqualityComparer<TField>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
