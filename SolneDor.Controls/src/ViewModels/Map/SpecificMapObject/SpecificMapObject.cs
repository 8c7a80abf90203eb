/*
 * Base for the type-specific behaviour of map objects. It keeps the wrapped map object for
 * subclasses, which supply the context menu, the label, the animation and SPC rule flags, and the
 * right check for the menu.
 */
namespace SolneDor.Controls.ViewModels.Map.SpecificMapObject
{
    using SolneDor.Media.GridObjects;

    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.HeavyweightEntities;

    using RightType = SolneDor.Base.RightType;

    public abstract class SpecificMapObject : ISpecificMapObject
    {
        protected readonly IMapObject MapObject;

        protected SpecificMapObject(IMapObject mapObject)
        {
            this.MapObject = mapObject;
        }

        public abstract MapContextMenuViewModel ContextMenuViewModel { get; }

        public abstract string Label { get; }

        public abstract bool IsAnimated { get; }

        public abstract bool IsSpcRule { get; }

        public abstract bool HasRightForContextMenu { get; }
    }
}
