/*
 * Adds an attached string property, BindableSource, whose change callback parses each new value as
 * a URI and assigns it to a WebBrowser's Source. This lets bindings drive navigation, because
 * WebBrowser.Source is a plain property and cannot be bound directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls
{
    public static class WebBrowserAttachedProperty
    {

        /// <summary>
        /// The default is null. The callback runs whenever the value changes on any object but acts
        /// only on WebBrowser instances.
        /// </summary>
        public static readonly DependencyProperty BindableSourceProperty =
           DependencyProperty.RegisterAttached("BindableSource", typeof(string), typeof(WebBrowserAttachedProperty), new UIPropertyMetadata(null, BindableSourcePropertyChanged));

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
            WebBrowser browser = o as WebBrowser;
            if (browser != null)
            {
                // A null, relative or malformed string makes the Uri constructor throw, and Source
                // is then set to null.
                string uri = e.NewValue as string;
                Uri source;
                try
                {
                    source = new Uri(uri);
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    source = null;
                }
                browser.Source = source;
            }
        }
    }
} 
