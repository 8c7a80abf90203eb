/*
 * Maps each known VA module type to the details needed to set up its logging. Init fills the list
 * for one config ID, and Get returns the first entry whose type matches. Program calls Init, then
 * Get, and then builds the log file path and the logger configuration from the returned entry.
 */
using  System;
using System.Collections.Generic;

namespace BrateRio
{
    using VaModuleType = SolneDor.VersatileApplicationBase.VaModuleType;

    /// <summary>
    /// Contains all known VA-Modules with information to configure logging system. 
    /// </summary>
    internal class VaModulLogInfoRepository
    {
        private List<VaModulLogInfo> _infos;

        public VaModulLogInfoRepository()
        {
            _infos = new List<VaModulLogInfo>();
        }

        /// <summary>
        /// Must run before Get, or the list stays empty. Calling it twice appends a second set of
        /// entries, but Get still returns the first match.
        /// </summary>
        public void Init(int configID)
        {
            //This config is used for any case if other VA modules use mapping for other ailas like VA_AVExport.dll -> VA_ConfigID.log4net.xml
            string defaultLoggingConfigFile = $"VA_{configID}.log4net.xml";
            _infos.Add(new VaModulLogInfo(VaModuleType.DigitalBarrier, "Analytics Server", "VA_AnalyticsServer", defaultLoggingConfigFile));
            _infos.Add(new VaModulLogInfo(VaModuleType.LPR, "LPR", "VA_LPR", defaultLoggingConfigFile));
            _infos.Add(new VaModulLogInfo(VaModuleType.TranscodingEngine, "Transcoding Gateway", "VA_STE", defaultLoggingConfigFile));
            // GatewayService is the only entry with a fixed config file name. Every other entry
            // shares the per-config name, so configID 3 gives VA_3.log4net.xml.
            _infos.Add(new VaModulLogInfo(VaModuleType.GatewayService, "SolneDor Gateway Service", "VA_SGS", "VA_SGS.log4net.xml"));
            _infos.Add(new VaModulLogInfo(VaModuleType.VcaGeneric, "Video Content Analysis API", "VA_VCAPI", defaultLoggingConfigFile));
            _infos.Add(new VaModulLogInfo(VaModuleType.AVExport, "AV Export", "VA_AVExport", defaultLoggingConfigFile));
            _infos.Add(new VaModulLogInfo(VaModuleType.AnalyticsPipeline, "Pipeline", "VA_AP", defaultLoggingConfigFile));
            _infos.Add(new VaModulLogInfo(VaModuleType.GenericAccessControl, "Generic Access Control", "VA_AC", defaultLoggingConfigFile));
            _infos.Add(new VaModulLogInfo(VaModuleType.EventInterface, "Event Interface", "VA_EI", defaultLoggingConfigFile));
            _infos.Add(new VaModulLogInfo(VaModuleType.AxisBodyWornCameraConnector, "AXIS Body Worn Camera Connector", "VA_AXIS_BWC", defaultLoggingConfigFile));
            _infos.Add(new VaModulLogInfo(VaModuleType.GenericDVR, "Generic DVR", "VA_DVR", defaultLoggingConfigFile));
        }

        /// <summary>
        /// Returns null when no entry matches, for example for an unlisted type or before Init, so
        /// callers must check for null before reading the fields.
        /// </summary>
        public VaModulLogInfo Get(VaModuleType type)
        {
            return _infos.Find(info => info.Type == type);
        }
    }
}
