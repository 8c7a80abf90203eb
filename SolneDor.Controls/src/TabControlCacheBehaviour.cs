using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// The views a window's tab control holds for its layers: once the window has closed (and its layers have moved to
    /// other windows), its tab control lets them go, so that no layer is shown by a closed window.
    /// </summary>
    public static class TabControlCacheBehaviour
    {
        public static void OnWindowClosed(TabControl tabControl)
        {
            tabControl.ItemsSource = null;
            tabControl.Items.Clear();
        }
    }
}
