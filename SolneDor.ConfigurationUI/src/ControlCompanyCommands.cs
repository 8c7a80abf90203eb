/*
 * Provides the branch-tree commands of the configuration screen: create a branch group, create a
 * branch, rename, delete and open the sitemap, each with an availability check and a tooltip.
 * Authorization and license events, plus changes of the configured installation or branch, flow
 * into UpdateButtons. UpdateButtons caches the admin flag and refreshes every command's CanExecute
 * state and tooltip. Create and delete calls to the entity agent run on a started Task, and each
 * continuation marshals back to the dispatcher thread to reset the wait cursor and report errors.
 * The single shared instance is created lazily through Instance, and every command reads the
 * cached _isAdmin flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class ControlCompanyCommands : DependencyObject
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ControlCompanyCommands));

        /// <summary>
        /// Entity types whose instances, including subtypes, are left out of the count shown before
        /// a non-empty branch is deleted.
        /// </summary>
        private static readonly List<EntityType> BlacklistCountDeletedEntityTypesDeletingBranch =
            new List<EntityType>
            {
                EntityType.ET_PTZ_COMPOSITE_PLAN,
                EntityType.ET_LIBRARY_DOCUMENT
            };

        /// <summary>
        /// Maps each entity type counted when deleting a branch to its display label. A child is
        /// matched by exact type or subtype. ET_UNKNOWN is the fallback bucket for children
        /// matching no other key, and TableToString prints that bucket under Resource1.Other rather
        /// than under this label. The two event-interface types share one label but remain separate
        /// keys, so each gets its own line.
        /// </summary>
        private static readonly Dictionary<EntityType, string> WhitelistDisplayDeletedEntityTypesDeletingBranch =
            new Dictionary<EntityType, string>
            {
                {EntityType.ET_BRANCH_GROUP, Resource1.ControlAdministrationBranchGroup},
                {EntityType.ET_BRANCH, Resource1.ControlAdministrationBranch},
                {EntityType.ET_DEVICE_VIDEO, Resource1.ControlAdministrationCameras},
                {EntityType.ET_DEVICE_REST_APP, Resource1.ControlAdministrationWebpages},
                {EntityType.ET_BUNDLE, Resource1.ControlAdministrationPatrols},
                {EntityType.ET_USERGROUP, Resource1.ControlAdministrationGroups},
                {EntityType.ET_MOTION_DETECTION, Resource1.ControlAdministrationAlarms},
                {EntityType.ET_ACTION, Resource1.ControlAdministrationButtons},
                {EntityType.ET_USER, Resource1.ControlAdministrationUsers},
                {EntityType.ET_LICENSE_PLATE_GROUP, Resource1.ControlAdministrationLicensePlateGroups},
                {EntityType.ET_EI_SERVER, Resource1.ControlAdministrationEventInterfaces},
                {EntityType.ET_EI_CLIENT, Resource1.ControlAdministrationEventInterfaces},
                {EntityType.ET_TIMERANGE, Resource1.ControlAdministrationTimeranges},
                {EntityType.ET_VIDEOWALL, Resource1.ControlAdministrationVideowalls},
                {EntityType.ET_LAYER, Resource1.ControlAdministrationLayers},
                {EntityType.ET_VSS_SERVER, Resource1.ControlAdministrationServers},
                {EntityType.ET_VSS_APP, Resource1.ControlAdministrationServerExtensions},
                {EntityType.ET_DEVGRP, Resource1.ControlAdministrationHardware},
                {EntityType.ET_UNKNOWN, Resource1.Unknown}
            };

        /// <summary>
        /// Dependency property for tooltip of new branch group command
        /// </summary>
        public static readonly DependencyProperty CreateBranchGroupToolTipProperty = DependencyProperty.Register(
            "CreateBranchGroupToolTip", typeof(String), typeof(ControlCompanyCommands),
            new UIPropertyMetadata(String.Empty));

        /// <summary>
        /// Dependency property for tooltip of new branch command
        /// </summary>
        public static readonly DependencyProperty CreateBranchToolTipProperty = DependencyProperty.Register(
            "CreateBranchToolTip", typeof(String), typeof(ControlCompanyCommands),
            new UIPropertyMetadata(String.Empty));

        /// <summary>
        /// Dependency property for tooltip of rename command
        /// </summary>
        public static readonly DependencyProperty RenameEntryToolTipProperty = DependencyProperty.Register(
            "RenameEntryToolTip", typeof(String), typeof(ControlCompanyCommands),
            new UIPropertyMetadata(String.Empty));

        /// <summary>
        /// Dependency property for tooltip of delete command
        /// </summary>
        public static readonly DependencyProperty DeleteEntryToolTipProperty = DependencyProperty.Register(
            "DeleteEntryToolTip", typeof(String), typeof(ControlCompanyCommands),
            new UIPropertyMetadata(String.Empty));

        /// <summary>
        /// Dependency property for tooltip of sitemap command
        /// </summary>
        public static readonly DependencyProperty SitemapToolTipProperty = DependencyProperty.Register(
            "SitemapToolTip", typeof(String), typeof(ControlCompanyCommands),
            new UIPropertyMetadata(String.Empty));

        /// <summary>
        /// Cached result of Check for the current installation and branch. It is false until
        /// UpdateButtons first runs, and every command's CanExecute delegate reads it.
        /// </summary>
        private bool _isAdmin;

        /// <summary>
        /// Lazily creates the shared instance. As a DependencyObject, it is bound to the thread
        /// that first reads this property, and its Dispatcher is used later for marshalling.
        /// </summary>
        public static ControlCompanyCommands Instance
        {
            get
            {
                // Creation is not synchronized, so the first access is expected on the UI thread.
                if (InstanceProperty == null)
                {
                    InstanceProperty = new ControlCompanyCommands();
                    // The selection hook is attached only if the branches tree already exists at
                    // first access; otherwise the instance never hears about selection changes.
                    if (ApplicationViewModel.ViewModel != null && ApplicationViewModel.ViewModel.MainWindow != null &&
                        ApplicationViewModel.ViewModel.MainWindow.Branches != null)
                    {
                        // Selection changes alter which node the Available checks see. Sitemap is
                        // not refreshed here because its CanExecute depends only on _isAdmin.
                        ApplicationViewModel.ViewModel.MainWindow.Branches.SelectedEntryChanged += () =>
                        {
                            Instance.CreateBranchGroupCommand.FireCanExecuteChanged();
                            Instance.CreateBranchCommand.FireCanExecuteChanged();
                            Instance.RenameEntryCommand.FireCanExecuteChanged();
                            Instance.DeleteEntryCommand.FireCanExecuteChanged();
                        };
                    }
                }
                return InstanceProperty;
            }
        }

        public RelayCommand CreateBranchGroupCommand { get; private set; }

        /// <summary>
        /// The tooltip of the new group command
        /// </summary>
        public String CreateBranchGroupToolTip
        {
            get { return (String) GetValue(CreateBranchGroupToolTipProperty); }
            set { SetValue(CreateBranchGroupToolTipProperty, value); }
        }

        public RelayCommand CreateBranchCommand { get; private set; }

        /// <summary>
        /// The tooltip of the new branch command
        /// </summary>
        public String CreateBranchToolTip
        {
            get { return (String) GetValue(CreateBranchToolTipProperty); }
            set { SetValue(CreateBranchToolTipProperty, value); }
        }

        public RelayCommand RenameEntryCommand { get; private set; }

        /// <summary>
        /// The tooltip of the rename command
        /// </summary>
        public String RenameEntryToolTip
        {
            get { return (String) GetValue(RenameEntryToolTipProperty); }
            set { SetValue(RenameEntryToolTipProperty, value); }
        }

        public RelayCommand DeleteEntryCommand { get; private set; }

        /// <summary>
        /// The tooltip of the delete command.
        /// </summary>
        public String DeleteEntryToolTip
        {
            get { return (String) GetValue(DeleteEntryToolTipProperty); }
            set { SetValue(DeleteEntryToolTipProperty, value); }
        }

        public RelayCommand SitemapCommand { get; private set; }

        /// <summary>
        /// The tooltip of the sitemap command.
        /// </summary>
        public String SitemapToolTip
        {
            get { return (String) GetValue(SitemapToolTipProperty); }
            set { SetValue(SitemapToolTipProperty, value); }
        }

        private ControlCompanyCommands()
        {
            // Each RelayCommand ignores its parameter and reads the tree selection and _isAdmin
            // itself, so command bindings need no parameter.
            CreateBranchGroupCommand = new RelayCommand(delegate (object obj) { CreateBranchGroup(); },
                delegate { return CreateBranchGroupAvailable(); });
            CreateBranchCommand = new RelayCommand(delegate (object obj) { CreateBranch(); },
                delegate { return CreateBranchAvailable(); });
            RenameEntryCommand = new RelayCommand(delegate (object obj) { RenameEntry(); }, delegate { return RenameEntryAvailable(); });
            DeleteEntryCommand = new RelayCommand(delegate (object obj) { DeleteEntry(); }, delegate { return DeleteEntryAvailable(); });
            SitemapCommand = new RelayCommand(delegate (object obj) { Sitemap(); }, delegate { return _isAdmin; });

            // Authorization and license changes go to the same handler, because either can change
            // what the current user may do.
            InstallationManager.GetInstance().AuthorizationChanged += InstallationChanged;
            LicenseChangeNotification.GetInstance().LicenseChanged += InstallationChanged;

            // The property-change hook is attached only if the view model exists when the
            // singleton is built; it is never attached later.
            if (ApplicationViewModel.ViewModel != null)
            {
                ApplicationViewModel.ViewModel.PropertyChanged += ApplicationViewModelPropertyChanged;
            }
        }

        /// <summary>
        /// The authorization or the license of the installation changed.
        /// </summary>
        /// <param name="installationID">The ID of the corresponding installation</param>
        private void InstallationChanged(Guid installationID)
        {
            // These events may be raised off the UI thread. Dispatcher.Invoke re-enters this
            // method synchronously on the UI thread, then the background call returns.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Guid>(InstallationChanged), installationID);
                return;
            }

            // Events for installations other than the one in configuration mode are ignored.
            if (installationID.Equals(ApplicationViewModel.ViewModel.ConfigModeInstallationID))
            {
                InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID);
                if (installation != null)
                {
                    // The branch passed on is the branch of the logged-in user's own entity, not
                    // the branch selected in the tree.
                    long branchID = installation.EntityAgent.GetLightweightEntity(installation.AuthAgent.CurrentUserID)
                        .GetBranchID();
                    UpdateButtons(installationID, branchID);
                }
            }
        }

        private void ApplicationViewModelPropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change of the configured installation or branch can change the admin result,
            // so other property names are skipped.
            if (e.PropertyName.Equals("ConfigModeInstallationID") || e.PropertyName.Equals("ConfigModeBranchID"))
            {
                var installationID = ApplicationViewModel.ViewModel.ConfigModeInstallationID;
                var branchID = ApplicationViewModel.ViewModel.ConfigModeBranchID;
                UpdateButtons(installationID, branchID);
            }
        }

        /// <summary>
        /// Checks availability of the buttons
        /// </summary>
        /// <param name="installationID">Active installation id</param>
        /// <param name="branchID">Active branch id</param>
        private void UpdateButtons(Guid installationID, long branchID)
        {
            // The flag must be set before FireCanExecuteChanged, because the CanExecute delegates
            // read it when they are re-queried.
            _isAdmin = Check(installationID, branchID);
            CreateBranchGroupCommand.FireCanExecuteChanged();
            CreateBranchCommand.FireCanExecuteChanged();
            RenameEntryCommand.FireCanExecuteChanged();
            DeleteEntryCommand.FireCanExecuteChanged();
            SitemapCommand.FireCanExecuteChanged();

            // Tooltips switch together with availability. When disabled, every button shows the
            // same not-authorized text instead of its action text.
            CreateBranchGroupToolTip = _isAdmin ? Resource1.TooltipNewBranchGroup : Resource1.TooltipNotAuthorized;
            CreateBranchToolTip = _isAdmin ? Resource1.TooltipNewBranch : Resource1.TooltipNotAuthorized;
            RenameEntryToolTip = _isAdmin ? Resource1.TooltipEdit : Resource1.TooltipNotAuthorized;
            DeleteEntryToolTip = _isAdmin ? Resource1.TooltipDelete : Resource1.TooltipNotAuthorized;
            SitemapToolTip = _isAdmin ? Resource1.TooltipSitemap : Resource1.TooltipNotAuthorized;
        }

        /// <summary>
        /// Checks if user is admin by installation and branch id
        /// </summary>
        /// <param name="installationID">Installation ID</param>
        /// <param name="branchID">Branch ID</param>
        /// <returns>True if branch and installation are valid and user is admin</returns>
        private bool Check(Guid installationID, long branchID)
        {
            // An empty installation ID or a negative branch ID (such as -1 after a delete) means
            // nothing is configured, so everything is disabled without querying an installation.
            if (installationID.Equals(Guid.Empty) || branchID < 0)
            {
                return false;
            }

            return InstallationManager.GetInstance().GetInstallation(installationID).AuthAgent.CurrentUserIsAdmin;
        }

        /// <summary>
        /// Returns false when the name equals the root entity's localized name or any existing
        /// branch's localized name. String.Equals here is ordinal and case-sensitive, so "North"
        /// and "north" count as different. Branch groups are not in the comparison set.
        /// </summary>
        private bool IsBranchNameUnique(String name)
        {
            IEntityAgent agent =
                InstallationManager.GetInstance()
                    .GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID)
                    .EntityAgent;

            if (String.Equals(name, agent.GetRootEntity().LocalizedName))
            {
                return false;
            }

            foreach (var branch in agent.GetLightweightEntitiesByType(EntityType.ET_BRANCH))
            {
                if (String.Equals(name, branch.LocalizedName))
                {
                    return false;
                }
            }

            return true;
        }

        #region create button

        /// <summary>
        /// Available to admins whenever a node is selected in the branches tree. Each link of the
        /// view-model chain is null-checked first. The explicit cast throws if the selected node is
        /// not a BranchesTreeNodeViewModel.
        /// </summary>
        private bool CreateBranchGroupAvailable()
        {
            var viewModel = ApplicationViewModel.ViewModel;
            var branchesRoot = (viewModel != null && viewModel.MainWindow != null && viewModel.MainWindow.Branches != null)
                ? (BranchesTreeNodeViewModel) viewModel.MainWindow.Branches.FindSelectedNode()
                : null;
            bool isAvailable = _isAdmin && branchesRoot != null;
            return isAvailable;
        }

        /// <summary>
        /// A branch may be created only under the root (ID 0) or under a branch group. A selected
        /// plain branch disables the command.
        /// </summary>
        private bool CreateBranchAvailable()
        {
            BranchesTreeNodeViewModel treenode =
                (BranchesTreeNodeViewModel) ApplicationViewModel.ViewModel.MainWindow.Branches.FindSelectedNode();
            bool treeNodeAvailable = treenode != null && (treenode.ID == 0 || treenode.IsBranchGroup);

            bool isAvailable = _isAdmin && treeNodeAvailable;
            return isAvailable;
        }

        #endregion

        #region rename button

        /// <summary>
        /// Rename needs only admin rights and any selected node. Whether a group or a branch is
        /// renamed is decided later in RenameEntry.
        /// </summary>
        private bool RenameEntryAvailable()
        {
            return _isAdmin && ApplicationViewModel.ViewModel != null &&
                   ApplicationViewModel.ViewModel.MainWindow != null &&
                   ApplicationViewModel.ViewModel.MainWindow.Branches != null &&
                   ApplicationViewModel.ViewModel.MainWindow.Branches.FindSelectedNode() != null;
        }

        #endregion

        #region delete button

        /// <summary>
        /// Delete has the same precondition as rename. Refusing the root happens later, in
        /// DeleteNode, with a warning instead of a disabled button.
        /// </summary>
        private bool DeleteEntryAvailable()
        {
            return _isAdmin && ApplicationViewModel.ViewModel != null &&
                   ApplicationViewModel.ViewModel.MainWindow != null &&
                   ApplicationViewModel.ViewModel.MainWindow.Branches != null &&
                   ApplicationViewModel.ViewModel.MainWindow.Branches.FindSelectedNode() != null;
        }

        #endregion

        #region create method

        private void CreateBranchGroup()
        {
            // Node IDs of 0 (root) and above are accepted as parents; a negative ID does nothing.
            var node = (BranchesTreeNodeViewModel) ApplicationViewModel.ViewModel.MainWindow.Branches.FindSelectedNode();
            if (node != null && node.ID > -1)
            {
                var result = VmsDialogs.ShowInput(Resource1.AddBranchGroupMessage, string.Empty,
                    Resource1.AddBranchGroupName);
                if (result.Result == VmsDialogResult.Ok)
                {
                    var parentID = node.ID;
                    var name = result.Input;

                    // Uniqueness is checked before the wait cursor is set, so this early return
                    // leaves no cursor to reset.
                    if (!IsBranchNameUnique(name))
                    {
                        VmsDialogs.ShowInfo(String.Format(Resource1.AddBranchNameNotUnique, name), String.Empty);
                        return;
                    }

                    DelegateUtils.SetWaitCursor();
                    IEntityAgent agent =
                        InstallationManager.GetInstance()
                            .GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID)
                            .EntityAgent;
                    // The task is created cold and the continuation is attached before Start, so
                    // the callback is in place before the agent call can finish. The agent call
                    // runs on the thread pool and does not block the UI.
                    var task = new Task<MethodResult<Int64>>(() => agent.CreateBranchGroup(name, parentID));
                    // The continuation runs for success and failure alike, and the callback sorts
                    // out which one occurred.
                    task.ContinueWith(t => CreateBranchGroupCallback(t, parentID));
                    task.Start();
                }
            }
        }

        private void CreateBranch()
        {
            BranchesTreeNodeViewModel parentNode =
                (BranchesTreeNodeViewModel) ApplicationViewModel.ViewModel.MainWindow.Branches.FindSelectedNode();
            var input = VmsDialogs.ShowInput(Resource1.AddBranchMessage, string.Empty, Resource1.AddBranchName);
            if (input.Result == VmsDialogResult.Ok)
            {
                var name = input.Input;

                if (!IsBranchNameUnique(name))
                {
                    VmsDialogs.ShowInfo(String.Format(Resource1.AddBranchNameNotUnique, name), String.Empty);
                    return;
                }

                DelegateUtils.SetWaitCursor();
                IEntityAgent agent =
                    InstallationManager.GetInstance()
                        .GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID)
                        .EntityAgent;
                // With no selection, -1 is sent as the parent ID. Otherwise the selected node's ID
                // is the parent, for example 0 for the root.
                var parentId = parentNode?.ID ?? -1;
                var task = new Task<MethodResult<Int64>>(() => agent.CreateBranch(name, parentId));
                task.ContinueWith(CreateBranchCallback);
                task.Start();
            }
        }

        private void CreateBranchCallback(Task<MethodResult<Int64>> task)
        {
            // Continuations run on a pool thread, so the callback re-invokes itself on the
            // dispatcher before touching the cursor or showing dialogs.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<MethodResult<Int64>>>(CreateBranchCallback), task);
                return;
            }

            DelegateUtils.ResetWaitCursor();
            // A non-null Exception means the agent call threw. That case is reported as a generic
            // FAILED error, and task.Result is never read, since reading it would rethrow.
            if (task.Exception != null)
            {
                VmsDialogs.ShowError(Resource1.AddBranchError, String.Empty, new Error(ErrorCode.FAILED));
                return;
            }

            MethodResult<long> result = task.Result;
            // The agent can also fail without throwing, by returning a non-OK error that is shown
            // as is. On success nothing is shown here.
            if (result.Result != Error.OK)
            {
                VmsDialogs.ShowError(Resource1.AddBranchError, String.Empty, result.Result);
            }
        }

        /// <summary>
        /// Follows the same flow as CreateBranchCallback: marshal to the UI thread, reset the
        /// cursor, then report a thrown exception or a non-OK result, using the branch-group error
        /// text.
        /// </summary>
        private void CreateBranchGroupCallback(Task<MethodResult<Int64>> task, Int64 groupID)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<MethodResult<Int64>>, Int64>(CreateBranchGroupCallback), task,
                    groupID);
                return;
            }
            DelegateUtils.ResetWaitCursor();

            if (task.Exception != null)
            {
                VmsDialogs.ShowError(Resource1.AddBranchGroupError, String.Empty, new Error(ErrorCode.FAILED));
                return;
            }

            MethodResult<long> result = task.Result;
            if (result.Result != Error.OK)
            {
                VmsDialogs.ShowError(Resource1.AddBranchGroupError, String.Empty, result.Result);
            }
        }

        #endregion

        #region rename method

        private void RenameEntry()
        {
            BranchesTreeNodeViewModel nodeViewModel =
                (BranchesTreeNodeViewModel) ApplicationViewModel.ViewModel.MainWindow.Branches.FindSelectedNode();
            // Group or branch is chosen by the node's IsBranchGroup flag. With no selection
            // nothing happens.
            if (nodeViewModel != null)
            {
                if (nodeViewModel.IsBranchGroup)
                {
                    RenameBranchGroup(nodeViewModel);
                }
                else
                {
                    RenameBranch(nodeViewModel);
                }
            }
        }

        private void RenameBranchGroup(BranchesTreeNodeViewModel nodeViewModel)
        {
            var viewModel = new GetNameViewModel();
            // Init restores saved window bounds. If nothing was restored, Initialized stays false
            // and the window is centered on its owner.
            viewModel.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
            viewModel.Message = Resource1.Configuration_BranchGroup_RenameMessage;
            // The dialog is pre-filled with the node's displayed text as is, while RenameBranch
            // strips lock information first.
            viewModel.Name = nodeViewModel.Text;
            var getNameView = new GetNameView
            {
                DataContext = viewModel
            };

            if (!viewModel.Initialized)
            {
                getNameView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            bool? result = VmsDialogs.ShowDialog(getNameView);

            // UpdateConfiguration runs whether the dialog was accepted or cancelled, so window
            // bounds are stored in both cases.
            viewModel.UpdateConfiguration();
            if (result.GetValueOrDefault(false))
            {
                string name = viewModel.Name;
                // Group names skip the IsBranchNameUnique check that branch renames go through.
                Error error = nodeViewModel.SetNameWithoutLockInformation(name);
                if (error != Error.OK)
                {
                    VmsDialogs.ShowError(String.Empty, null, error);
                }
            }
        }

        private void RenameBranch(BranchesTreeNodeViewModel nodeViewModel)
        {
            var viewModel = new GetNameViewModel();
            viewModel.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
            viewModel.Message = Resource1.Configuration_Branch_RenameMessage;
            // Lock information is stripped so the user edits only the bare name.
            viewModel.Name = nodeViewModel.GetNameWithoutLockInformation();
            var getNameView = new GetNameView
            {
                DataContext = viewModel
            };

            if (!viewModel.Initialized)
            {
                getNameView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            bool? result = VmsDialogs.ShowDialog(getNameView);

            viewModel.UpdateConfiguration();
            if (result.GetValueOrDefault(false))
            {
                string name = viewModel.Name;

                // The new name is compared with all branches, including the one being renamed, so
                // keeping the same name is rejected as not unique.
                if (!IsBranchNameUnique(name))
                {
                    VmsDialogs.ShowInfo(String.Format(Resource1.AddBranchNameNotUnique, name), String.Empty);
                    return;
                }

                Error error = nodeViewModel.SetNameWithoutLockInformation(name);
                if (error != Error.OK)
                {
                    VmsDialogs.ShowError(String.Empty, null, error);
                }
            }
        }

        #endregion

        #region delete method

        private void DeleteEntry()
        {
            BranchesTreeNodeViewModel node =
                (BranchesTreeNodeViewModel) ApplicationViewModel.ViewModel.MainWindow.Branches.FindSelectedNode();
            if (node != null)
            {
                DeleteNode(node);
            }
        }

        private void DeleteNode(BranchesTreeNodeViewModel nodeViewModel)
        {
            // ID 0 is the root, which cannot be deleted, so a warning is shown instead.
            if (nodeViewModel.ID == 0)
            {
                VmsDialogs.ShowWarning(Resource1.DeleteRootMessage, "");
                return;
            }

            IEntityAgent agent = InstallationManager.GetInstance()
                .GetInstallation(nodeViewModel.InstallationID)
                .EntityAgent;

            // Stays null for an empty branch. The delete task then removes only the node itself.
            List<LightweightEntity> children = null;

            string toDeleteText;
            // An empty branch gets a short warning. Otherwise the whole subtree is collected and
            // summarized per type, so the user sees what will be lost before confirming.
            if (nodeViewModel.EntityModel.IsEmpty())
            {
                toDeleteText = Resource1.WarningDeleteEmptyBranch;
            }
            else
            {
                var branch = agent.GetLightweightEntity(nodeViewModel.ID);

                children = GetAllChildren(branch);
                var typesCounts =
                    GetNumberOfEntitiesPerEntityType(children, new Dictionary<EntityType, int>());

                // The sum covers only counted entries. Blacklisted types are left out, and the
                // branch itself is included, because GetAllChildren returns the start node.
                var countSum = typesCounts.Values.Sum();

                toDeleteText = Environment.NewLine
                               + string.Format(Resource1.WarningDeleteBranchNotEmpty, countSum)
                               + Environment.NewLine
                               + TableToString(typesCounts)
                               + Environment.NewLine;
            }

            if (
                VmsDialogs.ShowQuestion(
                    string.Format(Resource1.WarningDeleteEntityMsg, nodeViewModel.EntityModel.LocalizedName), toDeleteText)
                == VmsDialogResult.Yes)
            {
                DelegateUtils.SetWaitCursor();
                // Video devices anywhere in the subtree are deleted one by one before the branch
                // itself. Their individual results are ignored, and only the result of deleting
                // the branch reaches the callback.
                var task = new Task<Error>(() =>
                {
                    if (children != null)
                    {
                        foreach (var child in children)
                        {
                            if (child.IsEqualOrSubtypeOf(EntityType.ET_DEVICE_VIDEO))
                            {
                                agent.DeleteEntity(child.ID);
                            }
                        }
                    }

                    var result = agent.DeleteEntity(nodeViewModel.ID);

                    return result;
                });

                // The node ID is captured for the callback, and the task starts only after the
                // continuation is attached.
                task.ContinueWith(t => DeleteBranchCallback(t, nodeViewModel.ID));
                task.Start();
            }
        }

        /// <summary>
        /// Buckets each entity into the given table. Branches and branch groups are counted under
        /// their own type. Blacklisted types and their subtypes are skipped. Anything else goes to
        /// the first whitelist key it equals or derives from, or to ET_UNKNOWN. For example, a
        /// branch holding two cameras and one composite plan gives ET_BRANCH:1 and
        /// ET_DEVICE_VIDEO:2, assuming the cameras are ET_DEVICE_VIDEO or a subtype, and the plan
        /// is not counted.
        /// </summary>
        private static Dictionary<EntityType, int> GetNumberOfEntitiesPerEntityType(List<LightweightEntity> children,
            Dictionary<EntityType, int> table)
        {
            foreach (var child in children)
            {
                // Branches and groups are counted here under their own type and skip the loop
                // below.
                if (child.Type == EntityType.ET_BRANCH || child.Type == EntityType.ET_BRANCH_GROUP)
                {
                    IncrementTypeCountInTable(table, child.Type);
                    continue;
                }

                if (!BlacklistCountDeletedEntityTypesDeletingBranch.Any(t => child.IsEqualOrSubtypeOf(t)))
                {
                    var actualType = EntityType.ET_UNKNOWN;
                    // Keys are tried in the dictionary's enumeration order and the first match
                    // wins. A type deriving from two keys is therefore counted once, under
                    // whichever key comes first.
                    foreach (var type in WhitelistDisplayDeletedEntityTypesDeletingBranch.Keys)
                    {
                        if (child.IsEqualOrSubtypeOf(type))
                        {
                            actualType = type;
                            break;
                        }
                    }

                    IncrementTypeCountInTable(table, actualType);
                }
            }

            return table;
        }

        /// <summary>
        /// Adds a key with count 1 on first sight, otherwise adds one to its count.
        /// </summary>
        private static void IncrementTypeCountInTable(Dictionary<EntityType, int> table, EntityType actualType)
        {
            if (table.ContainsKey(actualType))
            {
                table[actualType]++;
            }
            else
            {
                table[actualType] = 1;
            }
        }

        /// <summary>
        /// Marshals to the UI thread, resets the cursor, then reports a thrown exception, success
        /// or a returned error.
        /// </summary>
        private void DeleteBranchCallback(Task<Error> task, Int64 branchID)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<Error>, Int64>(DeleteBranchCallback), task, branchID);
                return;
            }

            DelegateUtils.ResetWaitCursor();

            if (task.Exception != null)
            {
                VmsDialogs.ShowError(Resource1.DeleteEntityError, String.Empty, new Error(ErrorCode.FAILED));
                return;
            }

            Error error = task.Result;
            if (error == Error.OK)
            {
                VmsDialogs.ShowInfo(Resource1.DeleteEntitySuccess, "");
            }
            else
            {
                VmsDialogs.ShowError(Resource1.DeleteEntityError, "", error);
            }
            // The configured branch is reset to -1 after any outcome, including failure, so
            // nothing stays pointed at the node that was targeted.
            ApplicationViewModel.ViewModel.SetConfigModeBranchID(-1);
        }

        #endregion

        #region sitemap

        private void Sitemap()
        {
            // The sitemap is refused while any configuration layer is open, and only an info
            // message is shown.
            if (ApplicationViewModel.ViewModel.GetAllOpenConfigLayers().Count > 0)
            {
                VmsDialogs.ShowInfo(Resource1.SitemapOpenConfigurationMessage, string.Empty);
                return;
            }

            DelegateUtils.SetWaitCursor();
            // If selecting all branches fails, the command stops here, after clearing the wait
            // cursor it set.
            if (!ApplicationViewModel.ViewModel.SelectAllBranches())
            {
                DelegateUtils.ResetWaitCursor();
                return;
            }

            SitemapView view = new SitemapView();
            SitemapViewModel viewModel = new SitemapViewModel();
            view.DataContext = viewModel;
            viewModel.Init(ConfigurationManager.Conf.SitemapBounds);
            // With no saved bounds, the window falls back to 320 by 480 and is centered on its
            // owner.
            if (!viewModel.Initialized)
            {
                viewModel.WindowWidth = 320;
                viewModel.WindowHeight = 480;
                view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            // The cursor is reset before the modal dialog opens, so it is not shown as busy while
            // the user works in the sitemap.
            DelegateUtils.ResetWaitCursor();
            bool? result = VmsDialogs.ShowDialog(view);
            // On OK, branch locks stay held until the first open configuration layer closes,
            // through its OnClose hook. On cancel they are released at once.
            if (result.GetValueOrDefault(false))
            {
                var layer = (VideoConfigLayerViewModel) ApplicationViewModel.ViewModel.GetAllOpenConfigLayers()[0];
                layer.OnClose = ReleaseBranchLocks;
            }
            else
            {
                ReleaseBranchLocks();
            }
        }

        /// <summary>
        /// Releases every branch lock except one. That one is the selected tree entry if it is a
        /// plain branch; otherwise it is the configured branch ID.
        /// </summary>
        private void ReleaseBranchLocks()
        {
            try
            {
                // The null-conditional chain makes a missing selection or entity model count as
                // not a branch.
                var isBranchSelected = ApplicationViewModel.ViewModel.MainWindow.Branches.SelectedEntry?.EntityModel?.Type ==
                                       EntityType.ET_BRANCH;
                if (isBranchSelected)
                {
                    ApplicationViewModel.ViewModel.ReleaseAllBranchLocksExcept(ApplicationViewModel.ViewModel
                        .MainWindow.Branches.SelectedEntry.ID);
                }
                else
                {
                    ApplicationViewModel.ViewModel.ReleaseAllBranchLocksExcept(ApplicationViewModel.ViewModel
                        .ConfigModeBranchID);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged at Info level with only the exception type name and source,
                // and never reach the user.
                Log.Info("Sitemap", $"Exception while releasing branch locks: {ex.GetType().Name} @ {ex.Source}");
            }
        }

        #endregion

        /// <summary>
        /// Writes one "label: count" line per counted type, using the whitelist labels. ET_UNKNOWN
        /// is skipped in the loop and appended last as "Other: n" without a trailing newline. Every
        /// other key must be a whitelist key, which holds because GetNumberOfEntitiesPerEntityType
        /// only produces whitelist keys, ET_BRANCH and ET_BRANCH_GROUP.
        /// </summary>
        private static string TableToString(Dictionary<EntityType, int> dictionary)
        {
            StringBuilder builder = new StringBuilder();
            dictionary.ForEach(t =>
            {
                if (t.Key != EntityType.ET_UNKNOWN)
                {
                    builder.AppendLine($"{WhitelistDisplayDeletedEntityTypesDeletingBranch[t.Key]}: {t.Value}");
                }
            });
            int otherCount;
            if (dictionary.TryGetValue(EntityType.ET_UNKNOWN, out otherCount))
            {
                builder.Append($"{Resource1.Other}: {otherCount}");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Walks the subtree depth-first with an explicit stack, following both physical and
        /// logical children. The start node itself is the first entry of the result.
        /// </summary>
        private static List<LightweightEntity> GetAllChildren(LightweightEntity node)
        {
            var list = new List<LightweightEntity>();
            var entitiesToSearch = new Stack<LightweightEntity>();

            entitiesToSearch.Push(node);

            while (entitiesToSearch.Count > 0)
            {
                var current = entitiesToSearch.Pop();
                // An entity reached through both a physical and a logical link is added only once,
                // matched by ID. The check is a linear scan of the list, and the entity's children
                // are still pushed again.
                if (list.All(c => c.ID != current.ID))
                {
                    list.Add(current);
                }

                current.GetPhysicalChildren().ForEach(c => entitiesToSearch.Push(c));
                current.GetLogicalChildren().ForEach(c => entitiesToSearch.Push(c));
            }

            return list;
        }

        /// <summary>
        /// Backing field for Instance; it stays null until Instance is first read.
        /// </summary>
        private static ControlCompanyCommands InstanceProperty;
    }
}
