/*
 * Forwards export start, completion and failure to a ManualExportEventAgentToClient as
 * ManualExportEvents carrying the camera, time range, target file and the user from a token. When
 * a token is given, every event uses it; otherwise each event uses the token of its camera's
 * installation, looked up at that moment. Failure codes arrive as System.Enum and must be
 * ErrorCode values for the cast.
 */
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.Media.Adapter.Export
{
    public sealed class ExportEventAgent : IExportEventAgent
    {
        private readonly IToken _token;
        /// <summary>
        /// Each instance creates its own client agent on the InstallationManager singleton.
        /// </summary>
        private readonly IManualExportEventAgent _manualExportEventAgent = new ManualExportEventAgentToClient(InstallationManager.GetInstance());

        public ExportEventAgent(IToken token)
        {
            _token = token;
        }

        /// <summary>
        /// Each event is reported under the token of its camera's installation.
        /// </summary>
        public ExportEventAgent()
        {
        }

        /// <summary>
        /// Built for every announcement, copying the event's fields as given and taking the user id
        /// and name from the token payload.
        /// </summary>
        private static ManualExportEvent ToManualExportEvent(IExportEvent exportEvent, IToken token)
        {
            token = token ?? InstallationManager.GetInstance().GetInstallationFacade(exportEvent.Camera.InstallationId).TokenAgent.Token;
            return new ManualExportEvent
            {
                InstallationId = exportEvent.Camera.InstallationId,
                VideoSourceId = exportEvent.Camera.CameraId,
                Start = exportEvent.Start,
                Stop = exportEvent.Stop,
                ExportTarget = exportEvent.Filename,
                UserId = token.Payload.UserId,
                UserName = token.Payload.UserName
            };
        }

        public void AnnounceExportStart(IExportEvent exportEvent)
        {
            _manualExportEventAgent.AnnounceExportStart(ToManualExportEvent(exportEvent, _token));
        }

        public void AnnounceExportComplete(IExportEvent exportEvent)
        {
            _manualExportEventAgent.AnnounceExportComplete(ToManualExportEvent(exportEvent, _token));
        }

        public void AnnounceExportFailure(IExportEvent exportEvent, System.Enum errorCode)
        {
            _manualExportEventAgent.AnnounceExportFailure(ToManualExportEvent(exportEvent, _token), (ErrorCode)errorCode);
        }
    }
}
