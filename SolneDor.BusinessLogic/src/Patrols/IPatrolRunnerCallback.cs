using System;

namespace SolneDor.BusinessLogic.Patrols
{
    /// <summary>
    /// Callback to show an <see cref="IEntity"/> by the <see cref="PatrolRunner"/> if the
    /// time for the this <see cref="IEntity"/> elapsed.
    /// </summary>
    public interface IPatrolRunnerCallback
    {
        /// <summary>
        /// Shows this specific <see cref="IEntity"/>.
        /// </summary>
        /// <param name="installationId">
        ///     ID of the Installation the ID of the <see cref="IEntity"/> the patrol runner should open.
        /// </param>
        /// <param name="entityId">
        ///     ID of the <see cref="IEntity"/> the patrol runner should open.
        /// </param>
        void ShowEntity(Guid installationId, long entityId);
    }
}
