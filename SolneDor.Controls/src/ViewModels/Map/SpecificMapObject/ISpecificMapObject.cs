/*
 * Traits of a specific map object. The alias makes [Pure] bind to the System.Diagnostics.Contracts
 * attribute rather than the JetBrains one.
 */
using JetBrains.Annotations;
using PureAttribute = System.Diagnostics.Contracts.PureAttribute;

namespace SolneDor.Controls.ViewModels.Map.SpecificMapObject
{
    public interface ISpecificMapObject
    {
        /// <summary>
        /// CanBeNull here and on Label means callers must handle a missing menu or label.
        /// </summary>
        [CanBeNull]
        [Pure]
        MapContextMenuViewModel ContextMenuViewModel { get; }

        [CanBeNull]
        [Pure]
        string Label { get; }

        [Pure]
        bool IsAnimated { get; }

        [Pure]
        bool IsSpcRule { get; }

        [Pure]
        bool HasRightForContextMenu { get; }
    }
}
