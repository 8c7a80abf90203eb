/*
 * Holds the data for one audio call: the source and server entities, the installation it belongs
 * to, proxy settings, start and stop times and an audio file name. The constructor taking proxies
 * marks the call as outgoing, the one without marks it incoming, and a third copies every field
 * from another instance. ToString gives the source name formatted with its installation.
 */
using System;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls.SIP
{
    public class AudioObject
    {
        public bool Outgoing;
        public AudioSourceEntity AudioSource;
        public AudioServerEntity AudioServer;

        public Guid InstallationID;
        /// <summary>
        /// DateTime.MinValue serves as the not-set value for both times until a caller assigns
        /// them.
        /// </summary>
        public DateTime StartTime = DateTime.MinValue;
        public DateTime StopTime = DateTime.MinValue;
        public string Proxy = string.Empty;
        public string OutboundProxy = string.Empty;
        public string AudioFileName = "";

        public AudioObject(AudioServerEntity audioServer, AudioSourceEntity audioSource, Guid installationID,
            string proxy, string outBoundProxy)
        {
            AudioServer = audioServer;
            AudioSource = audioSource;
            Outgoing = true;
            InstallationID = installationID;
            Proxy = proxy;
            OutboundProxy = outBoundProxy;
        }

        public AudioObject(AudioServerEntity audioServer, AudioSourceEntity audioSource, Guid installationID)
        {
            AudioServer = audioServer;
            AudioSource = audioSource;
            Outgoing = false;
            InstallationID = installationID;
        }

        /// <summary>
        /// Copies field values only, so the entity references are shared with the original, not
        /// cloned.
        /// </summary>
        public AudioObject(AudioObject call)
        {
            AudioServer = call.AudioServer;
            AudioSource = call.AudioSource;
            Outgoing = call.Outgoing;
            InstallationID = call.InstallationID;
            Proxy = call.Proxy;
            OutboundProxy = call.OutboundProxy;
            StartTime = call.StartTime;
            StopTime = call.StopTime;
            AudioFileName = call.AudioFileName;
        }

        public override string ToString()
        {
            if (Outgoing)
            {
                if (AudioSource == null)
                    return string.Empty;
                if (AudioSource.Name == null)
                    return string.Empty;
                return InstallationManager.FormatNameWithInstallation(InstallationID, AudioSource.Name);
            }
            // Incoming calls also return an empty string when the name is empty, whereas outgoing
            // calls pass an empty name through to the formatter.
            if (AudioSource != null && AudioSource.Name != null && AudioSource.Name != string.Empty)
                return InstallationManager.FormatNameWithInstallation(InstallationID, AudioSource.Name);
            return string.Empty;
        }
    }
}
