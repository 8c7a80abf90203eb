/*
 * Presents an advanced map entity as a grid object. It passes map-element edits and alarm state on
 * to a map object handler, and relays the handler's add, remove and change callbacks as its own
 * events, adjusting each added or changed map object first. It listens for heavyweight events and
 * reloads the map entity when an element of this map is added or removed. Init(bool) sets the
 * config mode that UpdateMapObject reads. Dispose unhooks from the event agent and disposes the
 * handler when it is disposable.
 */
using SolneDor.AdvancedMapBase;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Archive;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Media.GridObjects
{


	public class AdvancedMapGridObject : GridObjectImpl, IAdvancedMapGridObject
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(AdvancedMapGridObject));
		private readonly IInstallationFacade _installationFacade;
		private readonly IMapObjectHandler _mapObjectHandler;

		public AdvancedMapEntity MapEntity { get; private set; }

		public event Action MapEntityChanged;
		public event Action<IMapObject> MapObjectAdded;
		public event Action<IMapObject> MapObjectRemoved;
		public event Action<IMapObject> MapObjectChanged;
		private readonly OnlyInArchiveModeCheck _onlyInArchive = new OnlyInArchiveModeCheck();

		private bool _configMode;

		public AdvancedMapGridObject(IInstallationFacade installationFacade, IMapObjectHandler mapObjectHandler, HeavyweightEntity entity)
			: base(entity)
		{
			_installationFacade = installationFacade;
			// The cast throws InvalidCastException when the entity passed in is not an
			// AdvancedMapEntity.
			MapEntity = (AdvancedMapEntity)entity;

			_installationFacade.EventAgent.HeavyweightEventReceived += OnHeavyweightEventReceived;

			_mapObjectHandler = mapObjectHandler;
			// The handler callbacks are assigned rather than added, so they replace any callbacks
			// already set on the handler.
			_mapObjectHandler.MapObjectAdded = OnMapObjectAdded;
			_mapObjectHandler.MapObjectRemoved = OnMapObjectRemoved;
			_mapObjectHandler.MapObjectChanged = OnMapObjectChanged;
		}

		public override void Dispose()
		{
			_installationFacade.EventAgent.HeavyweightEventReceived -= OnHeavyweightEventReceived;
			base.Dispose();
			MapObjectAdded = null;
			MapObjectRemoved = null;
			MapObjectChanged = null;
			_mapObjectHandler.MapObjectAdded = null;
			_mapObjectHandler.MapObjectRemoved = null;

			if (_mapObjectHandler is IDisposable mapObjectHandlerAsDisposable)
			{
				mapObjectHandlerAsDisposable.Dispose();
			}
		}



		public override void SetAlarm(Guid installationID, IEnumerable<long> alarmCameraIDs)
		{
			// The sequence is materialized once, so the base class and the handler get the same
			// list and the source is enumerated only once.
			var alarmCameraIDList = alarmCameraIDs.ToList();
			base.SetAlarm(installationID, alarmCameraIDList);

			_mapObjectHandler.SetAlarm(installationID, alarmCameraIDList);
		}

		public override void EndAlarm()
		{
			base.EndAlarm();
			_mapObjectHandler.EndAlarm();

		}

		private void OnMapObjectAdded(IMapObject mapObject)
		{
			UpdateMapObject(mapObject);

			MapObjectAdded?.Invoke(mapObject);
		}

		private void OnMapObjectRemoved(IMapObject mapObject)
		{
			MapObjectRemoved?.Invoke(mapObject);
		}

		private void OnMapObjectChanged(IMapObject mapObject)
		{
			UpdateMapObject(mapObject);

			MapObjectChanged?.Invoke(mapObject);
		}

		/// <summary>
		/// Copies the current config and archive modes and the element's size onto the object
		/// before checking its license.
		/// </summary>
		private void UpdateMapObject(IMapObject mapObject)
		{
			mapObject.IsConfigMode = _configMode;
			mapObject.IsArchiveMode = IsArchiveMode;
			mapObject.Size = mapObject.MapElement.Size;
			mapObject.SetVisibility();

			bool licenseOk = mapObject.IsLicensed;

			// In live mode, a video source that can only be used in archive mode counts as
			// unlicensed. An object with a null entity is only logged and keeps its license state.
			if (!_configMode &&
				!IsArchiveMode)
			{
				if (mapObject.LightweightEntity == null)
				{
					Log.Info("AddLayoutObject", "Entity is null.");
				}
				else if (_onlyInArchive.IsOnlyArchiveModeVideoSource(mapObject.LightweightEntity))
				{
					licenseOk = false;
				}
			}
			// Unlicensed objects are both disabled and hidden, overriding the visibility set by
			// SetVisibility above.
			if (!licenseOk)
			{
				mapObject.IsEnabled = false;
				mapObject.Visibility = false;
			}
		}

		protected override IEntityAgent GetEntityAgent()
		{
			return _installationFacade.EntityAgent;
		}

		public override Base.Error Init()
		{
			return Init(false);
		}

		public Error Init(bool isConfigMode)
		{
			// If base initialization fails, its error is returned and both the config mode and
			// IsEnabled keep their previous values.
			var result = base.Init();
			if (result != Error.OK)
				return result;

			_configMode = isConfigMode;

			IsEnabled = true;

			return Error.OK;
		}

		private void OnHeavyweightEventReceived(HeavyweightEvent obj)
		{
			// Only events whose source is this map reload the entity. Events from single map
			// elements are handled through IsAffected.
			if (obj.Type == (EventType)EEventType.MapElementAddedOrRemoved &&
				obj.SourceID == MapEntity.ID)
			{
				MapEntity = LoadAdvancedMapEntity(GetEntityAgent(), MapEntity.ID);
				RaiseMapEntityChanged();
			}
		}

		private void RaiseMapEntityChanged()
		{
			MapEntityChanged?.Invoke();
		}

		private static AdvancedMapEntity LoadAdvancedMapEntity(IEntityRepository entityRepository, long id)
		{
			var entityResult = entityRepository.GetHeavyweightEntityByID<AdvancedMapEntity>(id);
			return entityResult.ReturnValue;
		}

		public override bool IsAffected(HeavyweightEvent vmsEvent)
		{
			if (base.IsAffected(vmsEvent))
			{
				return true;
			}
			
			// Besides the base checks, an add or remove event also affects this object when its
			// source ID is one of the handler's map elements.
			return vmsEvent.Type == (EventType)EEventType.MapElementAddedOrRemoved &&
				_mapObjectHandler.ContainsMapElement(vmsEvent.SourceID);
		}

		public Error AddMapElement(MapElement mapElement)
		{
			return _mapObjectHandler.AddMapElement(mapElement);
		}

		public MapElement GetMapElementById(long entityId)
		{
			return _mapObjectHandler.GetMapElementById(entityId);
		}

		public void UpdateEntity()
		{
			_mapObjectHandler.Update();
		}

		public void RemoveMapObject(IMapObject advancedMapObject)
		{
			_mapObjectHandler.RemoveMapObject(advancedMapObject);
		}

		public Error SaveMapElements()
		{
			return _mapObjectHandler.SaveMapElements();
		}
	}
}
