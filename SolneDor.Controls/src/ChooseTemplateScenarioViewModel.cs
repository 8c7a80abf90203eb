/*
 * Records which button the user pressed in a save dialog. Each of the three commands sets one
 * public flag, and the caller reads Template and Abort after the dialog closes.
 */
namespace SolneDor.Controls
{
    #region Using Directive

    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using System.Windows;
    using System.Windows.Input;
    using Microsoft.Win32;
    using System.Data.SqlClient;
    using System.Security.Cryptography;
    using System.Windows.Controls;

    #endregion

    /// <summary>
    /// ViewModel Class for ComplexSend
    /// </summary>
    public class ChooseTemplateScenarioViewModel
    {
        #region Attributes

        /// <summary>
        /// Starts false, so it reads the same after the scenario command as when no command ran.
        /// </summary>
        public bool Template;

        /// <summary>
        /// Only ever set to true here; nothing in this class resets it.
        /// </summary>
        public bool Abort;
        #endregion

        #region Commands

        public ICommand SaveAbort { get; private set; }

        public ICommand SaveAsTemplate { get; private set; }

        public ICommand SaveAsScenario { get; private set; }
        #endregion

        #region Methods

        public ChooseTemplateScenarioViewModel()
        {
            SaveAsScenario = new RelayCommand(param => SetScenario());
            SaveAsTemplate = new RelayCommand(param => SetTemplate());
            SaveAbort = new RelayCommand(param => AbortHandler());
        }

        private void SetTemplate()
        {
            Template = true;
        }

        private void SetScenario()
        {
            Template = false;
        }

        private void AbortHandler()
        {
            Abort = true;
        }
        #endregion
    }
}
