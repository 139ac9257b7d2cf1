/*
 * Lets XAML bind a string to a WebBrowser's address through an attached BindableSource property.
 * When the value changes, the callback turns it into a Uri and assigns it to the browser's Source.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Garletor.Desktop.Platform.Controls.Behaviours
{
    public static class WebBrowserBindableSourceBehavior
    {
        public static readonly DependencyProperty
            BindableSourceProperty = DependencyProperty.RegisterAttached(
                "BindableSource", typeof(string), typeof(WebBrowserBindableSourceBehavior),
                new UIPropertyMetadata(null, BindableSourcePropertyChanged));

        public static string GetBindableSource(DependencyObject dependencyObject)
        {
            return (string) dependencyObject.GetValue(BindableSourceProperty);
        }

        public static void SetBindableSource(DependencyObject dependencyObject, string value)
        {
            dependencyObject.SetValue(BindableSourceProperty, value);
        }

        private static void BindableSourcePropertyChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs e)
        {
            // On any element that is not a WebBrowser, the value is stored but otherwise ignored.
            if (obj is WebBrowser browser)
            {
                var uri = e.NewValue as string;
                // A null or empty string clears Source. Any other string goes through new Uri,
                // which throws UriFormatException for a relative or malformed value such as
                // "page.html".
                browser.Source = !string.IsNullOrEmpty(uri) ? new Uri(uri) : null;
            }
        }
    }
}
