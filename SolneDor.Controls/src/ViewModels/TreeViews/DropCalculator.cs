using System;
using System.Linq;
using SolneDor.BusinessLogic;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal class DropCalculator
    {
        private readonly DraggableTypeInformation _draggableTyeInformation;
        private readonly Func<ILightweightEntity, ILightweightEntity> _getBranchForEntity;

        internal DropCalculator(
            DraggableTypeInformation draggableTyeInformation, 
            Func<ILightweightEntity, ILightweightEntity> getBranchForEntity)
        {
            _draggableTyeInformation = draggableTyeInformation;
            _getBranchForEntity = getBranchForEntity;
        }

        /// <summary>
        /// Returns the logical index for the dropped item, or -1 when it should go in as a child of
        /// the drop target itself; an explicit newParent skips the parent calculation.
        /// </summary>
        internal int CalculateNewIndex(ILightweightEntity dragSource, ILightweightEntity dropTarget, EntityTreeNodeViewModel dropTargetViewModel, ILightweightEntity newParent = null)
        {
            var newIndex = -1;
            newParent = newParent ?? CalculateNewParent(dragSource, dropTarget, dropTargetViewModel);

            // Dropping onto the parent itself gives -1 rather than a position after a sibling.
            if (newParent == dropTarget)
            {
                return newIndex;
            }

            // Bei Home/Important-Tabs wird eine StructEntry eingefügt, die dann den Tab referenziert. Der logische index muss unter den anderen StructEntries 
            // mit kleinem Index gesetzt werden, da sonst ggf. eine andere StructEntry einen gleichen logischen index hat und sie dann hier in der Anzeige
            // übersprungen wird.
            // Die StructEntry enthält als einziges physisches Element rein den Tab. Sie sind also als 
            // (Physisches) Blatt gekennzeichnet, obwohl sie einen Tab im logischen Kind enthalten
            if (dropTarget.IsEqualOrSubtypeOf(EntityType.StructEntry)
                && dropTarget.GetPhysicalChildrenInterfaces().Any())
            {
                // Int32.MaxValue marks "no tab found"; it is never a real index here, so the +1
                // below cannot overflow from the sentinel.
                var minLogicalIndex = Int32.MaxValue;
                foreach (ILightweightEntity entity in dropTarget.GetPhysicalChildrenInterfaces())
                {
                    if (entity.IsEqualOrSubtypeOf(EntityType.Tab)
                        && entity.LogicalIndex < minLogicalIndex)
                    {
                        minLogicalIndex = entity.LogicalIndex;
                    }
                }
                // Ist der Minimale kleiner als Integer.Max: Wert + 1 : -1 
                if (minLogicalIndex < Int32.MaxValue)
                {
                    newIndex = minLogicalIndex + 1;
                }
                else
                {
                    newIndex = -1;
                }
            }
            else
            {
                // Places the item directly after the drop target, e.g. target index 4 gives 5.
                newIndex = dropTarget.LogicalIndex + 1;
            }

            return newIndex;
        }

        // Ermittel den Parent in den die Knoten eingefügt werden sollen
        internal ILightweightEntity CalculateNewParent(ILightweightEntity dragSource, ILightweightEntity dropTarget, EntityTreeNodeViewModel dropTargetViewModel)
        {
            // DomainMap and VideowallLine always take the dropped item as a child, before any
            // validity check.
            if (dropTarget.Type == EntityType.DomainMap || dropTarget.Type == EntityType.VideowallLine)
            {
                return dropTarget;
            }

            // A column dropped on a column falls through and becomes a sibling instead of nesting.
            if (dropTarget.Type == EntityType.VideowallColumn && dragSource.Type != EntityType.VideowallColumn)
            {
                return dropTarget;
            }

            if (IsDropTargetValid(dragSource, dropTarget) == false)
            {
                // Trifft zu, wenn 
                // a) Dropziel ein Blatt ist, dann wird der Branch des Blatts geholt (wird so angezeigt, als wenn der Drop auf dem Branch ist)
                // b) Dropziel ein Ordner(Parent wird nicht angezeigt) ist auf den der Drop geschehen soll und der gedraggte Node seiner logischer Parent ist, 
                //    dann wird der Branch des Ziel-Nodes geholt(wird so angezeigt, als wenn der Drop auf dem Branch ist)
                return _getBranchForEntity(dropTarget);
            }

            // Auf einer StructEntry muss das Verschieben auf den logischen Parent ermittelt werden.
            if (dropTarget.IsEqualOrSubtypeOf(EntityType.StructEntry))
            {
                // Can return null when the node has no parent view model, unlike the
                // StructHomeTabRow case below.
                return dropTargetViewModel.Parent?.EntityModel;
            }

            if (dropTarget.IsEqualOrSubtypeOf(EntityType.StructHomeTabRow))
            {
                return dropTargetViewModel.Parent.EntityModel;
            }

            // Non-root targets make the item a sibling; only a root target receives it as a child.
            if (dropTarget.IsRoot() == false)
            {
                return dropTarget.GetLogicalParentInterface();
            }

            return dropTarget;
        }

        /// <summary>
        /// Types outside the Free list are always valid here; the branch restriction is not
        /// enforced in this method.
        /// </summary>
        internal bool IsDropTargetValid(
            ILightweightEntity dragSource, 
            ILightweightEntity dropTarget)
        {
            var isDraggable = false;
            // No early exit, so every Free type is checked even after a match; the result is the
            // same.
            foreach (EntityType entityType in _draggableTyeInformation.Free)
            {
                if (dragSource.IsEqualOrSubtypeOf(entityType))
                {
                    isDraggable = true;
                }
            }

            if (isDraggable)
            {
                if (dropTarget.Type == EntityType.DomainMap)
                {
                    return true;
                }
                var dropTargetParent = dropTarget.GetLogicalParentInterface();
                return (dropTargetParent != null && dropTargetParent.Type == EntityType.DomainMap);
            }

            return true;
        }
    }
}
