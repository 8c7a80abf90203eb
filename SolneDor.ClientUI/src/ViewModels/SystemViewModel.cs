/*
 * Loads installation information in the background when it is created and shows it as full text
 * and as a list of lines. The constructor starts GetInformations, which runs the query on a Task
 * and passes the result to SetInformations. SetInformations moves back to the UI thread, fills or
 * clears the properties and refreshes the Ok command. Ok copies the text to the clipboard and
 * Cancel sets DialogResult to false.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ClientUI.ViewModels
{
    public class SystemViewModel : DependencyObject
    {
        /// <summary>
        /// Used only to record clipboard failures.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(SystemViewModel));

        private Guid _installationID;
        #region Properties

        /// <summary>
        /// Holds the please-wait placeholder until loading finishes, the loaded text on success,
        /// and an empty string on failure.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text"
                                        , typeof(string)
                                        , typeof(SystemViewModel)
                                        , new UIPropertyMetadata(string.Empty));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// The lines of Text, split on Environment.NewLine with empty lines dropped.
        /// </summary>
        public static readonly DependencyProperty TextItemsProperty =
            DependencyProperty.Register("TextItems"
                                        , typeof(IEnumerable<string>)
                                        , typeof(SystemViewModel)
                                        , new UIPropertyMetadata(null));
        public IEnumerable<string> TextItems
        {
            get { return (IEnumerable<string>)GetValue(TextItemsProperty); }
            set { SetValue(TextItemsProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so it starts as null; only Cancel sets it.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register("DialogResult",
                                        typeof(bool?),
                                        typeof(SystemViewModel));
        public bool? DialogResult
        {
            get { return (bool?)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }
        #endregion

        public RelayCommand Ok { get; private set; }
        public void OnOk()
        {
            CopyInformations();
        }

        public RelayCommand Cancel { get; private set; }
        public void OnCancel()
        {
            DialogResult = false;
        }

        /// <summary>
        /// Ok stays disabled while Text is empty or still the placeholder.
        /// </summary>
        public SystemViewModel(Guid installationID)
        {
            _installationID = installationID;
            Text = Resource1.System_PleaseWait;
            TextItems = new string[] { Resource1.System_PleaseWait };

            Ok = new RelayCommand(param => OnOk()
                , param => !Text.Equals(string.Empty) && !Text.Equals(Resource1.System_PleaseWait));
            Cancel = new RelayCommand(param => OnCancel());

            GetInformations(SetInformations);
        }

        /// <summary>
        /// If called off the UI thread, it re-invokes itself there first. The query then runs on a
        /// Task, so the callback is called from a worker thread. A missing installation reports
        /// Error.Unknown with empty text.
        /// </summary>
        private void GetInformations(Action<Error, string> callback)
        {
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Action<Error, string>>(GetInformations), callback);
            }
            else
            {
                var task = new System.Threading.Tasks.Task(() =>
                    {
                        InstallationFacade instFacade = InstallationManager.GetInstance().GetInstallation(_installationID);
                        if (instFacade != null)
                        {
                            // Passes whether the current user has any configuration rights.
                            var result = instFacade.EntityAgent.GetInstallationInfo(instFacade.AuthAgent.HasCurrentUserAnyConfigurationRights(), VmsTimeout.Default);
                            callback(result.Result, result.ReturnValue);
                        }
                        else
                        {
                            callback(Error.Unknown, string.Empty);
                        }
                    });
                task.Start();
            }
        }

        /// <summary>
        /// Marshals back to the UI thread before touching dependency properties. On error it clears
        /// the text and list, refreshes Ok so it disables, and shows the error. On success it fills
        /// both and refreshes Ok.
        /// </summary>
        private void SetInformations(Error error, string text)
        {
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Error, string>(SetInformations), error, text);
            }
            else
            {
                if (error != Error.OK)
                {
                    Text = string.Empty;
                    TextItems = new List<string>();
                    Ok.FireCanExecuteChanged();

                    VmsDialogs.ShowError(string.Empty, null, error);
                }
                else
                {
                    Text = text;
                    string[] items = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    TextItems = items;
                    Ok.FireCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Clipboard failures are logged with the exception type and the text, then shown in an
        /// error dialog instead of being thrown.
        /// </summary>
        private void CopyInformations()
        {
            try
            {
                Clipboard.SetDataObject(Text);
            }
            catch (Exception ex)
            {
                Log.Warn("Copy", "Cannot copy product id to clipboard: " + ex.GetType().Name);
                Log.Warn("Copy", Text);

                VmsDialogs.ShowError(ex.GetType().Name, string.Empty, null);
            }
        }

        /// <summary>
        /// Copies the text first, then shows an info popup, then opens the mail application with
        /// the address from resources and a subject that includes the Windows user name.
        /// </summary>
        private void SendInformations()
        {
            CopyInformations();

            VmsDialogs.ShowInfo(Resource1.System_SendPopup, null);

            string to = Resource1.System_EMail_To;
            string subject = string.Format(Resource1.System_EMail_Subject, Environment.UserName);

            EnvironmentUtils.OpenMailApplication(to, null, subject, null, null);
        }
    }
}
