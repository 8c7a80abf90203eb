using System;

// Mono has no PresentationCore or PresentationFramework. Where the business layer only names a WPF type on the way of a
// job (the recognition agent's plate colour; the product colour that the text resources keep beside an entity's name; the
// application whose exit a demux follows, of which a test has none; the blank image a media stream shows for a frame it
// can't read), the test assembly is taken for those assemblies and these stand in for the types.
namespace System.Windows.Media
{
    public struct Color
    {
        public static Color FromRgb(byte r, byte g, byte b) => new Color();
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage
    {
    }
}

namespace System.Windows
{
    public class ExitEventArgs : EventArgs
    {
    }

    public delegate void ExitEventHandler(object sender, ExitEventArgs e);

    public class Application : System.Windows.Threading.DispatcherObject
    {
        public static Application Current => null;

        public event ExitEventHandler Exit;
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

// The default colour of a map layout's area element.
namespace System.Windows.Media
{
    public static class Colors
    {
        public static Color Green => new Color();
    }
}
