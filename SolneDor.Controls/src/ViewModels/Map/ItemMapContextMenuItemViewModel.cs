/*
 * A context-menu entry that triggers the action entity on its installation. A click runs DoAction,
 * which starts the trigger on a new task that is not awaited. With a null entity the click does
 * nothing.
 */
using System.Threading.Tasks;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.Helpers;


namespace SolneDor.Controls.ViewModels.Map
{
    public class ItemMapContextMenuItemViewModel : MapContextMenuItemViewModel
    {
        private readonly LightweightEntity _actionEntity = null;


        public ItemMapContextMenuItemViewModel(string label, LightweightEntity action) : base(label)
        {
            _actionEntity = action;
            Command = new RelayCommand(param => { this.DoAction(); });
        }

        private void DoAction()
        {
            if (null != _actionEntity)
            {
                Task actionTask = new Task(() =>
                    { InstallationManager.GetInstance().GetInstallation(_actionEntity.InstallationID).EntityAgent.TriggerAction(_actionEntity.ID); }
                );
                actionTask.Start();
            }
        }
    }
}
