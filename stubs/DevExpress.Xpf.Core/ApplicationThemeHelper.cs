// Stand-in for DevExpress.Xpf.Core.ApplicationThemeHelper (DevExpress.Xpf.Core): the client (079) asks for the legacy
// default theme at start. The stand-in grids are plain WPF controls in the application's own styles, so the choice
// is only kept.
namespace DevExpress.Xpf.Core
{
    public static class ApplicationThemeHelper
    {
        public static bool UseLegacyDefaultTheme { get; set; }
    }
}
