using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System;

namespace SolneDor.BusinessLogic
{
	/// <summary>
	/// Provides various helper methods to translate the numbers for entities defined in the database to IDs internally used.
	/// </summary>
    public class EntityNumberHelper
	{
		/// <summary>
		/// Fixed ID of the single EntityNumbers entity that holds every number table of an
		/// installation.
		/// </summary>
		private const long EntityNumbersEntityID = 1061L;
		private const long UndefinedEntityID = -1L;

		private static ILogger Log = LoggerFactory.GetLogger(typeof(EntityNumberHelper));

		/// <summary>
		/// Gets the entity id for the camera with a specific number.
		/// </summary>
		/// <param name="installationID">The installation ID.</param>
		/// <param name="cameraNumber">The camera number.</param>
		/// <param name="entityID">The entityID of the videoSourceEntity.</param>
		/// <returns>Error code.</returns>
		public static ErrorCode GetEntityIDForCameraNumber(Guid installationID, int cameraNumber, out long entityID)
		{
			var result = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetHeavyweightEntityByID<EntityNumbers>(EntityNumbersEntityID);

			// Set before the load so the out value is -1 both on load failure and when no entry
			// matches.
			entityID = UndefinedEntityID;

			if (result.Result == Error.OK)
			{
				// First match wins if a number appears more than once.
				foreach (var entry in result.ReturnValue.VideoSourceNumbers)
				{
					if (entry.Number == cameraNumber)
					{
						entityID = entry.EntityID;
						break;
					}
				}

				if (entityID == UndefinedEntityID)
				{
					Log.Warn("GetEntityIDForCameraNumber", string.Format("Could not find VideoSourceEntity for Number: {0} in Installation: {1}", cameraNumber, installationID));
				}
			}
			else
			{
				Log.Error("GetEntityIDForCameraNumer", result.Result.ToString());
			}

			// The code reflects only the load; a missing number still returns OK with entityID -1,
			// so callers must check the ID.
			return result.Result.Code;
		}

		/// <summary>
		/// Gets the entity id for the layer with a specific number.
		/// </summary>
		/// <param name="installationID">The installation ID.</param>
		/// <param name="layerNumber">The layer number.</param>
		/// <param name="entityID">The entityID of the gridLayerEntity.</param>
		/// <returns>Error code.</returns>
		public static ErrorCode GetEntityIDForLayerNumber(Guid installationID, int layerNumber, out long entityID)
		{
			var result = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetHeavyweightEntityByID<EntityNumbers>(EntityNumbersEntityID);

			entityID = UndefinedEntityID;

			if (result.Result == Error.OK)
			{
				foreach (var entry in result.ReturnValue.LayerNumbers)
				{
					if (entry.Number == layerNumber)
					{
						entityID = entry.EntityID;
						break;
					}
				}

				if (entityID == UndefinedEntityID)
				{
					Log.Warn("GetEntityIDForLayerNumber", string.Format("Could not find GridLayer for Number: {0} in Installation: {1}", layerNumber, installationID));
				}
			}
			else
			{
				Log.Error("GetEntityIDForLayerNumber", result.Result.ToString());
			}

			return result.Result.Code;
		}

		/// <summary>
		/// Gets the entity id for the display agent with a specific number.
		/// </summary>
		/// <param name="installationID">The installation ID.</param>
		/// <param name="displayAgentNumber">The display agent number.</param>
		/// <param name="entityID">The entityID of the displayAgentEntity.</param>
		/// <returns>Error code.</returns>
		public static ErrorCode GetEntityIDForDisplayAgentNumber(Guid installationID, int displayAgentNumber, out long entityID)
		{
			var result = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetHeavyweightEntityByID<EntityNumbers>(EntityNumbersEntityID);

			entityID = UndefinedEntityID;

			if (result.Result == Error.OK)
			{
				foreach (var entry in result.ReturnValue.ClientNumbers)
				{
					if (entry.Number == displayAgentNumber)
					{
						entityID = entry.EntityID;
						break;
					}
				}

				if (entityID == UndefinedEntityID)
				{
					Log.Warn("GetEntityIDForLayerNumber", string.Format("Could not find DisplayAgent for number: {0} in Installation: {1}", displayAgentNumber, installationID));
				}
			}
			else
			{
				Log.Error("GetEntityIDForLayerNumber", result.Result.ToString());
			}

			return result.Result.Code;
		}

