using System;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.Export
{
    public partial class ExportMainViewModel
    {
        /// <summary>
        /// The export as the manual exporter takes it: the checked cameras over the chosen time range and
        /// recordings, to the server's export path or, through the client, to the chosen folder; a scheduled export
        /// starts on the server at the chosen time.
        /// </summary>
        private ManualExportInfo GetManualExportInfo(bool isServer)
        {
            var info = new ManualExportInfo
            {
                StandardRecording = StandardRecording,
                AlarmRecording = AlarmRecording,
                Start = TimeConversion.DateTimeToLong(ExportMediaTime.From.Value),
                End = TimeConversion.DateTimeToLong(ExportMediaTime.Till.Value),
                UseStandardPassword = UseStandardPassword,
                Password = Password,
                TransferDataToClient = !isServer,
                ServerExportPath = isServer ? ExportPath : null,
                ClientExportPath = isServer ? null : ExportPath,
                ServerSideExportTimestamp = isServer && Schedule ? TimeConversion.DateTimeToLong(ExportStartTime.Value) : 0,
                BandwidthLimit = UseBandwidthLimit ? BandwidthLimit : 0,
                CreateSubDirectories = CreateSubDirectories,
                MaximumSize = Split ? MaximumSize : 0,
                IncludePrivacyMasks = IncludePrivacyMask
            };
            info.Cameras.AddRange(GetSelectedCameras().Select(camera => Tuple.Create(camera.InstallationID, camera.ID)));
            return info;
        }
    }
}
