using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.TextResources;
using SolneDor.ImageResources;

namespace SolneDor.Base
{
    #region Constants
    /// <summary>
    /// Standardwerte für Verwendung innerhalb der Komponente
    /// </summary>
    public static class Constants
    {
        public static bool EnableCameraInstanceLogging
        {
            // Hard-coded to false, so anything guarded by this flag never runs.
            get { return false; }
        }

        /// <summary>Hintergrundfarbe der LPR-Anzeige bei einem SRPC-Fehler</summary>
        public static readonly System.Windows.Media.Color LprBackgroundColorOnSrpcError = System.Windows.Media.Colors.White;

        /// <summary>Hintergrundfarbe der LPR-Anzeige bei einem Fehler</summary>
        public static readonly System.Windows.Media.Color LprBackgroundColorOnError = System.Windows.Media.Colors.AliceBlue;

        /// <summary>Idetifier für den generischen Export Dialog (Datentyp CIT)</summary>
        public const int GENERIC_EXPORT_DATATYPE_CIT = 7;

        /// <summary>Idetifier für den generischen Export Dialog (Datentyp ATM)</summary>
        public const int GENERIC_EXPORT_DATATYPE_ATM = 8;

        /// <summary>Idetifier für den generischen Export Dialog (Datentyp LPR)</summary>
        public const int GENERIC_EXPORT_DATATYPE_LPR = 9;

        /// <summary>Idetifier für den generischen Export Dialog (Datentyp BVI)</summary>
        public const int GENERIC_EXPORT_DATATYPE_BVI = 10;

        /// <summary>der Names der LPR-Tabelle, die die LPR-assoziierten Kameras enthält</summary>
        public const string LPR_ASSOCIATED_CAMS_TABLE = "lpr_associatedcams";

        /// <summary>Magic Number für den MediaFrameHeader. Entspricht Hex 5EE7EC</summary>
        public const uint MEDIA_FRAME_HEADER_MAGIC = 6219756;
        
        /// <summary>Schwellwert für die minimale Frame-Rate für die Verwendung von Playbacks über Ctrl+Shift. 
        /// Playbacks, die mit einer geringeren Rate abgespielt werden , werden als kritisch eingestuft.</summary>
        public const float CRITICAL_PLAYBACK_FRAME_RATE = 8.0f;
        /// <summary>HIE-04-50384 : Bal bzw. die erste Audioversion musste immer eine gesamte Sekunde vorgeladen werden, bevor sie abgespielt werden konnte.
        /// Ursache ist die Playback-Geschwindigkeit in 1/1000 Bildern pro Sekunde (FPS). Eine Sekunde, die mit einfacher Geschwindigkeit (1x) abgespielt werden  soll,
        /// wird als 1000 einfache Frames im ArchivPreview (Playback) definiert. Die schnelleste Geschwindigkeit, die old. Client erreichen konnte, war 10.000 DB-Abrufe pro bzw. 10x. Die Anforderung war jedoch
        /// das wir alle 2 sek einen neuen Audiosample flüssig herunterladen und abspielen können, sobald der aktuell laufende Sample fertig ist.
        /// Lösung: Wenn Archivwiedergabemit höchsten Geschwindigkeit (Faktor = 10 000) abgespielt wird, so wird eine "FastArchiv"-Message an Server gesendet, die dem Audio-Reply signalisiert, welcher DB-Abruf-Geschwindigkeit im DB-Media verwendet werden soll.
        /// Zusatzinformation: die "Grenze" für die hoechste (25.000) und reduzierte (10.000) Geschwindigkeit wird im Server zusaetzlich erkannt und von definierte Wert verwendet.
        /// In VA und Mx (VSE-5) die schnellste Sequenz = 10.000 wird verwendet</summary>
        public const int FAST_ARCHIVE_TARGET_FRAME_RATE = 25000; 
        /// <summary>
        /// On the scale described above, where 1000 is normal speed, this is 10x and the higher
        /// value is 25x.
        /// </summary>
        public const int FAST_ARCHIVE_REDUCED_TARGET_FRAME_RATE = 10000; 
    
