/*
 * Map context menu entry that triggers an entity action. Its command looks up the entity's
 * installation and asks that installation's entity agent to trigger the action by ID on a started
 * task, without waiting for the task to finish.
 */
using SolneDor.BusinessLogic;
using System.Threading.Tasks;

namespace SolneDor.Controls.ViewModels.Map
{
    public class SiPassDoorsetMapContextMenuItemViewModel : MapContextMenuItemViewModel
    {
        private LightweightEntity _actionEntity;

        public SiPassDoorsetMapContextMenuItemViewModel(string label, LightweightEntity action) : base(label)
        {
            _actionEntity = action;
            this.Command = new Base.RelayCommand((param) => { DoAction(); });
        }

        private void DoAction()
        {
            // When the action entity is null, the command does nothing.
            if (null != _actionEntity)
            {
                var task = new Task(() => { InstallationManager.GetInstance().GetInstallation(_actionEntity.InstallationID).EntityAgent.TriggerAction(_actionEntity.ID); });
                task.Start();
            }
        }
    }
}
