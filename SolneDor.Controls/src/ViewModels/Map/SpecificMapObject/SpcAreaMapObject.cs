/*
 * Describes how an SPC area appears on the map. The context menu depends on the area status, and
 * its actions are carried out through SPCHelper delegates. The label carries an error caption
 * while the owning icon reports itself unavailable. The icon view model is passed in so the label
 * reads its current state on every access.
 */
namespace SolneDor.Controls.ViewModels.Map.SpecificMapObject
{
    using SolneDor.BusinessLogic;
    using SolneDor.Controls.ViewModels.Map;
    using SolneDor.Media.GridObjects;
    using SolneDor.Base;
    using SolneDor.TextResources;

    public class SpcAreaMapObject : SpecificMapObject
    {
        private const int AreaUnsetStatus = 0;

        private const int AreaSetStatus = 1;

        private readonly IconViewModel _iconViewModel;
        /// <summary>
        /// The icon view model is only read here; its IsUnavailable flag drives the label.
        /// </summary>
        public SpcAreaMapObject(IMapObject mapObject, IconViewModel iconViewModel)
            : base(mapObject)
        {
            this._iconViewModel = iconViewModel;
        }

        public override MapContextMenuViewModel ContextMenuViewModel
        {
            get
            {
                MapContextMenuViewModel contextMenu = new MapContextMenuViewModel();
                // Status 0 offers Set and ForceSet, status 1 offers Unset, and any other status
                // offers neither. Resetting all alarms is added in every case, without an action
                // type.
                if (this.MapObject.LightweightEntity.Status == AreaUnsetStatus)
                {
                    SpcMapContextMenuItemViewModel setMenuItem = new SpcMapContextMenuItemViewModel(Resource1.SPC_Area_Set, this.MapObject.Entity, (int)SpcActionType.Set) { SetStateDelegate = SPCHelper.SetState };
                    SpcMapContextMenuItemViewModel forceSetMenuItem = new SpcMapContextMenuItemViewModel(Resource1.SPC_Area_ForceSet, this.MapObject.Entity, (int)SpcActionType.Forceset) { SetStateDelegate = SPCHelper.SetState };
                    contextMenu.AddItem(setMenuItem);
                    contextMenu.AddItem(forceSetMenuItem);
                }
                else if (this.MapObject.LightweightEntity.Status == AreaSetStatus)
                {
                    SpcMapContextMenuItemViewModel unSetMenuItem = new SpcMapContextMenuItemViewModel(Resource1.SPC_Area_Unset, this.MapObject.Entity, (int)SpcActionType.Unset) { SetStateDelegate = SPCHelper.SetState };
                    contextMenu.AddItem(unSetMenuItem);
                }

                SpcMapContextMenuItemViewModel resetAllAlarmsMenuItem = new SpcMapContextMenuItemViewModel(Resource1.SPC_Area_ResetAllAlarms, this.MapObject.Entity) { ResetAllAlarmsDelegate = SPCHelper.ResetAllAlarms };
                contextMenu.AddItem(resetAllAlarmsMenuItem);
                return contextMenu;
            }
        }

        public override string Label
        {
            get
            {
                string name = string.Empty;
                if (this._iconViewModel.IsUnavailable)
                {
                    // An unavailable area gets the error caption in parentheses and a space before
                    // its name.
                    name = "(" + Resource1.Common_Caption_Error + ") ";
                }

                return name + this.MapObject.EntityName;
            }
        }

        public override bool IsAnimated => false;

        public override bool IsSpcRule => false;

        /// <summary>
        /// Needs the Control right, while the event interface and SiPass objects need Use.
        /// </summary>
        public override bool HasRightForContextMenu => this.MapObject.LightweightEntity.CurrentUserHasRight(SolneDor.Base.RightType.Control);
    }
}
