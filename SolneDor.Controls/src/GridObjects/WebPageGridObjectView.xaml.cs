/*
 * A user control hosting a WebBrowser with back, forward and reload buttons, keeping the browser
 * sized to the control. After each navigation it writes the loaded address back to a
 * WebPageGridObjectViewModel DataContext and silences script error dialogs. The Navigated handler
 * is attached on Loaded and detached on Unloaded, so a control that is reloaded subscribes again.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using SolneDor.Base;

namespace SolneDor.Controls.GridObjects
{
    /// <summary>
    /// Interaction logic for WebPageGridObjectView.xaml
    /// </summary>
    public partial class WebPageGridObjectView : UserControl
    {

        #region Logging
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region algemine Funktion
        public WebPageGridObjectView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Hide all sorts of script-errors. Call after loading the URL.
        /// From: http://stackoverflow.com/questions/2545117/how-to-hide-turn-off-javascript-errors-in-a-wpf-webbrowser-control
        /// </summary>
        public void HideScriptErrors(WebBrowser webBrowser, bool hide)
        {
            // Reads the private COM browser instance that the WPF WebBrowser wraps, because Silent
            // is not exposed on the managed control.
            var fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (fiComWebBrowser == null) return;
            var objComWebBrowser = fiComWebBrowser.GetValue(webBrowser);
            // The field can be unset before the browser has loaded anything; the method then does
            // nothing.
            if (objComWebBrowser == null) return;
            // Setting the COM Silent property to true suppresses script error dialog boxes.
            objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objComWebBrowser, new object[] { hide });
        }
        #endregion

        #region Eventhandler

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The browser is sized explicitly to the control's new size on every resize.
            WebBrowserWindow.Width = e.NewSize.Width;
            WebBrowserWindow.Height = e.NewSize.Height;
        }

        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            if (WebBrowserWindow.CanGoBack) WebBrowserWindow.GoBack();
        }

        private void ButtonForward_Click(object sender, RoutedEventArgs e)
        {
            if (WebBrowserWindow.CanGoForward) WebBrowserWindow.GoForward();
        }

        private void ButtonReload_Click(object sender, RoutedEventArgs e)
        {
            // Passing true reloads the page without using cached content.
            WebBrowserWindow.Refresh(true);
        }

        private void OnNavigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            var viewModel = this.DataContext as WebPageGridObjectViewModel;
            if (viewModel != null)
            {
                // Writing back only when the address differs skips redundant view-model updates;
                // for example, after a redirect from page A to page B, both fields become B's
                // original string.
                if (WebBrowserWindow.Source != null && !string.Equals(viewModel.UrlTitlebarText, WebBrowserWindow.Source.OriginalString))
                {
                    viewModel.UrlTitlebarText = WebBrowserWindow.Source.OriginalString;
                    viewModel.Url = WebPageGridObjectViewModel.String2Uri(WebBrowserWindow.Source.OriginalString);
                }
            }

            // Runs after every navigation, once the underlying browser instance exists to be
            // silenced.
            HideScriptErrors(WebBrowserWindow, true);
        }

        private void OnUnload(object sender, RoutedEventArgs e)
        {
            WebBrowserWindow.Navigated -= OnNavigated;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (WebBrowserWindow == null)
            {
                WebBrowserWindow = new WebBrowser();
            }

            WebBrowserWindow.Navigated += OnNavigated;
        }

        #endregion
    }
}
