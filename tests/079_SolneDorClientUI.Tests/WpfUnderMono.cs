using System;
using System.Windows.Threading;

// Mono has no PresentationCore or PresentationFramework. The client's login names a few of their types on its way (the
// application whose dispatcher its login callback returns to and whose exit a demux follows, the wait cursor it shows,
// the recognition agent's plate colour, the blank image of a media stream): the test assembly is taken for those
// assemblies and these stand in for the types.
namespace System.Windows.Media
{
    public struct Color
    {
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

    public class Application : DispatcherObject
    {
        public static Application Current { get; set; }

        public event ExitEventHandler Exit;
    }
}

namespace System.Windows.Input
{
    public class Cursor
    {
    }

    public static class Cursors
    {
        public static Cursor Wait { get; } = new Cursor();
    }

    public static class Mouse
    {
        public static Cursor OverrideCursor { get; set; }
    }
}

namespace SolneDor.ClientUI.Tests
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
