/*
 * Lets a dialog edit the configured keyboard shortcuts on a working collection. The constructor
 * fills that collection from the global configuration, and OnOk writes it back, so adding or
 * removing entries touches only the working collection until OnOk runs.
 */
namespace SolneDor.Controls
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;

    using SolneDor.Base;
    using SolneDor.Base.Configuration;
    using SolneDor.BusinessLogic;

    public class KeyboardShortcutsViewModel : DependencyObject
    {
        #region private Members

        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        public KeyboardShortcutsViewModel()
        {
            this.KeyboardShortcuts = new ObservableCollection<KeyboardShortcut>();
            foreach (var keyboardShortcut in ConfigurationManager.Conf.KeyboardShortcuts)
            {
                this.KeyboardShortcuts.Add(keyboardShortcut);
            }
        }

        public ObservableCollection<KeyboardShortcut> KeyboardShortcuts { get; set; }

        /// <summary>
        /// The configured list is cleared before re-adding, so it ends up with exactly the working
        /// collection's entries in their order, removals included. The result is false on every
        /// call.
        /// </summary>
        public bool OnOk()
        {
            // store keyboardShortcuts
            ConfigurationManager.Conf.KeyboardShortcuts.Clear();

            foreach (KeyboardShortcut ks in this.KeyboardShortcuts)
            {
                ConfigurationManager.Conf.KeyboardShortcuts.Add(ks);
            }

            return false;
        }

        public bool IsClick2TrackLicensed
        {
            get
            {
                var instMgr = InstallationManager.GetInstance();
                if (instMgr != null)
                {
                    // True once any installation's current license enables Click2Track; with no
                    // installation IDs, Any yields false.
                    return instMgr.GetInstallationIDs().Any((installationId) =>
                    {
                        var inst = instMgr.GetInstallation(installationId);
                        return inst.LicenseAgent.CurrentLicense.EnableClick2Track;
                    });
                }
                return false;
            }
        }
    }
}
