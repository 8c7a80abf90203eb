using System.ComponentModel;
using System.Windows;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// The bindable side of one setting over one or several devices, as the configuration pages show it: it takes its
    /// state from a MultiConfigEx, hands an edited MultiConfigEx back, and tells bindings of every change.
    /// </summary>
    public class MultiConfigViewModel<T> : MultiConfig<T>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public MultiConfigViewModel(MultiConfigEx<T> multiConfig) : base(multiConfig.IsMultiConfig, multiConfig.IsAvailable, multiConfig.Value)
        {
            UpdateViewModel(multiConfig);
        }

        /// <summary>
        /// A change that is to be written to the devices needs a defined value.
        /// </summary>
        public bool IsDataValid
        {
            get { return !IsAvailable || !ChangeOnMultiConfig || !IsUndefined; }
        }

        public void UpdateViewModel(MultiConfigEx<T> multiConfig)
        {
            IsMultiConfig = multiConfig.IsMultiConfig;
            IsAvailable = multiConfig.IsAvailable;
            MinValue = multiConfig.MinValue;
            MaxValue = multiConfig.MaxValue;
            SupportedValues = multiConfig.SupportedValues;
            Value = multiConfig.Value;
            IsUndefined = multiConfig.IsUndefined;
            ChangeOnMultiConfig = multiConfig.ChangeOnMultiConfig;
        }

        public MultiConfigEx<T> GetMultiConfig()
        {
            var result = new MultiConfigEx<T>(IsMultiConfig, IsAvailable, Value);
            result.MinValue = MinValue;
            result.MaxValue = MaxValue;
            result.SupportedValues = SupportedValues;
            result.IsUndefined = IsUndefined;
            result.ChangeOnMultiConfig = ChangeOnMultiConfig;
            return result;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(e.Property.Name));
        }
    }
}
