/*
 * Shows a product ID text for one installation and lets the user copy it. ProductID starts as a
 * resource text. GetMachineID runs the agent's GetMachineID on a task, and its continuation moves
 * to the UI thread. There it either stores the returned ID or shows an error and sets ProductID to
 * the Unknown resource.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.TextResources;


namespace SolneDor.ClientUI
{
    public class ProductIDViewModel : DependencyObject
    {
        #region Attributes

        private static Logger log = LoggerFactory.GetLogger(typeof(ProductIDViewModel));

        private Guid installationID;

        public static readonly DependencyProperty ProductIDProperty =
            DependencyProperty.Register("ProductID", typeof(string), typeof(ProductIDViewModel));
        #endregion
        #region Properties
        
        public string ProductID
        {
            get
            {
                return (string)GetValue(ProductIDProperty);
            }
            set
            {
                SetValue(ProductIDProperty, value);
            }
        }
        public ICommand CopyCommand { get; private set; }
        #endregion
        #region Public Methods

        public ProductIDViewModel(Guid installationID)
        {
            this.installationID = installationID;
            ProductID = Resource1.ProductIDViewProductID;
            this.CopyCommand = new RelayCommand(Copy);
        }
        /// <summary>
        /// Any exception from the clipboard is logged with its type name and the current ID and
        /// shown in a dialog, and ProductID stays unchanged.
        /// </summary>
        private void Copy(object obj)
        {
            try
            {
                Clipboard.SetDataObject(ProductID);
            }
            catch (Exception e)
            {
                log.Warn("Copy", "Cannot copy product id to clipboard: " + e.GetType().Name);
                log.Warn("Copy", "Product id: " + ProductID);
                VmsDialogs.ShowError(e.GetType().Name);
            }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Returns as soon as the task has started; the result arrives later through
        /// GetMachineIDCallback.
        /// </summary>
        public void BeginGetMachineID()
        {
            GetMachineID(InstallationManager.GetInstance().GetInstallation(this.installationID).EntityAgent);
        }
        public void GetMachineID(IEntityAgent agent)
        {
            // The task is created unstarted and gets its continuation before Start, so the
            // continuation runs on every outcome, including a faulted task.
            Task<MethodResult<string>> task = new Task<MethodResult<string>>(() => { return agent.GetMachineID(); });
            task.ContinueWith(GetMachineIDCallback);
            task.Start();
        }
        private void GetMachineIDCallback(Task<MethodResult<string>> task)
        {
            // The continuation may run off the UI thread, and ProductID is a dependency property,
            // so the work is re-run on the dispatcher.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<MethodResult<string>>>(GetMachineIDCallback), task);
                return;
            }

            // The fault check must come before reading task.Result, which would throw on a faulted
            // task. task.Exception is an AggregateException, so that wrapper's type name is what
            // the dialog shows.
            if (task.Exception != null)
            {
                VmsDialogs.ShowError(Resource1.ErrorException, task.Exception.GetType().Name);
                ProductID = Resource1.Unknown;
                return;
            }

            if (task.Result.Result != Error.OK)
            {
                VmsDialogs.ShowError(Resource1.ErrorMessage_Default, string.Empty, task.Result.Result);
                ProductID = Resource1.Unknown;
                return;
            }

            ProductID = task.Result.ReturnValue;
        }
        #endregion
    }
}
