using System;
using System.Text;

namespace SolneDor.Base
{
    #region CommandLineArguments
    /// <summary>
    /// Verwaltung von Argumenten, die an ein Programm übergeben werden
    /// </summary>
    public class CommandLineArguments : ConnectionCommandLineArguments<CommandLineArguments>
    {
        #region Definition

        /// <summary>
        /// These flags record whether a value came from the command line at all, since 0 and false
        /// are legal values for position and NAT mapping.
        /// </summary>
        private bool _positionXValid;
        private bool _positionYValid;
        private bool _natMappingValid;
        private bool _natMapping;
        private int _positionX;
        private int _positionY;

        /// <summary>
        /// Names ending in ':' are read with value parsers in ParseArguments; the others are plain
        /// flags.
        /// </summary>
        private const string ARGUMENT_LANGUAGE = "lang:";
        private const string ARGUMENT_NAT = "nat:";
        private const string ARGUMENT_PROFILE = "profile:";
        private const string ARGUMENT_TRY_CATCH = "trycatch";
        private const string ARGUMENT_NO_LAYERS = "nolayers";
        private const string ARGUMENT_NO_SIP = "nosip";
        private const string ARGUMENT_NO_SERVER_IP = "noserverip";
        private const string ARGUMENT_NO_AXIS_JOYSTICK = "noaxisjoystick";
        private const string ARGUMENT_CONFIGURATION_DIRECTORY = "config:";
        private const string ARGUMENT_LOG_DIRECTORY = "log:";
        private const string ARGUMENT_ALARM_ID = "alarmid:";
        private const string ARGUMENT_VIDEO_SOURCE_NUMBER = "camerano:";
        private const string ARGUMENT_POSITION_X = "posx:";
        private const string ARGUMENT_POSITION_Y = "posy:";
        private const string ARGUMENT_WIDTH = "width:";
        private const string ARGUMENT_HEIGHT = "height:";
        private const string ARGUMENT_PRELOAD_FILTER = "preloadFilter";
        private const string ARGUMENT_DISABLE_SECOND_INSTANCE_CHECK = "nosecondinstancecheck";
        private const string ARGUMENT_VIEWER = "viewer";

        #endregion

        #region Properties

        /// <summary>Die aktuell verwendeten Kommandozeilen-Argumente</summary>
        public static CommandLineArguments Current { get; set; } = new CommandLineArguments();

        /// <summary>Die Kultur, die die UI benutzen soll (z.B. "en-US")</summary>
        public System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>Flag, ob eine Kultur gesetzt ist</summary>
        public bool IsCultureValid
        {
            get { return Culture != null; }
        }
        
        /// <summary>Die über die Kommandozeile übergebene Sprache</summary>
        public string Language { get; private set; } = string.Empty;

        /// <summary>Wetter Sip aktiviert ist</summary>
        public bool EnableSip { get; set; } = true;

        /// <summary>Wetter Axis-Joytick aktiviert ist</summary>
        public bool EnableAxisJoystick { get; set; } = true;

        /// <summary>Versucht, exceptions zu fangen</summary>
        public bool TryCatch { get; set; }

        /// <summary>Soll die Serveradress angezeigt werden</summary>
        public bool ShowServerIP { get; set; } = true;

        /// <summary>
        /// Mit ResourceLayer starten?
        /// </summary>
        public bool StartWithLayers { get; set; } = true;

        /// <summary>NatMapping einschalten? Wenn nein dann überschreibt es Einstellungen von der Komponente</summary>
        public bool NatMapping
        {
            get { return _natMapping; }
            // Any assignment marks the value as given, so Create writes it back even when it is
            // false.
            set { _natMapping = value;
                _natMappingValid = true;
            }
        }

        /// <summary>
        /// Ist die NatMapping-Einstellung durch ein Kommandozeilen-Argument gesetzt worden?
        /// </summary>
        public bool IsNatMappingValid
        {
            get
            {
                return _natMappingValid;
            }
        }

        /// <summary>ID eines Alarms, der angezeigt werden soll</summary>
        public long AlarmID { get; set; }

