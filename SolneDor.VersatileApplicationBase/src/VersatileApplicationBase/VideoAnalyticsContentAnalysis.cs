/*
 * Base for video analytics content-analysis applications: it stores the config ID and a fixed
 * media ID, turns device-add requests into an entity ID for the subclass's overload, only logs
 * entity changes, and XORs a key with a version string.
 */
using System.Text;
using System.Reflection;
using SolneDor.DataAccess;
using SolneDor.Base;
using SolneDor.Media;
using System;

namespace SolneDor.VersatileApplicationBase
{
    public abstract class VideoAnalyticsContentAnalysis : VersatileApplicationBaseClass
    {
        private static readonly Logger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public VideoAnalyticsContentAnalysis(int configID, IConfigFactory configFactory) : base(configID, configFactory)
        {
            ConfigID = configID;
            MediaID = 10016L;
        }

        protected abstract void AddSpecificDevice(long entityId);

        protected override void AddSpecificDevice(SrpcRequestObject req)
        {
            long entityId = this.GetEntityId(req);
            // A result of -1 means no entity was found, so the subclass is not called.
            if (entityId != -1)
            {
                AddSpecificDevice(entityId);
            }
        }
        
        protected override void SpecificDeviceEntityChanged(ExtensionDevice device)
        {
            Log.Debug("AddSpecificDevice", "Entity Changed in specific Analytics Object");
        }

        protected void SetImageVersion(byte[] key, string version)
        {
            var versionKey = new ASCIIEncoding().GetBytes(version);
            int vi = 0;
            // The key is changed in place, cycling through the version bytes: a 5-byte key with
            // version "ab" is XORed with a, b, a, b, a. Running it again with the same version
            // restores the key.
            for (int i = 0; i < key.Length; i++)
            {
                key[i] ^= versionKey[vi++];
                if (vi >= versionKey.Length)
                    vi = 0;
            }
        }
    }
}
