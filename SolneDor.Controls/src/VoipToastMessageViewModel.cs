/*
 * Toast view model for VoIP calls that exposes the call duration, the pending-call count and the
 * connected party as bindable dependency properties, along with accept and decline commands. Init
 * creates the commands after the base initialization has run. The commands forward to the
 * OnAcceptCall and OnDeclineCall delegates that the owner assigns. The Update methods can be
 * called from any thread, because each one reruns itself on the dispatcher thread before setting
 * its property.
 */
using System.Windows;
using SolneDor.Base;

namespace SolneDor.Controls
{
    public class VoipToastMessageViewModel : ToastMessageViewModel
    {
        /// <summary>
        /// Reads "00:00:00" until UpdateCallDuration first stores a value.
        /// </summary>
        public static readonly DependencyProperty CallDurationProperty =
            DependencyProperty.Register("CallDuration", typeof (string), typeof (VoipToastMessageViewModel),
                new UIPropertyMetadata("00:00:00"));

        /// <summary>
        /// Starts at 0 until UpdateNumberOfPendingCalls is called.
        /// </summary>
        public static readonly DependencyProperty NumberOfPendingCallsProperty =
            DependencyProperty.Register("NumberOfPendingCalls", typeof (int), typeof (VoipToastMessageViewModel),
                new UIPropertyMetadata(0));

        public static readonly DependencyProperty ConnectedToNameProperty =
            DependencyProperty.Register("ConnectedToName", typeof (string), typeof (VoipToastMessageViewModel),
                new UIPropertyMetadata(""));

        public VoipToastMessageViewModel()
        {
            // The caption is fixed at construction from the resource text.
            Caption = TextResources.Resource1.ToastMessage_Caption_VoIP;
        }

        public string CallDuration
        {
            get { return (string) GetValue(CallDurationProperty); }
            set { SetValue(CallDurationProperty, value); }
        }

        public int NumberOfPendingCalls
        {
            get { return (int) GetValue(NumberOfPendingCallsProperty); }
            set { SetValue(NumberOfPendingCallsProperty, value); }
        }

        public string ConnectedToName
        {
            get { return (string) GetValue(ConnectedToNameProperty); }
            set { SetValue(ConnectedToNameProperty, value); }
        }

        /// <summary>
        /// Both command properties stay null until Init runs, so a binding that is evaluated
        /// earlier finds no command.
        /// </summary>
        public System.Windows.Input.ICommand AcceptCallCommand { get; protected set; }
        public System.Windows.Input.ICommand DeclineCallCommand { get; protected set; }

        /// <summary>
        /// Assigned by the owner; if a delegate is left null, the matching command does nothing
        /// because the handlers invoke it null-conditionally.
        /// </summary>
        public System.Action OnAcceptCall;

        public System.Action OnDeclineCall;

        /// <summary>Initialized texts and commands</summary>
        /// <returns>Error</returns>
        public override Error Init()
        {
            // The base Error is returned unchanged, and the commands are created whatever that
            // result is.
            var result = base.Init();

            InitCommands();

            return result;
        }

        private void InitCommands()
        {
            AcceptCallCommand = new RelayCommand(param => AcceptCallCommandHandler());
            DeclineCallCommand = new RelayCommand(param => DeclineCallCommandHandler());
        }

        private void AcceptCallCommandHandler()
        {
            OnAcceptCall?.Invoke();
        }

        private void DeclineCallCommandHandler()
        {
            OnDeclineCall?.Invoke();
        }

        /// <summary>
        /// Update the call duration
        /// </summary>
        /// <param name="duration">Duration</param>
        public void UpdateCallDuration(Duration duration)
        {
            // Dependency properties must be set on the thread that owns the Dispatcher. A call
            // from another thread reruns this method synchronously through Dispatcher.Invoke and
            // then returns, so the assignment happens exactly once, on the owning thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new System.Action<Duration>(UpdateCallDuration), duration);
                return;
            }

            // Duration formats its TimeSpan as text; for example, 65 seconds shows as "00:01:05".
            CallDuration = duration.ToString();
        }

        /// <summary>
        /// Update the number of pending calls
        /// </summary>
        /// <param name="value">Value</param>
        public void UpdateNumberOfPendingCalls(int value)
        {
            if (!Dispatcher.CheckAccess())
            {
                // Same hop onto the dispatcher thread as in UpdateCallDuration.
                Dispatcher.Invoke(new System.Action<int>(UpdateNumberOfPendingCalls), value);
                return;
            }

            NumberOfPendingCalls = value;
        }

        /// <summary>
        /// Update who is the call connected to
        /// </summary>
        /// <param name="name">Name of the connected</param>
        public void UpdateConnectedToInfo(string name)
        {
            if (!Dispatcher.CheckAccess())
            {
                // Same hop onto the dispatcher thread as in UpdateCallDuration.
                Dispatcher.Invoke(new System.Action<string>(UpdateConnectedToInfo), name);
                return;
            }

            ConnectedToName = name;
        }
    }
}
