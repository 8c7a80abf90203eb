/*
 * Holds the state of one audio connection: its audio server and source, the installation it
 * belongs to, whether it is outgoing, optional proxy settings, start and stop times and an audio
 * file name. The constructor that takes proxies marks the object outgoing, and the shorter one
 * marks it incoming. A third constructor copies every field from another instance. ToString yields
 * the source name formatted with its installation, or an empty string when there is no name.
 */
using System;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls
{
    public class AudioObject
    {
        public bool Outgoing;
        public AudioSourceEntity AudioSource;
        public AudioServerEntity AudioServer;        
        public Guid InstallationID;

        /// <summary>
        /// DateTime.MinValue marks a time that has not been set; within this class only the copy
        /// constructor assigns these two fields.
        /// </summary>
        public DateTime StartTime = DateTime.MinValue;
        public DateTime StopTime = DateTime.MinValue;

        /// <summary>
        /// Only the outgoing constructor and the copy constructor assign the proxy fields, so an
        /// incoming object keeps these empty strings.
        /// </summary>
        public string Proxy = string.Empty;
        public string OutboundProxy = string.Empty;
        public string AudioFileName = "";

        public AudioObject(AudioServerEntity audioServer, AudioSourceEntity audioSource, Guid installationID, string proxy, string outBoundProxy)
        {
            this.AudioServer = audioServer;
            this.AudioSource = audioSource;
            this.Outgoing = true;
            this.InstallationID = installationID;
            this.Proxy = proxy;
            this.OutboundProxy = outBoundProxy;
        }

        public AudioObject(AudioServerEntity audioServer, AudioSourceEntity audioSource, Guid installationID)
        {
            this.AudioServer = audioServer;
            this.AudioSource = audioSource;
            this.Outgoing = false;
            this.InstallationID = installationID;
        }

        /// <summary>
        /// Copies all nine fields, including times and file name, so the new object starts in
        /// exactly the state of the given one.
        /// </summary>
        public AudioObject(AudioObject call)
        {
            this.AudioServer = call.AudioServer;
            this.AudioSource = call.AudioSource;
            this.Outgoing = call.Outgoing;
            this.InstallationID = call.InstallationID;
            this.Proxy = call.Proxy;
            this.OutboundProxy = call.OutboundProxy;
            this.StartTime = call.StartTime;
            this.StopTime = call.StopTime;
            this.AudioFileName = call.AudioFileName;
        }

        /// <summary>
        /// Both branches format the source name with the installation ID. An outgoing object
        /// returns empty only when the source or its name is null. An incoming one also returns
        /// empty for an empty name.
        /// </summary>
        public override string ToString()
        {
            if (this.Outgoing)
            {
                if (this.AudioSource == null)
                {
                    return string.Empty;
                }
                if (this.AudioSource.Name == null)
                {
                    return string.Empty;
                }
                else
                {
                    return InstallationManager.FormatNameWithInstallation(this.InstallationID, AudioSource.Name);
                }
            }
            else
            {
                if (this.AudioSource == null || this.AudioSource.Name == null || this.AudioSource.Name == string.Empty)
                {
                    return string.Empty;
                }
                else
                {
                    return InstallationManager.FormatNameWithInstallation(this.InstallationID, this.AudioSource.Name);
                }
            }
        }
    }
}
