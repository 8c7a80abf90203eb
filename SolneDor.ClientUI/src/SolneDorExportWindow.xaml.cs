/*
 * Code-behind for a borderless WPF export dialog that moves itself by dragging and resizes itself
 * through edge rectangles, which post a system-command message to the window handle. The
 * constructor creates the export view model, gives it a default one-day time range and binds it as
 * DataContext. The checkbox, folder, password and size handlers then write user input into that
 * model. Export runs Validation, saves the configuration, clones the model and starts a server
 * and/or client export on the clone. Resizing depends on HwndSource, which is filled in only once
 * the window's source is initialised.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.TextResources;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
namespace SolneDor.ClientUI
{
    public partial class SolneDorExportWindow : Window
    {

        #region window style attributes
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        private const Int32 WMSYSCOMMAND = 0x112;

        /// <summary>
        /// Handle wrapper for this window, set by InitializeWindowSource when SourceInitialized
        /// fires; ResizeWindow reads its Handle, so no resize can work before that event.
        /// </summary>
        private HwndSource HwndSource;

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam,
            IntPtr lParam, ref bool handled)
        {
            return IntPtr.Zero;
        }
        #endregion

        #region window movement
        /// <summary>
        /// Saves the configuration before closing, so the settings are kept even though no export
        /// runs; unlike CloseWindow_Click it does not set DialogResult.
        /// </summary>
        private void Close_button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ExportModel.UpdateConfiguration();
            this.Close();
        }

        /// <summary>
        /// DragMove moves the window while the left button stays down, and the SizeAll cursor set
        /// first stays until ResetCursor sees the button released.
        /// </summary>
        private void Drag(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                Cursor = Cursors.SizeAll;
                this.DragMove();
            }
        }

        /// <summary>
        /// Restores the arrow only once the button is up, so a cursor set by Drag or Resize is not
        /// dropped in the middle of a drag.
        /// </summary>
        private void ResetCursor(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Cursor = Cursors.Arrow;
            }
        }

        #endregion

        #region resizing

        private void InitializeWindowSource(object sender, EventArgs e)
        {
            HwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        /// <summary>
        /// Sends WMSYSCOMMAND with 61440 plus the integer value of the direction, so each
        /// ResizeDirection value selects its own edge or corner for the system resize.
        /// </summary>
        private void ResizeWindow(ResizeDirection direction)
        {
            SendMessage(HwndSource.Handle, WMSYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        /// <summary>
        /// Maps the pressed rectangle's Name to a cursor and a direction; a name with no matching
        /// case changes nothing and starts no resize. The sender must be a Rectangle, because its
        /// Name is read without a null check.
        /// </summary>
        private void Resize(object sender, MouseButtonEventArgs e)
        {
            Rectangle item = sender as Rectangle;

            switch (item.Name)
            {
                case "top":
                    Cursor = Cursors.SizeNS;
                    ResizeWindow(ResizeDirection.Top);
                    break;
                case "bottom":
                    Cursor = Cursors.SizeNS;
                    ResizeWindow(ResizeDirection.Bottom);
                    break;
                case "left":
                    Cursor = Cursors.SizeWE;
                    ResizeWindow(ResizeDirection.Left);
                    break;
                case "right":
                    Cursor = Cursors.SizeWE;
                    ResizeWindow(ResizeDirection.Right);
                    break;
                case "topLeft":
                    Cursor = Cursors.SizeNWSE;
                    ResizeWindow(ResizeDirection.TopLeft);
                    break;
                case "topRight":
                    Cursor = Cursors.SizeNESW;
                    ResizeWindow(ResizeDirection.TopRight);
                    break;
                case "bottomLeft":
                    Cursor = Cursors.SizeNESW;
                    ResizeWindow(ResizeDirection.BottomLeft);
                    break;
                case "bottomRight":
                    Cursor = Cursors.SizeNWSE;
                    ResizeWindow(ResizeDirection.BottomRight);
                    break;
            }
        }

        /// <summary>
        /// Sets the hover cursor by rectangle Name, using the same cursor choices as Resize, plus a
        /// horizontal cursor for middleBar.
        /// </summary>
        private void DisplayResizeCursor(object sender, MouseEventArgs e)
        {
            Rectangle item = sender as Rectangle;

            switch (item.Name)
            {
                case "top":
                    Cursor = Cursors.SizeNS;
                    break;
                case "bottom":
                    Cursor = Cursors.SizeNS;
                    break;
                case "left":
                    Cursor = Cursors.SizeWE;
                    break;
                case "right":
                    Cursor = Cursors.SizeWE;
                    break;
                case "topLeft":
                    Cursor = Cursors.SizeNWSE;
                    break;
                case "topRight":
                    Cursor = Cursors.SizeNESW;
                    break;
                case "bottomLeft":
                    Cursor = Cursors.SizeNESW;
                    break;
                case "bottomRight":
                    Cursor = Cursors.SizeNWSE;
                    break;
                case "middleBar":
                    Cursor = Cursors.SizeWE;
                    break;                
            }
        }

        #endregion
        
        /// <summary>
        /// Created in the constructor and used as the DataContext, so the handlers here and the
        /// bindings work on the same object.
        /// </summary>
        private SolneDorExportViewModel ExportModel;

        /// <summary>
        /// Kept only so that Validation can look up the installation's authorization agent.
        /// </summary>
        private Guid InstallationID = Guid.Empty;

        public SolneDorExportWindow(Guid installationID, long branchID)
        {
            InitializeComponent();
            // Subscribed before the window is shown, so InitializeWindowSource runs when the
            // handle is created and HwndSource is ready before any resize rectangle can be
            // pressed.
            this.SourceInitialized += new EventHandler(InitializeWindowSource);
            this.ExportModel = new SolneDorExportViewModel(installationID, branchID);
            InstallationID = installationID;

            // Centres on the owner only when the model reports it is not initialised; otherwise
            // the window keeps its default startup location.
            if (!this.ExportModel.Initialized)
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
      
            // Default range: if today is the 10th, start is the 9th at 00:00 and end is the 10th
            // at 00:00. This spans one day and passes Validation's rule that start must be earlier
            // than end.
            DateTime currentDate = DateTime.Today;
            this.ExportModel.StartMediaTime.Value = currentDate.AddDays(-1).Date;
            this.ExportModel.EndMediaTime.Value = currentDate;
            this.ExportModel.ExportDate = currentDate;

            this.DataContext = this.ExportModel;

            ColorUpdater.RegisterUpdate(this);
        }

        /// <summary>
        /// An indeterminate (null) IsChecked counts as unchecked. Only elements whose
        /// IsSelectedEnabled is true are changed, so disabled entries keep their current selection.
        /// </summary>
        private void AllCameras_CheckedChanged(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            bool enabled = checkBox.IsChecked.HasValue && checkBox.IsChecked.Value;
            
            foreach (EntitySelectionViewModel resource in ExportModel.Elements)
            {
                if (resource.IsSelectedEnabled)
                {
                    resource.IsSelected = enabled;
                }
            }
        }

        /// <summary>
        /// The chosen folder is stored only on OK; a cancelled dialog leaves ExportPath unchanged.
        /// </summary>
        private void ExportPathSelect_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ExportModel.ExportPath = folderBrowserDialog1.SelectedPath;
            }
        }

        /// <summary>
        /// A password box can't be bound: both boxes are copied into the view model, which Validation reads.
        /// </summary>
        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ExportModel.Password = Password.Password;
            ExportModel.PasswordRepeat = PasswordRepeat.Password;
        }

        private void FolderSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The constructor assigns ExportModel only after InitializeComponent, so a
            // SelectionChanged raised while the XAML loads finds it null and is ignored.
            if (ExportModel != null)
            {
                // Each key sets a fixed MaximumSize; for example, selecting "CD" sets 700. An
                // unknown key leaves the previous value in place. "U" gives 100, the lowest value
                // that Validation accepts when Split is on.
                switch (FolderSize.SelectedValue.ToString())
                {
                    case "U": ExportModel.MaximumSize = 100; break;
                    case "CD": ExportModel.MaximumSize = 700; break;
                    case "DVD": ExportModel.MaximumSize = 4812; break;
                    case "DVD2": ExportModel.MaximumSize = 8704; break;
                    case "BD": ExportModel.MaximumSize = 25600; break;
                    case "BD2": ExportModel.MaximumSize = 51200; break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure shows one warning and returns false,
        /// so the user sees only one problem at a time.
        /// </summary>
        private bool Validation()
        {
            //We validate by our own rule set, since the automatic function behind the databindings with 
            //WPF are seem to be not as precise as needed. 

            //Special validation regarding "ExportModel.Elements" -> at least one camera is needed
            bool oneCameraSelected = false;
            foreach (EntitySelectionViewModel resource in ExportModel.Elements)
            {
                if (resource.IsSelected)
                {
                    oneCameraSelected = true;
                    break;
                }
            }
            if (!oneCameraSelected)
            {
                VmsDialogs.ShowWarning(Resource1.Export_Validation_NoCameras, null, null);
                return false;
            }

            //Special validation regarding RecordingType -> user cannot disable both modes
            if (!ExportModel.StandardRecording && !ExportModel.AlarmRecording)
            {
                VmsDialogs.ShowWarning(Resource1.Export_Validation_NoRecordingMode, null, null);
                return false;
            }

            //Special validation regarding StartMediaTime/EndMediaTime -> end date has to be bigger than start date
            DateTime startMediaTime = ExportModel.StartMediaTime.Value;
            DateTime endMediaTime = ExportModel.EndMediaTime.Value;
            // CompareTo >= 0 rejects equal times as well, so the start must be strictly earlier
            // than the end.
            if (startMediaTime.CompareTo(endMediaTime) >= 0)
            {
                VmsDialogs.ShowWarning(Resource1.Export_Validation_StartEndInvalid, null, null);
                return false;
            }
            

            //Special validation regarding passwords
            if (!ExportModel.UseStandardPassword)
            {
                if ((ExportModel.Password == null) || ExportModel.Password.Equals(string.Empty))
                {
                    VmsDialogs.ShowWarning(Resource1.Export_Validation_NoPassword, null, null);
                    return false;
                }
                // The repeat must equal the password exactly by string Equals, so a difference in
                // case fails.
                if ((ExportModel.PasswordRepeat == null) || !ExportModel.PasswordRepeat.Equals(ExportModel.Password))
                {
                    VmsDialogs.ShowWarning(Resource1.Export_Validation_PasswordsNotEqual, null, null);
                    return false;
                }

                // The secure-password rule applies only when this installation's authorization
                // agent reports it for the current user, and only to a custom password, since this
                // whole block is skipped when UseStandardPassword is set.
                var authorizationAgent = InstallationManager.GetInstance().GetInstallation(this.InstallationID).AuthAgent;
                if (authorizationAgent.CurrentUserUseSecureExportPassword() && !StringUtils.IsPasswordSecure(ExportModel.Password))
                {
                    VmsDialogs.ShowWarning(Resource1.Configuration_User_UseSecurePassword, null, null);
                    return false;
                }
            }

            //Special validation regarding ExportPath -> file path has to be set
            if ((ExportModel.ExportPath == null) || ExportModel.ExportPath.Equals(string.Empty))
            {
                VmsDialogs.ShowWarning(Resource1.Export_Validation_NoExportPath, null, null);
                return false;
            }

            //Special Validation regarding split options
            if (ExportModel.Split && ExportModel.MaximumSize < 100)
            {
                VmsDialogs.ShowWarning(String.Format(Resource1.Export_Validation_LowMaximumSize, 100), null, null);
                return false;
            }

            return true;
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            bool valid = this.Validation();

            if (!valid)
            {
                return;
            }

            // DataContext holds the same object as ExportModel. Its configuration is saved first,
            // and then the export runs on the object returned by Clone rather than on the bound
            // model.
            SolneDorExportViewModel oldModel = (SolneDorExportViewModel)this.DataContext;
            oldModel.UpdateConfiguration();
            SolneDorExportViewModel exportModel = (SolneDorExportViewModel)oldModel.Clone();
            
            // The two checks are independent: both exports start when both boxes are ticked, and
            // neither starts when neither is ticked, even though validation has passed.
            if (ExportServer.IsChecked == true)
            {
                exportModel.StartExportServer();
            }
            
            if (ExportClient.IsChecked == true)
            {
                exportModel.StartExportClient();
            }
        }

        private void CloseWindow_Click(object sender, RoutedEventArgs e)
        {
            ExportModel.UpdateConfiguration();
            // Setting DialogResult closes a window opened with ShowDialog and reports true to its
            // caller; the configuration is saved just before that.
            DialogResult = true;
        }
    }
}
