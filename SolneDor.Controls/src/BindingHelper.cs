/*
 * Helpers that walk a WPF visual tree depth first, either to find a named element of a given type
 * or to collect the data bindings found on each descendant. GetBindingExpressionsFromVisualTree
 * passes a callback to GetChilds, which calls it on each descendant UIElement. The callback uses
 * GetBindingExpressions to read that element's bindings through reflection. Results go into a
 * dictionary keyed by element, and elements without such bindings are left out.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace SolneDor.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    public static class BindingHelper
    {
        /// <summary>
        /// Checks the node itself before its children, depth first, and returns the first match; it
        /// returns null when the start is null or nothing matches.
        /// </summary>
        public static T FindChildElementByName<T>(DependencyObject depObj, string childName) where T : FrameworkElement
        {
            if(depObj == null)
            {
                return null;
            }

            if(depObj is T && ((T)depObj).Name == childName)
            {
                return depObj as T;
            }

            int childsCount = VisualTreeHelper.GetChildrenCount(depObj);
            for(int childIndex = 0; childIndex < childsCount; childIndex++)
            {
                T foundChild = FindChildElementByName<T>(VisualTreeHelper.GetChild(depObj, childIndex), childName);
                if(foundChild != null)
                {
                    return foundChild;
                }
            }

            return null;
        }

        public static Dictionary<UIElement, List<BindingExpression>> GetBindingExpressionsFromVisualTree(
            DependencyObject parent)
        {
            Dictionary<UIElement, List<BindingExpression>> dict = new Dictionary<UIElement, List<BindingExpression>>();

            // The parent itself is not examined, only its descendants.
            GetChilds(parent, element =>
            {
                List<BindingExpression> bindingExpressions = GetBindingExpressions(element);
                if(bindingExpressions.Count > 0)
                {
                    dict.Add(element, bindingExpressions);
                }
            });

            return dict;
        }

        public static void GetChilds(DependencyObject parent, Action<UIElement> action)
        {
            int childsCount = VisualTreeHelper.GetChildrenCount(parent);
            for(int childIndex = 0; childIndex < childsCount; childIndex++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, childIndex);
                // The callback skips children that are not a UIElement, but their own children are
                // still visited.
                if(child is UIElement element)
                {
                    action(element);
                }

                if(VisualTreeHelper.GetChildrenCount(child) > 0)
                {
                    GetChilds(child, action);
                }
            }
        }

        public static List<BindingExpression> GetBindingExpressions(UIElement element)
        {
            if(element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            List<BindingExpression> retVal = new List<BindingExpression>();
            // Reads public static fields, inherited ones included, so registered properties of the
            // element's type and its base types are found; attached properties declared on other
            // types are not.
            FieldInfo[] fields = element.GetType().GetFields(
                BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy | BindingFlags.GetProperty);
            foreach(FieldInfo fi in fields)
            {
                // Only fields whose type is exactly DependencyProperty are considered.
                if(fi.FieldType == typeof(DependencyProperty))
                {
                    DependencyProperty dp = fi.GetValue(null) as DependencyProperty;
                    if(dp != null && BindingOperations.IsDataBound(element, dp))
                    {
                        BindingExpression expression = BindingOperations.GetBindingExpression(element, dp);
                        // GetBindingExpression yields null when the binding is not a plain
                        // Binding, for example a MultiBinding, so those are skipped along with
                        // bindings that have no path.
                        if(expression != null && expression.ParentBinding != null &&
                           expression.ParentBinding.Path != null && expression.ParentBinding.Path.Path != null)
                        {
                            retVal.Add(expression);
                        }
                    }
                }
            }
            return retVal;
        }
    }
}
