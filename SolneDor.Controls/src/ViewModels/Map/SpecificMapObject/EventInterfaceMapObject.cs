/*
 * Describes how an event interface entity appears on the map. Its context menu offers the entity's
 * keyboard macro items, and its label adds the names of active event buttons. Both are rebuilt
 * from the lightweight entity on every read.
 */
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.Controls.ViewModels.Map.SpecificMapObject
{
    using System;

    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.Media.GridObjects;

    using EntityType = SolneDor.Base.EntityType;
    using Resource = TextResources.Resource1;

    public class EventInterfaceMapObject : SpecificMapObject
    {
        public EventInterfaceMapObject(IMapObject mapObject)
            : base(mapObject)
        {
        }

        public override MapContextMenuViewModel ContextMenuViewModel
        {
            get
            {
                MapContextMenuViewModel contextMenu = new MapContextMenuViewModel();
                // Only children of exactly the macro item type are listed, and each menu item
                // carries the child entity itself.
                this.MapObject.LightweightEntity.GetLogicalChildren().FindAll(i => i.Type == EntityType.KeyboardMacroItem).ForEach(
                    i =>
                        {
                            contextMenu.AddItem(new ItemMapContextMenuItemViewModel(i.Name, i));
                        });

                return contextMenu;
            }
        }

        public override string Label
        {
            get
            {
                var text = this.MapObject.EntityName;
                // Outside config mode, and while the inherited status is a status state, each
                // event button child with a status above 0 (subtypes included) adds its name on a
                // new line under the entity name.
                if (!this.MapObject.IsConfigMode && this.MapObject.LightweightEntity.InheritedStatus.IsStatusState())
                {
                    foreach (var logicalChild in this.MapObject.LightweightEntity.GetLogicalChildren().FindAll(item => item.IsEqualOrSubtypeOf(EntityType.EventButton) && item.Status > 0))
                    {
                        text += Environment.NewLine + logicalChild.Name;
                    }
                }

                return text;
            }
        }

        public override bool IsAnimated => false;

        public override bool IsSpcRule => false;

        /// <summary>
        /// Opening the menu needs the Use right on the entity.
        /// </summary>
        public override bool HasRightForContextMenu => this.MapObject.LightweightEntity.CurrentUserHasRight(SolneDor.Base.RightType.Use);
    }
}
