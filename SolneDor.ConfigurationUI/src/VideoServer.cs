using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// One imported device. Every string field starts empty, never null, so the completeness and
    /// ToString code need no null checks.
    /// </summary>
    public class VideoServer
    {
        public string Name;
        public string MAC;
        public string IP;
        public string UserName;
        public string Password;
        public string Manufacturer;
        public string Type;
        public bool ImportedWithAuthentification;

        public List<VideoSource> VideoSources { get; private set; }

        /// <summary>
        /// Constructor of a VideoServer.
        /// </summary>
        /// <param name="importedWithAuthentification">
        /// True, if the VideoServer has been imported from a configuration WITH authentication.
        /// False, if the VideoServer has been imported from a configuration WITHOUT authentication.
        /// </param>
        public VideoServer(bool importedWithAuthentification)
        {
            Name = string.Empty;
            MAC = string.Empty;
            IP = string.Empty;
            UserName = string.Empty;
            Password = string.Empty;
            Manufacturer = string.Empty;
            Type = string.Empty;

            VideoSources = new List<VideoSource>();

            ImportedWithAuthentification = importedWithAuthentification;
        }

        /// <summary>
        /// To string.
        /// </summary>
        public override string ToString()
        {
            // The output masks the password.
            return "VideoServer: Name=\"" + Name + "\", MAC=\"" + MAC + "\", IP=\"" + IP + "\", " +
                "UserName=\"" + UserName + "\", Password=\"" + (Password.Length > 0 ? "***" : string.Empty) + "\", Manufacturer=\"" + Manufacturer + "\", " +
                "Type=\"" + Type + "\", VideoSources=\"" + VideoSources.Count + "\"";
        }

        /// <summary>
        /// Checks if properties are set to import to SolneDor
        /// </summary>
        public bool IsComplete()
        {
            // Name and IP must be non-blank and at least one source must exist. MAC, credentials
            // and manufacturer may stay empty.
            return !string.IsNullOrWhiteSpace(Name) && !string.IsNullOrWhiteSpace(IP) && VideoSources.Count > 0;
        }
    }
}
