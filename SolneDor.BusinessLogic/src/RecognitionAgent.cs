using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Handlers;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Licence plate recognition of one installation: the master data (known plates) and the recognition events that the
    /// core stores, the global recognition settings, and the lanes, channels and plate groups kept from the entity events.
    /// Calls without a token of their own go with the token of the logged-in user.
    /// </summary>
    public class RecognitionAgent : IRecognitionAgent
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(RecognitionAgent));

        private readonly IInstallationRepository _installationRepository;
        private readonly RecognitionAgentCache _cache = new RecognitionAgentCache();
        private ICoreServiceProxy _proxy;
        private IEntityAgent _entityAgent;
        private IEventAgent _eventAgent;

        public RecognitionAgent(IInstallationRepository installationRepository)
        {
            _installationRepository = installationRepository;
            Header = new RecognitionDataHeader { Store = StoreGenericFieldTitles };
        }

        public RecognitionDataHeader Header { get; }

        public string ModuleGuid => _entityAgent?.InstallationID.ToString();

        public Error Init(ICoreServiceProxy proxy, IEntityAgent entityAgent, IEventAgent eventAgent)
        {
            _proxy = proxy;
            _eventAgent = eventAgent;
            _eventAgent.HeavyweightEventReceived += _cache.OnHeavyweightEvent;
            return InitForClientLprMode(entityAgent);
        }

        /// <summary>
        /// Reads the lanes, channels and plate groups and the names of the user defined master data fields.
        /// </summary>
        public Error InitForClientLprMode(IEntityAgent agent)
        {
            _entityAgent = agent;
            var error = _cache.Init(agent);
            if (error != Error.OK)
            {
                return error;
            }
            LoadGenericFieldTitles();
            return Error.OK;
        }

        public Error SwitchToNewProxy(ICoreServiceProxy proxy)
        {
            _proxy = proxy;
            return Error.OK;
        }

        private byte[] CurrentToken => _installationRepository.GetInstallationFacade(_entityAgent.InstallationID)?.TokenAgent?.GetSerializedToken();

        private MethodResult<GlobalOcrSettings> GetSettings()
        {
            var settings = _entityAgent.GetHeavyweightEntitiesByType<GlobalOcrSettings>(EntityType.GlobalOcrSettings);
            if (settings.Result != Error.OK)
            {
                return new MethodResult<GlobalOcrSettings>(settings.Result);
            }
            var first = settings.ReturnValue.FirstOrDefault();
            return first != null ? new MethodResult<GlobalOcrSettings>(first) : new MethodResult<GlobalOcrSettings>(new Error(ErrorCode.ObjectNotFound));
        }

        private MethodResult<T> FromSettings<T>(Func<GlobalOcrSettings, T> read)
        {
            var settings = GetSettings();
            return settings.Result == Error.OK ? new MethodResult<T>(read(settings.ReturnValue)) : new MethodResult<T>(settings.Result);
        }

        public MethodResult<bool> GetEnableAdHockMode()
        {
            return FromSettings(settings => settings.UnknownLicensePlate?.EnableAdHocModeForUnknownLicensePlate ?? false);
        }

        public MethodResult<bool> GetEnableOutdatedAdHockMode()
        {
            return FromSettings(settings => settings.InvalidTicket?.EnableAdHocModeForInvalidTicket ?? false);
        }

        public MethodResult<bool> GetEnableXmlExportUnknown()
        {
            return FromSettings(settings => settings.UnknownLicensePlate?.EnableXmlExport ?? false);
        }

        public MethodResult<Color> GetUnknownPlatesBackColor()
        {
            return FromSettings(settings => string.IsNullOrEmpty(settings.UnknownLicensePlate?.BackgroundColor)
                ? Colors.Transparent
                : (Color)ColorConverter.ConvertFromString(settings.UnknownLicensePlate.BackgroundColor));
        }

        public MethodResult<Color> GetUnknownPlatesTextColor()
        {
            return FromSettings(settings => string.IsNullOrEmpty(settings.UnknownLicensePlate?.FontColor)
                ? Colors.Black
                : (Color)ColorConverter.ConvertFromString(settings.UnknownLicensePlate.FontColor));
        }

        /// <summary>
        /// Changes the global OCR settings entity and stores it on the core.
        /// </summary>
        private Error ChangeSettings(Action<GlobalOcrSettings> change)
        {
            var settings = GetSettings();
            if (settings.Result != Error.OK)
            {
                return settings.Result;
            }
            change(settings.ReturnValue);
            return _entityAgent.SetEntity(settings.ReturnValue, VmsTimeout.Default);
        }

        private static UnknownLicensePlate Unknown(GlobalOcrSettings settings)
        {
            return settings.UnknownLicensePlate ?? (settings.UnknownLicensePlate = new UnknownLicensePlate());
        }

        public Error SetEnableXmlExportUnknown(bool enable)
        {
            return ChangeSettings(settings => Unknown(settings).EnableXmlExport = enable);
        }

        public Error SetEnableAdHockMode(bool enable)
        {
            return ChangeSettings(settings => Unknown(settings).EnableAdHocModeForUnknownLicensePlate = enable);
        }

        public Error SetEnableOutdatedAdHockMode(bool enable)
        {
            return ChangeSettings(settings => (settings.InvalidTicket ?? (settings.InvalidTicket = new InvalidTicket())).EnableAdHocModeForInvalidTicket = enable);
        }

        public Error SetUnknownPlatesBackColor(Color color)
        {
            return ChangeSettings(settings => Unknown(settings).BackgroundColor = color.ToString());
        }

        public Error SetUnknownPlatesTextColor(Color color)
        {
            return ChangeSettings(settings => Unknown(settings).FontColor = color.ToString());
        }

        /// <summary>
        /// Stores the user defined master data fields in the order of their indexes.
        /// </summary>
        private Error StoreGenericFieldTitles(IEnumerable<GenericDataFieldHeader> headers)
        {
            return ChangeSettings(settings => settings.UserDefinedMasterDataFields = headers.OrderBy(h => h.Index)
                .Select(h => new UserDefinedMasterDataField { Title = h.Title, Required = h.Obligation, Searchable = h.Searchable }).ToList());
        }

        public MethodResult<List<GenericDataFieldHeader>> LoadGenericFieldTitles()
        {
            var settings = GetSettings();
            if (settings.Result != Error.OK)
            {
                return new MethodResult<List<GenericDataFieldHeader>>(settings.Result);
            }
            Header.Init(settings.ReturnValue.UserDefinedMasterDataFields);
            return new MethodResult<List<GenericDataFieldHeader>>(Header.GenericFieldProperties.ToList());
        }

        #region Master data

        public Error DeleteLprMasterData(string licensePlate)
        {
            return DeleteLprMasterData(null, licensePlate, -1);
        }

        public Error DeleteLprMasterData(IToken token, string licensePlate, int countryCode)
        {
            return _proxy.DeleteLprMasterData(token?.SerializedToken ?? CurrentToken, licensePlate, countryCode, VmsTimeout.Default);
        }

        public Error DeleteLPREventDataOnLane(long laneID)
        {
            return _proxy.DeleteLprEventDataOnLane(CurrentToken, laneID, VmsTimeout.Default);
        }

        public Error AddOrEditLprMasterData(IToken token, LprMasterData data)
        {
            var known = GetLprMasterData(token, data.LicensePlateText, data.CountryCode);
            var mode = known.Result == Error.OK && known.ReturnValue != null ? LprMasterDataOperation.UPDATE : LprMasterDataOperation.INSERT;
            var result = _proxy.BulkSetLprMasterData(token?.SerializedToken ?? CurrentToken, mode, new[] { data }, VmsTimeout.Default);
            if (result.Result != Error.OK)
            {
                return result.Result;
            }
            var failed = result.ReturnValue.FirstOrDefault(code => code != ErrorCode.OK);
            return failed == default(ErrorCode) || failed == ErrorCode.OK ? Error.OK : new Error(failed);
        }

        public MethodResult<int> InsertLprMasterData(IEnumerable<LprMasterData> licensePlates)
        {
            return BulkSet(LprMasterDataOperation.INSERT, licensePlates);
        }

        public MethodResult<int> UpdateLprMasterData(IEnumerable<LprMasterData> licensePlates)
        {
            return BulkSet(LprMasterDataOperation.UPDATE, licensePlates);
        }

        /// <summary>
        /// The number of plates the core took.
        /// </summary>
        private MethodResult<int> BulkSet(LprMasterDataOperation mode, IEnumerable<LprMasterData> licensePlates)
        {
            var result = _proxy.BulkSetLprMasterData(CurrentToken, mode, licensePlates, VmsTimeout.Default);
            return result.Result == Error.OK
                ? new MethodResult<int>(result.ReturnValue.Count(code => code == ErrorCode.OK))
                : new MethodResult<int>(result.Result);
        }

        public MethodResult<bool> LprMasterDataLpExists(string licensePlate)
        {
            var result = GetLprMasterData(licensePlate);
            return result.Result == Error.OK ? new MethodResult<bool>(result.ReturnValue != null) : new MethodResult<bool>(result.Result);
        }

        public MethodResult<List<LprMasterData>> GetAllLprMasterData()
        {
            return GetAllLprMasterData(null, 0, 0);
        }

        public MethodResult<List<LprMasterData>> GetAllLprMasterData(IToken token, int index, int limit)
        {
            return _proxy.GetLprMasterData(token?.SerializedToken ?? CurrentToken, string.Empty, -1, true, index, limit, VmsTimeout.Default);
        }

        public MethodResult<LprMasterData> GetLprMasterData(string licensePlate)
        {
            return GetLprMasterData(null, licensePlate, -1);
        }

        public MethodResult<LprMasterData> GetLprMasterData(IToken token, string licensePlate, int countryCode)
        {
            var result = _proxy.GetLprMasterData(token?.SerializedToken ?? CurrentToken, licensePlate, countryCode, false, 0, 1, VmsTimeout.Default);
            return result.Result == Error.OK
                ? new MethodResult<LprMasterData>(result.ReturnValue.FirstOrDefault())
                : new MethodResult<LprMasterData>(result.Result);
        }

        public MethodResult<List<LprMasterData>> GetLprMasterDataFuzzyList(IToken token, string licensePlate, int countryCode)
        {
            return _proxy.GetLprMasterData(token?.SerializedToken ?? CurrentToken, licensePlate, countryCode, true, 0, 0, VmsTimeout.Default);
        }

        #endregion

        #region Recognition events

        public MethodResult<int> InsertLprEventData(List<LprEventData> lprEventData)
        {
            var result = _proxy.BulkSetLprEventData(CurrentToken, lprEventData, VmsTimeout.Default);
            return result.Result == Error.OK
                ? new MethodResult<int>(result.ReturnValue.Count(code => code == ErrorCode.OK))
                : new MethodResult<int>(result.Result);
        }

        public MethodResult<List<LprEventData>> GetLprEventData(IToken token, GetEventsQueryParameters parameters)
        {
            return _proxy.GetLprEventData(token?.SerializedToken ?? CurrentToken, ToParameters(parameters), VmsTimeout.Default);
        }

        /// <summary>
        /// The events of one camera in a time range (ms since 1970).
        /// </summary>
        public MethodResult<List<LprEventData>> GetLprEventDataForCam(IToken token, long camID, long start, long stop)
        {
            var parameters = new GetLprEventDataParameters(string.Empty, null, null, start, stop);
            var result = _proxy.GetLprEventData(token?.SerializedToken ?? CurrentToken, parameters, VmsTimeout.Default);
            return result.Result == Error.OK
                ? new MethodResult<List<LprEventData>>(result.ReturnValue.Where(data => data.CameraId == camID).ToList())
                : result;
        }

        public MethodResult<List<KeyValuePair<string, int>>> GetLprStatistics(IToken token, GetEventsQueryParameters parameters, LprFilterMode mode)
        {
            return _proxy.GetLprStatistics(token?.SerializedToken ?? CurrentToken, ToParameters(parameters), mode, VmsTimeout.Default);
        }

        public MethodResult<List<GObject>> LprExecuteQuery(string query, params object[] parameters)
        {
            return _proxy.LprExecuteQuery(CurrentToken, query, parameters, VmsTimeout.Default);
        }

        public Error LprExecuteUpdate(string statement, params object[] parameters)
        {
            return _proxy.LprExecuteUpdate(CurrentToken, statement, parameters, VmsTimeout.Default);
        }

        private static GetLprEventDataParameters ToParameters(GetEventsQueryParameters parameters)
        {
            return new GetLprEventDataParameters(parameters.LicensePlate, parameters.GroupIds, parameters.LaneIds,
                                                 ToLong(parameters.MinimumTime), ToLong(parameters.MaximumTime));
        }

        private static long ToLong(DateTime time)
        {
            if (time == DateTime.MinValue)
            {
                return 0;
            }
            return time == DateTime.MaxValue ? long.MaxValue : TimeConversion.DateTimeToLong(time);
        }

        #endregion

        public LPRLane GetLprLane(long id)
        {
            return _cache.GetLprLane(id);
        }

        public LprVcaLane GetLprVcaLane(long id)
        {
            return _cache.GetLprVcaLane(id);
        }

        public LprVcaChannel GetLprVcaChannel(long id)
        {
            return _cache.GetLprVcaChannel(id);
        }

        public LicensePlateGroup GetLprGroup(long id)
        {
            return _cache.GetLprGroup(id);
        }

        public void Dispose()
        {
            if (_eventAgent != null)
            {
                _eventAgent.HeavyweightEventReceived -= _cache.OnHeavyweightEvent;
            }
            _cache.Dispose();
        }
    }
}
