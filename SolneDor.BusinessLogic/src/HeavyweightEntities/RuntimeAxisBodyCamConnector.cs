/*
 * Holds the runtime settings of a body camera connector: fixed endpoint paths, a listening address
 * and port, login credentials, an HTTPS certificate, and a list of user metadata searched by Id.
 * NeedWebServerRestart compares the address, port and certificate with those of another instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class RuntimeAxisBodyCamConnector : RuntimeVersatileApplication
    {
        public const string ROOT_AUTH_ENDPOINT = "/auth/v1.0";
        public const string ROOT_STORAGE_ENDPOINT = "/v1.0/storage";
        public const string REQUEST_CAPABILITIES = "/v1.0/storage/System/Capabilities.json";
        public const string REQUEST_USERS = "/v1.0/storage/Users";
        public const string REQUEST_DEVICES = "/v1.0/storage/Devices";

        public string ChannelPrefix { get; set; } = "[BodyCam]";
        public string IpAddress { get; set; }
        public int ListeningPort { get; set; }
        /// <summary>
        /// The property has only a getter, so the list instance stays fixed and callers edit it in
        /// place.
        /// </summary>
        public List<AxisBodyCamUserMetadata> UserNameMapping { get; } = new List<AxisBodyCamUserMetadata>();

        /// <summary>
        /// Used for user authentication on Axis side.
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// Used for user authentication on Axis side.
        /// </summary>
        public string Password { get; set; }
        public string Path { get; set; }
        public CertificateData HttpsCertificate { get; set; }

        public bool ExistsUserId(string uniqueId)
        {
            return UserNameMapping.Any(e => e.Id == uniqueId);
        }

        public AxisBodyCamUserMetadata GetUserMetadata(string uniqueId)
        {
            // Returns the first entry with the given Id, or null when none matches.
            return UserNameMapping.FirstOrDefault(e => e.Id == uniqueId);
        }

        public void DeleteUserMetadata(string uniqueId)
        {
            // Removes every entry with the given Id, so duplicate entries are all removed.
            UserNameMapping.RemoveAll(e => e.Id == uniqueId);
        }

        /// <summary>
        /// Returns false only when the IP address, port, certificate bytes and certificate password
        /// all match. Null certificate data on either side counts as an empty array, so null and
        /// empty compare as equal.
        /// </summary>
        public bool NeedWebServerRestart(RuntimeAxisBodyCamConnector entity)
        {
            if (IpAddress == entity.IpAddress && ListeningPort == entity.ListeningPort)
            {
                if ((HttpsCertificate.Data ?? Array.Empty<byte>()).SequenceEqual(entity.HttpsCertificate.Data ?? Array.Empty<byte>()))
                {
                    return HttpsCertificate.Password != entity.HttpsCertificate.Password;
                }
            }

            return true;
        }
    }
}