        /// <summary>Das Konfigurationsverzeichnis.</summary>
        public const string CONFIGURATION_DIR = "conf";

        /// <summary>Das Protokollverzeichnis.</summary>
        public const string LOGGING_DIR = "log";

        /// <summary>Das Verzeichnis mit Tools, wie es unter %々%\SolneDorINSTALL\tools bzw. %々%\tools auf einem Client oder Server vorliegt.</summary>
        public const string TOOLS_DIR = "tools";

        /// <summary>Das Verzeichnis unter dem die SolneDor-Installation abgelegt wird.</summary>
        public const string ENVIRONMENT_INSTALL_DIR = "SolneDorINSTALL";

        /// <summary>
        /// Marked obsolete without message, so use only produces a compiler warning.
        /// </summary>
        [Obsolete]
        public const string ENVIRONMENT_INSTALL_DIR_X64 = "SolneDorINSTALL64";

        /// <summary>Das Verzeichnis, in dem das Setup des SolneDor Analytics Servers relativ zur SolneDor-Installation liegt.</summary>
        public const string ANALYTICS_SETUP_DIR = "AnalyticsSetup";

        /// <summary>Der Dateiname des Setups des Analytics-Servers.</summary>
        public const string ANALYTICS_SETUP_EXE = "LanratraAnalyticsSetup.exe";

        /// <summary>Die maximale Anzahl von Events, die UI-Interface unterstützen kann</summary>
        public const int MAX_SUPPORTED_EVENT_INTERFACE_ITEMS = 1000;

        /// <summary>Die Pingzeit zum Server in Millisekunden</summary>
        public const int PING_INTERVAL = 60000;

        /// <summary>Das Registrierungsinterval in Millisekunden</summary>
        public const int REGISTER_SERVICE_INTERVAL = 5*60*1000;

        /// <summary>Default Patrol Time im Live-Preview</summary>
        public const long DEFAULT_PATROL_TIME = 10000;

        /// <summary>Default Tour Dead Time im Live-Preview</summary>
        public const long DEFAULT_TOUR_DEADTIME = 10000;

        /// <summary>Default Intervall der Touren im Live-Preview</summary>
        public const long DEFAULT_TOUR_TIME = 10000;

        // Standardwerte
        public const int KILO = 1000;
        /// <summary>
        /// Decimal multiples; GIGA = 10^9 still fits in int, whose maximum is 2 147 483 647.
        /// </summary>
        public const int MEGA = 1000000;
        public const int GIGA = 1000000000;

        /// <summary>
        /// Binary multiples: 1024, 1024² and 1024³ = 1 073 741 824, the largest power of 1024 that
        /// fits in int; 2 * GIGABYTE exceeds int range.
        /// </summary>
        public const int KILOBYTE = 1024;
        public const int MEGABYTE = 1048576;
        public const int GIGABYTE = 1073741824;

        public const double DECI = 0.1;
        public const double CENTI = 0.01;
        public const double MILLI = 0.001;
        public const double MICRO = 0.000001;

        /// <summary>
        /// Durations in milliseconds as int: ONE_WEEK = 7*24*60*60*1000 = 604 800 000; four weeks
        /// (2 419 200 000) would exceed int range.
        /// </summary>
        public const int ONE_SECOND = 1000;                 //ms
        public const int ONE_MINUTE = 60 * ONE_SECOND;      //ms
        public const int ONE_HOUR = 60 * ONE_MINUTE;        //ms
        public const int ONE_DAY = 24 * ONE_HOUR;           //ms
        public const int ONE_WEEK = 7 * ONE_DAY;            //ms

        /// <summary>
        /// 96 DPI is 100 % scaling, so a 144 DPI monitor has a scale factor of 144 / 96 = 1.5.
        /// </summary>
        public const int STANDARD_WINDOWS_DPI = 96;         //default dpi on a nonscaled monitor

