using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base.SpecialVideoServerDefinitions;

namespace SolneDor.Base
{
    /// <summary>
    /// Static class which provides methods to get definitions for entities like DeviceDefinition and VideoCameraDefinition.
    /// </summary>
    public class Definitions
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(Definitions));

        /// <summary>
        /// InitDefinitions replaces these references wholesale. The caller's dictionaries are
        /// stored as given, so later changes to them show through here.
        /// </summary>
        private static Dictionary<EntityType, DeviceDefinition> InternalDeviceDefinitions = new Dictionary<EntityType, DeviceDefinition>();
        private static Dictionary<EntityType, VideoCameraDefinition> InternalVideoCameraDefinitions = new Dictionary<EntityType, VideoCameraDefinition>();
        private static readonly object InitLock = new object();
        


        /// <summary>
        /// Exact, case-sensitive match on Manufacturer. Returns an empty list when nothing matches
        /// or nothing has been initialised.
        /// </summary>
        public static List<DeviceDefinition> GetDevicesByManufacturer(string manufacturer)
        {
            var definitions = InternalDeviceDefinitions.Values.ToList();
            return definitions.FindAll(p => p.Manufacturer == manufacturer);
        }

        /// <summary>
        /// "Init" the definitions. Must be called before the first time get...Definition() will be called.
        /// </summary>
        /// <param name="deviceDefinitions">List of all DeviceDefinitions</param>
        /// <param name="videoCameraDefinitions">List of all VideoCameraDefinitions</param>
        public static void InitDefinitions(Dictionary<EntityType, DeviceDefinition> deviceDefinitions, Dictionary<EntityType, VideoCameraDefinition> videoCameraDefinitions, bool isOffline = false)
        {
            // In offline mode an existing non-empty set is kept. This check runs outside the lock.
            // Calls that are not offline always replace the set.
            if (isOffline && InternalDeviceDefinitions.Any())
            {
                return;
            }

            // The lock only orders concurrent InitDefinitions calls. Readers never take it and may
            // see the new device set before the new camera set.
            lock (InitLock)
            {
                InternalDeviceDefinitions = deviceDefinitions;
                InternalVideoCameraDefinitions = videoCameraDefinitions;
            }
        }

        /// <summary>
        /// Get all initialised DeviceDefinitions. InitDefinitions() has to be called before.
        /// </summary>
        /// <returns>List of all DeviceDefinitions.</returns>
        public static List<DeviceDefinition> GetAllDeviceDefinitions()
        {
            return InternalDeviceDefinitions.Values.ToList();
            
        }

        /// <summary>
        /// Gets the DeviceDefinition for the specified type from the initialised DeviceDefinitions.
        /// </summary>
        /// <param name="type">EntityType of device.</param>
        /// <returns>DeviceDefinition for the specified type.</returns>
        public static DeviceDefinition GetDeviceDefinition(EntityType type)
        {
            return GetDeviceDefinition(type, false);
        }

        /// <summary>
        /// silent only suppresses the warning. A missing type returns null either way.
        /// </summary>
        public static DeviceDefinition GetDeviceDefinition(EntityType type, bool silent)
        {
            DeviceDefinition result;

            if (InternalDeviceDefinitions.TryGetValue(type, out result))
            {
                return result;
            }
                
            if (!silent)
            {
                Log.Warn("GetDeviceDefinition", string.Format("Definition for {0} not found", type));
            }

            return null;
        }


        /// <summary>
        /// Linear scan in dictionary enumeration order, where the first equal Name wins. A miss
        /// always logs a warning, because there is no silent variant.
        /// </summary>
        public static DeviceDefinition GetDeviceDefinition(string name)
        {
            foreach (var deviceDefinition in InternalDeviceDefinitions.Values)
            {
                if (deviceDefinition.Name == name)
                {
                    return deviceDefinition;
                }
            }
            Log.Warn("GetDeviceDefinition", "Definition for " + name + " not found");
            return null;
        }

        /// <summary>
        /// Gets the VideoCameraDefinition with the specified name from the initialised VideoCameraDefinitions.
        /// </summary>
        /// <param name="name">Name of video camera.</param>
        /// <returns>VideoCameraDefinition with the specified name.</returns>
        public static VideoCameraDefinition GetVideoCameraDefinition(string name)
        {
            // Linear scan where the first equal Name wins. A miss always logs a warning and
            // returns null.
            foreach (var videoCameraDefinition in InternalVideoCameraDefinitions.Values)
            {
                if (videoCameraDefinition.Name == name)
                {
                    return videoCameraDefinition;
                }
            }
            Log.Warn("GetVideoCameraDefinition", "Definition for " + name + " not found");
            return null;
        }


        /// <summary>
        /// Gets the VideoCameraDefinition for the specified type from the initialised VideoCameraDefinitions.
        /// </summary>
        /// <param name="type">EntityType of video camera.</param>
        /// <returns>VideoCameraDefinition for the specified type.</returns>
        public static VideoCameraDefinition GetVideoCameraDefinition(EntityType type)
        {
            return GetVideoCameraDefinition(type, false);
        }

        public static VideoCameraDefinition GetVideoCameraDefinition(EntityType type, bool silent)
        {
            VideoCameraDefinition result;
            if (InternalVideoCameraDefinitions.TryGetValue(type, out result))
            {
                return result;
            }

            if (!silent)
            {
                Log.Warn("GetVideoCameraDefinition", string.Format("Definition for {0} not found", type));
            }

            return null;
        }

        /// <summary>
        /// Is a special VideoServer with changeable audio codec and video properties?
        /// </summary>
        /// <param name="type">EntityType of device.</param>
        /// <returns>True or false.</returns>
        public static bool IsSpecialVideoServer(EntityType type)
        {
            // This list must be kept in step with the cases in ModifySpecialVideoServerDefinition.
            // GRANDEYE_EVOLUTION is listed here but has no case there, so only Copy() applies to
            // it.
            switch (type)
            {
                case EntityType.VideoServer_AXIS_M7010_M7014:
                case EntityType.VideoServer_AXIS_P7210_P7214_P7224:
                case EntityType.VideoServer_AXIS_M7016:
                case EntityType.VideoServer_AXIS_M3007:
                case EntityType.VideoServer_AXIS_M3027:
                case EntityType.VideoServer_AXIS_M3047:
                case EntityType.VideoServer_GRANDEYE_HALOCAM:
                case EntityType.VideoServer_GRANDEYE_HALOCAM_IPC:
                case EntityType.VideoServer_GRANDEYE_HALOCAM_IPC_H264:
                case EntityType.VideoServer_GRANDEYE_EVOLUTION:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Modify the DeviceDefinition of a special VideoServer.
        /// </summary>
        /// <param name="deviceDefinition">The DeviceDefinition to modify.</param>
        /// <param name="videoSourceEntryNr">The video source entry nr in the device. Used to modify the name of the video source.</param>
        public static void ModifySpecialVideoServerDefinition(ref DeviceDefinition deviceDefinition, int videoSourceEntryNr, ref String sourceNameExtension)
        {
            // The ref argument is replaced by the Copy() result before any modifier runs, even
            // when no case below matches.
            deviceDefinition = deviceDefinition.Copy();
            switch (deviceDefinition.Type)
            {
                case EntityType.VideoServer_AXIS_M7010_M7014:
                case EntityType.VideoServer_AXIS_P7210_P7214_P7224:
                case EntityType.VideoServer_AXIS_M7016:
                    new ModifyAxis7000Definition().ModifySpecialVideoServerDefinition(ref deviceDefinition, videoSourceEntryNr, ref sourceNameExtension);
                    break;
                case EntityType.VideoServer_AXIS_M3007:
                    new ModifyAxisM3007Definition().ModifySpecialVideoServerDefinition(ref deviceDefinition, videoSourceEntryNr, ref sourceNameExtension);
                    break;
                case EntityType.VideoServer_AXIS_M3027:
                    new ModifyAxisM3027Definition().ModifySpecialVideoServerDefinition(ref deviceDefinition, videoSourceEntryNr, ref sourceNameExtension);
                    break;
                case EntityType.VideoServer_AXIS_M3047:
                    new ModifyAxisM3047Definition().ModifySpecialVideoServerDefinition(ref deviceDefinition, videoSourceEntryNr, ref sourceNameExtension);
                    break;
                case EntityType.VideoServer_GRANDEYE_HALOCAM_IPC_H264:
                    new ModifyGrandeyeHalocamIpcH264Definition().ModifySpecialVideoServerDefinition(ref deviceDefinition, videoSourceEntryNr, ref sourceNameExtension);
                    break;
                case EntityType.VideoServer_GRANDEYE_HALOCAM:
                case EntityType.VideoServer_GRANDEYE_HALOCAM_IPC:
                    new ModifyGrandeyeHalocamDefinition().ModifySpecialVideoServerDefinition(ref deviceDefinition, videoSourceEntryNr, ref sourceNameExtension);
                    break;
            }
        }
    }
}
