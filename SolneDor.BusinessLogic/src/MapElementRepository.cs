using System;
using System.Collections.Generic;
using System.Linq;

using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Class <see cref="MapElementRepository"/>.
    /// </summary>
    public class MapElementRepository : IMapElementRepository, IDisposable
    {
        /// <summary>
        /// The _provider
        /// </summary>
        private readonly IMapElementProvider _provider;

        /// <summary>
        /// The _map elements
        /// </summary>
        private readonly List<MapElement> _mapElements;

        /// <summary>
        /// Occurs when [changed].
        /// </summary>
        public event Action Changed;

        /// <summary>
        /// The _is modified
        /// </summary>
        private bool _isModified;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapElementRepository"/> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public MapElementRepository(IMapElementProvider provider)
        {
            _mapElements = new List<MapElement>();
            _provider = provider;

            _provider.Changed += OnProviderChanged;

            // Nothing has subscribed to Changed yet, so this first read raises no event.
            ReadMapElements();
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // The provider is disposed too, so this repository owns it and it must not be shared.
            _provider.Changed -= OnProviderChanged;
            var disposableProvider = _provider as IDisposable;
            if (disposableProvider != null)
            {
                disposableProvider.Dispose();
            }
        }

        /// <summary>
        /// Raises the changed.
        /// </summary>
        public void RaiseChanged()
        {
            if (Changed != null)
            {
                this.Changed.Invoke();
            }
        }

        /// <summary>
        /// Reads the map elements.
        /// </summary>
        private void ReadMapElements()
        {
            _mapElements.Clear();
            // Replaces the local list with the provider's, so unsaved local edits are discarded
            // whenever the provider reloads.
            _mapElements.AddRange(_provider.MapElements);

            if (Changed != null)
            {
                Changed();
            }
        }

        /// <summary>
        /// Gets the map element by id.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <returns></returns>
        public MapElement GetMapElementById(long entityId)
        {
            // Never returns null. When no entry has the ID, a new element with X and Y set to NaN
            // is returned, and callers test with float.IsNaN. A found element is the stored
            // instance, so changing it changes the list.
            MapElement foundItem = new MapElement() { X = Single.NaN, Y = Single.NaN };
            foreach (var mapElement in _mapElements)
            {
                if (mapElement.ID == entityId)
                {
                    foundItem = mapElement;
                    break;
                }
            }
            return foundItem;
        }

        /// <summary>
        /// Called when [provider changed].
        /// </summary>
        private void OnProviderChanged()
        {
            ReadMapElements();
        }

        /// <summary>
        /// Gets all.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<MapElement> GetAll()
        {
            return _mapElements.ToArray();
        }

        /// <summary>
        /// Updates the specified element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public Error Update(MapElement element)
        {
            // Delete removes every entry with this ID, so the following Add always takes the plain
            // add path and does not call Update again. The element ends up last in the list.
            Delete(element);
            Add(element);

            return Error.OK;
        }

        /// <summary>
        /// Adds the specified element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public Error Add(MapElement element)
        {
            // Keeps at most one entry per ID: an existing ID is replaced through Update.
            if (_mapElements.Any(e => e.ID == element.ID))
            {
                Update(element);
            }
            else
            {
                _mapElements.Add(element);
            }

            return Error.OK;
        }

        /// <summary>
        /// Deletes the specified element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public Error Delete(MapElement element)
        {
            // Does nothing when the ID is absent and still returns OK.
            _mapElements.RemoveAll(e => e.ID == element.ID);

            return Error.OK;
        }

        /// <summary>
        /// Saves if modified.
        /// </summary>
        /// <returns></returns>
        public Error SaveIfModified()
        {
            Error ret = Error.OK;

            // Nothing is written unless Modified was called since the last successful save.
            if (!_isModified)
            {
                return ret;
            }

            ret = _provider.Save(_mapElements);
            // The flag stays set after a failed save, so the next call tries again.
            _isModified = (ret != Error.OK);
            return ret;
        }

        /// <summary>
        /// This needs to be called by the UI after any change to the MapElements so they can be saved.
        /// </summary>
        public void Modified()
        {
            _isModified = true;
        }

        /// <summary>
        /// Saves the map elements.
        /// </summary>
        /// <returns></returns>
        public Error Save()
        {
            // Writes unconditionally and leaves the modified flag unchanged.
            return _provider.Save(_mapElements);
        }
    }
}
