/*
 * Attached string property for a DevExpress GridControl holding a resource dictionary URI. On each
 * value change, a Loaded handler is added that merges that dictionary into the search control's
 * resources. Other element types ignore it.
 */
using DevExpress.Xpf.Grid;
using System;
using System.Windows;

namespace SolneDor.Controls.GridControl
{
	public class AddResourceDictionaryBehaviour
	{
		public static string GetResourceDictionary(DependencyObject d) => (string)d.GetValue(ResourceDictionaryProperty);

		public static void SetResourceDictionary(DependencyObject d, string value) => d.SetValue(ResourceDictionaryProperty, value);

		public static readonly DependencyProperty ResourceDictionaryProperty =
			DependencyProperty.RegisterAttached(
				"ResourceDictionary",
				typeof(string),
				typeof(AddResourceDictionaryBehaviour),
				new PropertyMetadata(string.Empty, AddResourceDictionaryCallback));


		private static void AddResourceDictionaryCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is DevExpress.Xpf.Grid.GridControl gc)
			{
				// Captures the new value now; merging waits until the grid raises Loaded.
				gc.Loaded += (unusedFirst, unusedSecond) => AddResourceDictionary(gc, e.NewValue?.ToString());
			}
		}

		private static void AddResourceDictionary(DevExpress.Xpf.Grid.GridControl gc, string resourceName)
		{
			// The empty default, or a whitespace value, merges nothing.
			if (!string.IsNullOrWhiteSpace(resourceName))
			{
				gc.View.SearchControl.Resources.MergedDictionaries.Add(
					new ResourceDictionary
					{
						Source = new Uri(resourceName, UriKind.RelativeOrAbsolute)
					});
			}
		}
	}
}
