/*
 * Adapts an intrusion panel zone rule entity for the map, supplying its context menu, text label,
 * animation flag and right check. The menu and the label both switch on the lightweight entity's
 * integer Status, compared against SpcRuleStatus values through the SpcStateType alias. Menu items
 * carry the heavyweight Entity and hand the actual work to SPCHelper delegates when invoked. The
 * IconViewModel passed in is shared state: Label writes its SpcRuleStatus and reads its
 * IsUnavailable flag, so the icon's status follows whatever Label last saw.
 */
namespace SolneDor.Controls.ViewModels.Map.SpecificMapObject
{
    using SolneDor.BusinessLogic;
    using SpcStateType = SolneDor.Base.SpcRuleStatus;
    using SolneDor.Controls.ViewModels.Map;
    using SolneDor.Media.GridObjects;
    using SolneDor.Base;
    using SolneDor.TextResources;

    /// <summary>
    /// Map object for an intrusion panel zone rule; reading Label also writes the matching
    /// SpcRuleStatus onto the shared icon view model.
    /// </summary>
    public class SpcEventMapObject : SpecificMapObject
    {
        /// <summary>
        /// Stored without a null check; Label dereferences it on every read, so a null here would
        /// make Label throw.
        /// </summary>
        private readonly IconViewModel _iconViewModel;
        public SpcEventMapObject(IMapObject mapObject, IconViewModel iconViewModel)
            : base(mapObject)
        {
            this._iconViewModel = iconViewModel;
        }

        public override MapContextMenuViewModel ContextMenuViewModel
        {
            get
            {
                // A fresh menu is built on each read, so its items reflect the status at the
                // moment the menu is requested.
                MapContextMenuViewModel contextMenu = new MapContextMenuViewModel();
                // Inhibit and isolate are offered only in the closed, open and alarm states, and
                // their reversals only in the matching inhibited or isolated state.
                switch (this.MapObject.LightweightEntity.Status)
                {
                    // Example: a status of Open yields three items in order: Inhibit, Isolate,
                    // then Reset all alarms. States such as Soaked or Offline match no case and
                    // yield only the reset item.
                    case (int)SpcStateType.Closed:
                    case (int)SpcStateType.Open:
                    case (int)SpcStateType.Alarm:
                        {
                            // Each action item gets the heavyweight Entity, not the
                            // LightweightEntity whose Status chose the case, plus the action as an
                            // int code. SPCHelper.SetState is the delegate that applies it.
                            SpcMapContextMenuItemViewModel inhibitMenuItem = new SpcMapContextMenuItemViewModel(Resource1.SPC_Rule_Inhibit, this.MapObject.Entity, (int)SpcActionType.Inhibit)
                                {
                                    SetStateDelegate = SPCHelper.SetState
                                };

                            SpcMapContextMenuItemViewModel isolateMenuItem =
                                new SpcMapContextMenuItemViewModel(Resource1.SPC_Rule_Isolate, this.MapObject.Entity, (int)SpcActionType.Isolate) { SetStateDelegate = SPCHelper.SetState };
                            contextMenu.AddItem(inhibitMenuItem);
                            contextMenu.AddItem(isolateMenuItem);
                            break;
                        }

                    // An inhibited rule gets two items: Deinhibit, followed by the reset item.
                    case (int)SpcStateType.Inhibited:
                        {
                            SpcMapContextMenuItemViewModel deinhibitMenuItem = new SpcMapContextMenuItemViewModel(Resource1.SPC_Rule_Deinhibit, this.MapObject.Entity, (int)SpcActionType.Deinhibit) { SetStateDelegate = SPCHelper.SetState };
                            contextMenu.AddItem(deinhibitMenuItem);
                            break;
                        }

                    case (int)SpcStateType.Isolated:
                        {
                            SpcMapContextMenuItemViewModel deIsolateMenuItem =
                                new SpcMapContextMenuItemViewModel(Resource1.SPC_Rule_Deisolate, this.MapObject.Entity, (int)SpcActionType.Deisolate) { SetStateDelegate = SPCHelper.SetState };
                            contextMenu.AddItem(deIsolateMenuItem);
                            break;
                        }
                }

                // Reset all alarms is always appended, whatever the status.
                SpcMapContextMenuItemViewModel resetAllAlarmsMenuItem =
                    new SpcMapContextMenuItemViewModel(Resource1.SPC_Area_ResetAllAlarms, this.MapObject.Entity) { ResetAllAlarmsDelegate = SPCHelper.ResetAllAlarms };
                // Unlike the other items, this one is built without an action code and sets
                // ResetAllAlarmsDelegate rather than SetStateDelegate.
                contextMenu.AddItem(resetAllAlarmsMenuItem);
                return contextMenu;
            }
        }

