/*
 * Provides a string attached property that, when set on a WPF WebBrowser, converts the value to a
 * Uri and assigns it to the browser's Source, so navigation can be driven by data binding. Objects
 * other than a WebBrowser are ignored.
 */
using System;
using System.Reflection;
using System.Windows;
using SolneDor.Base;

namespace SolneDor.Controls.GridObjects
{
    public static class WebBrowserAttachedProperty
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase
            .GetCurrentMethod()
            .DeclaringType);

        public static readonly DependencyProperty BindableSourceProperty =
            DependencyProperty.RegisterAttached(
                "BindableSource", typeof(string), typeof(WebBrowserAttachedProperty),
                new UIPropertyMetadata(null, BindableSourcePropertyChanged));

        public static string GetBindableSource(DependencyObject obj)
        {
            return (string)obj.GetValue(BindableSourceProperty);
        }

        public static void SetBindableSource(DependencyObject obj, string value)
        {
            obj.SetValue(BindableSourceProperty, value);
        }

        public static void BindableSourcePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var webBrowser = o as System.Windows.Controls.WebBrowser;

            if (webBrowser is null)
            {
                return;
            }

            var newSource = e.NewValue as string;
            // A null value clears Source after logging a warning, rather than leaving the previous
            // page set.
            if (newSource is null)
            {
                Log.Warn("BindableSourcePropertyChanged", "URI address was null");
                webBrowser.Source = null;
                return;
            }

            // A string that the Uri constructor rejects, such as a relative path, is logged and
            // ends up as a null Source, the same result as null.
            Uri url;
            try
            {
                url = new Uri(newSource);
            }
            catch (Exception ex)
            {
                Log.Warn("BindableSourcePropertyChanged",
                    string.Format("Wrong format of URI: {0}: {1}", newSource, ex));
                url = null;
            }

            webBrowser.Source = url;
        }
    }
}
