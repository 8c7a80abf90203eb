/*
 * Runs one patrol inside a single grid cell. A PatrolRunner, driven by a threading timer and a
 * parser with a one-second step, reports each step through ShowEntity, which loads the entity,
 * swaps it into the cell and tells the runner to continue. Start begins the loop. Dispose sets a
 * flag and disposes the timer.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.Patrols;
using SolneDor.Controls.ViewModels.Layers;
using System;

namespace SolneDor.Controls.ViewModels.Patrol
{
    public class GridLayerPatrolRunnerWrapper : IPatrolRunnerCallback, IDisposable
    {
        private readonly IGridLayerViewModel _gridLayerViewModel;
        private readonly GridElement _element;
        private readonly Action<bool> _ignoreChanges;
        private readonly PatrolRunner _runner;
        private readonly ThreadingTimerAdapter _timer;
        private bool _disposed;

        public GridLayerPatrolRunnerWrapper(IGridLayerViewModel gridLayerViewModel, BusinessLogic.HeavyweightEntities.Patrol patrol, GridElement element, Action<bool> ignoreChanges)
        {
            _gridLayerViewModel = gridLayerViewModel;
            _element = element;
            _ignoreChanges = ignoreChanges;
            _timer = new ThreadingTimerAdapter();

            var parser = new PatrolParser(TimeSpan.FromSeconds(1), patrol);

            _runner = new PatrolRunner(this, _timer, parser);
        }

        #region IPatrolRunnerCallback implementation
        public void ShowEntity(Guid installationId, long entityId)
        {
            // A callback can still arrive after Dispose; returning here skips the grid update and
            // ends the chain of Continue calls.
            if (_disposed)
            {
                return;
            }

            var entity = InstallationManager.GetInstance().GetInstallation(installationId).EntityAgent
                .GetHeavyweightEntityByID<HeavyweightEntity>(entityId).ReturnValue;
            var gridObject = _gridLayerViewModel.GetCorrespondingGridObject(_element);

            // ignoreChanges is set before the replace and cleared after it, so the owner sees this
            // swap flagged.
            _ignoreChanges(true);

            _gridLayerViewModel.ReplaceGridObject(entity, gridObject);

            _ignoreChanges(false);

            // Each step ends by asking the runner to continue, as Start does for the first step.
            _runner.Continue();
        }
        #endregion

        public void Start()
        {
            _runner.Continue();
        }

        /// <summary>
        /// Matches on position and span only, so a different GridElement instance covering the same
        /// cells counts as the same.
        /// </summary>
        public bool IsSamePosition(GridElement other)
        {
            return _element.ColumIndex == other.ColumIndex
                && _element.ColumSpan == other.ColumSpan
                && _element.RowIndex == other.RowIndex
                && _element.RowSpan == other.RowSpan;
        }

        public void Dispose()
        {
            _disposed = true;
            _timer.Dispose();
        }
    }
}
