/*
 * Backs the general page of a core service. It shows an editable name and a read-only role taken
 * from the entity type, validates the name, and controls deletion. Deleting a branch 0 slave sets
 * a flag. When the asynchronous delete then reports success on the UI thread, the first newly
 * added slave of branch 0 is converted to the slave type.
 */
namespace SolneDor.ConfigurationUI
{
	using SolneDor.Base;
	using SolneDor.BusinessLogic;
	using SolneDor.BusinessLogic.Exceptions;
	using SolneDor.BusinessLogic.HeavyweightEntities;
	using SolneDor.BusinessLogic.Structs;
	using SolneDor.Controls;
	using SolneDor.Controls.ViewModels.Configuration;
	using SolneDor.TextResources;
	using System;
	using System.Windows;
	using System.Threading.Tasks;

	public class CoreServiceGeneralConfigPageViewModel : HostInfoConfigPageViewModel
	{
		public static readonly DependencyProperty NameProperty = DependencyProperty.Register(
			"Name", typeof(string), typeof(CoreServiceGeneralConfigPageViewModel), new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));

		public static readonly DependencyProperty RoleProperty = DependencyProperty.Register(
			"Role", typeof(string), typeof(CoreServiceGeneralConfigPageViewModel), new UIPropertyMetadata(string.Empty, OnPagePropertyChanged));

		/// <summary>
		/// Set by ExecuteDelete and read by CheckIfOtherSlavesExists after a successful delete.
		/// </summary>
		private bool _checkSlaveAfterDelete = false;

		public string Name
		{
			get { return (string)base.GetValue(NameProperty); }
			set { base.SetValue(NameProperty, value); }
		}

		public string Role
		{
			get { return (string)base.GetValue(RoleProperty); }
			set { base.SetValue(RoleProperty, value); }
		}

		public CoreServiceGeneralConfigPageViewModel()
		{
			base.IgnoreModified = true;			
			this.PageCaption = SolneDor.TextResources.Resource1.Common_General;
			base.IgnoreModified = false;
		}

		public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
		{
			base.UpdateViewModel(entityAgent, ignoreModified);
			// Values loaded from the entity are assigned while IgnoreModified is on, and the flag
			// is cleared only after the role is set.
			base.IgnoreModified = true;

			// basic settings
			this.Name = base.LayerHeavyweightEntity.Name;

			// The role follows the entity type: an ONVIF service gives master, a UPNP slave gives
			// slave, and a newly added ONVIF slave gives its own text. Any other type gives
			// Unknown.
			if (base.LayerLightweightEntity.Type == (int)EntityType.Entity_CMCore_ONVIF_Service)
			{
				this.Role = Resource1.CoreServiceConfigurationRoleMaster;
			}
			else if (base.LayerLightweightEntity.Type == (int)EntityType.Entity_CMCore_UPNP_Slave)
			{
				this.Role = Resource1.CoreServiceConfigurationRoleSlave;
			}
            else if (base.LayerLightweightEntity.Type == (int)EntityType.Entity_CMCore_ONVIF_Slave_NewlyAdded)
            {
                this.Role = Resource1.CoreServiceConfigurationRoleSlaveNewlyAdded;
            }
            else
            {
                this.Role = Resource1.Unknown;
            }

			base.IgnoreModified = false;
		}

		public override void UpdateEntity(IEntityAgent entityAgent)
		{
			base.UpdateEntity(entityAgent);

			// basic settings
			base.LayerHeavyweightEntity.Name = this.Name;
		}

		protected override bool CanExecuteDelete(object obj)
		{
			// The master (ONVIF service type) can never be deleted; every other type defers to the
			// base rule.
			if (base.LayerLightweightEntity.Type == (int)EntityType.Entity_CMCore_ONVIF_Service)
			{
				return false;
			}
			return base.CanExecuteDelete(obj);
		}

		#region Base class implementation
		
		public override DataValidResult DataValid()
		{
			// When NameValid rejects the name with a null or empty message, the default not-unique
			// text is formatted with the name; for example, "Core1" is inserted into that text. A
			// non-empty message is passed through unchanged. Only a valid name reaches the base
			// checks.
			DataValidResult result = this.NameValid(this.Name);
			if (!result.IsValid)
			{
				bool isDefaultMessage = (result.Message == null || result.Message.Equals(string.Empty));
				string defaultMessage = string.Format(Resource1.AddEntityNameNotUniqueDefault, this.Name);
				string message = (isDefaultMessage ? defaultMessage : result.Message);
				return new DataValidResult(false, message);
			}
			return base.DataValid();
		}

		protected override void ExecuteDelete(object obj)
		{
			// Only a UPNP slave in branch 0 arms the follow-up check. The flag must be set before
			// the base delete starts because the callback reads it.
			if (base.LayerLightweightEntity.Type == (int)EntityType.Entity_CMCore_UPNP_Slave &&
				base.LayerLightweightEntity.GetBranchID() == 0)
			{
				this._checkSlaveAfterDelete = true;
			}
			base.ExecuteDelete(obj);
		}

		protected override void DeleteCallback(Task<Error> task)
		{
			// Off the UI thread the callback is invoked again on the dispatcher and this call
			// returns, so the body runs once, on the dispatcher thread.
			if (!this.Dispatcher.CheckAccess())
			{
				this.Dispatcher.Invoke(new Action<Task<Error>>(DeleteCallback), task);
				return;
			}

			// Reset cursor
			DelegateUtils.ResetWaitCursor();

			// A faulted task reports a generic core error and a non-OK result reports the delete
			// error with its code. Only a successful delete reaches the slave check.
			if (task.Exception != null)
			{
				base.ShowError(new Error(ErrorCode.Core_UnknownExceptionFromCore));
				return;
			}

			if (task.Result != Error.OK)
			{
				base.ShowError(Resource1.DeleteEntityError, task.Result, string.Empty);
				return;
			}

			if (task.Result == Error.OK)
			{
				this.CheckIfOtherSlavesExists();
			}
		}

		// no successor in main branch -> turn the first newly added slave of the main branch into a slave
		private void CheckIfOtherSlavesExists()
		{
			if (this._checkSlaveAfterDelete)
			{
				var agent = InstallationManager.GetInstance().GetInstallation(base.LayerLightweightEntity.InstallationID).EntityAgent;
				if (agent != null)
				{
					var branchZeroSlaves = agent.GetLightweightEntitiesByTypeInBranch(EntityType.Entity_CMCore_ONVIF_Slave_NewlyAdded, 0);
					if (branchZeroSlaves != null && branchZeroSlaves.Count > 0)
					{
						var slave = branchZeroSlaves[0];
						
						// The first newly added slave of branch 0 gets the slave type and media ID
						// 11. SetTreeLocation, called with its current parent and index, then
						// writes the changes back.
						slave.ChangeType(EntityType.Entity_CMCore_UPNP_Slave);
						slave.ChangeMediaID(11);
																		
						// apply changes
						agent.SetTreeLocation(TreeType.Config, slave, slave.LogicalParentID, slave.LogicalIndex);
					}
				}
			}
		}
        #endregion
    }
}
