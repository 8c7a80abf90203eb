/*
 * Keeps the running patrol wrappers for a grid, all sharing its view model and ignoreChanges
 * callback. Add builds and starts a wrapper at once, while Remove and Dispose dispose wrappers so
 * their patrols stop.
 */
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Layers;
using System;
using System.Collections.Generic;

namespace SolneDor.Controls.ViewModels.Patrol
{
    public class PatrolRunnerHandler : IDisposable
    {
        private readonly IGridLayerViewModel _gridLayerViewModel;
        private readonly Action<bool> _ignoreChanges;
        private readonly List<GridLayerPatrolRunnerWrapper> _wrappers;

        public PatrolRunnerHandler(IGridLayerViewModel gridLayerViewModel, Action<bool> ignoreChanges)
        {
            _gridLayerViewModel = gridLayerViewModel;
            _ignoreChanges = ignoreChanges;
            _wrappers = new List<GridLayerPatrolRunnerWrapper>();
        }

        public void Add(BusinessLogic.HeavyweightEntities.Patrol patrol, GridElement element)
        {
            var wrapper = new GridLayerPatrolRunnerWrapper(_gridLayerViewModel, patrol, element, _ignoreChanges);
            wrapper.Start();
            _wrappers.Add(wrapper);
        }

        public void Remove(GridElement element)
        {
            // FindAll copies the matches first, so removing from the list doesn't break the loop;
            // every wrapper at that position, duplicates included, is removed.
            var wrappers = _wrappers.FindAll(w => w.IsSamePosition(element));
            foreach (var wrapper in wrappers)
            {
                _wrappers.Remove(wrapper);
                wrapper.Dispose();
            }
        }

        public void Dispose()
        {
            _wrappers.ForEach(w => w.Dispose());
            // Dispose leaves no disposed flag, so Add still works afterwards.
            _wrappers.Clear();
        }
    }
}