        public override string Label
        {
            get
            {
                // Starting empty means an unmatched status produces the bare entity name with no
                // prefix.
                string name = string.Empty;

                // Label has a side effect: each read updates the icon's rule status, so it must be
                // read for that status to stay current. Unmatched codes leave both the text and
                // the status unchanged.
                switch (this.MapObject.LightweightEntity.Status)
                {
                    case (int)SpcStateType.Closed:
                        // Example: Closed gives the closed status text, a colon and then the
                        // entity name with no space between them.
                        name = Resource1.SPC_Rule_Status_Closed + ":";
                        this._iconViewModel.SpcRuleStatus = SpcRuleStatus.Closed;
                        break;
                    case (int)SpcStateType.Isolated:
                        name = Resource1.SPC_Rule_Status_Isolated + ":";
                        this._iconViewModel.SpcRuleStatus = SpcRuleStatus.Isolated;
                        break;
                    case (int)SpcStateType.Inhibited:
                        name = Resource1.SPC_Rule_Status_Inhibited + ":";
                        this._iconViewModel.SpcRuleStatus = SpcRuleStatus.Inhibited;
                        break;
                    case (int)SpcStateType.Open:
                        name = Resource1.SPC_Rule_Status_Open + ":";
                        this._iconViewModel.SpcRuleStatus = SpcRuleStatus.Open;
                        break;
                    case (int)SpcStateType.Alarm:
                        name = Resource1.SPC_Rule_Status_Alarm + ":";
                        this._iconViewModel.SpcRuleStatus = SpcRuleStatus.Alarm;
                        break;
                    case (int)SpcStateType.Soaked:
                        name = Resource1.SPC_Rule_Status_Soaked + ":";
                        this._iconViewModel.SpcRuleStatus = SpcRuleStatus.Soaked;
                        break;
                    case (int)SpcStateType.Offline:
                        name = Resource1.SPC_Rule_Status_Offline + ":";
                        this._iconViewModel.SpcRuleStatus = SpcRuleStatus.Offline;
                        break;
                    // The Dcsub and Discon cases write differently named members,
                    // DisableCommunication and Disconnected, rather than the member named in the
                    // case label.
                    case (int)SpcStateType.Dcsub:
                        name = Resource1.SPC_Rule_Status_Dcsub + ":";
                        this._iconViewModel.SpcRuleStatus = SpcRuleStatus.DisableCommunication;
                        break;
                    case (int)SpcStateType.Masked:
                        name = Resource1.SPC_Rule_Status_Masked + ":";
                        this._iconViewModel.SpcRuleStatus = SpcRuleStatus.Masked;
                        break;
                    case (int)SpcStateType.Short:
                        name = Resource1.SPC_Rule_Status_Short + ":";
                        this._iconViewModel.SpcRuleStatus = SpcRuleStatus.Short;
                        break;
                    case (int)SpcStateType.Discon:
                        name = Resource1.SPC_Rule_Status_Discon + ":";
                        this._iconViewModel.SpcRuleStatus = SpcRuleStatus.Disconnected;
                        break;
                }

                // When unavailable, the error prefix replaces the state text instead of adding to
                // it, although the rule status set above is kept.
                if (this._iconViewModel.IsUnavailable)
                {
                    // Example: an unavailable rule in Alarm reads as the error caption in
                    // parentheses, a space and the name, while the icon still holds Alarm. Unlike
                    // the state prefixes, this prefix ends with a space.
                    name = "(" + Resource1.Common_Caption_Error + ") ";
                }

                return name + this.MapObject.EntityName;
            }
        }

        /// <summary>
        /// Reads Status from the heavyweight Entity, while Label and the menu read the
        /// LightweightEntity.
        /// </summary>
        public override bool IsAnimated => this.MapObject.Entity.Status == (int)SpcStateType.Alarm;

        public override bool IsSpcRule => true;

        public override bool HasRightForContextMenu
        {
            get
            {
                // Requires the Control right, whereas the event interface and access control map
                // objects require only Use.
                return this.MapObject.LightweightEntity.CurrentUserHasRight(SolneDor.Base.RightType.Control);
            }
        }
    }
}