        /// <summary>Flag, ob die Alarm-ID gültig ist (da Zahl nicht negativ sein darf muss man bool pflegen)</summary>
        public bool IsAlarmIDValid
        {
            // 0 means no alarm was given; negative IDs are treated the same way.
            get { return AlarmID > 0; }
        }

        /// <summary>Kameranummer, die angezeigt werden soll</summary>
        public int VideoSourceNumber { get; set; }

        /// <summary>Flag, ob die Kamera-Nummer vorgegeben wurde</summary>
        public bool IsVideoSourceNumberValid
        {
            get { return VideoSourceNumber > 0; }
        }

        /// <summary>X-Position mit der das ClientMainWindow gestartet werden soll</summary>
        public int PositionX
        {
            get
            {
                return _positionX;
            }
            // Only ParseArguments assigns this, and the valid flag is never reset once set.
            private set
            {
                _positionX = value;
                _positionXValid = true;
            }
        }

        /// <summary>Y-Position mit der das ClientMainWindow gestartet werden soll</summary>
        public int PositionY
        {
            get
            {
                return _positionY;
            }
            private set
            {
                _positionY = value;
                _positionYValid = true;
            }
        }

        /// <summary>Flag, das signalisiert ob die Positionen gültig sind.</summary>
        public bool PositionValid => _positionXValid && _positionYValid;

        /// <summary>Breite mit der das ClientMainWindow gestartet werden soll.</summary>
        public int Width { get; private set; }

        /// <summary>Höhe mit der das ClientMainWindow gestartet werden soll</summary>
        public int Height { get; private set; }

        /// <summary>Gültigkeit der übergebenen Größe prüfen</summary>
        /// <remarks>Da nur Einstellungen gültig sind, die größer 0 sind reicht die Prüfung nur auf > 0</remarks>
        public bool SizeValid => Width > 0 && Height > 0;

        /// <summary>
        /// Gibt an, ob die Prüfung auf eine zweite Anwendungsinstanz deaktiviert werden soll.
        /// </summary>
        public bool DisableSecondInstanceCheck { get; private set; }

        /// <summary>Profilnamen</summary>
        public string Profile { get; set; }

        /// <summary>
        /// Prüft, ob der Profilnamen gültig ist.
        /// </summary>
        public bool IsProfileValid
        {
            get
            {
                return (Profile != null && !string.IsNullOrWhiteSpace(Profile));
            }
        }


        /// <summary>
        /// Verzeichnis der Konfigurationsdateien
        /// </summary>
        public string ConfigDirectory { get; set; }

        /// <summary>
        /// Verzeichnis der Protkolldateien
        /// </summary>
        public string LogDirectory { get; set; }

        /// <summary>
        /// Validität des Konfigurationsverzeichnisses
        /// </summary>
        public bool IsConfigDirectoryValid
        {
            get
            {
                return !string.IsNullOrWhiteSpace(ConfigDirectory);
            }
        }

        /// <summary>
        /// Validität des Protokollverzeichnisses
        /// </summary>
        public bool IsLogDirectoryValid
        {
            get
            {
                return !string.IsNullOrWhiteSpace(LogDirectory);
            }
        }

        /// <summary>
        /// Flag, das angibt, ob der Filter für den Generischen Quellen-Typ vorgeladen werden soll. 
        /// </summary>
        public bool PreloadGenericSourceFilter { get; private set; }

        /// <summary>
        /// Flag, das angibt, ob der Client im Viewer-Mode gestartet werden soll.
        /// </summary>
        public bool StartInViewerMode { get; private set; }

        #endregion

        #region ArgumentsTranslation

