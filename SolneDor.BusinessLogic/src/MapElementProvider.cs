using System;
using System.Collections.Generic;
using System.Linq;

using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Class <see cref="MapElementProvider"/>.
    /// </summary>
    public class MapElementProvider : IMapElementProvider, IDisposable
    {
        #region fields

        /// <summary>
        /// The entity repository
        /// </summary>
        private readonly IEntityRepository _entityRepository;

        /// <summary>
        /// The event agent
        /// </summary>
        private readonly IEventAgent _eventAgent;

        /// <summary>
        /// The advanced map element list entity
        /// </summary>
        private AdvancedMapElementList _advancedMapElementList;

        #endregion fields

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="MapElementProvider"/> class.
        /// </summary>
        /// <param name="entityRepository">The entity repository.</param>
        /// <param name="eventAgent">The event agent.</param>
        public MapElementProvider(IEntityRepository entityRepository, IEventAgent eventAgent)
        {
            // Both dependencies are set before LoadEntity runs, because loading and pruning use
            // the repository.
            _entityRepository = entityRepository;
            _eventAgent = eventAgent;

            // The handler stays registered for the lifetime of this instance. Dispose removes it
            // so the agent no longer holds this provider.
            _eventAgent.HeavyweightEventReceived += EventAgentOnHeavyweightEventReceived;

            LoadEntity();
        }
        #endregion ctor

        #region methods

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            _eventAgent.HeavyweightEventReceived -= EventAgentOnHeavyweightEventReceived;
            Changed = null;
        }

        #region internal helper methods

        /// <summary>
        /// Loads the entity.
        /// </summary>
        private void LoadEntity()
        {
            // This ID must match the one checked in EventAgentOnHeavyweightEventReceived, or
            // changes made elsewhere never trigger a reload.
            _advancedMapElementList = _entityRepository.GetHeavyweightEntityByID<AdvancedMapElementList>((long)EntityID.AdvancedMapElementList)
                .ReturnValue;

            // Pruning changes only the in-memory list. The stored list keeps the dropped entries
            // until the next Save.
            RemoveNonExistingElements();
        }

        /// <summary>
        /// Removes the non existing elements.
        /// </summary>
        private void RemoveNonExistingElements()
        {
            _advancedMapElementList.MapElements.RemoveAll(
                delegate(MapElement mapElement)
                {
                    // An entry is kept only while its ID still resolves to an object in the
                    // repository.
                    return _entityRepository.GetLightweightEntity(mapElement.ID) == null;
                }
                );
        }

        /// <summary>
        /// Raises the changed.
        /// </summary>
        private void RaiseChanged()
        {
            if (Changed != null)
            {
                this.Changed.Invoke();
            }
        }

        #endregion internal helper methods

        #endregion methods

        #region events

        /// <summary>
        /// Handles the HeavyweightEventReceived event of the _eventAgent control.
        /// </summary>
        /// <param name="heavyweightEvent">The received event.</param>
        private void EventAgentOnHeavyweightEventReceived(HeavyweightEvent heavyweightEvent)
        {
            if (heavyweightEvent.SourceID == (long)EntityID.AdvancedMapElementList)
            {
                // Reload before raising Changed so listeners already read the new list.
                LoadEntity();
                RaiseChanged();
            }
        }
        #endregion events

        #region properties

        /// <summary>
        /// Gets the map elements.
        /// </summary>
        public IEnumerable<MapElement> MapElements
        {
            get
            {
                // Returns a copy so callers cannot add or remove entries in the held list. The
                // elements themselves are shared.
                return _advancedMapElementList.MapElements.ToArray();
            }
        }
        #endregion properties

        #region implementation of IMapElementProvider
        /// <summary>
        /// Occurs when [changed].
        /// </summary>
        public event Action Changed;

        /// <summary>
        /// Saves the specified new map elements.
        /// </summary>
        /// <param name="newMapElements">The new map elements.</param>
        /// <returns></returns>
        public Error Save(IEnumerable<MapElement> newMapElements)
        {
            // Copies the sequence so later changes to the caller's collection, such as the
            // repository's own list, do not alter the list held here.
            _advancedMapElementList.MapElements = new List<MapElement>(newMapElements);
            return _entityRepository.SetEntity(_advancedMapElementList);
        }
        #endregion implementation of IMapElementProvider
    }
}
