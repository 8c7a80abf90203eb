namespace DashboardNameSpace
{
    partial class Dashboard
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pLive;
        private System.Windows.Forms.PictureBox pictRecord;
        private System.Windows.Forms.PictureBox pictSnapshot;
        private System.Windows.Forms.Panel panelInput;
        private System.Windows.Forms.Button btnDisarmNormal;
        private System.Windows.Forms.Button btnArmNormal;
        private System.Windows.Forms.Button btnArmTemp;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.PictureBox pictCalendar;
        private System.Windows.Forms.PictureBox pictSlow;
        private System.Windows.Forms.PictureBox pictPlayback;
        private System.Windows.Forms.PictureBox pctJumpFoward;
        private System.Windows.Forms.PictureBox pctFF;
        private System.Windows.Forms.PictureBox pictPlay;
        private System.Windows.Forms.PictureBox pctPause;
        private System.Windows.Forms.PictureBox pctRewind;
        private System.Windows.Forms.PictureBox pctJumpBack;
        private System.Windows.Forms.PictureBox pictDate;
        private System.Windows.Forms.Panel pnlPTZ;
        private System.Windows.Forms.PictureBox pictPreset5;
        private System.Windows.Forms.PictureBox pictPreset4;
        private System.Windows.Forms.PictureBox pictPreset3;
        private System.Windows.Forms.PictureBox pictPreset2;
        private System.Windows.Forms.PictureBox pictPreset1;
        private System.Windows.Forms.ComboBox comboPresets;
        private System.Windows.Forms.PictureBox pictZoomIn;
        private System.Windows.Forms.PictureBox pictArrowDownRight;
        private System.Windows.Forms.PictureBox pictArrowUpRight;
        private System.Windows.Forms.PictureBox pictArrowUpLeft;
        private System.Windows.Forms.PictureBox pictArrowDownLeft;
        private System.Windows.Forms.PictureBox pictArrowUp;
        private System.Windows.Forms.PictureBox pictArrowDown;
        private System.Windows.Forms.PictureBox pictArrowLeft;
        private System.Windows.Forms.PictureBox pictZoomOut;
        private System.Windows.Forms.PictureBox pictRight;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lblDate;
        private System.Windows.Forms.PictureBox pctArm;
        private System.Windows.Forms.PictureBox pictDisarm;
        private System.Windows.Forms.Button btnDisarmTemp;
        private System.Windows.Forms.Button btnDisarm;
        private System.Windows.Forms.PictureBox pictPreset6;
        private System.Windows.Forms.Button btnNormal;
        private System.Windows.Forms.PictureBox pictOpenRelay;
        private System.Windows.Forms.PictureBox pictCloseRelay;
        private System.Windows.Forms.Panel panelRelay;
        private System.Windows.Forms.Button btnUnLock;
        private System.Windows.Forms.PictureBox pictLive;
        private System.Windows.Forms.Panel panelSound;
        private System.Windows.Forms.PictureBox pictSound;
        private Telerik.WinControls.UI.RadTrackBar radTrackBar1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private Telerik.WinControls.UI.RadTrackBarElement object_fb818d70_2ca6_4e6a_aa6d_eb7357f2e0ec;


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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Dashboard));
            this.pLive = new System.Windows.Forms.Panel();
            this.pictRecord = new System.Windows.Forms.PictureBox();
            this.pictSnapshot = new System.Windows.Forms.PictureBox();
            this.pictLive = new System.Windows.Forms.PictureBox();
            this.panelInput = new System.Windows.Forms.Panel();
            this.btnDisarmTemp = new System.Windows.Forms.Button();
            this.btnDisarm = new System.Windows.Forms.Button();
            this.pictDisarm = new System.Windows.Forms.PictureBox();
            this.pctArm = new System.Windows.Forms.PictureBox();
            this.btnDisarmNormal = new System.Windows.Forms.Button();
            this.btnArmNormal = new System.Windows.Forms.Button();
            this.btnArmTemp = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lblDate = new System.Windows.Forms.Label();
            this.pictCalendar = new System.Windows.Forms.PictureBox();
            this.pictSlow = new System.Windows.Forms.PictureBox();
            this.pictPlayback = new System.Windows.Forms.PictureBox();
            this.pctJumpFoward = new System.Windows.Forms.PictureBox();
            this.pctFF = new System.Windows.Forms.PictureBox();
            this.pictPlay = new System.Windows.Forms.PictureBox();
            this.pctPause = new System.Windows.Forms.PictureBox();
            this.pctRewind = new System.Windows.Forms.PictureBox();
            this.pctJumpBack = new System.Windows.Forms.PictureBox();
            this.pictDate = new System.Windows.Forms.PictureBox();
            this.pnlPTZ = new System.Windows.Forms.Panel();
            this.pictRight = new System.Windows.Forms.PictureBox();
            this.pictPreset6 = new System.Windows.Forms.PictureBox();
            this.pictPreset5 = new System.Windows.Forms.PictureBox();
            this.pictPreset4 = new System.Windows.Forms.PictureBox();
            this.pictPreset3 = new System.Windows.Forms.PictureBox();
            this.pictPreset2 = new System.Windows.Forms.PictureBox();
            this.pictPreset1 = new System.Windows.Forms.PictureBox();
            this.comboPresets = new System.Windows.Forms.ComboBox();
            this.pictZoomIn = new System.Windows.Forms.PictureBox();
            this.pictArrowDownRight = new System.Windows.Forms.PictureBox();
            this.pictArrowUpRight = new System.Windows.Forms.PictureBox();
            this.pictArrowUpLeft = new System.Windows.Forms.PictureBox();
            this.pictArrowDownLeft = new System.Windows.Forms.PictureBox();
            this.pictArrowUp = new System.Windows.Forms.PictureBox();
            this.pictArrowDown = new System.Windows.Forms.PictureBox();
            this.pictArrowLeft = new System.Windows.Forms.PictureBox();
            this.pictZoomOut = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnNormal = new System.Windows.Forms.Button();
            this.panelRelay = new System.Windows.Forms.Panel();
            this.pictCloseRelay = new System.Windows.Forms.PictureBox();
            this.pictOpenRelay = new System.Windows.Forms.PictureBox();
            this.btnUnLock = new System.Windows.Forms.Button();
            this.panelSound = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.radTrackBar1 = new Telerik.WinControls.UI.RadTrackBar();
            this.pictSound = new System.Windows.Forms.PictureBox();
            this.object_fb818d70_2ca6_4e6a_aa6d_eb7357f2e0ec = new Telerik.WinControls.UI.RadTrackBarElement();
            this.pLive.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictRecord)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictSnapshot)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictLive)).BeginInit();
            this.panelInput.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictDisarm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctArm)).BeginInit();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictCalendar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictSlow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictPlayback)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctJumpFoward)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctFF)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictPlay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctPause)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctRewind)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctJumpBack)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictDate)).BeginInit();
            this.pnlPTZ.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictPreset6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictPreset5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictPreset4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictPreset3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictPreset2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictPreset1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictZoomIn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictArrowDownRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictArrowUpRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictArrowUpLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictArrowDownLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictArrowUp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictArrowDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictArrowLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictZoomOut)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panelRelay.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictCloseRelay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictOpenRelay)).BeginInit();
            this.panelSound.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radTrackBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictSound)).BeginInit();
            this.SuspendLayout();
            // 
            // pLive
            // 
            this.pLive.Controls.Add(this.pictRecord);
            this.pLive.Controls.Add(this.pictSnapshot);
            this.pLive.Controls.Add(this.pictLive);
            this.pLive.Dock = System.Windows.Forms.DockStyle.Top;
            this.pLive.Location = new System.Drawing.Point(0, 0);
            this.pLive.Name = "pLive";
            this.pLive.Size = new System.Drawing.Size(162, 45);
            this.pLive.TabIndex = 99;
            // 
            // pictRecord
            // 
            this.pictRecord.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(187)))), ((int)(((byte)(208)))), ((int)(((byte)(235)))));
            this.pictRecord.Image = global::WindowsFormsApplication1.Properties.Resources.record;
            this.pictRecord.Location = new System.Drawing.Point(161, 18);
            this.pictRecord.Name = "pictRecord";
            this.pictRecord.Size = new System.Drawing.Size(16, 14);
            this.pictRecord.TabIndex = 91;
            this.pictRecord.TabStop = false;
            this.pictRecord.Visible = false;
            // 
            // pictSnapshot
            // 
            this.pictSnapshot.Image = global::WindowsFormsApplication1.Properties.Resources.snapshot;
            this.pictSnapshot.Location = new System.Drawing.Point(92, 0);
            this.pictSnapshot.Name = "pictSnapshot";
            this.pictSnapshot.Size = new System.Drawing.Size(56, 42);
            this.pictSnapshot.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictSnapshot.TabIndex = 90;
            this.pictSnapshot.TabStop = false;
            this.pictSnapshot.Click += new System.EventHandler(this.btnSnapshot_Click);
            // 
            // pictLive
            // 
            this.pictLive.Image = ((System.Drawing.Image)(resources.GetObject("pictLive.Image")));
            this.pictLive.Location = new System.Drawing.Point(2, -1);
            this.pictLive.Name = "pictLive";
            this.pictLive.Size = new System.Drawing.Size(63, 43);
            this.pictLive.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictLive.TabIndex = 89;
            this.pictLive.TabStop = false;
            this.pictLive.Click += new System.EventHandler(this.btnLive_Click);
            // 
            // panelInput
            // 
            this.panelInput.Controls.Add(this.btnDisarmTemp);
            this.panelInput.Controls.Add(this.btnDisarm);
            this.panelInput.Controls.Add(this.pictDisarm);
            this.panelInput.Controls.Add(this.pctArm);
            this.panelInput.Controls.Add(this.btnDisarmNormal);
            this.panelInput.Controls.Add(this.btnArmNormal);
            this.panelInput.Controls.Add(this.btnArmTemp);
            this.panelInput.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelInput.Location = new System.Drawing.Point(0, 444);
            this.panelInput.Name = "panelInput";
            this.panelInput.Size = new System.Drawing.Size(162, 43);
            this.panelInput.TabIndex = 100;
            // 
            // btnDisarmTemp
            // 
            this.btnDisarmTemp.Location = new System.Drawing.Point(150, 35);
            this.btnDisarmTemp.Name = "btnDisarmTemp";
            this.btnDisarmTemp.Size = new System.Drawing.Size(27, 20);
            this.btnDisarmTemp.TabIndex = 109;
            this.btnDisarmTemp.Text = "Disarm Temp";
            this.btnDisarmTemp.UseVisualStyleBackColor = true;
            this.btnDisarmTemp.Visible = false;
            // 
            // btnDisarm
            // 
            this.btnDisarm.Location = new System.Drawing.Point(150, 10);
            this.btnDisarm.Name = "btnDisarm";
            this.btnDisarm.Size = new System.Drawing.Size(25, 23);
            this.btnDisarm.TabIndex = 108;
            this.btnDisarm.Text = "Disarm";
            this.btnDisarm.UseVisualStyleBackColor = true;
            this.btnDisarm.Visible = false;
            // 
            // pictDisarm
            // 
            this.pictDisarm.Image = global::WindowsFormsApplication1.Properties.Resources.Disarm;
            this.pictDisarm.Location = new System.Drawing.Point(98, 0);
            this.pictDisarm.Name = "pictDisarm";
            this.pictDisarm.Size = new System.Drawing.Size(52, 42);
            this.pictDisarm.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictDisarm.TabIndex = 107;
            this.pictDisarm.TabStop = false;
            this.pictDisarm.Click += new System.EventHandler(this.pictDisarm_Click);
            this.pictDisarm.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictDisarm_MouseDown);
            this.pictDisarm.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictDisarm_MouseUp);
            // 
            // pctArm
            // 
            this.pctArm.Image = global::WindowsFormsApplication1.Properties.Resources.Arm;
            this.pctArm.Location = new System.Drawing.Point(-2, -4);
            this.pctArm.Name = "pctArm";
            this.pctArm.Size = new System.Drawing.Size(57, 45);
            this.pctArm.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pctArm.TabIndex = 106;
            this.pctArm.TabStop = false;
            this.pctArm.Click += new System.EventHandler(this.pctArm_Click);
            this.pctArm.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pctArm_MouseDown);
            this.pctArm.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pctArm_MouseUp);
            // 
            // btnDisarmNormal
            // 
            this.btnDisarmNormal.Location = new System.Drawing.Point(163, 32);
            this.btnDisarmNormal.Name = "btnDisarmNormal";
            this.btnDisarmNormal.Size = new System.Drawing.Size(30, 16);
            this.btnDisarmNormal.TabIndex = 105;
            this.btnDisarmNormal.Text = "Disarm Next T. Zone";
            this.btnDisarmNormal.UseVisualStyleBackColor = true;
            this.btnDisarmNormal.Visible = false;
            // 
            // btnArmNormal
            // 
            this.btnArmNormal.Location = new System.Drawing.Point(182, 0);
            this.btnArmNormal.Name = "btnArmNormal";
            this.btnArmNormal.Size = new System.Drawing.Size(17, 33);
            this.btnArmNormal.TabIndex = 103;
            this.btnArmNormal.Text = "Arm Next T. Zone";
            this.btnArmNormal.UseVisualStyleBackColor = true;
            this.btnArmNormal.Visible = false;
            this.btnArmNormal.Click += new System.EventHandler(this.btnArmNormal_Click);
            // 
            // btnArmTemp
            // 
            this.btnArmTemp.Location = new System.Drawing.Point(150, 5);
            this.btnArmTemp.Name = "btnArmTemp";
            this.btnArmTemp.Size = new System.Drawing.Size(26, 23);
            this.btnArmTemp.TabIndex = 102;
            this.btnArmTemp.Text = "Arm Temp";
            this.btnArmTemp.UseVisualStyleBackColor = true;
            this.btnArmTemp.Visible = false;
            this.btnArmTemp.Click += new System.EventHandler(this.btnArmTemp_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.lblDate);
            this.panel2.Controls.Add(this.pictCalendar);
            this.panel2.Controls.Add(this.pictSlow);
            this.panel2.Controls.Add(this.pictPlayback);
            this.panel2.Controls.Add(this.pctJumpFoward);
            this.panel2.Controls.Add(this.pctFF);
            this.panel2.Controls.Add(this.pictPlay);
            this.panel2.Controls.Add(this.pctPause);
            this.panel2.Controls.Add(this.pctRewind);
            this.panel2.Controls.Add(this.pctJumpBack);
            this.panel2.Controls.Add(this.pictDate);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 262);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(162, 88);
            this.panel2.TabIndex = 101;
            // 
            // lblDate
            // 
            this.lblDate.AutoSize = true;
            this.lblDate.Location = new System.Drawing.Point(9, 61);
            this.lblDate.Name = "lblDate";
            this.lblDate.Size = new System.Drawing.Size(0, 13);
            this.lblDate.TabIndex = 118;
            this.lblDate.Visible = false;
            // 
            // pictCalendar
            // 
            this.pictCalendar.Image = global::WindowsFormsApplication1.Properties.Resources.calendar;
            this.pictCalendar.Location = new System.Drawing.Point(96, 1);
            this.pictCalendar.Name = "pictCalendar";
            this.pictCalendar.Size = new System.Drawing.Size(56, 44);
            this.pictCalendar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictCalendar.TabIndex = 115;
            this.pictCalendar.TabStop = false;
            this.pictCalendar.Click += new System.EventHandler(this.pictCalendar_Click);
            // 
            // pictSlow
            // 
            this.pictSlow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(187)))), ((int)(((byte)(208)))), ((int)(((byte)(235)))));
            this.pictSlow.Image = global::WindowsFormsApplication1.Properties.Resources.slowmotion;
            this.pictSlow.Location = new System.Drawing.Point(165, 35);
            this.pictSlow.Name = "pictSlow";
            this.pictSlow.Size = new System.Drawing.Size(25, 19);
            this.pictSlow.TabIndex = 107;
            this.pictSlow.TabStop = false;
            this.pictSlow.Visible = false;
            // 
            // pictPlayback
            // 
            this.pictPlayback.Image = ((System.Drawing.Image)(resources.GetObject("pictPlayback.Image")));
            this.pictPlayback.Location = new System.Drawing.Point(0, 1);
            this.pictPlayback.Name = "pictPlayback";
            this.pictPlayback.Size = new System.Drawing.Size(65, 44);
            this.pictPlayback.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictPlayback.TabIndex = 114;
            this.pictPlayback.TabStop = false;
            this.pictPlayback.Click += new System.EventHandler(this.pictPlayback_Click_1);
            // 
            // pctJumpFoward
            // 
            this.pctJumpFoward.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(187)))), ((int)(((byte)(208)))), ((int)(((byte)(235)))));
            this.pctJumpFoward.Image = global::WindowsFormsApplication1.Properties.Resources.Forward_to_end;
            this.pctJumpFoward.Location = new System.Drawing.Point(166, 61);
            this.pctJumpFoward.Name = "pctJumpFoward";
            this.pctJumpFoward.Size = new System.Drawing.Size(24, 36);
            this.pctJumpFoward.TabIndex = 113;
            this.pctJumpFoward.TabStop = false;
            this.pctJumpFoward.Visible = false;
            // 
            // pctFF
            // 
            this.pctFF.Image = global::WindowsFormsApplication1.Properties.Resources.forward;
            this.pctFF.Location = new System.Drawing.Point(117, 46);
            this.pctFF.Name = "pctFF";
            this.pctFF.Size = new System.Drawing.Size(30, 37);
            this.pctFF.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pctFF.TabIndex = 112;
            this.pctFF.TabStop = false;
            this.pctFF.Click += new System.EventHandler(this.btnFF_Click);
            // 
            // pictPlay
            // 
            this.pictPlay.Image = global::WindowsFormsApplication1.Properties.Resources.play;
            this.pictPlay.InitialImage = global::WindowsFormsApplication1.Properties.Resources.play;
            this.pictPlay.Location = new System.Drawing.Point(79, 46);
            this.pictPlay.Name = "pictPlay";
            this.pictPlay.Size = new System.Drawing.Size(30, 37);
            this.pictPlay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictPlay.TabIndex = 111;
            this.pictPlay.TabStop = false;
            this.pictPlay.Click += new System.EventHandler(this.btnPlay_Click);
            // 
            // pctPause
            // 
            this.pctPause.Image = global::WindowsFormsApplication1.Properties.Resources.pause2;
            this.pctPause.Location = new System.Drawing.Point(41, 45);
            this.pctPause.Name = "pctPause";
            this.pctPause.Size = new System.Drawing.Size(32, 38);
            this.pctPause.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pctPause.TabIndex = 110;
            this.pctPause.TabStop = false;
            this.pctPause.Click += new System.EventHandler(this.btnPause_Click);
            // 
            // pctRewind
            // 
            this.pctRewind.Image = global::WindowsFormsApplication1.Properties.Resources.rewind;
            this.pctRewind.Location = new System.Drawing.Point(3, 46);
            this.pctRewind.Name = "pctRewind";
            this.pctRewind.Size = new System.Drawing.Size(30, 37);
            this.pctRewind.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pctRewind.TabIndex = 109;
            this.pctRewind.TabStop = false;
            this.pctRewind.Click += new System.EventHandler(this.pctRewind_Click);
            // 
            // pctJumpBack
            // 
            this.pctJumpBack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(187)))), ((int)(((byte)(208)))), ((int)(((byte)(235)))));
            this.pctJumpBack.Image = global::WindowsFormsApplication1.Properties.Resources.rewind_to_beginning;
            this.pctJumpBack.Location = new System.Drawing.Point(148, 55);
            this.pctJumpBack.Name = "pctJumpBack";
            this.pctJumpBack.Size = new System.Drawing.Size(12, 36);
            this.pctJumpBack.TabIndex = 108;
            this.pctJumpBack.TabStop = false;
            this.pctJumpBack.Visible = false;
            // 
            // pictDate
            // 
            this.pictDate.Image = global::WindowsFormsApplication1.Properties.Resources.date_and_time_copy;
            this.pictDate.Location = new System.Drawing.Point(3, 48);
            this.pictDate.Name = "pictDate";
            this.pictDate.Size = new System.Drawing.Size(133, 10);
            this.pictDate.TabIndex = 116;
            this.pictDate.TabStop = false;
            this.pictDate.Visible = false;
            // 
            // pnlPTZ
            // 
            this.pnlPTZ.Controls.Add(this.pictRight);
            this.pnlPTZ.Controls.Add(this.pictPreset6);
            this.pnlPTZ.Controls.Add(this.pictPreset5);
            this.pnlPTZ.Controls.Add(this.pictPreset4);
            this.pnlPTZ.Controls.Add(this.pictPreset3);
            this.pnlPTZ.Controls.Add(this.pictPreset2);
            this.pnlPTZ.Controls.Add(this.pictPreset1);
            this.pnlPTZ.Controls.Add(this.comboPresets);
            this.pnlPTZ.Controls.Add(this.pictZoomIn);
            this.pnlPTZ.Controls.Add(this.pictArrowDownRight);
            this.pnlPTZ.Controls.Add(this.pictArrowUpRight);
            this.pnlPTZ.Controls.Add(this.pictArrowUpLeft);
            this.pnlPTZ.Controls.Add(this.pictArrowDownLeft);
            this.pnlPTZ.Controls.Add(this.pictArrowUp);
            this.pnlPTZ.Controls.Add(this.pictArrowDown);
            this.pnlPTZ.Controls.Add(this.pictArrowLeft);
            this.pnlPTZ.Controls.Add(this.pictZoomOut);
            this.pnlPTZ.Controls.Add(this.pictureBox1);
            this.pnlPTZ.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlPTZ.Location = new System.Drawing.Point(0, 45);
            this.pnlPTZ.Name = "pnlPTZ";
            this.pnlPTZ.Size = new System.Drawing.Size(162, 217);
            this.pnlPTZ.TabIndex = 102;
            this.pnlPTZ.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlPTZ_Paint);
            // 
            // pictRight
            // 
            this.pictRight.Image = global::WindowsFormsApplication1.Properties.Resources.arrow_right;
            this.pictRight.Location = new System.Drawing.Point(115, 67);
            this.pictRight.Name = "pictRight";
            this.pictRight.Size = new System.Drawing.Size(17, 24);
            this.pictRight.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictRight.TabIndex = 102;
            this.pictRight.TabStop = false;
            this.pictRight.Visible = false;
            // 
            // pictPreset6
            // 
            this.pictPreset6.Image = global::WindowsFormsApplication1.Properties.Resources.preset6;
            this.pictPreset6.Location = new System.Drawing.Point(129, 161);
            this.pictPreset6.Name = "pictPreset6";
            this.pictPreset6.Size = new System.Drawing.Size(28, 26);
            this.pictPreset6.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictPreset6.TabIndex = 118;
            this.pictPreset6.TabStop = false;
            this.pictPreset6.Click += new System.EventHandler(this.pictPreset6_Click);
            this.pictPreset6.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictPreset6_MouseDown);
            this.pictPreset6.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictPreset6_MouseUp);
            // 
            // pictPreset5
            // 
            this.pictPreset5.Image = global::WindowsFormsApplication1.Properties.Resources.Preset5;
            this.pictPreset5.Location = new System.Drawing.Point(106, 161);
            this.pictPreset5.Name = "pictPreset5";
            this.pictPreset5.Size = new System.Drawing.Size(24, 26);
            this.pictPreset5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictPreset5.TabIndex = 117;
            this.pictPreset5.TabStop = false;
            this.pictPreset5.Visible = false;
            this.pictPreset5.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictPreset5_MouseDown);
            this.pictPreset5.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictPreset5_MouseUp);
            // 
            // pictPreset4
            // 
            this.pictPreset4.Image = global::WindowsFormsApplication1.Properties.Resources.Preset4;
            this.pictPreset4.Location = new System.Drawing.Point(80, 157);
            this.pictPreset4.Name = "pictPreset4";
            this.pictPreset4.Size = new System.Drawing.Size(27, 30);
            this.pictPreset4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictPreset4.TabIndex = 116;
            this.pictPreset4.TabStop = false;
            this.pictPreset4.Visible = false;
            this.pictPreset4.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictPreset4_MouseDown);
            this.pictPreset4.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictPreset4_MouseUp);
            // 
            // pictPreset3
            // 
            this.pictPreset3.Image = global::WindowsFormsApplication1.Properties.Resources.Preset3;
            this.pictPreset3.Location = new System.Drawing.Point(54, 158);
            this.pictPreset3.Name = "pictPreset3";
            this.pictPreset3.Size = new System.Drawing.Size(29, 31);
            this.pictPreset3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictPreset3.TabIndex = 115;
            this.pictPreset3.TabStop = false;
            this.pictPreset3.Visible = false;
            this.pictPreset3.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictPreset3_MouseDown);
            this.pictPreset3.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictPreset3_MouseUp);
            // 
            // pictPreset2
            // 
            this.pictPreset2.Image = global::WindowsFormsApplication1.Properties.Resources.Preset2;
            this.pictPreset2.Location = new System.Drawing.Point(28, 161);
            this.pictPreset2.Name = "pictPreset2";
            this.pictPreset2.Size = new System.Drawing.Size(26, 26);
            this.pictPreset2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictPreset2.TabIndex = 114;
            this.pictPreset2.TabStop = false;
            this.pictPreset2.Visible = false;
            this.pictPreset2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictPreset2_MouseDown);
            this.pictPreset2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictPreset2_MouseUp);
            // 
            // pictPreset1
            // 
            this.pictPreset1.Image = global::WindowsFormsApplication1.Properties.Resources.preset1;
            this.pictPreset1.Location = new System.Drawing.Point(2, 160);
            this.pictPreset1.Name = "pictPreset1";
            this.pictPreset1.Size = new System.Drawing.Size(26, 27);
            this.pictPreset1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictPreset1.TabIndex = 113;
            this.pictPreset1.TabStop = false;
            this.pictPreset1.Visible = false;
            this.pictPreset1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictPreset1_MouseDown);
            this.pictPreset1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictPreset1_MouseUp);
            // 
            // comboPresets
            // 
            this.comboPresets.FormattingEnabled = true;
            this.comboPresets.Location = new System.Drawing.Point(6, 193);
            this.comboPresets.Name = "comboPresets";
            this.comboPresets.Size = new System.Drawing.Size(145, 21);
            this.comboPresets.TabIndex = 112;
            this.comboPresets.SelectedValueChanged += new System.EventHandler(this.comboPresets_SelectedValueChanged);
            // 
            // pictZoomIn
            // 
            this.pictZoomIn.BackColor = System.Drawing.Color.Transparent;
            this.pictZoomIn.Image = global::WindowsFormsApplication1.Properties.Resources.zoomIn;
            this.pictZoomIn.Location = new System.Drawing.Point(64, 59);
            this.pictZoomIn.Name = "pictZoomIn";
            this.pictZoomIn.Size = new System.Drawing.Size(20, 23);
            this.pictZoomIn.TabIndex = 103;
            this.pictZoomIn.TabStop = false;
            this.pictZoomIn.Visible = false;
            // 
            // pictArrowDownRight
            // 
            this.pictArrowDownRight.Image = global::WindowsFormsApplication1.Properties.Resources.arrow_down_right;
            this.pictArrowDownRight.Location = new System.Drawing.Point(99, 105);
            this.pictArrowDownRight.Name = "pictArrowDownRight";
            this.pictArrowDownRight.Size = new System.Drawing.Size(10, 10);
            this.pictArrowDownRight.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictArrowDownRight.TabIndex = 111;
            this.pictArrowDownRight.TabStop = false;
            this.pictArrowDownRight.Visible = false;
            // 
            // pictArrowUpRight
            // 
            this.pictArrowUpRight.Image = global::WindowsFormsApplication1.Properties.Resources.arrow_up_right;
            this.pictArrowUpRight.Location = new System.Drawing.Point(98, 43);
            this.pictArrowUpRight.Name = "pictArrowUpRight";
            this.pictArrowUpRight.Size = new System.Drawing.Size(14, 12);
            this.pictArrowUpRight.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictArrowUpRight.TabIndex = 110;
            this.pictArrowUpRight.TabStop = false;
            this.pictArrowUpRight.Visible = false;
            // 
            // pictArrowUpLeft
            // 
            this.pictArrowUpLeft.Image = global::WindowsFormsApplication1.Properties.Resources.arrow_front_left;
            this.pictArrowUpLeft.Location = new System.Drawing.Point(33, 39);
            this.pictArrowUpLeft.Name = "pictArrowUpLeft";
            this.pictArrowUpLeft.Size = new System.Drawing.Size(16, 17);
            this.pictArrowUpLeft.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictArrowUpLeft.TabIndex = 109;
            this.pictArrowUpLeft.TabStop = false;
            this.pictArrowUpLeft.Visible = false;
            // 
            // pictArrowDownLeft
            // 
            this.pictArrowDownLeft.Image = global::WindowsFormsApplication1.Properties.Resources.arrow_down_left;
            this.pictArrowDownLeft.Location = new System.Drawing.Point(35, 107);
            this.pictArrowDownLeft.Name = "pictArrowDownLeft";
            this.pictArrowDownLeft.Size = new System.Drawing.Size(11, 10);
            this.pictArrowDownLeft.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictArrowDownLeft.TabIndex = 108;
            this.pictArrowDownLeft.TabStop = false;
            this.pictArrowDownLeft.Visible = false;
            // 
            // pictArrowUp
            // 
            this.pictArrowUp.Image = global::WindowsFormsApplication1.Properties.Resources.arrow_front;
            this.pictArrowUp.Location = new System.Drawing.Point(63, 23);
            this.pictArrowUp.Name = "pictArrowUp";
            this.pictArrowUp.Size = new System.Drawing.Size(20, 15);
            this.pictArrowUp.TabIndex = 107;
            this.pictArrowUp.TabStop = false;
            this.pictArrowUp.Visible = false;
            // 
            // pictArrowDown
            // 
            this.pictArrowDown.Image = global::WindowsFormsApplication1.Properties.Resources.arrow_down;
            this.pictArrowDown.Location = new System.Drawing.Point(63, 120);
            this.pictArrowDown.Name = "pictArrowDown";
            this.pictArrowDown.Size = new System.Drawing.Size(22, 15);
            this.pictArrowDown.TabIndex = 106;
            this.pictArrowDown.TabStop = false;
            this.pictArrowDown.Visible = false;
            // 
            // pictArrowLeft
            // 
            this.pictArrowLeft.Image = global::WindowsFormsApplication1.Properties.Resources.arrow_left;
            this.pictArrowLeft.Location = new System.Drawing.Point(17, 69);
            this.pictArrowLeft.Name = "pictArrowLeft";
            this.pictArrowLeft.Size = new System.Drawing.Size(15, 21);
            this.pictArrowLeft.TabIndex = 105;
            this.pictArrowLeft.TabStop = false;
            this.pictArrowLeft.Visible = false;
            // 
            // pictZoomOut
            // 
            this.pictZoomOut.BackColor = System.Drawing.Color.Transparent;
            this.pictZoomOut.Image = global::WindowsFormsApplication1.Properties.Resources.zoomOut;
            this.pictZoomOut.Location = new System.Drawing.Point(66, 88);
            this.pictZoomOut.Name = "pictZoomOut";
            this.pictZoomOut.Size = new System.Drawing.Size(21, 7);
            this.pictZoomOut.TabIndex = 104;
            this.pictZoomOut.TabStop = false;
            this.pictZoomOut.Visible = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::WindowsFormsApplication1.Properties.Resources.ptz;
            this.pictureBox1.Location = new System.Drawing.Point(0, 2);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(147, 163);
            this.pictureBox1.TabIndex = 101;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
            this.pictureBox1.MouseEnter += new System.EventHandler(this.pictureBox1_MouseEnter);
            this.pictureBox1.MouseHover += new System.EventHandler(this.pictureBox1_MouseHover);
            this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseMove);
            this.pictureBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseUp);
            // 
            // btnNormal
            // 
            this.btnNormal.Location = new System.Drawing.Point(144, 3);
            this.btnNormal.Name = "btnNormal";
            this.btnNormal.Size = new System.Drawing.Size(32, 15);
            this.btnNormal.TabIndex = 93;
            this.btnNormal.Text = "Normal";
            this.btnNormal.UseVisualStyleBackColor = true;
            this.btnNormal.Visible = false;
            this.btnNormal.Click += new System.EventHandler(this.btnNormal_Click);
            // 
            // panelRelay
            // 
            this.panelRelay.Controls.Add(this.pictCloseRelay);
            this.panelRelay.Controls.Add(this.pictOpenRelay);
            this.panelRelay.Controls.Add(this.btnNormal);
            this.panelRelay.Controls.Add(this.btnUnLock);
            this.panelRelay.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelRelay.Location = new System.Drawing.Point(0, 392);
            this.panelRelay.Name = "panelRelay";
            this.panelRelay.Size = new System.Drawing.Size(162, 52);
            this.panelRelay.TabIndex = 103;
            // 
            // pictCloseRelay
            // 
            this.pictCloseRelay.Image = global::WindowsFormsApplication1.Properties.Resources.Closed_relay;
            this.pictCloseRelay.Location = new System.Drawing.Point(99, 3);
            this.pictCloseRelay.Name = "pictCloseRelay";
            this.pictCloseRelay.Size = new System.Drawing.Size(53, 50);
            this.pictCloseRelay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictCloseRelay.TabIndex = 95;
            this.pictCloseRelay.TabStop = false;
            this.pictCloseRelay.Click += new System.EventHandler(this.pictCloseRelay_Click);
            this.pictCloseRelay.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictCloseRelay_MouseDown);
            this.pictCloseRelay.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictCloseRelay_MouseUp);
            // 
            // pictOpenRelay
            // 
            this.pictOpenRelay.Image = global::WindowsFormsApplication1.Properties.Resources.Open_relay;
            this.pictOpenRelay.Location = new System.Drawing.Point(2, 3);
            this.pictOpenRelay.Name = "pictOpenRelay";
            this.pictOpenRelay.Size = new System.Drawing.Size(56, 47);
            this.pictOpenRelay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictOpenRelay.TabIndex = 94;
            this.pictOpenRelay.TabStop = false;
            this.pictOpenRelay.Click += new System.EventHandler(this.pictOpenRelay_Click);
            this.pictOpenRelay.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictOpenRelay_MouseDown);
            this.pictOpenRelay.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictOpenRelay_MouseUp);
            // 
            // btnUnLock
            // 
            this.btnUnLock.Location = new System.Drawing.Point(153, 33);
            this.btnUnLock.Name = "btnUnLock";
            this.btnUnLock.Size = new System.Drawing.Size(23, 23);
            this.btnUnLock.TabIndex = 92;
            this.btnUnLock.Text = "Unlock";
            this.btnUnLock.UseVisualStyleBackColor = true;
            this.btnUnLock.Visible = false;
            this.btnUnLock.Click += new System.EventHandler(this.btnUnLock_Click);
            // 
            // panelSound
            // 
            this.panelSound.Controls.Add(this.label2);
            this.panelSound.Controls.Add(this.label1);
            this.panelSound.Controls.Add(this.radTrackBar1);
            this.panelSound.Controls.Add(this.pictSound);
            this.panelSound.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelSound.Location = new System.Drawing.Point(0, 350);
            this.panelSound.Name = "panelSound";
            this.panelSound.Size = new System.Drawing.Size(162, 42);
            this.panelSound.TabIndex = 104;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(85, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(19, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "10";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(13, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "0";
            // 
            // radTrackBar1
            // 
            this.radTrackBar1.Location = new System.Drawing.Point(0, 13);
            this.radTrackBar1.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
            this.radTrackBar1.Maximum = 10;
            this.radTrackBar1.Name = "radTrackBar1";
            this.radTrackBar1.Padding = new System.Windows.Forms.Padding(2);
            this.radTrackBar1.RootElement.Padding = new System.Windows.Forms.Padding(2);
            this.radTrackBar1.Size = new System.Drawing.Size(98, 23);
            this.radTrackBar1.SlideAreaWidth = 1;
            this.radTrackBar1.TabIndex = 1;
            this.radTrackBar1.Text = "radTrackBar1";
            this.radTrackBar1.ThumbWidth = 7;
            this.radTrackBar1.TicksColor = System.Drawing.Color.Black;
            this.radTrackBar1.UseCompatibleTextRendering = false;
            this.radTrackBar1.Value = 5;
            this.radTrackBar1.ValueChanged += new System.EventHandler(this.radTrackBar1_ValueChanged);
            // 
            // 
            // 
            ((Telerik.WinControls.UI.RadTrackBarElement)(this.radTrackBar1.GetChildAt(0))).Minimum = 0;
            ((Telerik.WinControls.UI.RadTrackBarElement)(this.radTrackBar1.GetChildAt(0))).Maximum = 10;
            ((Telerik.WinControls.UI.RadTrackBarElement)(this.radTrackBar1.GetChildAt(0))).Value = 5;
            ((Telerik.WinControls.UI.RadTrackBarItem)(this.radTrackBar1.GetChildAt(0))).TickColor = System.Drawing.Color.Black;
            ((Telerik.WinControls.UI.RadTrackBarItem)(this.radTrackBar1.GetChildAt(0))).SlideAreaWidth = 1;
            ((Telerik.WinControls.UI.RadTrackBarItem)(this.radTrackBar1.GetChildAt(0))).Padding = new System.Windows.Forms.Padding(2);
            // 
            // pictSound
            // 
            this.pictSound.Image = global::WindowsFormsApplication1.Properties.Resources.mute_blue;
            this.pictSound.Location = new System.Drawing.Point(102, -5);
            this.pictSound.Name = "pictSound";
            this.pictSound.Size = new System.Drawing.Size(49, 45);
            this.pictSound.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictSound.TabIndex = 0;
            this.pictSound.TabStop = false;
            this.pictSound.Click += new System.EventHandler(this.pictSound_Click);
            this.pictSound.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictSound_MouseDown);
            this.pictSound.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictSound_MouseUp);
            // 
            // object_fb818d70_2ca6_4e6a_aa6d_eb7357f2e0ec
            // 
            this.object_fb818d70_2ca6_4e6a_aa6d_eb7357f2e0ec.Name = "object_fb818d70_2ca6_4e6a_aa6d_eb7357f2e0ec";
            this.object_fb818d70_2ca6_4e6a_aa6d_eb7357f2e0ec.StretchHorizontally = true;
            this.object_fb818d70_2ca6_4e6a_aa6d_eb7357f2e0ec.StretchVertically = true;
            this.object_fb818d70_2ca6_4e6a_aa6d_eb7357f2e0ec.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            // 
            // Dashboard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelInput);
            this.Controls.Add(this.panelRelay);
            this.Controls.Add(this.panelSound);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.pnlPTZ);
            this.Controls.Add(this.pLive);
            this.Name = "Dashboard";
            this.Size = new System.Drawing.Size(162, 493);
            this.Load += new System.EventHandler(this.Dashboard_Load);
            this.pLive.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictRecord)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictSnapshot)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictLive)).EndInit();
            this.panelInput.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictDisarm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctArm)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictCalendar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictSlow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictPlayback)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctJumpFoward)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctFF)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictPlay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctPause)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctRewind)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pctJumpBack)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictDate)).EndInit();
            this.pnlPTZ.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictPreset6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictPreset5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictPreset4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictPreset3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictPreset2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictPreset1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictZoomIn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictArrowDownRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictArrowUpRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictArrowUpLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictArrowDownLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictArrowUp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictArrowDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictArrowLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictZoomOut)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panelRelay.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictCloseRelay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictOpenRelay)).EndInit();
            this.panelSound.ResumeLayout(false);
            this.panelSound.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radTrackBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictSound)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