        /// <summary>
        /// Füllt das Argumente-Objekt mit den aus dem Stringbuilder übergebenen Daten
        /// </summary>
        /// <param name="builder">Der StringBuilder aus dem die Argumente erstellt werden sollen</param>
        protected override void Create(StringBuilder builder)
        {
            base.Create(builder);

            // Each argument is appended only when its condition holds; "no..." flags are written
            // when the feature is off, mirroring ParseArguments. The language is written from
            // Culture, while parsing fills Language.
            AppendToCreate(builder, IsCultureValid, ARGUMENT_LANGUAGE, Culture?.Name);
            AppendToCreate(builder, TryCatch, ARGUMENT_TRY_CATCH);
            AppendToCreate(builder, !StartWithLayers, ARGUMENT_NO_LAYERS);
            AppendToCreate(builder, !EnableSip, ARGUMENT_NO_SIP);
            AppendToCreate(builder, !ShowServerIP, ARGUMENT_NO_SERVER_IP);
            AppendToCreate(builder, !EnableAxisJoystick, ARGUMENT_NO_AXIS_JOYSTICK);
            AppendToCreate(builder, IsNatMappingValid, ARGUMENT_NAT, NatMapping);            
            AppendToCreate(builder, IsProfileValid, ARGUMENT_PROFILE, Profile);            
            AppendToCreate(builder, IsAlarmIDValid, ARGUMENT_ALARM_ID, AlarmID);
            AppendToCreate(builder, IsVideoSourceNumberValid, ARGUMENT_VIDEO_SOURCE_NUMBER, VideoSourceNumber);
            // Config and log directory, position, size, preloadFilter and viewer are not written,
            // so arguments built here do not carry them.
            AppendToCreate(builder, DisableSecondInstanceCheck, ARGUMENT_DISABLE_SECOND_INSTANCE_CHECK);            
        }

        /// <summary>
        /// Parst die übergebenen Argumente und speichert sie im Argumente-Objekt
        /// </summary>
        /// <param name="arguments">Die Argumente, die geparst werden sollen</param>
        protected override void ParseArguments(string[] arguments)
        {
            // Properties below are reassigned on every parse, so a missing argument overwrites any
            // value set before.
            base.ParseArguments(arguments);

            Language = ParseString(arguments, ARGUMENT_LANGUAGE);
            Profile = ParseString(arguments, ARGUMENT_PROFILE);
            ConfigDirectory = ParseString(arguments, ARGUMENT_CONFIGURATION_DIRECTORY);
            LogDirectory = ParseString(arguments, ARGUMENT_LOG_DIRECTORY);
            AlarmID = ParseLong(arguments, ARGUMENT_ALARM_ID);
            VideoSourceNumber = ParseInt(arguments, ARGUMENT_VIDEO_SOURCE_NUMBER);
            Width = ParseInt(arguments, ARGUMENT_WIDTH);
            Height = ParseInt(arguments, ARGUMENT_HEIGHT);

            TryCatch = ParseFlag(arguments, ARGUMENT_TRY_CATCH);
            // Each feature stays on unless its "no..." flag is present.
            StartWithLayers = !ParseFlag(arguments, ARGUMENT_NO_LAYERS);
            EnableSip = !ParseFlag(arguments, ARGUMENT_NO_SIP);
            ShowServerIP = !ParseFlag(arguments, ARGUMENT_NO_SERVER_IP);
            EnableAxisJoystick = !ParseFlag(arguments, ARGUMENT_NO_AXIS_JOYSTICK);
            PreloadGenericSourceFilter = ParseFlag(arguments, ARGUMENT_PRELOAD_FILTER);
            DisableSecondInstanceCheck = ParseFlag(arguments, ARGUMENT_DISABLE_SECOND_INSTANCE_CHECK);
            StartInViewerMode = ParseFlag(arguments, ARGUMENT_VIEWER);

            // NatMapping and the positions are assigned only on a successful parse, so their valid
            // flags stay false when the argument is missing or unparseable.
            Boolean parsedNatMapping;
            if (TryParseBool(arguments, ARGUMENT_NAT, out parsedNatMapping))
            {
                NatMapping = parsedNatMapping;
            }

            Int32 parsedPosX;
            // X and Y are tracked separately; PositionValid needs both, so posx alone does not
            // position the window.
            if (TryParseInt(arguments, ARGUMENT_POSITION_X, out parsedPosX))
            {
                PositionX = parsedPosX;
            }

            Int32 parsedPosY;
            if (TryParseInt(arguments, ARGUMENT_POSITION_Y, out parsedPosY))
            {
                PositionY = parsedPosY;
            }
        }

        #endregion
    }
    #endregion
}