        /// <summary>
        /// The sound file names below are relative to this folder.
        /// </summary>
        public const string ALERT_SOUND_PATH = "sound";
        public const string ALERT_SOUND_NAME_LOW = "low.wav";
        public const string ALERT_SOUND_NAME_MEDIUM = "medium.wav";
        public const string ALERT_SOUND_NAME_HIGH = "high.wav";

        public const double SERVER_SIDE_MOTION_DETECTION_THRESHOLD_START_VALUE = 0.025;
        public const int SERVER_SIDE_MOTION_DETECTION_GAUSS_FILTER_RADIUS = 3;

        public const int NUMBER_OF_GENERIC_LPR_BASIC_DATA_FIELDS = 10;

        /// <summary>Die maximale Zoom-Stufe</summary>
        public const double MAX_ZOOM_SCALE = 0.09001;
        /// <summary>Ein epsilon-Wert, der für Ungenauigkeiten bei double-Zahlen verwendet wird</summary>
        public const double EPSILON = 0.00001;

        // Service name aliases for external SolneDor services
        public const string SERVICE_NAME_CORE = "VMS_CORE";
        public const string SERVICE_NAME_DM = "VMS_DM";
        public const string SERVICE_NAME_MDS = "VMS_MDS";
        public const string SERVICE_NAME_OPC = "VMS_OPC";
        public const string SERVICE_NAME_VA = "VMS_VA";
        public const string SERVICE_NAME_UPDATE_AGENT = "VMS_Updater";
        public const string SERVICE_NAME_UPDATE_SERVER = "VMS_UpdateSVR";
        public const string SERVICE_NAME_ANALYTICS_SERVER_3D = "VMS_AnalyticsServer3D";

        /// <summary>
        /// Id stream mode none
        /// </summary>
        public const int ID_STREAMMODE_UNKNOWN = 0;
        /// <summary>
        /// Id stream mode always running
        /// </summary>
        public const int ID_STREAMMODE_ALWAYS = 1;
        /// <summary>
        /// Id stream mode on demand
        /// </summary>
        public const int ID_STREAMMODE_ON_DEMAND = 2;
        /// <summary>
        /// Id stream mode on demand with no key frame on stream start.
        /// </summary>
        public const int ID_STREAMMODE_ON_DEMAND_QUICK_START = 3;

        /// <summary>
        /// Standardwerte und Auflösungen für die Bandbreitenoptimierung
        /// </summary>
        public static class BandwidthOptimization
        {
            /// <summary>Standard-Framerate</summary>
            public const int DEFAULT_FRAME_RATE = 25000;

            /// <summary>Standard-Qualität</summary>
            public const int DEFAULT_QUALITY = 80000;

            /// <summary>
            /// Runs once before the first use of the class; IDs 1 to 6 run from the largest to the
            /// smallest resolution.
            /// </summary>
            static BandwidthOptimization()
            {
                Resolutions = new BandwidthOptimizationResolution[]
                {
                    new BandwidthOptimizationResolution(1, "800p", 800),
                    new BandwidthOptimizationResolution(2, "640p", 640),
                    new BandwidthOptimizationResolution(3, "480p", 480),
                    new BandwidthOptimizationResolution(4, "320p", 320),
                    new BandwidthOptimizationResolution(5, "240p", 240),
                    new BandwidthOptimizationResolution(6, "160p", 160)
                };
            }

            /// <summary>Die verfügbaren Auflösungen</summary>
            public static IEnumerable<BandwidthOptimizationResolution> Resolutions { get; }

            /// <summary>Liefert die Auflösung zur übergebenen ID oder null</summary>
            public static BandwidthOptimizationResolution ResolutionByID(int iD)
            {
                // Returns null for an ID outside 1 to 6, e.g. 0.
                return Resolutions.FirstOrDefault(r => r.ID == iD);
            }

            /// <summary>Liefert die Auflösung zum übergebenen Namen oder null</summary>
            public static BandwidthOptimizationResolution ResolutionByName(string name)
            {
                // Ordinal, case-sensitive match: "480P" does not find "480p".
                return Resolutions.FirstOrDefault(r => r.Name == name);
            }
        }
    }
    #endregion Constants
}
