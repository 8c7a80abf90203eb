#pragma warning disable 1591

namespace SolneDor.TextResources {
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde automatisch von der StronglyTypedResourceBuilder-Klasse
    // generiert (über ein Tool wie ResGen oder Visual Studio).
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die ResX-Datei und führen dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    public partial class Resource1 {
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New SiPass Trigger ähnelt.
        /// </summary>
        public static string SiPass_NewTrigger {
            get {
                return ResourceManager.GetString("SiPass_NewTrigger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Verfügbar SolneDor-Installationen ähnelt.
        /// </summary>
        public static string SIPClientConfigAvailibleSolnedorInstalls {
            get {
                return ResourceManager.GetString("SIPClientConfigAvailibleSolnedorInstalls", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Standard-Eingabegerät ähnelt.
        /// </summary>
        public static string SIPDefaultInputDevice {
            get {
                return ResourceManager.GetString("SIPDefaultInputDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Standard-Ausgabegerät ähnelt.
        /// </summary>
        public static string SIPDefaultOutputDevice {
            get {
                return ResourceManager.GetString("SIPDefaultOutputDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sitemap ähnelt.
        /// </summary>
        public static string Sitemap {
            get {
                return ResourceManager.GetString("Sitemap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Auswahl mit &quot;Strg+X&quot; ausschneiden, Ziel mit &quot;Strg+V&quot; einfügen ähnelt.
        /// </summary>
        public static string SitemapCutPasteDescription {
            get {
                return ResourceManager.GetString("SitemapCutPasteDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fehler beim Einfügen von Elementen in die Sitemap ähnelt.
        /// </summary>
        public static string SitemapCutPasteError {
            get {
                return ResourceManager.GetString("SitemapCutPasteError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bitte wählen Sie eine oder mehrere Topology Elemente und/oder einen Zielordner aus ähnelt.
        /// </summary>
        public static string SitemapCutPasteNothingToDo {
            get {
                return ResourceManager.GetString("SitemapCutPasteNothingToDo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Möchten Sie wirklich DIE FOLGENDE ANZAHL VON ELEMENTEN verschieben? ähnelt.
        /// </summary>
        public static string SitemapCutPasteNumberOfItemsQuestion {
            get {
                return ResourceManager.GetString("SitemapCutPasteNumberOfItemsQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sie versuchen DIE FOLGENDE ANZAHL VON ELEMENTEN zu verschieben. ähnelt.
        /// </summary>
        public static string SitemapCutPasteNumberOfItemsWarning {
            get {
                return ResourceManager.GetString("SitemapCutPasteNumberOfItemsWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Alle ausgewählten Elemente wurden erfolgreich in die Sitemap eingefügt. Bitte zur Aktivierung in der Sitemap neu anmelden. ähnelt.
        /// </summary>
        public static string SitemapCutPasteSuccess {
            get {
                return ResourceManager.GetString("SitemapCutPasteSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Das Zielelement muss eines der ersten 4 Elemente der Sitemap sein ähnelt.
        /// </summary>
        public static string SitemapCutPasteTopLevelError {
            get {
                return ResourceManager.GetString("SitemapCutPasteTopLevelError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die Sitemap-Konfiguration kann erst geöffnet werden, sobald die Überschrift &quot;Topology&quot; vollständig geladen wurde. Bitte versuchen Sie es zu einem späteren Zeitpunkt erneut. ähnelt.
        /// </summary>
        public static string SitemapOpenConfigurationMessage {
            get {
                return ResourceManager.GetString("SitemapOpenConfigurationMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Größe: ähnelt.
        /// </summary>
        public static string Size_Colon {
            get {
                return ResourceManager.GetString("Size_Colon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ungültiger Portwert. Ein numerischer Portwert wird erwartet. ähnelt.
        /// </summary>
        public static string Snmp_BadPortNumber {
            get {
                return ResourceManager.GetString("Snmp_BadPortNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Einige Einstellungen waren nicht erfolgreich! ähnelt.
        /// </summary>
        public static string Snmp_ErrorMsg {
            get {
                return ResourceManager.GetString("Snmp_ErrorMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fehler bei der Zuweisung der SNMP-Einstellungen ähnelt.
        /// </summary>
        public static string Snmp_ErrorTitle {
            get {
                return ResourceManager.GetString("Snmp_ErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bitte geben Sie einen Wert ein. ähnelt.
        /// </summary>
        public static string Snmp_NotEmpty {
            get {
                return ResourceManager.GetString("Snmp_NotEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Einstellungen wurden erfolgreich gespeichert. ähnelt.
        /// </summary>
        public static string Snmp_SuccessMsg {
            get {
                return ResourceManager.GetString("Snmp_SuccessMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SNMP-Einstellungen erfolgreich zugewiesen ähnelt.
        /// </summary>
        public static string Snmp_SuccessTitle {
            get {
                return ResourceManager.GetString("Snmp_SuccessTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Software-Lizenzcode: ähnelt.
        /// </summary>
        public static string SoftwareLicenseCodeWithColon {
            get {
                return ResourceManager.GetString("SoftwareLicenseCodeWithColon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Erzwingen ähnelt.
        /// </summary>
        public static string SPC_Area_ForceSet {
            get {
                return ResourceManager.GetString("SPC_Area_ForceSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Alarme zurücksetzen ähnelt.
        /// </summary>
        public static string SPC_Area_ResetAllAlarms {
            get {
                return ResourceManager.GetString("SPC_Area_ResetAllAlarms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Scharf schalten ähnelt.
        /// </summary>
        public static string SPC_Area_Set {
            get {
                return ResourceManager.GetString("SPC_Area_Set", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Unscharf schalten ähnelt.
        /// </summary>
        public static string SPC_Area_Unset {
            get {
                return ResourceManager.GetString("SPC_Area_Unset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sperren aufheben ähnelt.
        /// </summary>
        public static string SPC_Rule_Deinhibit {
            get {
                return ResourceManager.GetString("SPC_Rule_Deinhibit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Isolation aufheben ähnelt.
        /// </summary>
        public static string SPC_Rule_Deisolate {
            get {
                return ResourceManager.GetString("SPC_Rule_Deisolate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sperren ähnelt.
        /// </summary>
        public static string SPC_Rule_Inhibit {
            get {
                return ResourceManager.GetString("SPC_Rule_Inhibit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Isolieren ähnelt.
        /// </summary>
        public static string SPC_Rule_Isolate {
            get {
                return ResourceManager.GetString("SPC_Rule_Isolate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Alarm ähnelt.
        /// </summary>
        public static string SPC_Rule_Status_Alarm {
            get {
                return ResourceManager.GetString("SPC_Rule_Status_Alarm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Geschlossen ähnelt.
        /// </summary>
        public static string SPC_Rule_Status_Closed {
            get {
                return ResourceManager.GetString("SPC_Rule_Status_Closed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die DCSPVT ähnelt.
        /// </summary>
        public static string SPC_Rule_Status_Dcsub {
            get {
                return ResourceManager.GetString("SPC_Rule_Status_Dcsub", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Unterbruch ähnelt.
        /// </summary>
        public static string SPC_Rule_Status_Discon {
            get {
                return ResourceManager.GetString("SPC_Rule_Status_Discon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gesperrt ähnelt.
        /// </summary>
        public static string SPC_Rule_Status_Inhibited {
            get {
                return ResourceManager.GetString("SPC_Rule_Status_Inhibited", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Isoliert ähnelt.
        /// </summary>
        public static string SPC_Rule_Status_Isolated {
            get {
                return ResourceManager.GetString("SPC_Rule_Status_Isolated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Maskiert ähnelt.
        /// </summary>
        public static string SPC_Rule_Status_Masked {
            get {
                return ResourceManager.GetString("SPC_Rule_Status_Masked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Offline ähnelt.
        /// </summary>
        public static string SPC_Rule_Status_Offline {
            get {
                return ResourceManager.GetString("SPC_Rule_Status_Offline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Offen ähnelt.
        /// </summary>
        public static string SPC_Rule_Status_Open {
            get {
                return ResourceManager.GetString("SPC_Rule_Status_Open", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kurzschluss ähnelt.
        /// </summary>
        public static string SPC_Rule_Status_Short {
            get {
                return ResourceManager.GetString("SPC_Rule_Status_Short", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Übersteuert ähnelt.
        /// </summary>
        public static string SPC_Rule_Status_Soaked {
            get {
                return ResourceManager.GetString("SPC_Rule_Status_Soaked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Es wurde eine Verbindung hergestellt ähnelt.
        /// </summary>
        public static string SPCEventType_BA {
            get {
                return ResourceManager.GetString("SPCEventType_BA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Unbestätigtes Ereignis ähnelt.
        /// </summary>
        public static string SPCEventType_BJ {
            get {
                return ResourceManager.GetString("SPCEventType_BJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ereignis wurde zurückgesetzt ähnelt.
        /// </summary>
        public static string SPCEventType_BR {
            get {
                return ResourceManager.GetString("SPCEventType_BR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zum aktuellen Zeitpunkt deaktiviert ähnelt.
        /// </summary>
        public static string SPCEventType_BT {
            get {
                return ResourceManager.GetString("SPCEventType_BT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Brandalarm ähnelt.
        /// </summary>
        public static string SPCEventType_FA {
            get {
                return ResourceManager.GetString("SPCEventType_FA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ereignis wurde zurückgesetzt ähnelt.
        /// </summary>
        public static string SPCEventType_FR {
            get {
                return ResourceManager.GetString("SPCEventType_FR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Möglichen Überfall (Not-Aus) alarmieren ähnelt.
        /// </summary>
        public static string SPCEventType_HA {
            get {
                return ResourceManager.GetString("SPCEventType_HA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Unbestätigtes Ereignis ähnelt.
        /// </summary>
        public static string SPCEventType_HJ {
            get {
                return ResourceManager.GetString("SPCEventType_HJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ereignis wurde zurückgesetzt ähnelt.
        /// </summary>
        public static string SPCEventType_HR {
            get {
                return ResourceManager.GetString("SPCEventType_HR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zum aktuellen Zeitpunkt deaktiviert ähnelt.
        /// </summary>
        public static string SPCEventType_HT {
            get {
                return ResourceManager.GetString("SPCEventType_HT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Medizinischer Alarm ähnelt.
        /// </summary>
        public static string SPCEventType_MA {
            get {
                return ResourceManager.GetString("SPCEventType_MA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Unbestätigtes Ereignis ähnelt.
        /// </summary>
        public static string SPCEventType_MJ {
            get {
                return ResourceManager.GetString("SPCEventType_MJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ereignis wurde zurückgesetzt ähnelt.
        /// </summary>
        public static string SPCEventType_MR {
            get {
                return ResourceManager.GetString("SPCEventType_MR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zum aktuellen Zeitpunkt deaktiviert ähnelt.
        /// </summary>
        public static string SPCEventType_MT {
            get {
                return ResourceManager.GetString("SPCEventType_MT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die KEINE ANTWORT von Panel ähnelt.
        /// </summary>
        public static string SPCEventType_NR {
            get {
                return ResourceManager.GetString("SPCEventType_NR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zum aktuellen Zeitpunkt deaktiviert ähnelt.
        /// </summary>
        public static string SPCEventType_NT {
            get {
                return ResourceManager.GetString("SPCEventType_NT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bestätigtes Panik-Ereignis ähnelt.
        /// </summary>
        public static string SPCEventType_PA {
            get {
                return ResourceManager.GetString("SPCEventType_PA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Unbestätigtes Ereignis ähnelt.
        /// </summary>
        public static string SPCEventType_PJ {
            get {
                return ResourceManager.GetString("SPCEventType_PJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ereignis wurde zurückgesetzt ähnelt.
        /// </summary>
        public static string SPCEventType_PR {
            get {
                return ResourceManager.GetString("SPCEventType_PR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zum aktuellen Zeitpunkt deaktiviert ähnelt.
        /// </summary>
        public static string SPCEventType_PT {
            get {
                return ResourceManager.GetString("SPCEventType_PT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Überfall ähnelt.
        /// </summary>
        public static string SPCEventType_TA {
            get {
                return ResourceManager.GetString("SPCEventType_TA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ereignis wurde zurückgesetzt ähnelt.
        /// </summary>
        public static string SPCEventType_TR {
            get {
                return ResourceManager.GetString("SPCEventType_TR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Überfall Alarm ähnelt.
        /// </summary>
        public static string SPCEventType_UA {
            get {
                return ResourceManager.GetString("SPCEventType_UA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Unbestätigtes Ereignis ähnelt.
        /// </summary>
        public static string SPCEventType_UJ {
            get {
                return ResourceManager.GetString("SPCEventType_UJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ereignis wurde zurückgesetzt ähnelt.
        /// </summary>
        public static string SPCEventType_UR {
            get {
                return ResourceManager.GetString("SPCEventType_UR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zum aktuellen Zeitpunkt deaktiviert ähnelt.
        /// </summary>
        public static string SPCEventType_UT {
            get {
                return ResourceManager.GetString("SPCEventType_UT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bereich scharf schalten ähnelt.
        /// </summary>
        public static string SPCTrigger_AreaActive {
            get {
                return ResourceManager.GetString("SPCTrigger_AreaActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bereich unscharf schalten ähnelt.
        /// </summary>
        public static string SPCTrigger_AreaInactive {
            get {
                return ResourceManager.GetString("SPCTrigger_AreaInactive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Version ähnelt.
        /// </summary>
        public static string Splashscreen_Version {
            get {
                return ResourceManager.GetString("Splashscreen_Version", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Verbindung zum Server ähnelt.
        /// </summary>
        public static string SplashWindow_Title_ConnectionToServer {
            get {
                return ResourceManager.GetString("SplashWindow_Title_ConnectionToServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Eingang ausgeschaltet ähnelt.
        /// </summary>
        public static string SPS_InputOff {
            get {
                return ResourceManager.GetString("SPS_InputOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Eingang eingeschaltet ähnelt.
        /// </summary>
        public static string SPS_InputOn {
            get {
                return ResourceManager.GetString("SPS_InputOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ausgang ausgeschaltet ähnelt.
        /// </summary>
        public static string SPS_OutputOff {
            get {
                return ResourceManager.GetString("SPS_OutputOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ausgang eingeschaltet ähnelt.
        /// </summary>
        public static string SPS_OutputOn {
            get {
                return ResourceManager.GetString("SPS_OutputOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Standard Überschreibschutz ähnelt.
        /// </summary>
        public static string StandardOverwriteProtection {
            get {
                return ResourceManager.GetString("StandardOverwriteProtection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Aufzeichnungsdauer in Tagen ähnelt.
        /// </summary>
        public static string StandardRecordingDuration {
            get {
                return ResourceManager.GetString("StandardRecordingDuration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Start ähnelt.
        /// </summary>
        public static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Eine Serveränderung (z.B. eine Standortkonfiguration) ist geplant. Sie werden in Kürze vom System getrennt, danach den System-Manager bitte neu starten ähnelt.
        /// </summary>
        public static string Startup_Warning {
            get {
                return ResourceManager.GetString("Startup_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Status ähnelt.
        /// </summary>
        public static string State {
            get {
                return ResourceManager.GetString("State", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Statistische Audio-Daten ähnelt.
        /// </summary>
        public static string StatisticalDataAudio {
            get {
                return ResourceManager.GetString("StatisticalDataAudio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Statistische Client-Daten ähnelt.
        /// </summary>
        public static string StatisticalDataClient {
            get {
                return ResourceManager.GetString("StatisticalDataClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dekodierungs-Bildrate ähnelt.
        /// </summary>
        public static string StatisticalDataDecodingFramerate {
            get {
                return ResourceManager.GetString("StatisticalDataDecodingFramerate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bildrate ähnelt.
        /// </summary>
        public static string StatisticalDataFramerate {
            get {
                return ResourceManager.GetString("StatisticalDataFramerate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Neuanordnung ähnelt.
        /// </summary>
        public static string StatisticalDataJitter {
            get {
                return ResourceManager.GetString("StatisticalDataJitter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Statistische Netzwerk-Daten ähnelt.
        /// </summary>
        public static string StatisticalDataNetwork {
            get {
                return ResourceManager.GetString("StatisticalDataNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Verlorene Pakete ähnelt.
        /// </summary>
        public static string StatisticalDataPacketLoss {
            get {
                return ResourceManager.GetString("StatisticalDataPacketLoss", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Darstellungs-Bildrate ähnelt.
        /// </summary>
        public static string StatisticalDataRenderingFramerate {
            get {
                return ResourceManager.GetString("StatisticalDataRenderingFramerate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Statistische Server-Daten ähnelt.
        /// </summary>
        public static string StatisticalDataServer {
            get {
                return ResourceManager.GetString("StatisticalDataServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Statistische Videodaten ähnelt.
        /// </summary>
        public static string StatisticalDataVideo {
            get {
                return ResourceManager.GetString("StatisticalDataVideo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Status: ähnelt.
        /// </summary>
        public static string StatusWithColon {
            get {
                return ResourceManager.GetString("StatusWithColon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Standard-Aufzeichnung ähnelt.
        /// </summary>
        public static string StdRecording {
            get {
                return ResourceManager.GetString("StdRecording", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Aufzeichnung: ähnelt.
        /// </summary>
        public static string StdRecording_Colon {
            get {
                return ResourceManager.GetString("StdRecording_Colon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ausgewählte Kameras konnten nicht zur Verteilung freigegeben werden. ähnelt.
        /// </summary>
        public static string StopRestrictionCamerasError {
            get {
                return ResourceManager.GetString("StopRestrictionCamerasError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ausgewählte Kameras konnten nicht zur Freigabe auf dem Sharing Server freigegeben werden. ähnelt.
        /// </summary>
        public static string StopSharingCamerasError {
            get {
                return ResourceManager.GetString("StopSharingCamerasError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Objekt-Metadaten speichern ähnelt.
        /// </summary>
        public static string StoreObjectMetadata {
            get {
                return ResourceManager.GetString("StoreObjectMetadata", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Geringe Latenz ähnelt.
        /// </summary>
        public static string StreamingPriority_Low_Latency {
            get {
                return ResourceManager.GetString("StreamingPriority_Low_Latency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Flüssigkeit ähnelt.
        /// </summary>
        public static string StreamingPriority_Smoothness {
            get {
                return ResourceManager.GetString("StreamingPriority_Smoothness", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dauerhaft ähnelt.
        /// </summary>
        public static string StreamStartMode_Always {
            get {
                return ResourceManager.GetString("StreamStartMode_Always", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die On-Demand ähnelt.
        /// </summary>
        public static string StreamStartMode_OnDemand {
            get {
                return ResourceManager.GetString("StreamStartMode_OnDemand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die On-Demand QuickStart ähnelt.
        /// </summary>
        public static string StreamStartMode_OnDemandQuickStart {
            get {
                return ResourceManager.GetString("StreamStartMode_OnDemandQuickStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Video und Audio ähnelt.
        /// </summary>
        public static string StreamVideoAndAudio {
            get {
                return ResourceManager.GetString("StreamVideoAndAudio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SolneDor speichert alle Änderungen an Hardwarekeys in regelmäßigen Abständen. Starten Sie nach dem Ändern des Hardwarekeys das Programm bitte neu ähnelt.
        /// </summary>
        public static string StringDongleMissingBody {
            get {
                return ResourceManager.GetString("StringDongleMissingBody", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Änderungen am Hardwarekey ähnelt.
        /// </summary>
        public static string StringDongleMissingSubject {
            get {
                return ResourceManager.GetString("StringDongleMissingSubject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sonntag ähnelt.
        /// </summary>
        public static string Sunday {
            get {
                return ResourceManager.GetString("Sunday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die So ähnelt.
        /// </summary>
        public static string Sunday_Short {
            get {
                return ResourceManager.GetString("Sunday_Short", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Unterstützte Geräte ähnelt.
        /// </summary>
        public static string SupportedDevices {
            get {
                return ResourceManager.GetString("SupportedDevices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ansicht hinzufügen ähnelt.
        /// </summary>
        public static string SurveillanceMode_AddView {
            get {
                return ResourceManager.GetString("SurveillanceMode_AddView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Alle Ansichten schließen ähnelt.
        /// </summary>
        public static string SurveillanceMode_CloseAllViews {
            get {
                return ResourceManager.GetString("SurveillanceMode_CloseAllViews", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ansicht schließen ähnelt.
        /// </summary>
        public static string SurveillanceMode_CloseView {
            get {
                return ResourceManager.GetString("SurveillanceMode_CloseView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ansicht bearbeiten ähnelt.
        /// </summary>
        public static string SurveillanceMode_EditView {
            get {
                return ResourceManager.GetString("SurveillanceMode_EditView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Persönliche Layer laden ähnelt.
        /// </summary>
        public static string SurveillanceMode_LoadPersonalLayerMenu {
            get {
                return ResourceManager.GetString("SurveillanceMode_LoadPersonalLayerMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Persönliche Layer konnten nicht entfernt werden. Versuchen Sie es erneut. ähnelt.
        /// </summary>
        public static string SurveillanceMode_MigratePersonalLayerErrorOnDelete {
            get {
                return ResourceManager.GetString("SurveillanceMode_MigratePersonalLayerErrorOnDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Persönliche Layer konnten nicht gespeichert werden. Versuchen Sie es erneut. ähnelt.
        /// </summary>
        public static string SurveillanceMode_MigratePersonalLayerErrorOnSave {
            get {
                return ResourceManager.GetString("SurveillanceMode_MigratePersonalLayerErrorOnSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Persönliche Layer migrieren ähnelt.
        /// </summary>
        public static string SurveillanceMode_MigratePersonalLayerMenu {
            get {
                return ResourceManager.GetString("SurveillanceMode_MigratePersonalLayerMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ansicht in einem externen Fenster öffnen ähnelt.
        /// </summary>
        public static string SurveillanceMode_OpenViewInOwnWindow {
            get {
                return ResourceManager.GetString("SurveillanceMode_OpenViewInOwnWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Persönlichen Layer speichern ähnelt.
        /// </summary>
        public static string SurveillanceMode_SavePersonalLayer {
            get {
                return ResourceManager.GetString("SurveillanceMode_SavePersonalLayer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Persönlicher Layer konnte nicht gespeichert werden. ähnelt.
        /// </summary>
        public static string SurveillanceMode_SavePersonalLayerError {
            get {
                return ResourceManager.GetString("SurveillanceMode_SavePersonalLayerError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ein Layer für diese Ansicht existiert bereits. Wollen Sie den Layer überschreiben? ähnelt.
        /// </summary>
        public static string SurveillanceMode_SavePersonalLayerExistsMessage {
            get {
                return ResourceManager.GetString("SurveillanceMode_SavePersonalLayerExistsMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dieser Layer gehört zu einer anderen Installation, wollen Sie ihn überschreiben? ähnelt.
        /// </summary>
        public static string SurveillanceMode_SavePersonalLayerExistsMultiInstallation {
            get {
                return ResourceManager.GetString("SurveillanceMode_SavePersonalLayerExistsMultiInstallation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Name für persönlichen Layer ähnelt.
        /// </summary>
        public static string SurveillanceMode_SavePersonalLayerMessage {
            get {
                return ResourceManager.GetString("SurveillanceMode_SavePersonalLayerMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Für diese Ansicht existiert bereits ein Layer von einer anderen Installation. Wollen Sie den Layer migrieren (Sie verlieren den anderen Layer dabei, wenn Sie keine Sicherung des Layers haben)? ähnelt.
        /// </summary>
        public static string SurveillanceMode_SavePersonalLayerMultiInstallationError {
            get {
                return ResourceManager.GetString("SurveillanceMode_SavePersonalLayerMultiInstallationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die Ansicht enthält keine Kacheln. Können Sie trotzdem als Layer gespeichert werden? ähnelt.
        /// </summary>
        public static string SurveillanceMode_SaveTemporaryEmptyLayerInfo {
            get {
                return ResourceManager.GetString("SurveillanceMode_SaveTemporaryEmptyLayerInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zum Umschalten halten Sie die Taste &quot;Strg&quot; gedrückt. ähnelt.
        /// </summary>
        public static string SwitchDisplayModeComment {
            get {
                return ResourceManager.GetString("SwitchDisplayModeComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tastenkombination &quot;Strg-Alt-Enter&quot; aktiviert ähnelt.
        /// </summary>
        public static string SwitchDisplayModeEnterComment {
            get {
                return ResourceManager.GetString("SwitchDisplayModeEnterComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Edge Storage synchronisieren ähnelt.
        /// </summary>
        public static string SynchronizeEdgeStorage {
            get {
                return ResourceManager.GetString("SynchronizeEdgeStorage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Senden ähnelt.
        /// </summary>
        public static string System_ButtonSend {
            get {
                return ResourceManager.GetString("System_ButtonSend", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ID: %ID% 
        ///Beschreibung: %Beschreibung% ähnelt.
        /// </summary>
        public static string System_EMail_Body {
            get {
                return ResourceManager.GetString("System_EMail_Body", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Systemereignis ähnelt.
        /// </summary>
        public static string System_EMail_Subject {
            get {
                return ResourceManager.GetString("System_EMail_Subject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Der Dienst konnte automatisch nicht auf allen Installationen auf Netzwerkports reagieren. Bitte beenden Sie den Dienst und reagieren Sie manuell auf die entsprechenden Ports (Standard: TCP 13072). ähnelt.
        /// </summary>
        public static string System_Notifications_Init_Error_Description {
            get {
                return ResourceManager.GetString("System_Notifications_Init_Error_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Es ist ein Fehler aufgetreten ähnelt.
        /// </summary>
        public static string System_Notifications_Init_Error_Message {
            get {
                return ResourceManager.GetString("System_Notifications_Init_Error_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bitte warten ähnelt.
        /// </summary>
        public static string System_PleaseWait {
            get {
                return ResourceManager.GetString("System_PleaseWait", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die für Systemereignisse popup senden ähnelt.
        /// </summary>
        public static string System_SendPopup {
            get {
                return ResourceManager.GetString("System_SendPopup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die System ähnelt.
        /// </summary>
        public static string System_Title {
            get {
                return ResourceManager.GetString("System_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Auslösendes Ereignis ähnelt.
        /// </summary>
        public static string SystemEventResolved_CauseEvent {
            get {
                return ResourceManager.GetString("SystemEventResolved_CauseEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fehlercode ähnelt.
        /// </summary>
        public static string SystemEventResolved_ErrorCode {
            get {
                return ResourceManager.GetString("SystemEventResolved_ErrorCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kurzbeschreibung ähnelt.
        /// </summary>
        public static string SystemEventsDescription {
            get {
                return ResourceManager.GetString("SystemEventsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fehlercode ähnelt.
        /// </summary>
        public static string SystemEventsErrorCode {
            get {
                return ResourceManager.GetString("SystemEventsErrorCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mitteilung ähnelt.
        /// </summary>
        public static string SystemEventsMessage {
            get {
                return ResourceManager.GetString("SystemEventsMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Quelle ähnelt.
        /// </summary>
        public static string SystemEventsSource {
            get {
                return ResourceManager.GetString("SystemEventsSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zeit ähnelt.
        /// </summary>
        public static string SystemEventsTime {
            get {
                return ResourceManager.GetString("SystemEventsTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Allgemeine Systemmitteilung ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_1000 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_1000", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzerspezifische Notification (Base) ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_1001 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_1001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzerspezifische Notification &quot;Zu wenig Speicherplatz&quot; ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_1002 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_1002", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzerspezifische Notification &quot;Nicht alle Aufzeichnungen wurden korrekt abgelegt&quot; ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_1003 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_1003", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzerspezifische Notification &quot;Speicherplatz knapp&quot; ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_1004 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_1004", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzerspezifische Notification &quot;Konfiguration geändert, neue Anmeldung erforderlich&quot; ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_1005 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_1005", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzerspezifische Notification &quot;Neuer Hardware-Key gefunden&quot; ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_1006 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_1006", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzerspezifische Notification &quot;Server-Neustart geplant&quot; ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_1007 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_1007", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzerspezifische Notification &quot;Verlust der Verbindung zur Datenbank&quot; ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_1008 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_1008", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzerspezifische Notification &quot;Alle Produktivsysteme mit Backup-Datenbank verbunden&quot; ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_1009 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_1009", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Systemreaktivierung nicht erfolgt ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_103 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_103", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Wichtigstes Aufzeichnungslaufwerk belegt ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_104 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_104", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Aufzeichnungsbeginn bei ProMotion ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_120 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_120", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fern-Ende einer Video-Aufzeichnung ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_121 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_121", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zu überwachendes Gerät reagiert nicht ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_122 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_122", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Überwachungsgerät reagiert nicht ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_123 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_123", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Interner Fehler im Kameratreiber `%CAMERATYPE%` ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_130 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_130", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die PN-Server (non ProMotion) ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_140 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_140", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Event auf einer Kamera mit dem Namen &quot;{...}&quot; notwendig ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_151 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_151", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Schlüssel-Event notwendig ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_152 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_152", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kamera-Event ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_301 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_301", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Alarm-Event ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_302 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_302", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bewegungs-Event ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_303 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_303", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Paket-Löschung bei angezeigter Aufzeichnung ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_615 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_615", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nicht verfügbare Kamera oder nicht vorhandene Aufzeichnung ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_623 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_623", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New-Client-Notification ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_706 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_706", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New-Client-Notification-Fehler ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_707 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_707", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Server-Streaming-Fehler ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_708 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_708", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zu wenig Live-Bandbreiten-Kapazität ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_713 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_713", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Streammonitornachricht ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_715 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_715", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Performance-Einbruch bei Auslagerung ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_719 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_719", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Hardwaredekoder-Ressourcen erschöpft ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_720 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_720", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Anzahl der verfügbaren Aufzeichnungen immer noch zu gering ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_721 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_721", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Anzahl der verfügbaren Aufzeichnungen zu gering ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_722 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_722", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Qualitätsverlust ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_723 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_723", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die File-Export ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_725 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_725", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Objektsuche abgebrochen ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_726 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_726", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzermeldungs-Zustellung ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_801 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_801", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Konfigurations-Meldungs-Zustellung ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_802 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_802", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Agent-Server-Meldungs-Zustellung ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_803 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_803", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Event-Server-Meldungs-Zustellung ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_804 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_804", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Protokoll-Low-Level-Meldung ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_809 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_809", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Initialisierung des Statistikservers ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_811 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_811", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Initialisierung der Client-Statistik ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_812 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_812", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kompatibilitäts-Meldung ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_813 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_813", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fehler oder Hinweis des Konfigurationsdienst ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_814 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_814", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fehler oder Hinweis des Border-Tools ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_815 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_815", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sharing-Sevrer ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_816 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_816", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Map-Server ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_817 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_817", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Redaktionstool-Meldungen ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_818 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_818", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Edge Storage ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_819 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_819", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die DirectCut-Meldungen ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_823 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_823", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SPS... (noch keine Bedeutung bekannt) ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_901 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_901", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Digitaler Eingang ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_902 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_902", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Digitaler Ausgang ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_903 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_903", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Digitaler Ausgang mit Reset oder Impuls ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_905 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_905", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die MAPI-Error ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_906 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_906", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Pfad digitaler Ausgang ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_909 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_909", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kameraansicht öffnen ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_910 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_910", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die TalkDown ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_911 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_911", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Digitales Eingabesignal ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_912 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_912", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Regel-Pop-up ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_915 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_915", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Anruf ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_916 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_916", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Client-Desktop-Element ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_917 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_917", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Neuer Trigger von SiPass ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_918 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_918", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ereignisausgang ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_921 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_921", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die DirectCut-Control-Ausgang ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_922 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_922", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die stillen Alarm aktivieren ähnelt.
        /// </summary>
        public static string SystemNotification_EventType_925 {
            get {
                return ResourceManager.GetString("SystemNotification_EventType_925", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Konfiguration Services ähnelt.
        /// </summary>
        public static string SystemQueryPanel_GroupBoxHeader_Services {
            get {
                return ResourceManager.GetString("SystemQueryPanel_GroupBoxHeader_Services", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
