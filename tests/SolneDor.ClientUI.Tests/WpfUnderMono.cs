using System;

// Mono has no PresentationCore or PresentationFramework. The login names a few of their types on its way (the
// application whose exit a demux follows, the recognition agent's plate colour, the blank image of a media stream):
// the test assembly is taken for those assemblies and these stand in for the types.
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

    public class Application : System.Windows.Threading.DispatcherObject
    {
        public static Application Current => null;

        public event ExitEventHandler Exit;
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
