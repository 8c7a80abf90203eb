/*
 * Builds the compressed additional-data block for an LPR export. Plate recognition events of one
 * camera in a time range are fetched, each is converted to an export event carrying its list name
 * and display colours, and all are nested in a GObject tree that is serialized and compressed.
 */
using System;
using System.Drawing;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

using Resource1 = SolneDor.TextResources.Resource1;

namespace SolneDor.BusinessLogic
{
    public class GetAdditionalLprExportData
    {
        private readonly IInstallationFacade _installationFacade;

        public GetAdditionalLprExportData(IInstallationFacade installationFacade)
        {
            _installationFacade = installationFacade;
        }

        public MethodResult<byte[]> GetAdditionalDataHandler(long videoSourceID, long start, long end)
        {
            var resultMessage = _installationFacade.RecognitionAgent.GetLprEventDataForCam(_installationFacade.TokenAgent.Token, videoSourceID, start, end);
            if (resultMessage.Result != Error.OK)
            {
                return new MethodResult<byte[]>(resultMessage.Result);
            }

            // When there is no event data, an empty byte array is returned rather than an error.
            if (resultMessage.ReturnValue == null)
            {
                return new MethodResult<byte[]>(Array.Empty<byte>());
            }

            // Tree order: a root holding a version marker, then an "events" container with one
            // child per event, then an end tag.
            var mediaDataAll = new GObject((GObject.TYPE)79, "additionaldata", false);
            mediaDataAll.AddChild(new GObject((int)GObject.TYPE.ARCH_VERSION));
            var all = new GObject((GObject.TYPE)79, "events", false);
            var eventDatas = resultMessage.ReturnValue.Select(ConvertLPREventDataToLPRExportEvent);
            foreach (var eventData in eventDatas)
            {
                all.AddChild(eventData.ToGObject());
            }

            mediaDataAll.AddChild(all);
            mediaDataAll.AddChild(new GObject(GObject.TAG_END));

            // Compress returns the compressed length; a negative value is reported as
            // InvalidParameter, and the buffer is then not returned.
            var arrayLen = ZipUtils.Compress(ByteArraySerializer.GObjectToByteArray(mediaDataAll), out var compressedBuf);
            return arrayLen < 0 ? new MethodResult<byte[]>(new Error(ErrorCode.InvalidParameter)) : new MethodResult<byte[]>(compressedBuf);
        }

        /// <summary>
        /// Copies the identifying fields, then takes the list name and colours from the plate's
        /// groups.
        /// </summary>
        internal LPRExportEvent ConvertLPREventDataToLPRExportEvent(LprEventData evtData)
        {
            var exportData = new LPRExportEvent
            {
                CamID = evtData.CameraId,
                TimeAsLong = evtData.TimeAsLong,
                CameraName = evtData.CameraName,
                Confidence = evtData.Confidence,
                LicensePlate = evtData.LP
            };

            // A plate that matches no group is marked unknown and shown black on white under the
            // localized Unknown name.
            if (evtData.GroupIds.IsEmpty())
            {
                exportData.UnknownLP = true;
                exportData.ListName = Resource1.Unknown;
                exportData.DisplayTextColor = ColorTranslator.ToHtml(Color.Black);
                exportData.DisplayBackColor = ColorTranslator.ToHtml(Color.White);
            }
            else
            {
                exportData.UnknownLP = false;
                // Groups that no longer resolve are dropped, and the first one that still exists
                // supplies the name and both colours.
                var lightweightEntities = evtData.GroupIds.Select(_installationFacade.RecognitionAgent.GetLprGroup).Where(g => g != null).ToList();
                if (lightweightEntities.Any())
                {
                    exportData.ListName = lightweightEntities.First().Name;
                    exportData.DisplayTextColor = lightweightEntities.First().DisplayTextColorAsHtml;
                    exportData.DisplayBackColor = lightweightEntities.First().DisplayBackColorAsHtml;
                }
                else
                {
                    // When every group is gone, the name is built from the first stored group name
                    // in the deleted-group text, and the colours stay unset.
                    exportData.ListName = string.Format(Resource1.Lpr_Mode_Result_GroupDeleted, evtData.GroupNames.First());
                }
            }

            exportData.CountryCode = evtData.CountryCode;

            return exportData;
        }
    }
}
