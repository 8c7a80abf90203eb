/*
 * Turns a camera entity, export settings and the user's token into a ManualExportEvent, converting
 * the long times to DateTime and taking the user ID and name from the token payload.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.BusinessLogic
{
    internal class ManualExportEventFactory
    {
        internal ManualExportEvent Create(ILightweightEntity videoSource, ManualExportInfo manualExportInfo, IToken token, IImportExportAgent importExportAgent)
        {
            // The target is the destination in parentheses followed by the client path: this
            // machine's name when data goes to the client, otherwise host:port, for example
            // "(srv:8080)D:\exp".
            return new ManualExportEvent
            {
                InstallationId = videoSource.InstallationID,
                VideoSourceId = videoSource.ID,
                Start = manualExportInfo.Start.LongToDateTime(),
                Stop = manualExportInfo.End.LongToDateTime(),
                ExportTarget = "(" + (manualExportInfo.TransferDataToClient ? System.Environment.MachineName : $"{importExportAgent.Host}:{importExportAgent.Port}") + ")" + manualExportInfo.ClientExportPath,
                UserId = token.Payload.UserId,
                UserName = token.Payload.UserName
            };
        }
    }
}
