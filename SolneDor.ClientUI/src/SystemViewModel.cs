/*
 * Shows installation information in a dialog. The text is fetched on a background task and then
 * split into lines for display. The constructor shows a placeholder and starts the fetch.
 * SetInformations receives the result, moves it onto the dispatcher thread and stores it, so that
 * OK (copy to clipboard) becomes enabled.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using SolneDor.ImageResources;

using SM = SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls;
using System.Collections.Generic;
using SolneDor.TextResources;
using SolneDor.BusinessLogic;
using SolneDor.ConfigurationUI.ViewModels.Area;
using SolneDor.BusinessLogic.DataAccess;
using SolneDor.DataAccess;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// ViewModel for Systeminfo
    /// </summary>
    public class SystemViewModel : DependencyObject
    {
        /// <summary>
        /// Holds the full text that is copied to the clipboard; it stays at the placeholder until
        /// the fetch succeeds.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(SystemViewModel), new UIPropertyMetadata(String.Empty));
        /// <summary>
        /// String with version description information
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty TextItemsProperty = DependencyProperty.Register("TextItems", typeof(IEnumerable<string>), typeof(SystemViewModel), new UIPropertyMetadata(null));
        /// <summary>
        /// List of strings with version description information (each item representing one line)
        /// </summary>
        public IEnumerable<string> TextItems
        {
            get { return (IEnumerable<string>)GetValue(TextItemsProperty); }
            set { SetValue(TextItemsProperty, value); }
        }

        /// <summary>
        /// Only Cancel sets this (to false); OK leaves it untouched.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.Register("DialogResult", typeof(bool?), typeof(SystemViewModel));
        /// <summary>
        /// Controls whether dialog has been aborted or closed
        /// </summary>
        public bool? DialogResult
        {
            get { return (bool?)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }

        private static Logger log = LoggerFactory.GetLogger(typeof(SystemViewModel));
        private Guid installationID;

        /// <summary>
        /// Gets ok command
        /// </summary>
        public RelayCommand OK { get; private set; }

        /// <summary>
        /// Copies the text to the clipboard and leaves the dialog open.
        /// </summary>
        public void OnOK()
        {
            CopyInformations();
        }

        /// <summary>
        /// Gets cancel command
        /// </summary>
        public RelayCommand Cancel { get; private set; }

        public void OnCancel()
        {
            DialogResult = false;
        }

        public SystemViewModel(Guid installationID)
        {
            this.installationID = installationID;

            Text = Resource1.System_PleaseWait;
            TextItems = new[] { Resource1.System_PleaseWait };

            // OK is enabled only when Text is neither empty nor the placeholder;
            // FireCanExecuteChanged must run after each Text change for this to be checked again.
            OK = new RelayCommand((param) =>
            {
                this.OnOK();
            }, (param) =>
            {
                return !Text.Equals(string.Empty) && !Text.Equals(Resource1.System_PleaseWait);
            });

            Cancel = new RelayCommand((param) =>
            {
                OnCancel();
            });

            // The fetch runs asynchronously, so the constructor returns while the placeholder is
            // still shown.
            GetInformations(SetInformations);
        }

        /// <summary>
        /// Runs the lookup on a new task so the UI thread is not blocked. The callback is called
        /// from that worker thread, and an unknown installation reports Error.Unknown with empty
        /// text.
        /// </summary>
        private void GetInformations(Action<Error, string> callback)
        {
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Action<Error, string>>(GetInformations), callback);
                return;
            }

            Task t = new Task(() =>
            {
                var installation = InstallationManager.GetInstance().GetInstallation(installationID);

                if (installation != null)
                {
                    // The query passes whether the current user has any configuration rights, so
                    // users with different rights may receive different text.
                    var result = installation.EntityAgent.GetInstallationInfo(installation.AuthAgent.HasCurrentUserAnyConfigurationRights(), VmsTimeout.Default);

                    callback(result.Result, result.ReturnValue);
                }
                else
                {
                    callback(Error.Unknown, String.Empty);
                }
            });
            t.Start();
        }

        /// <summary>
        /// Moves the result onto the dispatcher thread before touching dependency properties. On an
        /// error it clears both texts, which keeps OK disabled, and shows the error.
        /// </summary>
        private void SetInformations(Error error, string text)
        {
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Error, string>(SetInformations), error, text);
                return;
            }

            if (error != Error.OK)
            {
                Text = String.Empty;
                TextItems = new List<string>();
                OK.FireCanExecuteChanged();
                VmsDialogs.ShowError(String.Empty, null, error);
                return;
            }

            Text = text;

            // Lines are split on the environment newline with empty entries dropped, so blank
            // lines in the text do not appear in TextItems.
            var items = text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            TextItems = items;
            OK.FireCanExecuteChanged();
        }

        /// <summary>
        /// A clipboard failure is logged together with the full text and reported in an error
        /// dialog instead of being thrown.
        /// </summary>
        private void CopyInformations()
        {
            try
            {
                Clipboard.SetDataObject(Text);
            }
            catch (Exception e)
            {
                log.Warn("Copy", "Cannot copy product id to clipboard: " + e.GetType().Name);
                log.Warn("Copy", Text);
                VmsDialogs.ShowError(e.GetType().Name, String.Empty, null);
            }
        }

        /// <summary>
        /// Copies the text first and then shows a notice. After that it opens the mail application
        /// with the resource recipient and a subject formatted with the Windows user name, but no
        /// body.
        /// </summary>
        private void SendInformations()
        {
            CopyInformations();

            VmsDialogs.ShowInfo(Resource1.System_SendPopup, null);

            var to = Resource1.System_EMail_To;
            var subject = String.Format(Resource1.System_EMail_Subject, Environment.UserName);
            EnvironmentUtils.OpenMailApplication(to, null, subject, null, null);
        }
    }
}