		/// <summary>
		/// Gets the entity id for the map with a specific number.
		/// </summary>
		/// <param name="installationID">The installation ID.</param>
		/// <param name="mapNumber">The map number.</param>
		/// <param name="entityID">The entityID of the mapEntity.</param>
		/// <returns>Error code.</returns>
		public static ErrorCode GetEntityIDForMapNumber(Guid installationID, int mapNumber, out long entityID)
		{
			var result = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetHeavyweightEntityByID<EntityNumbers>(EntityNumbersEntityID);

			entityID = UndefinedEntityID;

			if (result.Result == Error.OK)
			{
				foreach (var entry in result.ReturnValue.MapNumbers)
				{
					if (entry.Number == mapNumber)
					{
						entityID = entry.EntityID;
						break;
					}
				}

				if (entityID == UndefinedEntityID)
				{
					Log.Warn("GetEntityIDForMapNumber", string.Format("Could not find MapEntity for Number: {0} in Installation: {1}", mapNumber, installationID));
				}
			}
			else
			{
				Log.Error("GetEntityIDForMapNumber", result.Result.ToString());
			}

			return result.Result.Code;
		}

		/// <summary>
		/// Gets the entity id for the webpage with a specific number.
		/// </summary>
		/// <param name="installationID">The installation ID.</param>
		/// <param name="webpageNumber">The webpage number.</param>
		/// <param name="entityID">The entityID of the webpage entity.</param>
		/// <returns>Error code.</returns>
		public static ErrorCode GetEntityIDForWebpageNumber(Guid installationID, int webpageNumber, out long entityID)
		{
			var result = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetHeavyweightEntityByID<EntityNumbers>(EntityNumbersEntityID);

			entityID = UndefinedEntityID;

			if (result.Result == Error.OK)
			{
				foreach (var entry in result.ReturnValue.WebpageNumbers)
				{
					if (entry.Number == webpageNumber)
					{
						entityID = entry.EntityID;
						break;
					}
				}

				if (entityID == UndefinedEntityID)
				{
					Log.Warn("GetEntityIDForWebpageNumber", string.Format("Could not find MapEntity for Number: {0} in Installation: {1}", webpageNumber, installationID));
				}
			}
			else
			{
				Log.Error("GetEntityIDForWebpageNumber", result.Result.ToString());
			}

			return result.Result.Code;
		}

		/// <summary>
		/// Gets the entity number for an entity id.
		/// </summary>
		/// <param name="installationID">The installation ID.</param>
		/// <param name="entityID">The entity ID.</param>
		/// <param name="entityNumber">The entity number.</param>
		/// <returns>Error code.</returns>
		public static ErrorCode GetEntityNumberForEntityID(Guid installationID, long entityID, out int entityNumber)
		{
			// Stays -1 when the ID is in none of the tables, while the returned code can still be
			// OK.
			entityNumber = -1;
			var result = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetHeavyweightEntityByID<EntityNumbers>(EntityNumbersEntityID);

			if (result.Result == Error.OK)
			{
				// Tables are searched in a fixed order and the first table containing the ID
				// supplies the number.
				EntityNumberEntry number = result.ReturnValue.VideoSourceNumbers.Find(p => p.EntityID == entityID);
				if (number != null)
				{
					entityNumber = number.Number;
					return result.Result.Code;
				}

				number = result.ReturnValue.WebpageNumbers.Find(p => p.EntityID == entityID);
				if (number != null)
				{
					entityNumber = number.Number;
					return result.Result.Code;
				}

				number = result.ReturnValue.ClientNumbers.Find(p => p.EntityID == entityID);
				if (number != null)
				{
					entityNumber = number.Number;
					return result.Result.Code;
				}

				number = result.ReturnValue.LayerNumbers.Find(p => p.EntityID == entityID);
				if (number != null)
				{
					entityNumber = number.Number;
					return result.Result.Code;
				}

				number = result.ReturnValue.MapNumbers.Find(p => p.EntityID == entityID);
				if (number != null)
				{
					entityNumber = number.Number;
					return result.Result.Code;
				}
			}

			return result.Result.Code;
		}

		/// <summary>
		/// Gets the entity id for a patrol number.
		/// </summary>
		/// <param name="installationID">The installation ID.</param>
		/// <param name="patrolNumber">The patrol number.</param>
		/// <param name="entityID">The entityID of the patrol entity.</param>
		/// <returns>Error code.</returns>
		public static ErrorCode GetEntityIDForPatrolNumber(Guid installationID, int patrolNumber, out long entityID)
		{
			var result = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetHeavyweightEntityByID<EntityNumbers>(EntityNumbersEntityID);

			entityID = UndefinedEntityID;

			if (result.Result == Error.OK)
			{
				foreach (var entry in result.ReturnValue.PatrolNumbers)
				{
					if (entry.Number == patrolNumber)
					{
						entityID = entry.EntityID;
						break;
					}
				}

				if (entityID == UndefinedEntityID)
				{
					Log.Warn("GetEntityIDForPatrolNumber", "Could not find PatrolEntity for Number: " + patrolNumber + " in Installation: " + installationID);
				}
			}
			else
			{
				Log.Error("GetEntityIDForPatrolNumber", result.Result.ToString());
			}

			return result.Result.Code;
		}
	}
}
