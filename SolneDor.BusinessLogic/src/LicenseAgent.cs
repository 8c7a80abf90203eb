/*
 * Keeps the installation's current license in memory, loading it from the core service proxy and
 * reloading it whenever a license event arrives. Init must run first: it stores the proxy and
 * performs the first load. SwitchToNewProxy only swaps the proxy used by later loads. LoadLicense
 * deserializes the XML license data and hands it to LicenseUpdater, and IsLicensed checks entities
 * against the flags of the resulting license.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.BusinessLogic.License;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    public class LicenseAgent : ILicenseAgent, IHeavyweightEventHandler, IServiceAgent
    {
        #region: fields

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(LicenseAgent));
        private ICoreServiceProxy _proxy;

        #endregion

        #region: properties

        public License.License CurrentLicense { get; set; }

        #endregion

        #region: events

        public event Action<Guid, EventType> LicenseChanged;

        #endregion

        #region: initialization

        public Error Init(ICoreServiceProxy proxy)
        {
            _proxy = proxy;
            // Makes CurrentLicense non-null even if the first load fails and returns early.
            CurrentLicense = new License.License();
            return LoadLicense(VmsTimeout.Default);
        }

        public Error SwitchToNewProxy(ICoreServiceProxy proxy)
        {
            _proxy = proxy;
            return Error.OK;
        }

        #endregion

        #region: event handlers

        public void OnHeavyweightEventReceived(HeavyweightEvent heavyEvent)
        {
            if (heavyEvent.Type != EventType.LicenseSettingsChanged && heavyEvent.Type != EventType.LicenseArrived)
                return;

            // Subscribers are notified only when the reload succeeded; after a failed reload the
            // previous license stays and no event fires.
            if (LoadLicense(VmsTimeout.Default) == Error.OK)
                LicenseChanged?.Invoke(heavyEvent.InstallationID, heavyEvent.Type);
        }

        #endregion

        #region: private methods

        private Error LoadLicense(VmsTimeout timeout)
        {
            var licenseReadResult = _proxy.GetLicense(timeout);
            if (licenseReadResult.Result != Error.OK)
                return licenseReadResult.Result;

            SerializedLicense licenseDefinitions = null;
            // Missing or empty data skips parsing, so the license is built only from the trial
            // period rest and the inverted rebootable flag.
            if (licenseReadResult.ReturnValue.LicenseData != null && licenseReadResult.ReturnValue.LicenseData.Length != 0)
            {
                using (var memStream = new MemoryStream(licenseReadResult.ReturnValue.LicenseData))
                {
                    try
                    {
                        var serializer = new XmlSerializer(typeof(SerializedLicense));
                        licenseDefinitions = (SerializedLicense)serializer.Deserialize(memStream);
                    }
                    catch (Exception excp)
                    {
                        Log.Warn("LoadLicense", $"Cannot deserialize license: {excp.Message}");
                        Log.Info("LoadLicense", Encoding.UTF8.GetString(licenseReadResult.ReturnValue.LicenseData));
                        return new Error(ErrorCode.CannotDeserializeLicense);
                    }
                }
            }

            // Replaced only after parsing succeeded or was skipped, so an earlier error return
            // leaves the previous license untouched.
            CurrentLicense = new License.License();
            if (licenseDefinitions == null)
            {
                new LicenseUpdater().Update(CurrentLicense, licenseReadResult.ReturnValue.TrialPeriodRest,
                    !licenseReadResult.ReturnValue.IsRebootable, null);
            }
            else if (licenseDefinitions.LicenseInfo.Version.Equals("1.1"))
            {
                // A license declaring version "1.1" is handled like no license data: its parsed
                // definitions are not passed to the updater.
                new LicenseUpdater().Update(CurrentLicense, licenseReadResult.ReturnValue.TrialPeriodRest,
                    !licenseReadResult.ReturnValue.IsRebootable, null);
            }
            else
            {
                new LicenseUpdater().Update(CurrentLicense, licenseReadResult.ReturnValue.TrialPeriodRest, !licenseReadResult.ReturnValue.IsRebootable, licenseDefinitions);
            }

            return Error.OK;
        }

        /// <summary>
        /// Checks run in order and the first match decides. The LPRMode entity and face recognition
        /// entities depend on EnableLPRMode. Entities matching no check are licensed unless they
        /// are recognition entities, which also need EnableLPRMode.
        /// </summary>
        public bool IsLicensed(LightweightEntity entity)
        {
            if (entity == null)
            {
                return false;
            }

            // Both the Maps entity ID and any map type are gated by EnableMaps.
            if (entity.ID == CommonEntityID.Maps || entity.IsEqualOrSubtypeOf(EntityType.Map))
            {
                return CurrentLicense.EnableMaps;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.AccessController))
            {
                return CurrentLicense.EnableAccessControl;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.Intercom))
            {
                return CurrentLicense.EnableIntercom;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.SiemensSistoreCX))
            {
                return CurrentLicense.EnableSiemensSistoreCX;
            }

            if (entity.ID == CommonEntityID.LPRMode)
            {
                return CurrentLicense.EnableLPRMode;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.FaceRecognitionEntity))
            {
                return CurrentLicense.EnableLPRMode;
            }
            return (!entity.IsEqualOrSubtypeOf(EntityType.RecognitionEntity) || CurrentLicense.EnableLPRMode);
        }

        /// <summary>
        /// Any non-null button counts as licensed.
        /// </summary>
        public bool IsButtonLicensed(HeavyweightEntities.Button b)
        {
            if (b == null)
                return false;

            return true;
        }

        #endregion
    }
}
