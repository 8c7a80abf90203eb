/*
 * Writes a single license plate read as one XML record to a TextWriter. Export creates a fresh
 * instance and chains FillData, FillImage and Serialize in that order. FillData must come first,
 * because the other two read the first element of _data.Data. The group name comes from looking up
 * the master data's group through the facade, and the image is optional. Image and serialization
 * failures are logged rather than thrown, and Serialize disposes the writer in every case.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Lanratra.Analytics.Contract.DataClasses;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;

namespace SolneDor.VersatileApplicationBase.LprExport
{
    public class LprXmlExporter : ILprExporter
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(LprXmlExporter));

        private LprExportData _data;

        /// <summary>
        /// Private, so instances only arise through Export, which guarantees the call order.
        /// </summary>
        private LprXmlExporter()
        {
        }

        public static void Export(LprMasterData masterData, LprData lprData, TextWriter writer, bool exportImage, InstallationFacade facade)
        {
            new LprXmlExporter()
                .FillData(lprData, masterData, facade)
                .FillImage(exportImage, lprData)
                .Serialize(writer);
        }

        public ILprExporter FillData(LprData lprData, LprMasterData masterData, InstallationFacade facade)
        {
            // Without master data, or when the lookup fails, the group is null and GroupName
            // becomes an empty string.
            LicensePlateGroup group = masterData == null ? null : GetDefinedLicensePlateGroup(masterData.GroupID, facade);

            var content = new LprSerializableDataContent
            {
                LicensePlate = lprData.LicensePlate,
                DateTime = lprData.TimeStamp,
                TimeAsLong = TimeConversion.DateTimeToLong(lprData.TimeStamp),
                Lane = lprData.LaneId,
                GroupName = group?.Name ?? string.Empty,
                CountryCode = lprData.CountryCode.ToString(),
                Country = CountryCodeUtils.GetAbbreviation((CountryCode)lprData.CountryCode),
            };

            _data = new LprExportData
            {
                Data = new System.Collections.Generic.List<LprSerializableDataContent> { content }
            };

            return this;
        }

        public ILprExporter FillImage(bool exportImage, LprData lprData)
        {
            if(exportImage)
            {
                try
                {
                    // On a conversion error the record is still exported, just without ImageData.
                    _data.Data.First().ImageData = ImageProcessing.ImageByteArrayToJpgString(lprData.ImageData);
                }
                catch (System.Exception ex)
                {
                    Log.Warn("FillImage", ex.ToString());
                }
            }

            return this;
        }

        public void Serialize(TextWriter writer)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(LprExportData));
                serializer.Serialize(writer, _data);
            }
            catch (System.Exception ex)
            {
                Log.Error("Serialize", $"Error occured during xml export of {_data.Data.First().LicensePlate} license plate: {ex}");
            }
            finally
            {
                // The writer is disposed even after a failure, so callers must not use it after
                // Export.
                writer.Dispose();
            }
        }

        private LicensePlateGroup GetDefinedLicensePlateGroup(long groupId, InstallationFacade facade)
        {
            var result = facade.EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(groupId);
            var hwEntity = result.ReturnValue;

            // ReturnValue is read before the result code is checked, but it is only used when the
            // code is OK.
            if(result.Result != Error.OK)
            {
                Log.Warn("GetDefinedLicensePlateGroup", $"Error while getting the license plate group with id: {groupId}");
                return null;
            }

            // An entity that is not a LicensePlateGroup yields null, and hence an empty group
            // name.
            return hwEntity as LicensePlateGroup;
        }
    }
}
