namespace OcularisEventServer.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public Settings() {
        }
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool showDebugGUI {
            get {
                return ((bool)(this["showDebugGUI"]));
            }
            set {
                this["showDebugGUI"] = value;
            }
        }
        
        /// <summary>
        /// used when attempting to login against SSI - default 10 seconds;
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int timeoutToSSIConnectionSec {
            get {
                return ((int)(this["timeoutToSSIConnectionSec"]));
            }
            set {
                this["timeoutToSSIConnectionSec"] = value;
            }
        }
        
        /// <summary>
        /// used to avoid refreshing too frequently (best effort)
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int minAdapterRefreshIntervalSec {
            get {
                return ((int)(this["minAdapterRefreshIntervalSec"]));
            }
        }
        
        /// <summary>
        /// used to control the maximum video display window count;
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("16")]
        public int maxVideoView {
            get {
                return ((int)(this["maxVideoView"]));
            }
        }
    }
}
