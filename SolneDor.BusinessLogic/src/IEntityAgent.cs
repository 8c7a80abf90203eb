/*
 * Extends the entity repository with one installation's link to its core service. It covers set-up
 * from a proxy, the core service id and address, and service registration and lookup. It also
 * handles blobs, licensing, backups, test mails and SNMP, plus enabled and error checks along an
 * entity's parent chain. It is a heavyweight event handler and service agent too, and
 * ConnectionStateChanged passes the installation id with the new state.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
	/// <summary>
	/// Makes it possible to retrieve and manipulate entities, as well as receiving and announcing events.
	/// </summary>
	public interface IEntityAgent : IEntityRepository, IEntityTypeCheck, IDisposable, IServiceAgent, IHeavyweightEventHandler
	{
		#region Init, Cleanup, Local IDs
		Guid InstallationID { get; }
		long CoreServiceID { get; }
		ServerAddress CoreServiceAddress { get; set; }
		bool IsMainCoreServiceAvailable { get; }
		String ServerVersionAsString { get; }
		/// <summary>
		/// Non-blocking counterpart of the NextId property inherited from IEntityRepository.
		/// </summary>
		long NextIdNonBlocking { get; }
		/// <summary>
		/// Takes the core service proxy the agent is set up with; the outcome comes back as an
		/// Error.
		/// </summary>
		Error Init(ICoreServiceProxy proxy);
		void ClearCoreServiceID();
		EntityType GetParentEntityType(EntityType entityType);
		Error InitNatMapping(bool state);

		EntityType GetEntityTypeOfEventSource(long eventSourceID);

		/// <summary>
		/// An overload beside object.GetType(), so calling GetType with no argument still returns
		/// the CLR type.
		/// </summary>
		EntityType GetType(long id);
		void SetReservedTickets(Int32 ticketNumber);
		long ServerTimeDelta { get; }
		event Action<Guid, ConnectionState> ConnectionStateChanged;
        #endregion

        #region Locate Service
		/// <summary>
		/// Services are registered by id, type, host and port, then deregistered or located by the
		/// same id. Each timeout defaults to null, so callers may leave it out.
		/// </summary>
		Error RegisterService(long id, EntityType type, string host, int port, VmsTimeout timeout = null);
		Error DeregisterService(long id, VmsTimeout timeout = null);
		MethodResult<LocateServiceResult> LocateService(long id, VmsTimeout timeout = null);
        #endregion

        #region Database Entities
		/// <summary>
		/// Needs a caller token as well as the action id, unlike the blob and definition calls
		/// below.
		/// </summary>
		Error TriggerAction(long actionID, SolneDor.BusinessLogic.JwtToken.IToken token, VmsTimeout timeout = null);
		MethodResult<string> GetMachineID();
		MethodResult<int> GetDatabaseEstimation(VmsTimeout timeout);
		Error SetLicense(byte[] license);
		MethodResult<VMSEntity> GetVmsEntitiesAsTree(long entityID, List<int> entityTypes, int treeType, VmsTimeout timeout);
		MethodResult<List<Blob>> GetUserGeneratedBlobs(VmsTimeout timeout);
		Error SetBlob(Blob blob, VmsTimeout timeout = null);
		MethodResult<Blob> GetBlob(long id, VmsTimeout timeout = null);
		MethodResult<List<Blob>> GetBlobs(List<long> ids, VmsTimeout timeout = null);
		Error DeleteBlob(long id, VmsTimeout timeout = null);
		bool CheckNameIsUniqueForEntityType(string proposedNewName, EntityType type, long entId);
		MethodResult<byte[]> GetDefinitions(string fingerprint, VmsTimeout timeout);
		#endregion

		#region Backup Manager
		Error StartBackup(string path, string file, bool zip, VmsTimeout timeout);

		Error SendTestEMail(string server, int port, int encryption, string user, string pass, string sender, VmsTimeout timeout);

		Error SendTestSNMP(VmsTimeout timeout);
		MethodResult<string> GetInstallationInfo(bool isAdministrativeView, VmsTimeout timeout);
		#endregion
		/// <summary>
		/// Returns the ping outcome inside a MethodResult rather than as a bare Error.
		/// </summary>
		MethodResult<DataAccess.PingResult> Ping();

		void UpdateMediaIDs();

		bool IsEntityAndAllParentsEnabledAndWithoutError(long entityID);

		bool IsEntityAndAllParentsEnabled(long entityID);

		/// <summary>True when neither the entity nor any of its parents reports a fault status.</summary>
		bool IsEntityAndAllParentsWithoutError(long entityID);
	}
}
