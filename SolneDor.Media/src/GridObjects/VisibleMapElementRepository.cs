/*
 * Wraps another map element repository so that GetAll returns only elements the visibility check
 * accepts, while lookups, edits and saves pass straight through. The visibility filter always runs
 * on the dispatcher's thread. Changed is re-raised whenever the inner repository changes or the
 * update notifier asks for an update. Dispose unhooks both sources and disposes them, so this
 * wrapper owns them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.GridObjects
{
    public class VisibleMapElementRepository : IMapElementRepository, IDisposable
    {
        private readonly IMapElementRepository _mapElementRepository;
        private readonly IMapElementVisibilityCheck _visibilityCheck;
        private readonly IUpdateNotifier _updateNotifier;
        private readonly IDispatcherWrapper _dispatcher;

        public VisibleMapElementRepository(
            IMapElementRepository mapElementRepository,
            IMapElementVisibilityCheck visibilityCheck,
            IUpdateNotifier updateNotifier,
            IDispatcherWrapper dispatcher)
        {
            _mapElementRepository = mapElementRepository;
            _visibilityCheck = visibilityCheck;
            _updateNotifier = updateNotifier;
            _dispatcher = dispatcher;

            _mapElementRepository.Changed += OnMapElementRepositoryChanged;
            // Plain assignment, not an event subscription, so any handler previously set on the
            // notifier is replaced.
            _updateNotifier.UpdateNeeded = OnUpdateNotifierUpdateNeeded;
        }

        public void Dispose()
        {
            _mapElementRepository.Changed -= OnMapElementRepositoryChanged;
            // Clears the callback before disposal so the notifier cannot call back into this
            // instance.
            _updateNotifier.UpdateNeeded = null;

            if (_mapElementRepository is IDisposable disposable)
            {
                disposable.Dispose();
            }
            if (_updateNotifier is IDisposable disposable2)
            {
                disposable2.Dispose();
            }
        }

        private void RaiseChanged()
        {
            // With no subscribers there is nothing to raise.
            if (Changed == null)
                return;

            // On the dispatcher thread the handlers are started as a task, so the call returns
            // without waiting for them; on any other thread they run synchronously.
            if (_dispatcher.CheckAccess())
            {
                Task.Factory.StartNew(Changed);
            }
            else
            {
                Changed.Invoke();
            }
        }

        private void OnMapElementRepositoryChanged()
        {
            RaiseChanged();
        }

        private void OnUpdateNotifierUpdateNeeded()
        {
            RaiseChanged();
        }

        public IEnumerable<MapElement> GetAll()
        {
            IEnumerable<MapElement> all = _mapElementRepository.GetAll();
            return GetVisibleElements(all);
        }

        /// <summary>
        /// Not filtered: an element hidden from GetAll is still returned here by id.
        /// </summary>
        public MapElement GetMapElementById(long entityId)
        {
            return _mapElementRepository.GetMapElementById(entityId);
        }

        private IEnumerable<MapElement> GetVisibleElements(IEnumerable<MapElement> allElements)
        {
            if (!_dispatcher.CheckAccess())
            {
                // Blocks while this method re-runs on the dispatcher thread, where CheckAccess
                // then succeeds and the filter runs.
                return (IEnumerable<MapElement>)_dispatcher.Invoke(new Func<IEnumerable<MapElement>, IEnumerable<MapElement>>(GetVisibleElements), allElements);
            }

            // ToList forces the filter to run now, on this thread, rather than lazily wherever the
            // caller enumerates.
            return allElements.Where(mapElement => _visibilityCheck.IsVisible(mapElement)).ToList();
        }

        /// <summary>
        /// Writes go straight to the inner repository; any resulting Changed comes through its own
        /// event.
        /// </summary>
        public Error Update(MapElement element)
        {
            return _mapElementRepository.Update(element);
        }

        public Error Add(MapElement element)
        {
            return _mapElementRepository.Add(element);
        }

        public Error Delete(MapElement element)
        {
            return _mapElementRepository.Delete(element);
        }

        public Error SaveIfModified()
        {
            return _mapElementRepository.SaveIfModified();
        }

        public void Modified()
        {
            _mapElementRepository.Modified();
        }

        public event Action Changed;

        public Error Save()
        {
            return _mapElementRepository.Save();
        }
    }
}
