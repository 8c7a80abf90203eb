using System;

// Mono has no PresentationCore or PresentationFramework. Where the business layer only names a WPF type on the way of a
// job (the product colour of the text resources, which the entities' shown names read; the recognition agent's plate
// colour; the application whose exit a demux follows, of which a test has none; the blank image a media stream shows
// for a frame it can't read; the progress window of the LPR master data files; the sphere mesh of a 3D view; the device
// list's statistic columns), the test assembly is taken for those assemblies and these stand in for the types.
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

    /// <summary>The triangle indices of a 3D mesh (061's DataRepresentation), keeping what is added.</summary>
    public class Int32Collection
    {
        private readonly System.Collections.Generic.List<int> _values = new System.Collections.Generic.List<int>();

        public int Count => _values.Count;

        public int this[int index] => _values[index];

        public void Add(int value) => _values.Add(value);
    }
}

namespace System.Windows.Media.Media3D
{
    public struct Point3D
    {
        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }
    }

    /// <summary>The points of a 3D mesh (061's DataRepresentation), keeping what is added.</summary>
    public class Point3DCollection
    {
        private readonly System.Collections.Generic.List<Point3D> _points = new System.Collections.Generic.List<Point3D>();

        public int Count => _points.Count;

        public Point3D this[int index] => _points[index];

        public void Add(Point3D value) => _points.Add(value);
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

    /// <summary>The cell template a grid column's description (061's GridViewColumnInfo) names.</summary>
    public class DataTemplate
    {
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

    /// <summary>The binding a grid column's description (061's GridViewColumnInfo) names.</summary>
    public class Binding
    {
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

    /// <summary>The grid view the device list's statistic columns (061's DynamicGridView) build on, keeping its columns.</summary>
    public class GridView : DependencyObject
    {
        public GridViewColumnCollection Columns { get; } = new GridViewColumnCollection();
    }

    public class GridViewColumnCollection : System.Collections.ObjectModel.ObservableCollection<GridViewColumn>
    {
    }

    public class GridViewColumn : DependencyObject
    {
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
