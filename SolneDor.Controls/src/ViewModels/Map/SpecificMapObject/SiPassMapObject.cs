/*
 * Describes how a SiPass access-control entity appears on the map. The facade of the entity's
 * installation is fetched once in the constructor and later used to recognise SiPass children,
 * which become context menu actions. The label is prefixed with the localized door state that
 * matches the entity status, and the icon animates while the door is alarmed.
 */
namespace SolneDor.Controls.ViewModels.Map.SpecificMapObject
{
    using SolneDor.Base;
    using SpcStateType = SolneDor.BusinessLogic.SiPassDoorStates;
    using SiPassDoorEvent = SolneDor.BusinessLogic.SiPassDoorStates;
    using SiPassEvent = SolneDor.BusinessLogic.SiPassDoorStates;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.Media.GridObjects;

    public class SiPassMapObject : SpecificMapObject
    {
        protected readonly IInstallationFacade InstallationFacade;
        public SiPassMapObject(IInstallationRepository installationRepository, IMapObject mapObject)
            : base(mapObject)
        {
            // A null repository falls back to the InstallationManager singleton.
            IInstallationRepository facade = installationRepository ?? InstallationManager.GetInstance();
            this.InstallationFacade = facade.GetInstallationFacade(mapObject.LightweightEntity.InstallationID);
        }

        public override MapContextMenuViewModel ContextMenuViewModel
        {
            get
            {
                MapContextMenuViewModel contextMenu = new MapContextMenuViewModel();
                // Only SiPass children are considered, and among those the switch matches exact
                // types. A door gets the lock action, a locked door the unlock action and a
                // timezone the allow action. Other SiPass types map to no caption and get no item.
                foreach (LightweightEntity logicalChild in this.MapObject.LightweightEntity.GetLogicalChildren())
                {
                    if (this.InstallationFacade.EntityAgent.IsEqualOrSubtypeOf(EntityType.SiPassObject, logicalChild.Type))
                    {
                        string caption = null;
                        switch (logicalChild.Type)
                        {
                            case EntityType.SiPassDoor:
                                caption = TextResources.Resource1.AccessControl_Action_Lock;
                                break;
                            case EntityType.SiPassDoorLocked:
                                caption = TextResources.Resource1.AccessControl_Action_Unlock;
                                break;
                            case EntityType.SiPassTimezone:
                                caption = TextResources.Resource1.AccessControl_Action_Allow;
                                break;
                        }

                        if (!string.IsNullOrEmpty(caption))
                        {
                            ItemMapContextMenuItemViewModel menuItem = new ItemMapContextMenuItemViewModel(caption, logicalChild);
                            contextMenu.AddItem(menuItem);
                        }
                    }
                }

                return contextMenu;
            }
        }

        public override string Label
        {
            get
            {
                // A status that matches none of the cases leaves no prefix, so the label is just
                // the entity name. A matched state gives its caption, a colon and the name with no
                // space between, for example the locked caption followed by ":" and the name.
                string name = string.Empty;

                switch (this.MapObject.LightweightEntity.Status)
                {
                    case (int)SpcStateType.Unknown:
                        name = TextResources.Resource1.SiPass_DoorState_UNKNOWN + ":";
                        break;
                    case (int)SiPassDoorEvent.Unlocked:
                        name = TextResources.Resource1.SiPass_DoorState_UNLOCKED + ":";
                        break;
                    case (int)SiPassDoorEvent.Locked:
                        name = TextResources.Resource1.SiPass_DoorState_LOCKED + ":";
                        break;
                    case (int)SiPassEvent.FORCED_OPEN:
                        name = TextResources.Resource1.SiPass_DoorState_FORCED_OPEN + ":";
                        break;
                    case (int)SiPassEvent.ALARMED:
                        name = TextResources.Resource1.SiPass_DoorState_ALARMED + ":";
                        break;
                    case (int)SiPassEvent.OPEN_TOO_LONG:
                        name = TextResources.Resource1.SiPass_DoorState_OPEN_TOO_LONG + ":";
                        break;
                    case (int)SiPassEvent.TAMPERED:
                        name = TextResources.Resource1.SiPass_DoorState_TAMPERED + ":";
                        break;
                }

                return name + this.MapObject.EntityName;
            }
        }

        /// <summary>
        /// Animation follows the status alone: only the alarmed state animates.
        /// </summary>
        public override bool IsAnimated => this.MapObject.LightweightEntity.Status == (int)SiPassEvent.ALARMED;

        public override bool IsSpcRule => false;

        /// <summary>
        /// Opening the menu needs the Use right on the entity.
        /// </summary>
        public override bool HasRightForContextMenu
        {
            get
            {
                return this.MapObject.LightweightEntity.CurrentUserHasRight(SolneDor.Base.RightType.Use);
            }
        }
    }
}
