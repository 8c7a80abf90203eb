using System;

// Mono has no PresentationCore or PresentationFramework. Where the configuration pages name a WPF type on the way of a
// job (the metadata of their dependency properties, the scrolling they ask of their layer, the page a layer shows; the
// product colour of the text resources, which the entities' shown names read; an alarm's background colour), the test
// assembly is taken for those assemblies and these stand in for the types.
namespace System.Windows.Media
{
    public struct Color
    {
        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color FromRgb(byte r, byte g, byte b) => new Color { R = r, G = g, B = b };
    }

    /// <summary>The default colour of the alarm's general page.</summary>
    public static class Colors
    {
        public static Color White => Color.FromRgb(255, 255, 255);
    }
}

namespace System.Windows
{
    public class FrameworkElement : System.Windows.Threading.DispatcherObject
    {
    }

    /// <summary>The metadata of the pages' dependency properties.</summary>
    public class UIPropertyMetadata : PropertyMetadata
    {
        public UIPropertyMetadata()
        {
        }

        public UIPropertyMetadata(PropertyChangedCallback propertyChangedCallback) : base(propertyChangedCallback)
        {
        }

        public UIPropertyMetadata(object defaultValue) : base(defaultValue)
        {
        }

        public UIPropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) : base(defaultValue, propertyChangedCallback)
        {
        }
    }
}

namespace System.Windows.Controls
{
    /// <summary>The scrolling a configuration layer and its pages ask for.</summary>
    public enum ScrollBarVisibility
    {
        Disabled,
        Auto,
        Hidden,
        Visible
    }

    /// <summary>The page a configuration layer shows.</summary>
    public class UserControl : FrameworkElement
    {
    }
}

/// <summary>Registers the WPF stand-ins before any test fixture of 060 runs.</summary>
[NUnit.Framework.SetUpFixture]
public class WpfUnderMonoSetUp
{
    [NUnit.Framework.OneTimeSetUp]
    public void Resolve()
    {
        SolneDor.ConfigurationUI.Tests.WpfUnderMono.Resolve();
    }
}

namespace SolneDor.ConfigurationUI.Tests
{
    internal static class WpfUnderMono
    {
        public static void Resolve()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                args.Name.StartsWith("PresentationCore,") || args.Name.StartsWith("PresentationFramework,") ? typeof(WpfUnderMono).Assembly : null;
        }
    }
}
