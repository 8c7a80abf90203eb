namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Acts as a contract for a configuration that can be of a certain value or unset.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ConfigBase<T> : IAvailable
    {
        public bool IsAvailable { get; set; }

        public T Value { get; set; }

        public ConfigBase(bool isAvailable, T value)
        {
            IsAvailable = isAvailable;
            Value = value;
        }

        public override string ToString()
        {
            return $"{nameof(IsAvailable)}: {IsAvailable}, {nameof(Value)}: {Value}";
        }
    }
}
