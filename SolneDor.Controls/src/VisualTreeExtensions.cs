using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SolneDor.Controls
{
    /// <summary>
    /// Finds elements of a type below an element in the visual tree (depth first in child order), or above it.
    /// </summary>
    public static class VisualTreeExtensions
    {
        /// <summary>The first descendant of the type, null when there is none.</summary>
        public static T GetVisualDescendent<T>(this DependencyObject element) where T : DependencyObject
        {
            return element.GetVisualDescendents<T>().FirstOrDefault();
        }

        /// <summary>The nearest ancestor of the type, null when there is none.</summary>
        public static T GetVisualAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            for (var parent = VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is T match)
                    return match;
            }
            return null;
        }

        public static IEnumerable<T> GetVisualDescendents<T>(this DependencyObject element) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T match)
                    yield return match;
                foreach (var descendent in child.GetVisualDescendents<T>())
                    yield return descendent;
            }
        }
    }
}
