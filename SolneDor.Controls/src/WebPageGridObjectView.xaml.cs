/*
 * Hosts a WebBrowser that is sized to fill the control and driven by back, forward and reload
 * buttons. A Navigated handler is attached on Load and detached on Unload. On each navigation it
 * copies the browser's current address into the WebPageGridObjectViewModel's title text and Url,
 * then sets the native browser's Silent property so script error dialogs are suppressed.
 */
using SolneDor.Base;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls
{
	/// <summary>
	/// Interaction logic for WebPageGridObjectView.xaml
	/// </summary>
	public partial class WebPageGridObjectView : UserControl
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public WebPageGridObjectView()
		{
			InitializeComponent();
		}

		public void HideScriptErrors(WebBrowser webBrowser, bool hide)
		{
			// WPF's WebBrowser does not expose the native Silent property, so its private ActiveX
			// field is read by reflection; if the field is missing or still null, nothing changes.
			FieldInfo fi = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
			if (fi == null)
				return;

			object browser = fi.GetValue(webBrowser);
			if (browser == null)
				return;

			browser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, browser, new object[] { hide });
		}


		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			WebBrowserWindow.Width = e.NewSize.Width;
			WebBrowserWindow.Height = e.NewSize.Height;
		}

		private void ButtonBack_Click(object sender, RoutedEventArgs e)
		{
			if (WebBrowserWindow.CanGoBack)
			{
				WebBrowserWindow.GoBack();
			}
		}
		private void ButtonForward_Click(object sender, RoutedEventArgs e)
		{
			if (WebBrowserWindow.CanGoForward)
			{
				WebBrowserWindow.GoForward();
			}
		}

		private void ButtonReload_Click(object sender, RoutedEventArgs e)
		{
			// Passing true reloads the page without using the cache.
			WebBrowserWindow.Refresh(true);
		}

		private void OnNavigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
		{
			var two = (this.DataContext as WebPageGridObjectViewModel);
			if (null != two)
			{
				// The address is written back only when it differs, for example after the user
				// follows a link, so showing the same URL again raises no further updates.
				if (WebBrowserWindow.Source != null && !string.Equals(two.UrlTitlebarText, WebBrowserWindow.Source.OriginalString))
				{
					two.UrlTitlebarText = WebBrowserWindow.Source.OriginalString;
					two.Url = WebPageGridObjectViewModel.String2Uri(WebBrowserWindow.Source.OriginalString);
				}
			}
			this.HideScriptErrors(WebBrowserWindow, true);
		}

		private void OnUnload(object sender, RoutedEventArgs e)
		{
			WebBrowserWindow.Navigated -= OnNavigated;
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			if (null == WebBrowserWindow)
			{
				WebBrowserWindow = new WebBrowser();
			}

			// Paired with the detach in OnUnload, so repeated load and unload cycles keep a single
			// Navigated subscription.
			WebBrowserWindow.Navigated += OnNavigated;
		}
	}
}
