/*
 * Shows a status strip with icons for communication, alarms, database and cameras, plus the
 * current user and a clock. Callers set state through the properties and methods, and most of
 * those that touch controls pass the call to the UI thread with BeginInvoke. A timer that the
 * designer enables calls RefreshPanel on each tick. RefreshPanel updates the clock while the panel
 * is active, and it makes the icons for a down link, active alarms, a lost database or
 * disconnected cameras blink by flipping a bool kept in each PictureBox's Tag. Clicking the camera
 * icon acknowledges the disconnection, and clicking the access-control picture raises
 * AccessControlView.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using WindowsFormsApplication1.Properties;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// User control for displaying communication, alarm, database and camera status.
    /// </summary>
    public class panelStatus : UserControl
    {
        public enum CommunicationStateType
        {
            Down = 0,
            Up = 1,
            Redundant = 2
        }

        public enum CameraStatusType
        {
            Ok = 0,
            Disconnected = 1,
            DisconnectedAck = 2
        }
        /// <summary>
        /// Access mode of the logged on user.
        /// </summary>
        public enum AuthenticationModeType
        {
            ReadWrite = 1,
            ReadOnly = 2
        }
        /// <summary>
        /// RefreshPanel reads this; the value none makes the database icon blink.
        /// </summary>
        public Database.DBConnectionManager.DatabaseSwitchType DatabaseStatus = Database.DBConnectionManager.DatabaseSwitchType.primary;
        bool isActive;
        bool hasActiveAlarms;
        /// <summary>
        /// Writing this field directly skips the icon update and timer setup that the
        /// CommunicationState setter does.
        /// </summary>
        public CommunicationStateType bCommunicationState;
        AuthenticationModeType mAuthenticationMode = AuthenticationModeType.ReadOnly;
        CameraStatusType mCameraStatus;
        /// <summary>
        /// Holds the text listed in the message box when the camera icon is clicked.
        /// </summary>
        string mDisconnectedCameras;

        public panelStatus()
        {
            InitializeComponent();
            // Replaces the designer's alarm_off image, but hasActiveAlarms stays false, so the
            // icon does not blink until ActiveAlarms is set.
            SetAlarmOn();
        }

        /// <summary>
        /// Refreshes at once, so the clock appears without waiting for the next timer tick.
        /// </summary>
        public bool Active { set { isActive = value; RefreshPanel(); } }

        public string DisconnectedCameras { 
            set { 
                // Only the exact empty string hides the icon; null takes the else branch and shows
                // it.
                if (value == "")
                {
                    SetCameraStatusVisible(false); 
                }
                else             
                {
                    SetCameraStatusVisible(true);
                }
                mDisconnectedCameras = value;
            } 
        }
        void SetCameraStatusVisible(bool visible)
        {
            if (pictCamera.InvokeRequired)
            {
                // BeginInvoke posts the same call to the UI thread and returns without waiting; on
                // that second pass InvokeRequired is false.
                this.BeginInvoke(new SetCameraDelegate(SetCameraStatusVisible), new object[] { visible});
            }
            else
            {
                pictCamera.Visible = visible;
            }
        }
        public CommunicationStateType CommunicationState
        {
            get
            {
                     return bCommunicationState;
            }

            set {
                bCommunicationState = value;
                // Up and Redundant set a steady image, and RefreshPanel only blinks this icon
                // while the state is Down.
                switch (bCommunicationState)
                {
                    case CommunicationStateType.Up:
                        pictComm.Image = Resources.com_ok;
                        break;
                    case CommunicationStateType.Redundant:
                        pictComm.Image = Resources.com_ok2;
                        break;
                    default:
                        // Down sets the timer to one second and resets the phase, so the ticks
                        // show com_failure, then com_ok, then com_failure again. The interval
                        // stays at 1000 after the link comes back.
                        timer1.Interval = 1000;
                        timer1.Enabled = true;
                        pictComm.Tag = false;
                        break;
                }
            }
        }

        public AuthenticationModeType AuthenticationMode
        {
            get
            {
                return mAuthenticationMode;
            }
            set
            {
                mAuthenticationMode = value;
            }
        }

        public CameraStatusType CameraStatus
        {
            get
            {
                return mCameraStatus;
            }
            set
            {
                mCameraStatus = value;
            }
        }
        private delegate void SetUserDelagate(string username, int authMode);
        public void SetUser(string username, int authMode)
        {
            if (lblUser.InvokeRequired)
                this.BeginInvoke(new SetUserDelagate(SetUser), new object[] { username, authMode});
            else
            {
                lblUser.Text = username;
                // An authMode of 2 gives ReadOnly; any other value, for example 1 or 0, gives
                // ReadWrite.
                AuthenticationMode = (authMode == 2) ? AuthenticationModeType.ReadOnly : AuthenticationModeType.ReadWrite;
                // The event is raised after the new mode is stored, so handlers read the updated
                // AuthenticationMode.
                AuthModeChanged(this, new EventArgs());
   
                // Tooltips are applied again after each change of user.
                MainForm.lang.SetToolTip(this, pictComm);
                MainForm.lang.SetToolTip(this, pictAlarm);
                MainForm.lang.SetToolTip(this, lblUser);
                MainForm.lang.SetToolTip(this, pictureBox2);
            }
        }
        public bool ActiveAlarms
        {
            get
            {
                      return hasActiveAlarms;
            }

            set {
                // Resets the blink phase to a bool, which the cast in RefreshPanel needs, so the
                // next tick shows alarm_on first.
                pictAlarm.Tag = false;
                hasActiveAlarms = value;
                if (hasActiveAlarms)
                {
                    SetAlarmOn();
                }
                else
                {
                    SetAlarmOff();
                }
            }
        }

        private void SetAlarmOn()
        {
            
                if (pictAlarm.InvokeRequired)
                    this.BeginInvoke(new SetAlarmDelegate(SetAlarmOn));
                else
                {
                    pictAlarm.Image = Resources.alarm_on;
                }
        }

        private void SetAlarmOff()
        {
            if (pictAlarm.InvokeRequired)
                this.BeginInvoke(new SetAlarmDelegate(SetAlarmOff));
            else
                        {
                pictAlarm.Image = Resources.alarm_off;
            }
                    
        }


        private void timer1_Tick(object sender, EventArgs e)
        {
            RefreshPanel();
        }
        //refresh data
        private delegate void RefreshPanelDelegate();
        private void RefreshPanel()
        {
            try
            {
                // All child controls are created together in InitializeComponent, so checking one
                // control covers the others.
                if (pictAlarm.InvokeRequired)
                    this.BeginInvoke(new RefreshPanelDelegate(RefreshPanel));
                else
                {
                    if (isActive)
                    {
                        // "d" is the culture's short date and HH is the 24-hour clock, so the time
                        // part reads like 14:05:09.
                        string dateString = DateTime.Now.ToString("d") + " " + DateTime.Now.ToString("HH:mm:ss");
                        label1.Text = dateString;
                    }

                    if (CommunicationState == CommunicationStateType.Down)
                    {
                        // Tag is the blink phase: when it is false the failure image is shown and
                        // Tag flips to true, and the next tick shows the ok image.
                        if (!(bool)pictComm.Tag)
                            pictComm.Image = Resources.com_failure;
                        else
                            pictComm.Image = Resources.com_ok;
                        pictComm.Tag = !(bool)pictComm.Tag;
                    }

                    if (hasActiveAlarms)
                    {
                        if (!(bool)pictAlarm.Tag)
                            pictAlarm.Image = Resources.alarm_on;
                        else
                            pictAlarm.Image = Resources.alarm_off;
                        pictAlarm.Tag = !(bool)pictAlarm.Tag;
                    }
                    // pictDB.Tag starts as a bool false at design time, so the cast below works
                    // from the first tick.
                    if (DatabaseStatus == Database.DBConnectionManager.DatabaseSwitchType.none)
                    {
                        if (!(bool)pictDB.Tag)
                            pictDB.Image = Resources.database_down;
                        else
                            pictDB.Image = Resources.database_connected;
                        pictDB.Tag = !(bool)pictDB.Tag;
                    }

                    if (mCameraStatus == CameraStatusType.Disconnected || mCameraStatus==CameraStatusType.DisconnectedAck)
                    {
                        // Convert.ToBoolean accepts both a bool and the string "false" that the
                        // designer stores in this Tag.
                        if (Convert.ToBoolean(pictCamera.Tag) == false)
                            pictCamera.Image = Resources.cameraAck;
                        else
                            pictCamera.Image = Resources.cameraNotAck;

                        // Only the unacknowledged state flips the phase; the acknowledged state
                        // keeps Tag as it is.
                        if (mCameraStatus == CameraStatusType.Disconnected)
                            pictCamera.Tag = !Convert.ToBoolean(pictCamera.Tag);
                    }
                    // For an acknowledged disconnection this forces a steady cameraAck image and
                    // overrides the image chosen above.
                    if (mCameraStatus == CameraStatusType.DisconnectedAck)
                        pictCamera.Image = Resources.cameraAck;
                    
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged here and not rethrown, so later timer ticks still run.
                Database.DB.log.Error("panelStatus::RefreshPanel:: " + ex.Message);
            }
            
        }

        //execute AccessControlView command
        public event EventHandler AccessControlView;
        private void pictureBox2_Click(object sender, EventArgs e)
        {
            // Raised on the UI thread, because this is a click handler.
            AccessControlView(this, new EventArgs());
        }

        public void SetACButton(Image buttonImage)
        {
            pictureBox2.Image = buttonImage;
            // The width follows the new image, and the height stays at the control's 49 pixels
            // through StretchImage.
            pictureBox2.Width = buttonImage.Width;
        }
        //authMode event
        public event EventHandler AuthModeChanged;
        private void panelStatus_Load(object sender, EventArgs e)
        {
            // Translation runs only once MainForm.lang has been created.
            if (MainForm.lang != null)
                MainForm.lang.TranslateForm(this);
        }
        public void DatabaseStatusChanged(Database.DBConnectionManager.DatabaseSwitchType dbStatus)
        {
            DatabaseStatus = dbStatus;
            // The image is set once here and is not passed to the UI thread; for none,
            // RefreshPanel then switches it between database_down and database_connected on each
            // tick.
            switch (dbStatus)
            {
                case Database.DBConnectionManager.DatabaseSwitchType.none:                    
                    pictDB.Image = Resources.database_down; 
                    break;
                case Database.DBConnectionManager.DatabaseSwitchType.secondary: 
                    pictDB.Image = Resources.database_redundant; 
                    break;
                case Database.DBConnectionManager.DatabaseSwitchType.primary: 
                    pictDB.Image = Resources.database_connected; 
                    break;
            }
        }

        private void pictCamera_MouseClick(object sender, MouseEventArgs e)
        {
            if (mDisconnectedCameras != "" && mDisconnectedCameras != null)
            {
                // Marking the state acknowledged stops the phase toggling, and with Tag false the
                // next tick shows a steady cameraAck image.
                CameraStatus = CameraStatusType.DisconnectedAck;
                pictCamera.Tag = false;
                MessageBox.Show( MainForm.lang.GetString("DisconnectedCameras") + "\n\n"+ mDisconnectedCameras);
            }
        }

        private delegate void SetAlarmDelegate();
        private delegate void SetCameraDelegate(bool visible);

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private System.ComponentModel.IContainer components;
        private PictureBox pictComm;
        private System.Windows.Forms.Timer timer1;
        private PictureBox pictAlarm;
        private PictureBox pictureBox2;
        private Label label1;
        private Label label2;
        private Label lblUser;
        private PictureBox pictDB;
        private PictureBox pictCamera;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label1 = new Label();
            this.label2 = new Label();
            this.lblUser = new Label();
            this.pictureBox2 = new PictureBox();
            this.pictComm = new PictureBox();
            this.pictCamera = new PictureBox();
            this.pictDB = new PictureBox();
            this.pictAlarm = new PictureBox();
            ((ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((ISupportInitialize)(this.pictComm)).BeginInit();
            ((ISupportInitialize)(this.pictCamera)).BeginInit();
            ((ISupportInitialize)(this.pictDB)).BeginInit();
            ((ISupportInitialize)(this.pictAlarm)).BeginInit();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BorderStyle = BorderStyle.FixedSingle;
            this.label1.Location = new Point(262, 16);
            this.label1.Name = "label1";
            this.label1.Size = new Size(100, 15);
            this.label1.TabIndex = 3;
            this.label1.Text = "88/88/88 88:88:88";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(381, 16);
            this.label2.Name = "label2";
            this.label2.Size = new Size(56, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Utilisateur:";
            // 
            // lblUser
            // 
            this.lblUser.AutoSize = true;
            this.lblUser.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblUser.Location = new Point(430, 16);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new Size(0, 13);
            this.lblUser.TabIndex = 5;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Dock = DockStyle.Left;
            this.pictureBox2.Image = Resources.Am5;
            this.pictureBox2.Location = new Point(203, 0);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new Size(53, 49);
            this.pictureBox2.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBox2.TabIndex = 2;
            this.pictureBox2.TabStop = false;
            this.pictureBox2.Click += new EventHandler(this.pictureBox2_Click);
            // 
            // pictComm
            // 
            this.pictComm.Dock = DockStyle.Left;
            this.pictComm.Image = Resources.com_ok;
            this.pictComm.Location = new Point(153, 0);
            this.pictComm.Name = "pictComm";
            this.pictComm.Size = new Size(50, 49);
            this.pictComm.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictComm.TabIndex = 0;
            this.pictComm.TabStop = false;
            // 
            // pictCamera
            // 
            this.pictCamera.Dock = DockStyle.Left;
            this.pictCamera.Image = Resources.cameraAck;
            this.pictCamera.Location = new Point(100, 0);
            this.pictCamera.Name = "pictCamera";
            this.pictCamera.Size = new Size(53, 49);
            this.pictCamera.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictCamera.TabIndex = 7;
            this.pictCamera.TabStop = false;
            this.pictCamera.Tag = "false";
            this.pictCamera.Visible = false;
            this.pictCamera.MouseClick += new MouseEventHandler(this.pictCamera_MouseClick);
            // 
            // pictDB
            // 
            this.pictDB.Dock = DockStyle.Left;
            this.pictDB.Image = Resources.database_connected;
            this.pictDB.Location = new Point(51, 0);
            this.pictDB.Name = "pictDB";
            this.pictDB.Size = new Size(49, 49);
            this.pictDB.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictDB.TabIndex = 6;
            this.pictDB.TabStop = false;
            this.pictDB.Tag = false;
            // 
            // pictAlarm
            // 
            this.pictAlarm.Dock = DockStyle.Left;
            this.pictAlarm.Image = Resources.alarm_off;
            this.pictAlarm.Location = new Point(0, 0);
            this.pictAlarm.Name = "pictAlarm";
            this.pictAlarm.Size = new Size(51, 49);
            this.pictAlarm.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictAlarm.TabIndex = 1;
            this.pictAlarm.TabStop = false;
            this.pictAlarm.Tag = "false";
            // 
            // panelStatus
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ActiveCaption;
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictComm);
            this.Controls.Add(this.pictCamera);
            this.Controls.Add(this.pictDB);
            this.Controls.Add(this.lblUser);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictAlarm);
            this.Name = "panelStatus";
            this.Size = new Size(484, 49);
            this.Load += new EventHandler(this.panelStatus_Load);
            ((ISupportInitialize)(this.pictureBox2)).EndInit();
            ((ISupportInitialize)(this.pictComm)).EndInit();
            ((ISupportInitialize)(this.pictCamera)).EndInit();
            ((ISupportInitialize)(this.pictDB)).EndInit();
            ((ISupportInitialize)(this.pictAlarm)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
