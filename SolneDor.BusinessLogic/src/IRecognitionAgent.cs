/*
 * Declares the agent for license plate recognition data. It covers master data of known plates,
 * recognition events per lane or camera, statistics, raw queries and updates, and the colors and
 * mode switches for unknown plates. Most calls return a MethodResult or an Error. The overloads
 * that take an IToken also take a country code, paging values or query parameters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;
#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    public interface IRecognitionAgent : IDisposable, IServiceAgent
    {
        RecognitionDataHeader Header { get; }

        /// <summary>The ID of the installation whose recognition data the agent serves.</summary>
        string ModuleGuid { get; }

        Error InitForClientLprMode(IEntityAgent agent);

        MethodResult<Boolean> GetEnableAdHockMode();

        MethodResult<Boolean> GetEnableOutdatedAdHockMode();
        
        MethodResult<List<GenericDataFieldHeader>> LoadGenericFieldTitles();

        /// <summary>
        /// There are two delete overloads, by plate alone or by token, plate and country code;
        /// GetLprMasterData has the same split.
        /// </summary>
        Error DeleteLprMasterData(String licensePlate);

        Error DeleteLprMasterData(IToken token, String licensePlate, int countryCode);
        /// <summary>
        /// Deletes the recognitions recorded on the lane, as before the lane itself is deleted.
        /// </summary>
        Error DeleteLPREventDataOnLane(long laneID);

        Error AddOrEditLprMasterData(IToken token, LprMasterData data);

        /// <summary>
        /// Insert and Update both take many records at once and return an Int32 in the
        /// MethodResult.
        /// </summary>
        MethodResult<Int32> InsertLprMasterData(IEnumerable<LprMasterData> licensePlates);

        MethodResult<Int32> UpdateLprMasterData(IEnumerable<LprMasterData> licensePlates);

        MethodResult<Boolean> LprMasterDataLpExists(String licensePlate);

        MethodResult<List<LprMasterData>> GetAllLprMasterData();

        /// <summary>
        /// index and limit select a slice of the master data, while the overload without them
        /// returns the whole list.
        /// </summary>
        MethodResult<List<LprMasterData>> GetAllLprMasterData(IToken token, int index, int limit);

        MethodResult<LprMasterData> GetLprMasterData(String licensePlate);

        MethodResult<LprMasterData> GetLprMasterData(IToken token, String licensePlate, int countryCode);

        MethodResult<List<LprMasterData>> GetLprMasterDataFuzzyList(IToken token, String licensePlate, int countryCode);

        MethodResult<Int32> InsertLprEventData(List<LprEventData> lprEventData);

        MethodResult<List<LprEventData>> GetLprEventData(IToken token, GetEventsQueryParameters parameters);

        MethodResult<List<LprEventData>> GetLprEventDataForCam(IToken token, Int64 camID, Int64 start, Int64 stop);

        /// <summary>
        /// Returns key and Int32 pairs for the events matching the parameters, shaped by the filter
        /// mode.
        /// </summary>
        MethodResult<List<KeyValuePair<String, Int32>>> GetLprStatistics(IToken token, GetEventsQueryParameters parameters, LprFilterMode mode);

        /// <summary>
        /// SQL on the recognition database of the core (the counting templates and data), with the values of its ?
        /// placeholders in order: a query answers its rows, each a list of its column values.
        /// </summary>
        MethodResult<List<GObject>> LprExecuteQuery(String query, params Object[] parameters);

        /// <summary>
        /// This is the update form of LprExecuteQuery: the statement and parameters are passed the
        /// same way, and only an Error comes back.
        /// </summary>
        Error LprExecuteUpdate(String statement, params Object[] parameters);

        /// <summary>
        /// The unknown-plate colors are System.Windows.Media.Color values, read and set in matching
        /// pairs.
        /// </summary>
        MethodResult<Color> GetUnknownPlatesBackColor();

        MethodResult<Boolean> GetEnableXmlExportUnknown();

        MethodResult<Color> GetUnknownPlatesTextColor();

        Error SetEnableXmlExportUnknown(bool enable);

        Error SetEnableAdHockMode(bool enable);

        Error SetEnableOutdatedAdHockMode(bool enable);

        Error SetUnknownPlatesBackColor(Color color);

        Error SetUnknownPlatesTextColor(Color color);

        HeavyweightEntities.LPRLane GetLprLane(Int64 id);

        HeavyweightEntities.LprVcaLane GetLprVcaLane(Int64 id);

        HeavyweightEntities.LprVcaChannel GetLprVcaChannel(Int64 id);

        HeavyweightEntities.LicensePlateGroup GetLprGroup(Int64 id);
    }
}
