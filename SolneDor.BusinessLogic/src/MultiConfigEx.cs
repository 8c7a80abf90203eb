namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// The shared value of one setting over several selected devices, as MultiConfigExGenerator builds it from the devices
    /// and writes it back to them.
    /// </summary>
    public class MultiConfigEx<T> : MultiConfig<T>
    {
        public MultiConfigEx(bool isMultiConfig, bool isAvailable, T value) : base(isMultiConfig, isAvailable, value)
        {
        }

        public MultiConfigEx(bool isMultiConfig, bool isAvailable, T value, bool isUndefined) : base(isMultiConfig, isAvailable, value, isUndefined)
        {
        }
    }
}
