/*
 * Connects a client to the import/export service of one recorder in an installation. The
 * constructor resolves which child entity addresses the service. Each operation then goes through
 * a proxy that is built on first use. FindCorrectEntity sets _recorderId and _srpcEndpointId, and
 * CreateProxyEx later uses them to locate the host and open the communication protocol. The proxy
 * is shared across calls and reused while it exists; Dispose, a failed Init or a lost connection
 * clear it so the next proxy-creating call rebuilds it. Results are reported as Error or
 * MethodResult values.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    public class ImportExportAgent : IImportExportAgent, IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ImportExportAgent));
        private readonly Guid _installationID;
        /// <summary>
        /// Starts as the ID passed in. On servers older than 7.4, FindCorrectEntity may replace it
        /// with the SRPC endpoint ID, which is then what LocateService and the stamped export
        /// errors use.
        /// </summary>
        private long _recorderId;

        /// <summary>
        /// The endpoint the communication protocol addresses; stays 0 when FindCorrectEntity finds
        /// no suitable endpoint.
        /// </summary>
        private long _srpcEndpointId;

        private readonly IInstallationFacade _installationFacade;

        protected IImportExportProxy Proxy { get; set; }

        /// <summary>
        /// An empty host, like port 0 below, means no proxy currently exists.
        /// </summary>
        public string Host => Proxy == null ? string.Empty : Proxy.Host;

        public int Port => Proxy?.Port ?? 0;

        /// <summary>
        /// Leaves _installationID at Guid.Empty, so log messages, the created proxy and stamped
        /// export errors carry that value.
        /// </summary>
        public ImportExportAgent(IInstallationFacade installationFacade, long recorderId)
        {
            _installationFacade = installationFacade;
            _recorderId = recorderId;
            FindCorrectEntity();
        }

        public ImportExportAgent(Guid installationID, long recorderId)
        {
            _installationID = installationID;
            _recorderId = recorderId;
            _installationFacade = InstallationManager.GetInstance().GetInstallation(_installationID);
            // Without a matching installation the agent stays unresolved, and every proxy-creating
            // call then returns CannotRetrieveEntity.
            if (_installationFacade == null)
            {
                Log.Warn("ImportExportAgent", $"No installation for {_installationID}");
                return;
            }

            FindCorrectEntity();
        }

        /// <summary>
        /// Walks from the given entity down to the child that serves import/export, choosing the
        /// path by server version; each failure logs a warning and leaves the IDs as they were.
        /// </summary>
        private void FindCorrectEntity()
        {
            if (_installationFacade.EntityAgent == null)
            {
                Log.Warn("FindCorrectEntity", "Current entity repository is null.");
                return;
            }

            var entity = _installationFacade.EntityAgent.GetLightweightEntity(_recorderId);
            if (entity == null)
            {
                Log.Warn("FindCorrectEntity", $"No entity for {_installationID} / {_recorderId.FormatAsIDWithOriginalValue()}");
                return;
            }

            // Before 7.4 the endpoint is an SRPC endpoint under a data pool; from 7.4 it is an
            // import/export endpoint directly under the given entity.
            if (_installationFacade.EntityAgent.ServerVersion < new Version(7, 4))
            {
                if (entity.Type == EntityType.StandardRecordingComponent)
                {
                    // A recording component is not addressed directly, so descend to its data pool
                    // first; if it has none, entity becomes null and the ?. check below ends the
                    // method without a warning.
                    entity = entity.GetLogicalChildren().Find(ent => ent.Type == EntityType.DataPool);
                }

                // Entities that are neither a recording component nor a data pool fall through,
                // leaving _srpcEndpointId at 0.
                if (entity?.Type == EntityType.DataPool)
                {
                    entity = entity.GetLogicalChildren().Find(ent => ent.Type == EntityType.SRPCEndpoint);
                    if (entity == null)
                    {
                        Log.Warn("FindCorrectEntity", $"No SRPC endpoint for {_installationID} / {_recorderId.FormatAsIDWithOriginalValue()}");
                        return;
                    }
                    // Both IDs now point at the endpoint: recorder 100 whose data pool holds
                    // endpoint 105 ends with _recorderId = _srpcEndpointId = 105.
                    _recorderId = entity.ID;

                    _srpcEndpointId = entity.ID;
                    return;
                }
            }
            else
            {
                // Here _recorderId is kept, so the service is still located through the original
                // entity.
                entity = entity.GetLogicalChildren().Find(ent => ent.Type == EntityType.ImportExportEndpoint);
                if (entity == null)
                {
                    Log.Warn("FindCorrectEntity", $"No import/export endpoint for {_installationID} / {_recorderId.FormatAsIDWithOriginalValue()}");
                    return;
                }
                _srpcEndpointId = entity.ID;
            }
        }

        #region: IDisposable member

        public void Dispose()
        {
            DisposeProxy();
        }

        #endregion

        #region: Proxy methods

        /// <summary>
        /// Used by the operations below; the specific Error from CreateProxyEx is dropped, so
        /// callers report FailedToCreateProxy instead.
        /// </summary>
        protected virtual bool CreateProxy()
        {
            return CreateProxyEx() == Error.OK;
        }

        public virtual Error CreateProxyEx()
        {
            // Reuse the existing proxy; it is only rebuilt after DisposeProxy has cleared it.
            if (Proxy != null)
                return Error.OK;

            if (_installationFacade == null)
                return new Error(ErrorCode.CannotRetrieveEntity);

            var entityAgent = _installationFacade.EntityAgent;
            if (entityAgent == null)
                return new Error(ErrorCode.CannotRetrieveEntity);

            // Resolves the host and port that serve this recorder.
            var locateServiceMethodResult = entityAgent.LocateService(_recorderId);
            if (locateServiceMethodResult.Result != Error.OK)
            {
                Log.Info($"CreateProxyEx", $"Could not locate {_recorderId.FormatAsIDWithOriginalValue()}");
                return locateServiceMethodResult.Result;
            }

            // The protocol connects to the located host and port and addresses _srpcEndpointId
            // within it.
            var commProtocolCreationResult =
                _installationFacade.CommunicationProtocolFactory.CreateClientCommunicationProtocol(locateServiceMethodResult.ReturnValue.ServiceHost, locateServiceMethodResult.ReturnValue.ServicePort,
                    _srpcEndpointId);
            if (commProtocolCreationResult.Result != Error.OK)
            {
                Log.Info($"CreateProxyEx", $"Could not establish SRPC with {_recorderId.FormatAsIDWithOriginalValue()}: {commProtocolCreationResult.Result}");
                return commProtocolCreationResult.Result;
            }

            Proxy = new ImportExportProxyImpl(_installationID, locateServiceMethodResult.ReturnValue.ServiceHost, locateServiceMethodResult.ReturnValue.ServicePort);

            Error initResult = Proxy.Init(commProtocolCreationResult.ReturnValue, _installationFacade.SrpcRequestNameRepository);
            if (initResult != Error.OK)
            {
                Log.Info($"CreateProxyEx", $"Could not initialize proxy for {_recorderId.FormatAsIDWithOriginalValue()}: {initResult}");
                // Clearing Proxy here means a proxy whose Init failed is never reused and the next
                // call starts over.
                DisposeProxy();
                return initResult;
            }
            // Subscribed only after a successful Init, so the handler below can drop a proxy whose
            // connection later fails.
            Proxy.ConnectionStateChanged += Proxy_ConnectionStateChanged;
            return Error.OK;
        }

        private void Proxy_ConnectionStateChanged(ConnectionState obj)
        {
            // Any of these three states discards the proxy; other states leave it in place.
            if (obj == ConnectionState.Disconnected || obj == ConnectionState.ConnectionClosedByPeer || obj == ConnectionState.NetworkConnectionDown)
            {
                Log.Info("Proxy_ConnectionStateChanged", "Connection to Device Manager failed during Manual Export");
                DisposeProxy();
            }
        }

        private void DisposeProxy()
        {
            Proxy?.Dispose();
            Proxy = null;
        }

        public MethodResult<List<AutomaticExportError>> GetAutomaticExportErrors(VmsTimeout timeout)
        {
            // On failure an empty list is returned rather than null, unlike GetImportInfo and
            // GetImportPaths.
            if (!CreateProxy())
            {
                return new MethodResult<List<AutomaticExportError>>(new Error(ErrorCode.FailedToCreateProxy), new List<AutomaticExportError>());
            }

            var exportErrors = Proxy.GetAutomaticExportErrors(timeout);
            if (exportErrors.Result == Error.OK)
            {
                // Stamps each error with this agent's installation and _recorderId, which on
                // servers before 7.4 is the SRPC endpoint ID.
                foreach (AutomaticExportError automaticExportError in exportErrors.ReturnValue)
                {
                    automaticExportError.InstallationID = _installationID;
                    automaticExportError.DeviceManagerID = _recorderId;
                }
            }
            return exportErrors;
        }

        public Error RetryAutomaticExportError(AutomaticExportError automaticExportError, VmsTimeout timeout)
        {
            if (!CreateProxy())
            {
                return new Error(ErrorCode.FailedToCreateProxy);
            }

            return Proxy.RetryAutomaticExportError(automaticExportError, timeout);
        }

        public Error DiscardAutomaticExportError(AutomaticExportError automaticExportError, VmsTimeout timeout)
        {
            if (!CreateProxy())
            {
                return new Error(ErrorCode.FailedToCreateProxy);
            }

            return Proxy.DiscardAutomaticExportError(automaticExportError, timeout);
        }

        public MethodResult<Tuple<long, string>> ManualExportStart(long id, ManualExportInfo manualExportInfo, string basePath, string subPath, byte[] additionalData, VmsTimeout timeout)
        {
            MethodResult<Tuple<long, string>> result;
            // The manual export methods do not call CreateProxy; they work on the proxy an earlier
            // call created. Any exception, including one from a null Proxy or an unknown entity
            // ID, becomes GenericProxyRequestError.
            try
            {
                bool hasPrivacyMaskRight = _installationFacade.EntityAgent.GetLightweightEntity(id).CurrentUserHasRight(RightType.PrivacyMask);
                bool wantToExportPrivacyMasks = manualExportInfo.IncludePrivacyMasks;
                if (!hasPrivacyMaskRight && !wantToExportPrivacyMasks)
                {
                    manualExportInfo.IncludePrivacyMasks = true;
                }

                result = Proxy.ManualExportStart(id, basePath, subPath, additionalData, manualExportInfo, timeout);
                // InvalidSequence triggers a retry through the overload that takes the export
                // settings as separate arguments; the calling thread blocks for 3 seconds first.
                if (result.Result.Code == ErrorCode.InvalidSequence)
                {
                    System.Threading.Thread.Sleep(3000);
                    Log.Info("ManualExportStart", "Fallback to old manual export.");
                    result = Proxy.ManualExportStart(id, manualExportInfo.StandardRecording, manualExportInfo.AlarmRecording, manualExportInfo.Start, manualExportInfo.End, manualExportInfo.Password, basePath,
                        subPath, manualExportInfo.ServerSideExportTimestamp, manualExportInfo.MaximumSize, additionalData, timeout);
                }
            }
            catch (Exception ex)
            {
                Log.Error("ManualExportStart", $"{ex.GetType().Name}: {ex.Message}");
                result = new MethodResult<Tuple<long, string>>(new Error(ErrorCode.GenericProxyRequestError));
            }
            return result;
        }

        public MethodResult<Tuple<bool, long, long>> ManualExportStatus(VmsTimeout timeout)
        {
            try
            {
                // Same handling as ManualExportStart: no proxy creation, and exceptions map to
                // GenericProxyRequestError, as in the two download methods below.
                return Proxy.ManualExportStatus(timeout);
            }
            catch (Exception ex)
            {
                Log.Error("ManualExportStatus", $"{ex.GetType().Name}: {ex.Message}");
                return new MethodResult<Tuple<bool, long, long>>(new Error(ErrorCode.GenericProxyRequestError));
            }
        }

        public MethodResult<ExportInfo> ManualExportDownload(string localBasePath, string localFullPath, long sequenceID, int bandwidthLimit, VmsTimeout timeout)
        {
            try
            {
                return Proxy.ManualExportDownload(localBasePath, localFullPath, sequenceID, bandwidthLimit, timeout);
            }
            catch (Exception ex)
            {
                Log.Error("ManualExportDownload", $"{ex.GetType().Name}: {ex.Message}");
                return new MethodResult<ExportInfo>(new Error(ErrorCode.GenericProxyRequestError));
            }
        }

        public MethodResult<long> ManualExportDownloadStatus()
        {
            try
            {
                return Proxy.ManualExportDownloadStatus();
            }
            catch (Exception ex)
            {
                Log.Error("ManualExportDownloadStatus", $"{ex.GetType().Name}: {ex.Message}");
                return new MethodResult<long>(new Error(ErrorCode.GenericProxyRequestError));
            }
        }

        public Error ManualExportPreparationCancel(VmsTimeout timeout)
        {
            if (!CreateProxy())
            {
                return new Error(ErrorCode.FailedToCreateProxy);
            }

            return Proxy.ManualExportPreparationCancel(timeout);
        }

        public Error ManualExportDownloadCancel(long sequence, VmsTimeout timeout)
        {
            if (!CreateProxy())
            {
                return new Error(ErrorCode.FailedToCreateProxy);
            }

            return Proxy.ManualExportDownloadCancel(sequence, timeout);
        }

        public MethodResult<List<ArchiveVideoSourceInfo>> GetImportInfo(string path, string pass, VmsTimeout timeout)
        {
            if (!CreateProxy())
            {
                return new MethodResult<List<ArchiveVideoSourceInfo>>(new Error(ErrorCode.FailedToCreateProxy), null);
            }

            MethodResult<List<ArchiveVideoSourceInfo>> result = Proxy.GetImportInfo(path, pass, timeout);
            return result;
        }

        public MethodResult<List<string>> GetImportPaths(string path, VmsTimeout timeout)
        {
            if (!CreateProxy())
            {
                return new MethodResult<List<string>>(new Error(ErrorCode.FailedToCreateProxy), null);
            }

            MethodResult<List<string>> result = Proxy.GetImportPaths(path, timeout, _installationFacade.EntityAgent.ServerVersion);
            return result;
        }

        public MethodResult<long> CheckDirectory(string path, VmsTimeout timeout)
        {
            if (!CreateProxy())
            {
                return new MethodResult<long>(new Error(ErrorCode.FailedToCreateProxy), 0);
            }

            // Null, empty and whitespace-only paths are all sent as an empty string.
            if (string.IsNullOrWhiteSpace(path))
            {
                path = string.Empty;
            }

            MethodResult<long> result = Proxy.CheckDirectory(path, timeout);

            return result;
        }
        #endregion
    }
}
