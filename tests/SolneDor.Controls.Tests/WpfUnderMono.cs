using System;

// Mono has no PresentationCore or PresentationFramework. Where the business layer only names a WPF type on the way of a
// job (the product colour of the text resources, which the entities' shown names read; the recognition agent's plate
// colour; the application whose exit a demux follows, of which a test has none; the blank image a media stream shows
// for a frame it can't read; the progress window of the LPR master data files), the test assembly is taken for those
// assemblies and these stand in for the types.
namespace System.Windows.Media
{
    public struct Color
    {
        public static Color FromRgb(byte r, byte g, byte b) => new Color();
    }

    /// <summary>The colour a recorded range is drawn in (058's Range keeps one).</summary>
    public abstract class Brush
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage
    {
    }

    /// <summary>The bitmap of a report's chart (061's report data).</summary>
    public class BitmapSource
    {
    }
}

namespace System.Windows
{
    /// <summary>The state a view model keeps of its window (061's window positioning).</summary>
    public enum WindowState
    {
        Normal,
        Minimized,
        Maximized
    }

    public class ExitEventArgs : EventArgs
    {
    }

    public delegate void ExitEventHandler(object sender, ExitEventArgs e);

    public class Application : System.Windows.Threading.DispatcherObject
    {
        public static Application Current => null;

        public event ExitEventHandler Exit;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
        }
    }

    /// <summary>The type of a toast's custom control (061's ToastMessageViewModel).</summary>
    public class UIElement
    {
    }

    public class FrameworkElement : System.Windows.Threading.DispatcherObject
    {
        public object DataContext { get; set; }
    }

    public class Window : FrameworkElement
    {
        public void Show()
        {
        }

        public void Close()
        {
        }
    }
}

namespace System.Windows
{
    /// <summary>The metadata of 061's dependency properties (LoginTimeoutViewModel's Timeout).</summary>
    public class UIPropertyMetadata : PropertyMetadata
    {
        public UIPropertyMetadata(object defaultValue) : base(defaultValue)
        {
        }
    }
}

namespace System.Windows.Data
{
    /// <summary>The converter contract that 061's converters implement.</summary>
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
    }

    public sealed class ValueConversionAttribute : Attribute
    {
        public ValueConversionAttribute(Type sourceType, Type targetType)
        {
        }
    }
}

namespace System.Windows.Controls
{
    /// <summary>The types a window view model's layers name in their fields and signatures (a tile's content, a layer's single image, a configuration layer's scroll bars).</summary>
    public class UserControl : FrameworkElement
    {
    }

    public class Image : FrameworkElement
    {
    }

    public enum ScrollBarVisibility
    {
        Disabled,
        Auto,
        Hidden,
        Visible
    }
}

/// <summary>The part's own tests (LoginTimeoutViewModelTests, RecordingStatusToTextConverterTests) run before any fixture registers the stand-ins.</summary>
[NUnit.Framework.SetUpFixture]
public class WpfUnderMonoSetUp
{
    [NUnit.Framework.OneTimeSetUp]
    public void Resolve()
    {
        SolneDor.BusinessLogic.Tests.WpfUnderMono.Resolve();
    }
}

namespace SolneDor.BusinessLogic.Tests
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
