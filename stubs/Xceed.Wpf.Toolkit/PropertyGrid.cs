// Stand-in for the Extended WPF Toolkit's property grid namespace (Xceed.Wpf.Toolkit.PropertyGrid). 079's ICPAWindow
// imports the namespace and uses nothing of it, so it holds no public type; this marker only makes the namespace exist.
namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    internal static class NamespaceMarker
    {
    }
}
