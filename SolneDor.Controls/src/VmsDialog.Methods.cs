/*
 * Every way of showing a window or a message dialog goes through here. The Show and ShowDialog
 * overloads converge on a routine that may start an auto-close timer, assigns an owner, shows and
 * hides the window once, keeps it on screen and turns the wait cursor off while the window is up.
 * The message, question, error, warning and info helpers choose buttons and an image and then call
 * ShowMessageBox. ShowMessageBox moves to the UI thread when needed and shows the window built by
 * CreateDialogView, with a VmsDialogViewModel as its DataContext. The owner is the window set
 * explicitly through OwnerWindow, or else the application's active window.
 */
namespace SolneDor.Controls
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Timers;
    using System.Windows;
    using Base;
    using Timer = System.Timers.Timer;

    public static class VmsDialogs
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// This field holds the owner set through OwnerWindow. While it is null, the active window
        /// is used instead.
        /// </summary>
        private static Window WindowField;

        /// <summary>
        /// The delegate's signature matches the full ShowMessageBox overload, so that overload can
        /// be handed to DelegateUtils.Invoke and run on the UI thread.
        /// </summary>
        private delegate VmsDialogResult ShowMessageBoxDelegate(
            Window owner,
            string caption,
            string message,
            string desc,
            VmsDialogButtons buttons,
            VmsDialogImage image,
            string checkBoxCaption,
            ref bool isChecked,
            TimeSpan timeout = default(TimeSpan));

        /// <summary>
        /// This factory can be replaced. DoShowVmsDialog adds the wait-cursor, color and timeout
        /// handling only when the window it returns is a VmsDialog.
        /// </summary>
        public static Func<Window> CreateDialogView { private get; set; } = () => new VmsDialog();

        /// <summary>
        /// Each access builds a new delegate that points at the full ShowMessageBox overload.
        /// </summary>
        private static ShowMessageBoxDelegate ShowMsgBox
        {
            get
            {
                return new ShowMessageBoxDelegate(ShowMessageBox);
            }
        }

        public static Window OwnerWindow
        {
            get
            {
                // The result is null when there is no Application or no active window.
                // SingleOrDefault throws if more than one window reports IsActive.
                return WindowField ?? Application.Current?.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
            }
            set
            {
                WindowField = value;
            }
        }

        /// <summary>The name the counting and configuration dialogs use for <see cref="OwnerWindow"/>.</summary>
        public static Window DefaultWindow => OwnerWindow;

        public static void Show(Window window)
        {
            Show(OwnerWindow, window);
        }
        public static void Show(Window window, TimeSpan interval)
        {
            Show(OwnerWindow, window, interval);
        }
        public static void Show(
            Window owner,
            Window window)
        {
            // Minus one second means no timeout. Both show paths and CreateTimer start a timer
            // only when TotalSeconds is greater than -1.
            Show(owner, window, TimeSpan.FromSeconds(-1));
        }

        public static void Show(
            Window owner,
            Window window,
            TimeSpan interval)
        {
            // TimeSpan.Zero passes this check, which yields a 1 ms timer that closes the window
            // almost at once.
            if (interval.TotalSeconds > -1)
            {
                CreateTimer(window, interval);
            }

            SetWindowOwner(owner, window);

            // The window is shown and hidden once, so that it exists before EnsureWindowIsOnScreen
            // checks its position. It is then shown for real.
            window.Show();
            window.Hide();

            WindowPositionCheck.EnsureWindowIsOnScreen(window);

            // The wait cursor is turned off for the Show call. Because Show does not block, the
            // old state comes back right away, not when the window closes.
            var oldState = DelegateUtils.WaitCursor;
            DelegateUtils.WaitCursor = false;
            window.Show();
            DelegateUtils.WaitCursor = oldState;
            ColorUpdater.Update(window);
        }
        public static bool? ShowDialog(Window window)
        {
            return ShowDialog(OwnerWindow, window);
        }

        /// <summary>
        /// Only this public ShowDialog overload registers the window with ColorUpdater; the others
        /// leave that to the caller.
        /// </summary>
        public static bool? ShowDialog(Window window, TimeSpan interval)
        {
            //register for color updates but before showing window so no wrong color is flashed
            ColorUpdater.RegisterUpdate(window);
            ColorUpdater.Update(window);
            return ShowDialog(OwnerWindow, window, interval);
        }

        public static bool? ShowDialog(
            Window owner,
            Window window)
        {
            return ShowDialog(owner, window, TimeSpan.FromSeconds(-1));
        }

        public static bool? ShowDialog(
            Window owner,
            Window window,
            TimeSpan interval)
        {
            // Both this overload and ShowDialogCenteredOnOwner pass centeredOnOwner = true, so
            // every public ShowDialog path centers the window.
            return ShowDialog(owner, window, interval, true);
        }
        public static bool? ShowDialogCenteredOnOwner(
            Window owner,
            Window window,
            TimeSpan interval)
        {
            return ShowDialog(owner, window, interval, true);
        }

        public static bool? ShowDialogCenteredOnOwner(Window owner, Window window)
        {
            return ShowDialogCenteredOnOwner(owner, window, TimeSpan.FromSeconds(-1));
        }
        /// <summary>
        /// The shared modal routine has the same timer, owner and on-screen steps as Show, and adds
        /// centering. It returns the window's dialog result, or null if showing it threw.
        /// </summary>
        private static bool? ShowDialog(
            Window owner,
            Window window,
            TimeSpan interval,
            bool centeredOnOwner)
        {
            if (interval.TotalSeconds > -1)
            {
                CreateTimer(window, interval);
            }

            SetWindowOwner(owner, window);

            window.Show();
            window.Hide();

            // For CAM, the window is centered horizontally on the mouse pointer, with its top edge
            // at the pointer. With the pointer at X 500 and a window Width of 300, Left becomes
            // 350.
            if (centeredOnOwner)
            {
                if (ProductInfo.CurrentProduct == Product.CAM)
                {
                    var mousePos = System.Windows.Forms.Control.MousePosition;

                    window.Left = mousePos.X - window.Width / 2;
                    window.Top = mousePos.Y;
                }
                else
                {
                    var viewModel = window.DataContext as SolneDor.Controls.ViewModels.WindowPositioningViewModel;
                    // For other products, CenterOwner is requested. If the DataContext is a
                    // WindowPositioningViewModel and an owner exists, the view model's position
                    // properties are set as well.
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    if (viewModel != null && owner != null)
                    {
                        // Example: an owner with Left 100 and Width 800 and a window Width of 400
                        // give 100 + (800 − 400) / 2 = 300. Top is computed the same way from the
                        // heights.
                        viewModel.WindowPositionLeft = (owner.Left + (owner.Width - window.Width) / 2);
                        viewModel.WindowPositionTop = (owner.Top + (owner.Height - window.Height) / 2);
                    }
                }
            }

            WindowPositionCheck.EnsureWindowIsOnScreen(window);

            var oldState = DelegateUtils.WaitCursor;
            DelegateUtils.WaitCursor = false;
            bool? retVal = null;
            // An exception from ShowDialog is logged at info level and not rethrown. The caller
            // then gets null, and the wait cursor is still restored.
            try
            {
                retVal = window.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.Info("ShowDialog", $"{ex.GetType().Name}: {ex.Message}");
                Log.Info("ShowDialog", ex.Source);
            }
            DelegateUtils.WaitCursor = oldState;
            return retVal;
        }

        private static void SetWindowOwner(Window owner, Window window)
        {
            // With no explicit owner, CAM uses DelegateUtils.MainWindow and other products use
            // OwnerWindow, which can itself be null.
            if (owner == null)
            {
                if (ProductInfo.CurrentProduct == Product.CAM)
                {
                    window.Owner = DelegateUtils.MainWindow;
                }
                else
                {
                    window.Owner = OwnerWindow;
                }
            }
            else
            {
                window.Owner = owner;
            }
        }
        public static VmsDialogResult ShowMessageBox(
            Window owner,
            string caption,
            string message,
            string desc,
            VmsDialogButtons buttons,
            VmsDialogImage image,
            string checkBoxCaption,
            ref bool isChecked,
            TimeSpan timeout = default(TimeSpan))
        {
            // Off the UI thread, the call is repeated through DelegateUtils.Invoke with the same
            // arguments, and the object it returns is cast back to the result.
            if (!DelegateUtils.CheckAccess())
            {
                return
                    (VmsDialogResult)
                    DelegateUtils.Invoke(
                        ShowMsgBox,
                        owner,
                        caption,
                        message,
                        desc,
                        buttons,
                        image,
                        checkBoxCaption,
                        isChecked,
                        timeout);
            }

            VmsDialogViewModel vm = new VmsDialogViewModel(
                caption,
                message,
                desc,
                checkBoxCaption,
                buttons,
                image);
            // The caption, texts, buttons and image travel to the dialog only through this view
            // model.
            return DoShowVmsDialog(owner, vm, ref isChecked, timeout);
        }
        #region Utility methods
        private static VmsDialogResult DoShowVmsDialog(
            Window owner,
            VmsDialogViewModel vm,
            ref bool isChecked,
            TimeSpan timeout = default(TimeSpan))
        {
            // A new window is created for every message.
            Window view = CreateDialogView();
            bool is_vms_dialog = view is VmsDialog;
            // The owner is set only when one is given; a null owner leaves the view unowned at
            // this point.
            if (owner != null)
            {
                view.Owner = owner;
            }
            view.DataContext = vm;

            WindowPositionCheck.EnsureWindowIsOnScreen(view);

            // Only a VmsDialog gets the wait-cursor suspension, the color registration and the
            // timeout. Any other window from CreateDialogView is shown modally, and the timeout is
            // ignored.
            if (is_vms_dialog)
            {

                var oldState = DelegateUtils.WaitCursor;
                DelegateUtils.WaitCursor = false;
                ColorUpdater.RegisterUpdate(view);
                ColorUpdater.Update(view);
                // A positive timeout goes through the private ShowDialog. That path starts a
                // closing timer and also assigns the owner, centers the window and checks it is on
                // screen again. The default zero timeout shows the dialog directly, with no timer.
                if (timeout > default(TimeSpan))
                {
                    ShowDialog(view.Owner, view, timeout);
                }
                else
                {
                    view.ShowDialog();
                }
                // Colors are updated again after the dialog closes.
                ColorUpdater.Update(view);
                DelegateUtils.WaitCursor = oldState;
            }
            else
            {
                view.ShowDialog();
            }

            // Both outputs come from the view model, not from the window's DialogResult. When the
            // timer closes the dialog, the caller gets whatever vm.Result held at that moment.
            isChecked = vm.CheckBoxChecked;
            return vm.Result;
        }

        #region Raw MessageBox
        public static VmsDialogResult ShowMessageBox(
            string caption,
            string message,
            VmsDialogButtons buttons,
            VmsDialogImage image)
        {
            // This overload has no checkbox, so its state is thrown away.
            bool isChecked = false;
            return ShowMessageBox(
                OwnerWindow,
                caption,
                message,
                string.Empty,
                buttons,
                image,
                string.Empty,
                ref isChecked);
        }
        #endregion
        #region Question
        public static VmsDialogResult ShowQuestion(
            Window owner,
            string message,
            string description,
            bool cancelAvailable,
            VmsDialogImage image,
            string checkBoxCaption,
            ref bool isChecked)
        {
            // The buttons are Yes and No, plus Cancel when cancelAvailable is true. The caption is
            // always left empty.
            VmsDialogButtons buttons = (VmsDialogButtons)(cancelAvailable
                                                       ? Base.VmsDialogButtons.No | Base.VmsDialogButtons.Cancel | Base.VmsDialogButtons.Yes
                                                       : Base.VmsDialogButtons.No | Base.VmsDialogButtons.Yes);
            return ShowMessageBox(
                owner: owner,
                caption: string.Empty,
                message: message,
                desc: description,
                buttons: buttons,
                image: image,
                checkBoxCaption: checkBoxCaption,
                isChecked: ref isChecked);
        }

        /// <summary>
        /// Unlike the overload above, this one always uses the Question image and accepts a
        /// timeout.
        /// </summary>
        public static VmsDialogResult ShowQuestion(
            Window owner,
            string message,
            string description,
            bool cancelAvailable,
            string checkBoxCaption,
            ref bool isChecked,
            TimeSpan timeout = default(TimeSpan))
        {
            VmsDialogButtons buttons = (VmsDialogButtons)(cancelAvailable
                                                       ? Base.VmsDialogButtons.No | Base.VmsDialogButtons.Cancel | Base.VmsDialogButtons.Yes
                                                       : Base.VmsDialogButtons.No | Base.VmsDialogButtons.Yes);
            return ShowMessageBox(
                owner: owner,
                caption: string.Empty,
                message: message,
                desc: description,
                buttons: buttons,
                image: VmsDialogImage.Question,
                checkBoxCaption: checkBoxCaption,
                isChecked: ref isChecked,
                timeout: timeout);
        }

        /// <summary>
        /// The checkbox is hidden by an empty caption, and its state is dropped.
        /// </summary>
        public static VmsDialogResult ShowQuestion(
            Window owner,
            string message,
            string description = "",
            bool cancelAvailable = false,
            TimeSpan timeout = default(TimeSpan))
        {
            bool check = false;

            return ShowQuestion(
                        owner,
                        message,            //message
                        description,        //description
                        cancelAvailable,   //cancelButton
                        string.Empty,                //checkboxCaption
                        ref check,           //checkboxChecked
                        timeout);
        }
        /// <summary>
        /// This overload has no timeout and uses OwnerWindow as the owner.
        /// </summary>
        public static VmsDialogResult ShowQuestion(
            string message,
            string description = "",
            bool cancelAvailable = false)
        {
            return ShowQuestion(
                OwnerWindow,
                message,
                description,
                cancelAvailable);
        }
        /// <summary>
        /// This overload has no timeout, and isChecked is passed through by reference so the caller
        /// sees the checkbox state.
        /// </summary>
        public static VmsDialogResult ShowQuestion(
            string message,
            string description,
            bool cancelAvailable,
            string checkBoxCaption,
            ref bool isChecked)
        {
            return ShowQuestion(
                        OwnerWindow,
                        message,        //message
                        description,    //description
                        cancelAvailable,//cancelButton
                        checkBoxCaption,            //checkboxCaption
                        ref isChecked);         //checkboxChecked
        }
        #endregion
        #region Error
        /// <summary>
        /// The dialog offers Ignore and Retry. The message, error and description are merged by
        /// CommonStrings.FormatError into the description field, and the message field stays empty.
        /// </summary>
        public static VmsDialogResult ShowErrorWithIgnore(
            string message,
            string description,
            Error error)
        {
            VmsDialogButtons buttons = Base.VmsDialogButtons.Ignore | Base.VmsDialogButtons.RetryOnly;

            VmsDialogImage image = Base.VmsDialogImage.Error;

            string desc = CommonStrings.FormatError(message, error, description);

            bool check = false;
            return ShowMessageBox(
                        OwnerWindow,
                        caption: string.Empty,
                        message: string.Empty,
                        desc: desc,
                        buttons: buttons,
                        image: image,
                        checkBoxCaption: string.Empty,
                        isChecked: ref check);
        }
        /// <summary>
        /// The dialog has only an OK button. The merged error text goes into the description field,
        /// as in ShowErrorWithIgnore.
        /// </summary>
        public static VmsDialogResult ShowError(
            Window owner,
            string message,
            string description = "",
            Error error = null)
        {
            VmsDialogButtons buttons = Base.VmsDialogButtons.OkOnly;

            VmsDialogImage image = Base.VmsDialogImage.Error;

            string desc = CommonStrings.FormatError(message, error, description);

            bool check = false;
            return ShowMessageBox(
                        owner,
                        caption: string.Empty,
                        message: string.Empty,
                        desc: desc,
                        buttons: buttons,
                        image: image,
                        checkBoxCaption: string.Empty,
                        isChecked: ref check);
        }

        public static VmsDialogResult ShowError(
            string message,
            string description = "",
            Error error = null)
        {
            return ShowError(OwnerWindow, message, description, error);
        }

        public static VmsDialogResult ShowError(Window owner, string message)
        {
            return ShowError(owner, message, string.Empty, null);
        }
        #endregion
        #region Warning
        public static VmsDialogResult ShowWarning(
            string message,
            string description = "",
            Error error = null)
        {
            bool check = false;
            return ShowWarning(
                        message,
                        description,
                        error,
                        string.Empty,
                        ref check);
        }

        /// <summary>
        /// Unlike the error helpers, the formatted text goes into the message field and the
        /// description stays empty. The owner is always OwnerWindow.
        /// </summary>
        public static VmsDialogResult ShowWarning(
            string message,
            string description,
            Error error,
            string checkBoxCaption,
            ref bool isChecked)
        {
            var desc = CommonStrings.FormatError(message, error, description);
            return ShowMessageBox(
                        OwnerWindow,
                        caption: string.Empty,
                        message: desc,
                        desc: string.Empty,
                        buttons: Base.VmsDialogButtons.OkOnly,
                        image: Base.VmsDialogImage.Warning,
                        checkBoxCaption: checkBoxCaption,
                        isChecked: ref isChecked);
        }
        #endregion
        #region Info
        /// <summary>
        /// Every ShowInfo overload ends in the owner-taking overload with a checkbox. With an empty
        /// caption, the checkbox state is thrown away.
        /// </summary>
        public static VmsDialogResult ShowInfo(
            string message,
            string description,
            string checkBoxCaption,
            ref bool isChecked)
        {
            return ShowInfo(
                        OwnerWindow,
                        message,
                        description,
                        checkBoxCaption,
                        ref isChecked);
        }

        public static VmsDialogResult ShowInfo(
            Window owner,
            string message,
            string description)
        {
            bool isChecked = false;
            return ShowInfo(
                        owner: owner,
                        message: message,
                        description: description,
                        checkBoxCaption: string.Empty,
                        isChecked: ref isChecked);
        }

        public static VmsDialogResult ShowInfo(
            string message,
            string description = "")
        {
            bool isChecked = false;
            return ShowInfo(
                        owner: OwnerWindow,
                        message: message,
                        description: description,
                        checkBoxCaption: string.Empty,
                        isChecked: ref isChecked);
        }

        /// <summary>
        /// The dialog has one OK button and the Information image. The message and description are
        /// passed through as they are.
        /// </summary>
        public static VmsDialogResult ShowInfo(
            Window owner,
            string message,
            string description,
            string checkBoxCaption,
            ref bool isChecked)
        {
            return ShowMessageBox(
                        owner,
                        caption: string.Empty,
                        message: message,
                        desc: description,
                        buttons: Base.VmsDialogButtons.OkOnly,
                        image: Base.VmsDialogImage.Information,
                        checkBoxCaption: checkBoxCaption,
                        isChecked: ref isChecked);
        }

        #endregion

        #region Input
        /// <summary>
        /// The name dialog is shown through ShowDialog(window), so SetWindowOwner chooses the owner
        /// starting from OwnerWindow. The view model's Left is set to 100.
        /// </summary>
        public static InputResult ShowInput(
            Window owner,
            string message,
            string description,
            string defaultValue)
        {
            GetNameViewModel vm = new GetNameViewModel();
            vm.Message = message;
            vm.Name = defaultValue;
            vm.Left = 100;

            InputResult ret = new InputResult();
            bool? retval;

            retval = ShowDialog(new GetNameView() { DataContext = vm, WindowStartupLocation = WindowStartupLocation.CenterOwner });

            // Only a true dialog result returns Ok with the edited name. False, or null from a
            // failed show, returns Cancel and leaves Input unset.
            if (retval.HasValue && retval.Value)
            {
                ret.Result = VmsDialogResult.Ok;
                ret.Input = vm.Name;
            }
            else
            {
                ret.Result = VmsDialogResult.Cancel;
            }

            return ret;
        }

        public static InputResult ShowInput(
            string message,
            string description,
            string defaultValue)
        {
            return ShowInput(OwnerWindow,
                             message,
                             description,
                             defaultValue);
        }

        public static InputResult ShowInput(
            Window owner,
            string title,
            string message,
            string description,
            string defaultValue)
        {
            GetNameView view = new GetNameView();
            GetNameViewModel vm = new GetNameViewModel();
            vm.Message = message;
            vm.Name = defaultValue;
            // The owner must not be null. The cast applies to the difference, and then integer
            // division follows. For an owner of 800×600 and a view of 400×200, Left and Top are
            // both 200.
            vm.Left = (int)(owner.Width - view.Width) / 2;
            vm.Top = (int)(owner.Height - view.Height) / 2;
            // The same title fills both the Title and TitleWithColon properties.
            vm.Title = title;
            vm.TitleWithColon = title;
            view.DataContext = vm;

            InputResult ret = new InputResult();
            bool? retval;
            // Because this is the single-argument ShowDialog, ownership is resolved from
            // OwnerWindow.
            retval = ShowDialog(view);
            if (retval.HasValue && retval.Value)
            {
                ret.Result = VmsDialogResult.Ok;
                ret.Input = vm.Name;
            }
            else
            {
                ret.Result = VmsDialogResult.Cancel;
            }

            return ret;
        }

        #endregion

        /// <summary>
        /// Returns Ok only when the dialog result is true; false or null gives Cancel. A null list
        /// throws at the loop.
        /// </summary>
        public static VmsDialogResult ShowMessages(string message, System.Collections.Generic.List<string> messagesToDisplay, VmsDialogImage image)
        {
            DisplayMessagesViewModel vm = new DisplayMessagesViewModel(message, image);

            foreach (var m in messagesToDisplay)
            {
                // Each message is appended with a trailing CRLF after any text Messages already
                // holds. For the list "a" and "b", "a\r\nb\r\n" is added.
                vm.Messages = vm.Messages + m + "\r\n";
            }

            bool? retval = ShowDialog(new DisplayMessagesView() { DataContext = vm, WindowStartupLocation = WindowStartupLocation.CenterOwner });

            if (retval.HasValue && retval.Value)
            {
                return VmsDialogResult.Ok;
            }

            return VmsDialogResult.Cancel;
        }

        #region Timer

        /// <summary>
        /// System.Timers.Timer fires on a thread-pool thread. Its interval must be positive, so Max
        /// raises TimeSpan.Zero to 1 ms.
        /// </summary>
        private static void CreateTimer(Window window, TimeSpan interval)
        {
            if (interval.TotalSeconds > -1)
            {
                var timer = new Timer(Math.Max(1, interval.TotalMilliseconds));
                // The local function captures the window, so the handler knows which window to
                // close.
                void TimerElapsed(object s, ElapsedEventArgs e) => OnTimerElapsed(s, e, window);
                timer.Elapsed += TimerElapsed;
                timer.Start();
            }
        }

        private static void OnTimerElapsed(object sender, ElapsedEventArgs e, Window window)
        {
            // Elapsed runs off the UI thread, so the handler sends itself through
            // DelegateUtils.Invoke before touching the window.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<object, ElapsedEventArgs, Window>(OnTimerElapsed), sender, e, window);
                return;
            }

            // The timer is stopped and disposed after Close, so each timer closes its window only
            // once.
            window.Close();

            var timer = sender as Timer;
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
        }

        #endregion

        #endregion Utility methods
    }
}
