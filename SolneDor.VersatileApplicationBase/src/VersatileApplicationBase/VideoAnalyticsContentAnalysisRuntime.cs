/*
 * Abstract base for video-analytics runtimes. It reports a fixed media ID and reduces each
 * start-device request to its entity ID for the subclass to handle. It also offers a helper that
 * mixes a version string into a key buffer.
 */
using SolneDor.BusinessLogic;
using SolneDor.DataAccess;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace SolneDor.VersatileApplicationBase
{
    public abstract class VideoAnalyticsContentAnalysisRuntime : Runtime
    {
        protected override long MediaID //MediaID
        {
            get { return 10016; }
        }

        protected VideoAnalyticsContentAnalysisRuntime(int configID, IConfigFactory configFactory, IInstallationRepository installationRepository)
            : base(configID, configFactory, installationRepository)
        {
        }

        protected override void AddSpecificDevice(DataAccess.Srpc.Requests.StartDeviceReq startDeviceReq)
        {
            this.AddSpecificDevice(startDeviceReq.EntityID);
        }

        protected abstract void AddSpecificDevice(long entityId);

        /// <summary>
        /// Changes key in place by XORing each byte with the ASCII bytes of version, repeated
        /// cyclically; for example, a 5-byte key and a 2-byte version use version indices 0, 1, 0,
        /// 1, 0.
        /// </summary>
        protected void SetImageVersion(byte[] key, string version)
        {
            var ascii = new ASCIIEncoding();

            var versionAsBytes = ascii.GetBytes(version);

            int versionIndex = 0;

            for (int i = 0; i < key.Length; i++)
            {
                key[i] ^= versionAsBytes[versionIndex];
                versionIndex++;
                if (versionIndex >= versionAsBytes.Length)
                {
                    versionIndex = 0;
                }
            }
        }
    }
}
