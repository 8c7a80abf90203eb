using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
	/// <summary>
	/// Picks the device definition for a camera, video server or virtual archive by walking up to
	/// the owning video server, with extra per-source lookups for smart video servers.
	/// </summary>
	public class DeviceDefinitionHelper
	{
		private readonly ILogger _log = LoggerFactory.GetLogger(typeof(DeviceDefinitionHelper));

		/// <summary>
		/// Returns an optional device definition based on the entity type.
		/// </summary>
		/// <param name="entity">The lightweight entity.</param>
		/// <param name="videoSourceEntity">Optional video source heavyweight entity.</param>
		/// <param name="alternativeVideoServerEntityType">Alternative videoserver entity type.</param>
		/// <returns>Returns an optional device definition based on the entity type.</returns>
		public DeviceDefinition GetVideoServerDeviceDefinition(ILightweightEntity entity, VideoSourceEntity videoSourceEntity = null, EntityType alternativeVideoServerEntityType = EntityType.Undefined)
		{
			IEntityAgent entityMgr = GetEntityAgent(entity.InstallationID);

			// The alternative type is honoured only when it is itself a video server type;
			// otherwise it is ignored and the normal parent lookup runs.
			bool useAlternativeVideoServerEntityType = alternativeVideoServerEntityType != EntityType.Undefined && entityMgr.IsEqualOrSubtypeOf(EntityType.VideoServer, alternativeVideoServerEntityType);

			// check for virtual archive, need videoserver device definition when recording or playback
			if (entityMgr.IsEqualOrSubtypeOf(EntityType.VirtualArchive, entity.Type) && !useAlternativeVideoServerEntityType)
			{
				if (videoSourceEntity == null)
				{
					return null;
				}

				// A virtual archive has no physical video server parent, so the definition comes
				// from the archive's video server; null when the archive has none.
				return videoSourceEntity.Archive.VideoServerEntity?.DeviceDefinition;
			}

			var videoServerLightweightEntity = GetVideoServerParentOfEntity(entity, entityMgr);
			// Entities that are neither a video source nor a video server fall back to the
			// definition of their own type.
			if (videoServerLightweightEntity == null && !useAlternativeVideoServerEntityType)
			{
				return Definitions.GetDeviceDefinition(entity.Type, false);
			}

			// When the alternative type is not used, videoServerLightweightEntity is non-null here
			// because the check above returned otherwise.
			var definition = Definitions.GetDeviceDefinition(useAlternativeVideoServerEntityType ? alternativeVideoServerEntityType : videoServerLightweightEntity.Type);
			// special handling for smart device definitions
			if (definition.IsMemberOfDeviceGroup(DeviceGroups.SmartVideoServer) && videoServerLightweightEntity != null)
			{
				// Smart video servers can carry a different definition per video source, so the
				// generic definition is replaced by the one stored on the server.
				definition = GetVideoServerSmartDeviceDefinition(entity, videoSourceEntity, entityMgr, videoServerLightweightEntity, definition);
			}

			return definition;
		}

		/// <summary>
		/// Returns the physical parent for a video source, the entity itself for a video server,
		/// and null for any other type.
		/// </summary>
		private ILightweightEntity GetVideoServerParentOfEntity(ILightweightEntity entity, IEntityAgent entityMgr)
		{
			if (entityMgr.IsEqualOrSubtypeOf(EntityType.VideoSource, entity.Type))
			{
				var parentEntity = entityMgr.GetLightweightEntity(entity.ID).GetPhysicalParent();
				if (parentEntity == null)
				{
					_log.Error("GetVideoServerDeviceDefinition", "The Parent of the entity is null :" + entity.Name + " " + entity.ID + " " + entity.Type);
				}
				return parentEntity;
			}

			if (entityMgr.IsEqualOrSubtypeOf(EntityType.VideoServer, entity.Type))
			{
				return entity;
			}

			return null;
		}

		private DeviceDefinition GetVideoServerSmartDeviceDefinition(ILightweightEntity entity, VideoSourceEntity videoSourceEntity, IEntityAgent entityMgr, ILightweightEntity videoServerLightweightEntity, DeviceDefinition definition)
		{
			// Without the heavyweight source the lookup below uses server entry number 0.
			if (videoSourceEntity == null)
			{
			        // lightweight entity has no reference to heavyweight entities
				MethodResult<VideoSourceEntity> videoSourceResult = entityMgr.GetHeavyweightEntityByID<VideoSourceEntity>(entity.ID);
				if (videoSourceResult.Result == Error.OK)
				{
					videoSourceEntity = videoSourceResult.ReturnValue;
				}
				else
				{
					_log.Error("GetVideoServerSmartDeviceDefinition", "Could not load Heavyweight Entity for: " + videoServerLightweightEntity.Name + " " + videoServerLightweightEntity.ID + " " + videoServerLightweightEntity.Type);
				}
			}

			var result = entityMgr.GetHeavyweightEntityByID<VideoServerEntity>(videoServerLightweightEntity.ID);
			if (result.Result == Error.OK)
			{
				var videoServer = result.ReturnValue;
				// The generic definition is kept when the server has no stored definition or
				// cannot be loaded.
				if (videoServer?.DeviceDefinition != null) // someone can remove the device definition from the database and the service cache have an empty definition
				{
					definition = videoServer.GetDeviceDefinitionForVideoSource(videoSourceEntity?.ServerEntryNr ?? 0);
				}
			}
			else
			{
				_log.Error("GetVideoServerSmartDeviceDefinition", "Could not load Heavyweight Entity for: " + videoServerLightweightEntity.Name + " " + videoServerLightweightEntity.ID + " " + videoServerLightweightEntity.Type);
			}

			return definition;
		}

		//this method is used when build setup tree to load the device definition of an videosource from the server without loading the videosource heavyweight entity
		public DeviceDefinition LoadVideoSourceDeviceDefinition(VideoServerEntity videoServer, DeviceDefinition localDefinition, int videoSourceIndex)
		{
			// The server's per-source definition wins; the caller's local definition is only the
			// fallback.
			var definition = videoServer.GetDeviceDefinitionForVideoSource(videoSourceIndex) ?? localDefinition;

			if (Definitions.IsSpecialVideoServer(definition.Type))
			{
				// The serial number is passed by reference but its result is discarded here.
				string serialNumber = string.Empty;
				Definitions.ModifySpecialVideoServerDefinition(ref definition, videoSourceIndex, ref serialNumber);
			}

			return definition;
		}

		//this method is used to load the video camera device definition of an videosource without loading the video server heavyweight entity
		//the device definition of a video camera can be different between different servers
		public VideoCameraDefinition LoadVideoCameraDefinition(VideoServerEntity videoServer, int videoSourceIndex, EntityType videoSourceType)
		{
			var cam = videoServer.GetVideoCameraDefinitionForVideoSource(videoSourceIndex) ?? Definitions.GetVideoCameraDefinition(videoSourceType);
			return cam;
		}

		/// <summary>
		/// The device definition of a device type, as the definitions hold it.
		/// </summary>
		public static DeviceDefinition GetDeviceDefinition(EntityType type)
		{
			return Definitions.GetDeviceDefinition(type);
		}

		public DeviceDefinition GetCopyOfDeviceDefinition(EntityType type)
		{
			var definition = Definitions.GetDeviceDefinition(type);
			return definition?.Copy();
		}

		private IEntityAgent GetEntityAgent(Guid installationID)
		{
			InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID);
			return installation.EntityAgent;
		}

		/// <summary>
		/// Returns an VideoServer device definition based on the entity type
		/// </summary>
		public DeviceDefinition GetVideoServerDeviceDefinition(VideoServerEntity entity, bool reload)
		{
			// A copy is returned so callers cannot change the cached definition on the entity.
			if (entity.DeviceDefinition != null && !reload)
			{
				return entity.DeviceDefinition.Copy();
			}

			var lightweightEntity = GetEntityAgent(entity.InstallationID).GetLightweightEntity(entity.ID);

			return lightweightEntity != null ? GetVideoServerDeviceDefinition(lightweightEntity) : Definitions.GetDeviceDefinition(entity.Type);
		}

		/// <summary>
		/// Returns an VideoSource device definition based on the entity type
		/// </summary>
		public DeviceDefinition GetVideoServerDeviceDefinition(VideoSourceEntity entity)
		{
			var lightweightEntity = GetEntityAgent(entity.InstallationID).GetLightweightEntity(entity.ID);
			// Virtual archives pass the original video server type so the archive resolves like
			// the server that recorded it.
			return entity.Type != EntityType.VirtualArchive
				? GetVideoServerDeviceDefinition(lightweightEntity, entity)
				: GetVideoServerDeviceDefinition(lightweightEntity, entity, entity.Archive.OriginalVideoServerType);
		}

		/// <summary>
		/// Returns an VideoSource device definition based on the device definition of the video server
		/// </summary>
		public Dictionary<LightweightEntity, DeviceDefinition> GetVideoServerDeviceDefinitions(List<LightweightEntity> entities)
		{
			var definitions = new Dictionary<LightweightEntity, DeviceDefinition>();
			var videoServerIDsToVideoSource = new Dictionary<long, LightweightEntity>();
			var sharedServerEntities = new List<KeyValuePair<LightweightEntity, long>>();

			foreach (LightweightEntity entity in entities)
			{
				// Video servers for all entities are resolved up front so that generic servers can
				// be loaded in one batch call.
				LightweightEntity videoServer = GetVideoServer(entity);
				DeviceDefinition definition = Definitions.GetDeviceDefinition(videoServer.Type);
				if (IsGenericVideoServer(definition))
				{
					// Keyed by server ID; further entities of the same server take a copy of
					// its result below.
					if (videoServerIDsToVideoSource.ContainsKey(videoServer.ID))
					{
						sharedServerEntities.Add(new KeyValuePair<LightweightEntity, long>(entity, videoServer.ID));
					}
					else
					{
						videoServerIDsToVideoSource[videoServer.ID] = entity;
					}
				}
				else
				{
					definitions.Add(entity, definition);
				}
			}

			GetDefinitionsFromEntities(videoServerIDsToVideoSource, ref definitions);
			foreach (var pair in sharedServerEntities)
			{
				if (definitions.TryGetValue(videoServerIDsToVideoSource[pair.Value], out var sharedDefinition))
				{
					definitions[pair.Key] = sharedDefinition.Copy();
				}
			}
			return definitions;
		}

		private void GetDefinitionsFromEntities(Dictionary<long, LightweightEntity> videoServerIDsToVideoSource, ref Dictionary<LightweightEntity, DeviceDefinition> results)
		{
			// All entities are assumed to belong to the installation of the first one.
			if (videoServerIDsToVideoSource.Count > 0)
			{
				Guid installationID = videoServerIDsToVideoSource.Values.First().InstallationID;
				InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID);
				if (installation != null)
				{
					MethodResult<List<HeavyweightEntity>> entities = installation.EntityAgent.GetHeavyweightEntitiesByID(videoServerIDsToVideoSource.Keys.ToList());
					if (entities.Result == Error.OK)
					{
						foreach (HeavyweightEntity entity in entities.ReturnValue)
						{
							if (entity is VideoServerEntity videoServerEntity && videoServerEntity.DeviceDefinition != null && videoServerIDsToVideoSource.TryGetValue(videoServerEntity.ID, out var videoSourceEntity))
							{
								// Servers without a stored definition are skipped, so their
								// entities are absent from the result.
								results.Add(videoSourceEntity, videoServerEntity.DeviceDefinition.Copy());
							}
						}
					}
				}
			}
		}

		private LightweightEntity GetVideoServer(LightweightEntity entity)
		{
			// Walks upwards from the entity itself, so a video server returns itself; null when no
			// ancestor is a video server.
			for (LightweightEntity child = entity; child != null; child = child.GetPhysicalParent())
			{
				if (child.IsEqualOrSubtypeOf(EntityType.VideoServer))
				{
					return child;
				}
			}

			return null;
		}

		private bool IsGenericVideoServer(DeviceDefinition definition)
		{
			return definition != null && definition.IsMemberOfDeviceGroup(DeviceGroups.SmartVideoServer);
		}
	}
}
