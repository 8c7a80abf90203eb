using System;
using JetBrains.Annotations;

#pragma warning disable 1591

namespace SolneDor.Controls.Properties
{
  /// <summary>
  /// Applies only to parameters and has no members, so analysis tools can read nothing from it
  /// except that it is present.
  /// </summary>
  [AttributeUsage (AttributeTargets.Parameter)]
  public sealed class AspMvcViewComponentAttribute
      : Attribute
  {
  }

  /// <summary>
  /// Allowed on methods and parameters; it carries no data.
  /// </summary>
  [AttributeUsage (AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class AspMvcViewComponentViewAttribute
      : Attribute
  {
  }

  /// <summary>
  /// Allowed on properties and parameters; it carries no data.
  /// </summary>
  [AttributeUsage (AttributeTargets.Property | AttributeTargets.Parameter)]
  public sealed class AspMvcActionSelectorAttribute
      : Attribute
  {
  }

  /// <summary>
  /// Allowed on methods and parameters; it carries no data.
  /// </summary>
  [AttributeUsage (AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class RazorSectionAttribute
      : Attribute
  {
  }

  /// <summary>
  /// Indicates how method, constructor invocation, or property access
  /// over collection type affects the contents of the collection.
  /// Use <see cref="CollectionAccessType"/> to specify the access type.
  /// <para>
  /// If the method is used to initialize a collection and its return value is the same new collection, then use <see cref="CollectionAccessType.None"/>.
  /// </para>
  /// </summary>
  [AttributeUsage (
      AttributeTargets.Constructor | AttributeTargets.Method |
      AttributeTargets.Property)]
  public sealed class CollectionAccessAttribute : Attribute
  {
    /// <summary>
    /// The access type can only be set here; the private setter keeps it fixed for the life of the
    /// attribute.
    /// </summary>
    public CollectionAccessAttribute (CollectionAccessType collectionAccessType)
      => CollectionAccessType = collectionAccessType;

    /// <summary>
    /// Indicates how method, constructor invocation, or property access
    /// over collection type affects the contents of the collection.
    /// </summary>
    public CollectionAccessType CollectionAccessType { get; private set; }
  }

  /// <summary>
  /// Method-only marker with no data; the condition parameter of the same method is marked
  /// separately with AssertionConditionAttribute.
  /// </summary>
  [AttributeUsage (AttributeTargets.Method)]
  public sealed class AssertionMethodAttribute : Attribute
  {
  }


  /// <summary>
  /// Indicates the condition parameter of the assertion method. The method itself should be
  /// marked by <see cref="AssertionMethodAttribute"/> attribute.
  /// <para>
  /// The mandatory argument of the attribute is the assertion type.
  /// </para>
  /// </summary>
  [AttributeUsage (AttributeTargets.Parameter)]
  public sealed class AssertionConditionAttribute : Attribute
  {
    /// <summary>
    /// The condition type can only be given here and is read-only from outside afterwards.
    /// </summary>
    public AssertionConditionAttribute (AssertionConditionType conditionType) =>
        ConditionType = conditionType;

    /// <summary>
    /// Specifies condition type
    /// </summary>
    public AssertionConditionType ConditionType { get; private set; }
  }


  /// <summary>
  /// Indicates that the marked method unconditionally terminates control flow execution.
  /// For example, it could unconditionally throw exception.
  /// </summary>
  [Obsolete ("Use [ContractAnnotation('=> halt')] instead")]
  [AttributeUsage (AttributeTargets.Method)]
  public sealed class TerminatesProgramAttribute : Attribute
  {
  }

  /// <summary>
  /// Indicates that the method is pure LINQ method, with postponed enumeration (like Enumerable.Select,
  /// .Where). This annotation allows inference of [InstantHandle] annotation for parameters
  /// of delegate type by analyzing LINQ method chains.
  /// </summary>
  [AttributeUsage (AttributeTargets.Method)]
  public sealed class LinqTunnelAttribute : Attribute
  {
  }

  /// <summary>
  /// Indicates that IEnumerable, passed as parameter, is not enumerated.
  /// </summary>
  [AttributeUsage (AttributeTargets.Parameter)]
  public sealed class NoEnumerationAttribute : Attribute
  {
  }


  /// <summary>
  /// Indicates that parameter is regular expression pattern.
  /// </summary>
  [AttributeUsage (AttributeTargets.Parameter)]
  public sealed class RegexPatternAttribute : Attribute
  {
  }

  /// <summary>
  /// XAML attribute. Indicates the type that has ItemsSource property and should be treated
  /// as ItemsControl-derived type, to enable inner items completion.
  /// </summary>
  [AttributeUsage (AttributeTargets.Class)]
  public sealed class XamlItemsControlAttribute : Attribute
  {
  }

  /// <summary>
  /// XAML attribute. Indicates the property of some <see cref="System.Windows.Controls.ItemsControl"/>-derived type that
  /// is used to bind item container's templated controls. Only property of <see cref="System.Windows.Data.Binding"/> type is supported.
  /// <para>
  /// If the attribute is applied to an <see cref="System.Windows.Controls.ItemsControl"/> itself, then
  /// <see cref="System.Windows.Controls.ItemsControl.ItemTemplate"/> property is assumed.
  /// </para>
  /// </summary>
  [AttributeUsage (AttributeTargets.Property)]
  public sealed class XamlItemBindingOfItemsControlAttribute : Attribute
  {
  }

  /// <summary>
  /// Allowed on methods and properties; it carries no data.
  /// </summary>
  [AttributeUsage (AttributeTargets.Method | AttributeTargets.Property)]
  public sealed class AspDataFieldAttribute : Attribute
  {
  }

  /// <summary>
  /// ASP.NET MVC attribute. Similar to <see cref="AspDataFieldAttribute"/>, 
  /// but for multiple data field arguments (e.g. <c>"Field1,Field2,Field3"</c>).
  /// </summary>
  [AttributeUsage (AttributeTargets.Method | AttributeTargets.Property)]
  public sealed class AspDataFieldsAttribute : Attribute
  {
  }

  /// <summary>
  /// Property-only marker with no members.
  /// </summary>
  [AttributeUsage (AttributeTargets.Property)]
  public sealed class AspMethodPropertyAttribute : Attribute
  {
  }

  /// <summary>
  /// Property-only; unlike the other markers here, it carries a flag.
  /// </summary>
  [AttributeUsage (AttributeTargets.Property)]
  public sealed class AspTypePropertyAttribute : Attribute
  {
    /// <summary>
    /// There is no parameterless constructor, so every use of this attribute must pass the flag.
    /// </summary>
    public AspTypePropertyAttribute (bool createConstructorReferences)
        => CreateConstructorReferences = createConstructorReferences;

    /// <summary>
    /// The private setter keeps the value passed to the constructor.
    /// </summary>
    public bool CreateConstructorReferences { get; private set; }
  }

  /// <summary>
  /// Indicates that the specified method is a common Razor helper.
  /// </summary>
  [AttributeUsage (AttributeTargets.Method)]
  public sealed class RazorHelperCommonAttribute : Attribute
  {
  }

  /// <summary>
  /// Marks a property as layout.
  /// Assigning a value to this property may affect the execution of the page or its layout.
  /// </summary>
  [AttributeUsage (AttributeTargets.Property)]
  public sealed class RazorLayoutAttribute : Attribute
  {
  }

  /// <summary>
  /// Indicates that the marked method writes to an output.
  /// </summary>

  [AttributeUsage (AttributeTargets.Method)]
  public sealed class RazorWriteLiteralMethodAttribute : Attribute
  {
  }

  /// <summary>
  /// Method-only marker with the same usage as RazorWriteLiteralMethodAttribute; it carries no
  /// data.
  /// </summary>
  [AttributeUsage (AttributeTargets.Method)]
  public sealed class RazorWriteMethodAttribute : Attribute
  {
  }

  /// <summary>
  /// Indicates which parameter of a marked method is writing to an output.
  /// </summary>
  [AttributeUsage (AttributeTargets.Parameter)]
  public sealed class RazorWriteMethodParameterAttribute : Attribute
  {
  }
}
