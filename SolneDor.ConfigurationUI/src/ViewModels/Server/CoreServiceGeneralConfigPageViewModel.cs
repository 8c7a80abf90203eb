/*
 * Presents the general page of a core service: an editable name, and a role text derived from the
 * entity type (master, slave, newly added slave or unknown). Only the name is written back.
 * Loading is wrapped in IgnoreModified so that filled-in values do not count as user edits. A
 * master can never be deleted. Deleting a regular slave in branch 0 sets a flag. When the
 * asynchronous delete then succeeds, the first newly added slave in branch 0 is promoted to a
 * regular slave.
 */
using System;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using SolneDor.Base;
using System.Threading.Tasks;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI.ViewModels.Server
{
    public class CoreServiceGeneralConfigPageViewModel : HostInfoConfigPageViewModel
    {
        #region Events, Delegates, Member Variables

        /// <summary>
        /// Changes to Name are routed through OnPagePropertyChanged, as with Role below.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(CoreServiceGeneralConfigPageViewModel), new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));
        /// <summary>
        /// Set by ExecuteDelete and read by CheckIfOtherSlavesExists once the delete task has
        /// finished.
        /// </summary>
        private bool _checkSlaveAfterDelete;

        public static readonly DependencyProperty RoleProperty = DependencyProperty.Register("Role", typeof(string), typeof(CoreServiceGeneralConfigPageViewModel), new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return (string)GetValue(NameProperty);
            }
            set
            {
                SetValue(NameProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the role.
        /// </summary>
        /// <value>The role.</value>
        public string Role
        {
            get
            {
                return (string)GetValue(RoleProperty);
            }
            set
            {
                SetValue(RoleProperty, value);
            }
        }
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CoreServiceGeneralConfigPageViewModel"/> class.
        /// </summary>
        public CoreServiceGeneralConfigPageViewModel()
        {
            // The caption is set while IgnoreModified is true, so initialising the page is not
            // seen as an edit.
            IgnoreModified = true;
            PageCaption = Resource1.Common_General;
            IgnoreModified = false;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the view model.
        /// </summary>
        /// <param name="entityAgent">The entity agent.</param>
        /// <param name="ignoreModified">if set to <c>true</c> [ignore modified].</param>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            // Set after the base update, so assigning Name and Role below does not mark the page
            // as modified.
            IgnoreModified = true;

            Name = LayerHeavyweightEntity.Name;
            // The role text follows the lightweight entity type; any type other than the three
            // runtime core service types shows Unknown.
            if (LayerLightweightEntity.Type == EntityType.CSE_RUNTIME_MASTER)
            {
                Role = Resource1.CoreServiceConfigurationRoleMaster;
            }
            else if (LayerLightweightEntity.Type == EntityType.CSE_RUNTIME_SLAVE)
            {
                Role = Resource1.CoreServiceConfigurationRoleSlave;
            }
            else if (LayerLightweightEntity.Type == EntityType.CSE_RUNTIME_SLAVE_NEWLY_ADDED)
            {
                Role = Resource1.CoreServiceConfigurationRoleSlaveNewlyAdded;
            }
            else
            {
                Role = Resource1.Unknown;
            }

            IgnoreModified = false;
        }

        /// <summary>
        /// Updates the entity.
        /// </summary>
        /// <param name="entityAgent">The entity agent.</param>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // Role is display-only and is not written back.
            LayerHeavyweightEntity.Name = Name;
        }

        protected override bool CanExecuteDelete(object obj)
        {
            // A master is never deletable, whatever the base class would allow.
            if (LayerLightweightEntity.Type == EntityType.CSE_RUNTIME_MASTER) return false;
            
            return base.CanExecuteDelete(obj);
        }

        public override DataValidResult DataValid()
        {
            DataValidResult nameValid = NameValid(Name);
            if (!nameValid.IsValid)
            {
                // An empty or null validator message falls back to the default "name not unique"
                // text formatted with the name; for example, a failing name "CS1" with no message
                // yields the AddEntityNameNotUniqueDefault text filled with "CS1".
                bool isAdmintoolName = (nameValid.Message == null || nameValid.Message.Equals(string.Empty));
                string message = string.Format(Resource1.AddEntityNameNotUniqueDefault, Name);
                string errorMessage = isAdmintoolName ? message : nameValid.Message;

                return new DataValidResult(false, errorMessage);
            }

            return base.DataValid();
        }

        protected override void ExecuteDelete(object obj)
        {
            // Only a regular slave in branch 0 arms the promotion check; masters and newly added
            // slaves do not.
            if (LayerLightweightEntity.Type == EntityType.CSE_RUNTIME_SLAVE &&
                LayerLightweightEntity.GetBranchID() == 0)
            {
                _checkSlaveAfterDelete = true;
            }
            base.ExecuteDelete(obj);
        }

        protected override void DeleteCallback(Task<Error> task)
        {
            // The callback may arrive on a task thread, so it re-posts itself synchronously to the
            // page's dispatcher before touching the UI.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<Task<Error>>(DeleteCallback), task);
                return;
            }

            DelegateUtils.ResetWaitCursor();

            // A faulted task is reported as an ERR_ENTITY_EXISTS error and skips the promotion.
            if (task.Exception != null)
            {
                ShowError(new Error(ErrorCode.ERR_ENTITY_EXISTS));
                return;
            }

            // A non-OK result shows the delete error and also skips the promotion.
            if (task.Result != Error.OK)
            {
                ShowError(Resource1.DeleteEntityError, task.Result, string.Empty);
                return;
            }

            //check if other slave exists - newly added are not relevant. If exists one of those will be set to regular (additional) slave
            if (task.Result == Error.OK)
            {
                CheckIfOtherSlavesExists();
            }
        }

        private void CheckIfOtherSlavesExists()
        {
            if (_checkSlaveAfterDelete)
            {
                // The entity agent is looked up through the installation that owns the layer
                // entity.
                IEntityAgent entityAgent = InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).EntityAgent;
                if (entityAgent != null)
                {
                    var newlyAddedList = entityAgent.GetLightweightEntitiesByTypeInBranch(EntityType.CSE_RUNTIME_SLAVE_NEWLY_ADDED, 0);
                    if (newlyAddedList != null && newlyAddedList.Count > 0)
                    {
                        // Only the first newly added slave found is promoted: its type and media
                        // ID are changed, and it is set again in the hardware tree at its current
                        // logical parent and index.
                        var newSlaveEntity = newlyAddedList[0];
                        //change entity type
                        newSlaveEntity.ChangeType(EntityType.CSE_RUNTIME_SLAVE);
                        newSlaveEntity.ChangeMediaID(11);
                        entityAgent.SetTreeLocation(TreeType.HardwareTree, newSlaveEntity, newSlaveEntity.LogicalParentID, newSlaveEntity.LogicalIndex);
                    }
                }
            }
        }
        #endregion
    }

}
