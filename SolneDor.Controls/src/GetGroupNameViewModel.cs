/*
 * Extends the name prompt with a list of Active Directory groups to choose a group name from. The
 * list is offered only when the installation's current license enables Active Directory login.
 * Groups are fetched from the domain on a background task, and the continuation moves back to the
 * Dispatcher thread. It then either fills AdGroups sorted by name or, on failure, turns
 * IsAdSupported off. Picking a group copies its Name into the inherited Name property.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using SolneDor.TextResources;
using Control = System.Windows.Controls.Control;

namespace SolneDor.Controls
{
    public class GetGroupNameViewModel : GetNameViewModel
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static readonly DependencyProperty SelectedAdGroupProperty = DependencyProperty.Register(
            "SelectedAdGroup", typeof(Principal), typeof(GetGroupNameViewModel),
            new UIPropertyMetadata(null, OnSelectedAdGroupChanged));
        public static readonly DependencyProperty IsAdSupportedProperty = DependencyProperty.Register(
            "IsAdSupported", typeof(bool),
            typeof(GetGroupNameViewModel), new UIPropertyMetadata(false));


        /// <summary>
        /// A null selection leaves Name unchanged, so clearing the selection keeps the last copied
        /// or typed name.
        /// </summary>
        private static void OnSelectedAdGroupChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            GetGroupNameViewModel viewModel = source as GetGroupNameViewModel;
            if( viewModel != null )
            {
                Principal principal = args.NewValue as Principal;
                if (principal != null)
                {
                    viewModel.Name = principal.Name;
                }
            }
        }

        public ObservableCollection<Principal> AdGroups { get; set; }

        public Principal SelectedAdGroup
        {
            get { return (Principal) GetValue(SelectedAdGroupProperty); }
            set { SetValue(SelectedAdGroupProperty, value); }
        }

        public bool IsAdSupported
        {
            get { return (bool) GetValue(IsAdSupportedProperty); }
            set { SetValue(IsAdSupportedProperty, value); }
        }

        public RelayCommand RefreshAdGroupsCommand { get; private set; }

        public GetGroupNameViewModel(Guid installationID)
        {
            AdGroups = new ObservableCollection<Principal>();
            // When the license flag is off, no groups are loaded, IsAdSupported stays false and
            // RefreshAdGroupsCommand stays null.
            if (InstallationManager.GetInstance().GetInstallation(installationID).LicenseAgent.CurrentLicense.EnableActiveDirectoryLogin)
            {
                IsAdSupported = true;
                RefreshAdGroups();
                RefreshAdGroupsCommand = new RelayCommand(ignored => RefreshAdGroups());
            }
        }

        private void RefreshAdGroups()
        {
            // The list is cleared at once and refilled only when the task completes. It is
            // therefore empty while the query runs, and stays empty if the query fails.
            AdGroups.Clear();

            try
            {
                Log.Info("RefreshAdGroups", "Starting task to get AD groups");
                Task.Factory
                    .StartNew(() => GetADGroups())
                    .ContinueWith(GetADGroupsCallback);
            }
            catch (Exception)
            {
                // Only exceptions thrown while starting the task land here. Failures inside the
                // query surface in GetADGroupsCallback through task.Exception.
                IsAdSupported = false;
            }
        }

        private List<GroupPrincipal> GetADGroups()
        {
            // Runs on a thread-pool thread and searches the current domain for group principals.
            // Each result is added after an as-cast to GroupPrincipal.
            var searcher = new PrincipalSearcher(new GroupPrincipal(new PrincipalContext(ContextType.Domain)));
            var result = searcher.FindAll();
            List<GroupPrincipal> groups = new List<GroupPrincipal>();
            foreach (Principal p in result)
            {
                GroupPrincipal g = p as GroupPrincipal;
                groups.Add(g);
            }
            return groups;
        }

        private void GetADGroupsCallback(Task<List<GroupPrincipal>> task)
        {
            // The continuation may run off the UI thread. It therefore re-invokes itself
            // synchronously on the Dispatcher before touching AdGroups or IsAdSupported.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<List<GroupPrincipal>>>(GetADGroupsCallback), task);
                return;
            }
            // task.Exception is an AggregateException. Its own message and each inner exception's
            // type and message are logged at info level, and then AD support is switched off.
            if (task.Exception != null)
            {
                Log.Info("GetADGroupsCallback", task.Exception.GetType().Name + ": " + task.Exception.Message);
                if (task.Exception.InnerExceptions != null)
                {
                    foreach (Exception ex in task.Exception.InnerExceptions)
                    {
                        Log.Info("GetADGroupsCallback", "  " + ex.GetType().Name + ": " + ex.Message);
                    }
                }

                IsAdSupported = false;
            }
            else
            {
                Log.Info("GetADGroupsCallback", "Got " + task.Result.Count + " groups");
                AdGroups.AddRange(task.Result.OrderBy(item => item.Name).ToList());
            }
        }
    }
}
