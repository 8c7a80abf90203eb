/*
 * Shows a product identifier for one installation and lets the user copy it. ProductID starts as a
 * placeholder text. BeginGetMachineID asks the installation's entity agent for the machine ID on a
 * background task, and the continuation goes back to the UI thread to set ProductID or to show an
 * error and set it to Unknown. CopyCommand puts the current ProductID on the clipboard and logs
 * and reports failures.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.TextResources;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SolneDor.ClientUI.ViewModels
{
    public class ProductIDViewModel : DependencyObject
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ProductIDViewModel));

        private Guid _installationID;

        // ProductID
        public static readonly DependencyProperty ProductIDProperty = DependencyProperty.Register("ProductID", typeof(string), typeof(ProductIDViewModel));

        public string ProductID
        {
            get { return (string)GetValue(ProductIDProperty); }
            set { SetValue(ProductIDProperty, value); }
        }

        // CopyCommand
        public ICommand CopyCommand { get; private set; }

        // constructor
        public ProductIDViewModel(Guid installationID)
        {
            _installationID = installationID;
            // Placeholder shown until the machine ID request completes.
            ProductID = Resource1.ProductIDViewProductID;
            CopyCommand = new RelayCommand(Copy);
        }

        private void Copy(object obj)
        {
            try
            {
                // Clipboard access can throw, for example while another process holds the
                // clipboard, so failures are caught here.
                Clipboard.SetDataObject(ProductID);
            }
            catch (Exception e)
            {
                Log.Warn("Copy", "Cannot copy product id to clipboard: " + e.GetType().Name);
                Log.Warn("Copy", "Product id: " + ProductID);
                VmsDialogs.ShowError(e.GetType().Name, string.Empty);
            }
        }

        // GetMachineID
        public void BeginGetMachineID()
        {
            // Looks up the installation by the ID stored when this object was created.
            GetMachineID(InstallationManager.GetInstance().GetInstallation(_installationID).EntityAgent);
        }

        public void GetMachineID(IEntityAgent agent)
        {
            Task<MethodResult<string>> task = new Task<MethodResult<string>>(agent.GetMachineID);
            // The continuation is attached before Start, so it runs after the agent call ends,
            // whether that call succeeded or threw.
            task.ContinueWith(GetMachineIDCallback);
            task.Start();
        }

        private void GetMachineIDCallback(Task<MethodResult<string>> task)
        {
            // The continuation runs on a thread-pool thread, so it calls itself again
            // synchronously on the dispatcher.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<Task<MethodResult<string>>>(GetMachineIDCallback), task);
                return;
            }

            // Checked before Result, because reading Result on a faulted task would rethrow the
            // exception.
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
    }
}
