/*
 * Extends ConfigBase with the raw text a setting was imported from, kept alongside the parsed
 * value. Factories build the available and not-available cases.
 */
namespace SolneDor.BusinessLogic
{
  public class ImportConfig<T> : ConfigBase<T>
  {
    public string OriginalValue { get; set; }

    /// <summary>
    /// Not available, with default T. OriginalValue stays null here, while the other constructor
    /// defaults it to an empty string.
    /// </summary>
    public ImportConfig() : base(false, default(T))
    {
    }

    public ImportConfig(bool isAvailable, T value, string originalValue = "") : base(isAvailable, value)
    {
      OriginalValue = originalValue;
    }

    public override string ToString()
    {
      return base.ToString() + ", OriginalValue: " + OriginalValue;
    }

    public static ImportConfig<T> Available(T value, string originalValue)
    {
      return new ImportConfig<T>(true, value, originalValue);
    }

    public static ImportConfig<T> NotAvailable(string originalValue)
    {
      return new ImportConfig<T>(false, default(T), originalValue);
    }
  }
}
