/*
 * Builds the GridView columns of a ListView from an attached list of header texts. Setting
 * ColumnHeadersSource triggers a rebuild: the list view's existing GridView is reused or a new one
 * is created, its columns are cleared, and one column per header is added whose display binding
 * indexes into the member named by ItemDisplayMemberBindingName. That name is only read when the
 * header list changes, so it must be set before the headers; changing it later does not rebuild
 * the columns.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SolneDor.Controls
{
    /// <summary>
    /// Attached properties that create the columns of a list view from a list of header texts.
    /// </summary>
    public class ListViewBehavior
    {
        /// <summary>
        /// Each new value rebuilds the columns; a null value or a target that is not a ListView
        /// leaves the view untouched.
        /// </summary>
        public static readonly DependencyProperty ColumnHeadersSourceProperty =
           DependencyProperty.RegisterAttached("ColumnHeadersSource",
                                typeof(List<string>), typeof(ListViewBehavior),
                                new FrameworkPropertyMetadata(null, OnColumnHeadersSourceChanged));

        /// <summary>
        /// Read only during a rebuild; with the default empty string the columns are cleared and
        /// none are added.
        /// </summary>
        public static readonly DependencyProperty ItemDisplayMemberBindingNameProperty =
           DependencyProperty.RegisterAttached("ItemDisplayMemberBindingName",
                                typeof(string), typeof(ListViewBehavior),
                                new FrameworkPropertyMetadata(string.Empty));

        [AttachedPropertyBrowsableForType(typeof(ListView))]
        public static List<string> GetColumnHeadersSource(DependencyObject d)
        {
            return (List<string>)d.GetValue(ColumnHeadersSourceProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(ListView))]
        public static void SetColumnHeadersSource(DependencyObject d, List<string> value)
        {
            d.SetValue(ColumnHeadersSourceProperty, value);
        }

        [AttachedPropertyBrowsableForType(typeof(ListView))]
        public static string GetItemDisplayMemberBindingName(DependencyObject d)
        {
            return (string)d.GetValue(ItemDisplayMemberBindingNameProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(ListView))]
        public static void SetItemDisplayMemberBindingName(DependencyObject d, string value)
        {
            d.SetValue(ItemDisplayMemberBindingNameProperty, value);
        }

        private static void OnColumnHeadersSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListView listControl = d as ListView;

            if (listControl != null)
            {
                List<string> headers = e.NewValue as List<string>;
                if (headers != null)
                {
                    GridView view = listControl.View as GridView;

                    if (view == null)
                    {
                        view = new GridView();
                        listControl.View = view;
                    }

                    // Columns are cleared before the binding-name check, so an empty name leaves
                    // an empty grid rather than stale columns.
                    view.Columns.Clear();

                    string itmeDisplayMemberBindingName = ListViewBehavior.GetItemDisplayMemberBindingName(listControl);
                    if (itmeDisplayMemberBindingName == string.Empty)
                        return;

                    // Example: a name of "Cells" becomes "Cells.[{0}]", so the second header binds
                    // to "Cells.[1]", the indexer of each row's Cells member.
                    itmeDisplayMemberBindingName += ".[{0}]";

                    // Counts header positions so that column n shows element n of every row.
                    int i = 0;
                    foreach (var item in headers)
                    {
                        view.Columns.Add(new GridViewColumn
                        {
                            Header = item,
                            DisplayMemberBinding = new Binding(string.Format(itmeDisplayMemberBindingName, i))
                        });
                        i++;
                    }
                }
            }
        }
    }
}
