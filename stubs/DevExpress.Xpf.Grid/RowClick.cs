// Part of the DevExpress.Xpf.Grid stand-in: tells whether a mouse event came from one of a grid's rows (not from its
// headers, scroll bars or the empty space below the rows).
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace DevExpress.Xpf.Grid
{
    internal static class RowClick
    {
        internal static bool IsOnRow<TRow>(MouseEventArgs e, DependencyObject control) where TRow : DependencyObject
        {
            for (var element = e.OriginalSource as DependencyObject; element != null && element != control;
                 element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element))
            {
                if (element is TRow)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
