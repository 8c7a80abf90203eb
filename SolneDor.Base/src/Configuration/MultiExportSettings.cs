
/*
 * Plain settings object for exports, holding path, recording selection, bandwidth, size, encoder,
 * frame-rate and schedule options; initializers set defaults such as both recording types on,
 * privacy mask included, 25 fps and bandwidth limit 1024, while flags without an initializer start
 * false.
 */
namespace SolneDor.Base.Configuration
{
    public class MultiExportSettings
    {
        /// <summary>
        /// Get-only and created once, so callers adjust the existing bounds object instead of
        /// replacing it.
        /// </summary>
        public WindowBounds Bounds { get; } = new();

        public string ExportPath { get; set; } = string.Empty;

        public bool StandardRecording { get; set; } = true;
        
        public bool AlarmRecording { get; set; } = true;

        public bool CreateNonExistingPath { get; set; }
        public bool IncludePrivacyMask { get; set; } = true;
        public bool OldExportSettingsMigrated { get; set; }

        public int BandwidthLimit { get; set; } = 1024;
        public bool CreateSubDirectories { get; set; }
        public long MaximumSize { get; set; } = 100;
        public bool RemoveOldSequences { get; set; }
        public bool UseDefaultPassword { get; set; }
        public bool UseBandwidthLimit { get; set; }

        public string Encoder { get; set; } = string.Empty;

        public int Fps { get; set; } = 25;

        // Schedule Page
        public bool Schedule { get; set; }
        public bool Split { get; set; }
        public bool ExportOnlyIFrames { get; set; }
        public bool ExportAudio { get; set; }
        public bool LimitFPS { get; set; }

        public int ExportType { get; set; }

    }
}
