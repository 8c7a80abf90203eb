/*
 * Shows a toast listing the application's system events when a new one arrives, and hides it when
 * the list becomes empty. The collection-changed handler notes additions to the main window's
 * SystemEventList and asks DelayedExecutionManager to run DelayedAlarmCollectionChanged. That
 * method copies the list into SystemMessagesBinding on the dispatcher thread and then opens or
 * closes the toast. Open and Close apply the snooze rules through LastOccurence and TimeToSnooze.
 * The select-all flag and the custom button both act on the same shared event list.
 */
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.TextResources;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// Viewmodel für die Systemnachrichten
    /// </summary>
    public class SystemMessageToastMessageViewModel : ToastMessageViewModel
    {
        public SystemMessageToastMessageViewModel(Action openViewCallback, Action closeViewCallback) :
            base(openViewCallback, closeViewCallback)
        {
            // If building the content control fails, the error is only logged, so the toast is
            // still constructed with CustomControl left unset.
            try
            {
                CustomControl = new SystemMessageToastMessageContentControl();
            }
            catch (Exception ex)
            {
                Log.Error(nameof(SystemMessageToastMessageViewModel),
                    $"Error Initializing SystemMessageToastMessageContentControl: {ex.Message}");
            }

            SystemMessagesBinding = new ObservableCollection<SystemEventViewModel>();

            // SystemMessages
            ApplicationViewModel.ViewModel.MainWindow.SystemEventList.Elements.CollectionChanged += OnSystemMessagesCollectionChanged;

            // Titel und andere Texte setzen
            Caption = Resource1.ToastHeaderSystemMessages;

            SystemMessagesBinding = new ObservableCollection<SystemEventViewModel>();

            // DelayedExecutionManager anlegen
            DelayedExecutionManager.Create(this, DelayedAlarmCollectionChanged, 250, 10000);

            // Snooze Timer anzeigen
            ShowSnoozeTimeOptions = true;

            // Beschriftung des eigenen Buttons setzen
            CustomButtonCaption = Resource1.SystemRemoveSelected;
        }

        private static void OnIsEveryItemSelectedChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (!(source is SystemMessageToastMessageViewModel))
                return;

            if ((bool)e.NewValue)
            {
                // Mirrors the new value onto the shared list, so selecting all in the toast
                // selects all events there too.
                ApplicationViewModel.ViewModel.MainWindow.SystemEventList.IsEveryItemSelected = true;
            }
            else
            {
                ApplicationViewModel.ViewModel.MainWindow.SystemEventList.IsEveryItemSelected = false;
            }
        }
        public bool IsEveryItemSelected
        {
            get => (bool)GetValue(IsEveryItemSelectedProperty);
            set => SetValue(IsEveryItemSelectedProperty, value);
        }
        public static readonly DependencyProperty IsEveryItemSelectedProperty =
            DependencyProperty.Register(nameof(IsEveryItemSelected), typeof(bool), typeof(SystemMessageToastMessageViewModel), new UIPropertyMetadata(false, OnIsEveryItemSelectedChanged));


        public ObservableCollection<SystemEventViewModel> SystemMessagesBinding { get; private set; }

        /// <summary>
        /// Neue Nachricht?
        /// </summary>
        bool NewMessage;

        /// <summary>
        /// Reagiert auf das neuanlegen von Meldungen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSystemMessagesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (ConfigurationManager.Conf.IsEmbedded)
                return;

            // Only additions make the toast pop up. Removals and resets still refresh the list and
            // may close the toast.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                NewMessage = true;
            }

            // Anzeige der Systemnachricht aktualisieren
            DelayedExecutionManager.RequestExecution(this);
        }

        /// <summary>
        /// Aktualisiert die Anzeige der Systemnachricht
        /// </summary>
        private void DelayedAlarmCollectionChanged()
        {
            if (ConfigurationManager.Conf.IsEmbedded)
                return;

            //falls wir in einem falschen Thread sind, Dispatcher aufrufen, ansonsten direkt ausführen
            if (!Dispatcher.CheckAccess())
            {
                // The blocking Invoke re-enters this method on the dispatcher thread, where the
                // else branch does the work.
                Dispatcher.Invoke(new Action(DelayedAlarmCollectionChanged));
            }
            else
            {
                // Nachrichten laden
                SystemMessagesBinding.ClearAndAddRange(ApplicationViewModel.ViewModel.MainWindow.SystemEventList.Elements);

                // Systemnachricht anzeigen
                if (SystemMessagesBinding.Count == 0)
                {
                    // An empty list closes the toast whatever NewMessage says. A non-empty list
                    // opens it only if an Add arrived since the last run, so removals alone never
                    // reopen it.
                    Close();
                }
                else if (NewMessage)
                {
                    Open();
                }

                // Reset after every run, so a later change without an Add does not reopen the
                // toast.
                NewMessage = false;
            }
        }
        /// <summary>
        /// Init
        /// </summary>
        public override Error Init()
        {
            // The custom button removes the entries selected in the shared SystemEventList. The
            // command parameter is unused.
            CustomCommand = new RelayCommand(
                (param) =>
                {
                    ApplicationViewModel.ViewModel.MainWindow.SystemEventList.RemoveSelectedCommandHandler();
                });

            return base.Init();
        }

        /// <summary>
        /// Anzeige öffnen
        /// </summary>
        protected override void Open()
        {
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(Open));
                return;
            }

            // Suppressed while already open, while disabled in the configuration, or during the
            // snooze window. For example, if the toast was closed at 10:00 with TimeToSnooze 5, a
            // new message at 10:03 is ignored, while one at 10:06 opens the toast.
            if (IsOpen ||
                ConfigurationManager.Conf.DisableSystemMessageToastMessage ||
                LastOccurence.AddMinutes(TimeToSnooze) > DateTime.Now)
                return;

            // Each opening resets the snooze choice to DefaultSnoozeTime.
            SelectedSnoozeTime = DefaultSnoozeTime;

            IsOpen = true;
            base.Open();
        }
        /// <summary>
        /// Anzeige schließen
        /// </summary>
        protected override void Close()
        {
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(Close));
                return;
            }

            if (!IsOpen)
                return;

            // A snooze time of -1 switches the toast off in the configuration. Any other choice
            // clears that switch again.
            ConfigurationManager.Conf.DisableSystemMessageToastMessage = TimeToSnooze == -1;

            // The closing time starts the snooze window that Open checks against TimeToSnooze.
            LastOccurence = DateTime.Now;
            IsOpen = false;
            base.Close();
        }

    }
}
