using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic;

namespace SolneDor.BusinessLogic
{
  /// <summary>
  /// Interface for generator configuration
  /// </summary>
  public interface MultiDeviceConfiguration
  {
    /// <summary>
    /// Implementations decide what counts as modified during load; this interface only exposes the
    /// flag for reading and writing.
    /// </summary>
    bool ModifiedOnLoad { get; set; }
  }

  /// <summary>
  /// A struct containing all necessary information needed to correctly generate entries.
  /// </summary>
  public struct MultiConfigExGeneratorConfig<TSource>
  {
    /// <summary>
    /// The actual config object, most of the time the SettingsListConfiguration view model.
    /// </summary>
    public MultiDeviceConfiguration Container;
    /// <summary>
    /// Property that decides if an multidevice configuration exists.
    /// </summary>
    public Func<bool> IsMultiConfig;
    /// <summary>
    /// Delegate to the list handling storing the source values.
    /// </summary>
    public Func<IEnumerable<TSource>> Sources;
    /// <summary>
    /// Delegate to the list handling storing the original values.
    /// </summary>
    public Func<IEnumerable<TSource>> OriginalSources;
  }
}
