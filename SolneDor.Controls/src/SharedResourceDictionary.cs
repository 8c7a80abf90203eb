using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace SolneDor.Controls {
  /// <summary>
  /// Enables a ResourceDictionary to be loaded once and then merged into multiple dictionaries, as opposed to being cloned for each dictionary.
  /// Sample usage
  /// <![CDATA[
  /// <Foo.Resources>
  ///   <ResourceDictionary>
  ///     <ResourceDictionary.MergedDictionaries>
  ///       <controls:SharedResourceDictionary Source="DictionaryA.xaml"/>
  ///       <controls:SharedResourceDictionary Source="DictionaryB.xaml"/>
  ///     </ResourceDictionary.MergedDictionaries>
  ///   </ResourceDictionary>
  /// </Foo.Resources>
  /// ]]>
  /// </summary>
  public class SharedResourceDictionary : ResourceDictionary {
    /// <summary>
    /// Reads the default value of IsInDesignMode, which designers set to true; at runtime it is
    /// false.
    /// </summary>
    private static Boolean IsInDesignMode => 0 == String.Compare(
        (string)DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(DependencyObject)).Metadata.DefaultValue.ToString(),
        "True");

    #region Internal State

    #region Fields

    /// <summary>
    /// Internal bookkeping to maintain the original Uri instance even if base.Source is Null as 
    /// can be the case in DesignMode.
    /// </summary>
    private Uri _sourceUri;

    /// <summary>
    /// Shared cache of ResourceDictionarys
    /// </summary>
    public static Dictionary<Uri, ResourceDictionary> SharedDictionaries = new Dictionary<Uri, ResourceDictionary>();

    #endregion //Fields

    #endregion //Internal State

    #region Properties
    /// <summary>
    /// Gets or sets the source.
    /// </summary>
    /// <value>The source.</value>
    /// <remarks>
    /// Careful when modifying this property because it is required for properly
    /// loading the xaml resources in the DesignMode.  For some reason in the DesignMode
    /// the Source property is almost completely neutered and so we must load the source
    /// directly using an alternate method.  This property also guarantees that the
    /// _sourceUri is initialized as if it would be in runtime mode.
    /// </remarks>
    public new Uri Source {
      get {
        if (IsInDesignMode) {
          return base.Source;
        }

        return _sourceUri;
      }
      // In design mode each instance loads its own copy by relative URI, because the shared cache
      // is skipped.
      set {
        if (IsInDesignMode) {
          ResourceDictionary dictionary = Application.LoadComponent(new Uri(value.ToString(), UriKind.Relative)) as ResourceDictionary;
          MergedDictionaries.Add(dictionary);
        }
        else {
          _sourceUri = value;
          // The first instance for a URI loads it and becomes the cached entry; later instances
          // merge that same object instead of loading another copy. The cache is static and never
          // cleared, so entries live for the whole process. It is not synchronized, so use it from
          // the UI thread only.
          if (!SharedDictionaries.ContainsKey(value)) {
            base.Source = value;
            SharedDictionaries.Add(value, this);
          }
          else {
            MergedDictionaries.Add(SharedDictionaries[value]);
          }
        }
      }
    }
    #endregion //Properties
  }
}
