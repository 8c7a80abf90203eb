namespace WindowsFormsApplication1
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.radDock1 = new Telerik.WinControls.UI.Docking.RadDock();
            this.documentContainer2 = new Telerik.WinControls.UI.Docking.DocumentContainer();
            this.documentContainer1 = new Telerik.WinControls.UI.Docking.DocumentContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panelStatus1 = new WindowsFormsApplication1.panelStatus();
            this.radMenu1 = new Telerik.WinControls.UI.RadMenu();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.radMenuItem1 = new Telerik.WinControls.UI.RadMenuItem();
            this.radMenuItem2 = new Telerik.WinControls.UI.RadMenuItem();
            this.miLogicalView = new Telerik.WinControls.UI.RadMenuItem();
            this.miLoad = new Telerik.WinControls.UI.RadMenuItem();
            this.miSave = new Telerik.WinControls.UI.RadMenuItem();
            this.miExit = new Telerik.WinControls.UI.RadMenuItem();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.radRibbonBar1 = new Telerik.WinControls.UI.RadRibbonBar();
            this.menuItemConfigure = new Telerik.WinControls.UI.RadMenuItem();
            this.miNew = new Telerik.WinControls.UI.RadMenuItem();
            this.radMenuItem6 = new Telerik.WinControls.UI.RadMenuItem();
            this.radMenuItem3 = new Telerik.WinControls.UI.RadMenuItem();
            this.radMenuItem4 = new Telerik.WinControls.UI.RadMenuItem();
            this.object_6742eba5_3eeb_44c7_a251_d11123bf7312 = new Telerik.WinControls.RootRadElement();
            this.timeDBReader = new System.Windows.Forms.Timer(this.components);
            this.radThemeManager1 = new Telerik.WinControls.RadThemeManager();
            ((System.ComponentModel.ISupportInitialize)(this.radDock1)).BeginInit();
            this.radDock1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.documentContainer2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.documentContainer1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radMenu1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radRibbonBar1)).BeginInit();
            this.SuspendLayout();
            // 
            // radDock1
            // 
            this.radDock1.Controls.Add(this.documentContainer2);
            this.radDock1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.radDock1.IsCleanUpTarget = true;
            this.radDock1.Location = new System.Drawing.Point(0, 76);
            this.radDock1.MainDocumentContainer = this.documentContainer2;
            this.radDock1.Name = "radDock1";
            this.radDock1.RootElement.MinSize = new System.Drawing.Size(25, 25);
            this.radDock1.RootElement.Padding = new System.Windows.Forms.Padding(5);
            this.radDock1.Size = new System.Drawing.Size(1210, 688);
            this.radDock1.SplitterWidth = 3;
            this.radDock1.TabIndex = 3;
            this.radDock1.TabStop = false;
            this.radDock1.ThemeName = "PageShape";
            this.radDock1.DockWindowClosing += new Telerik.WinControls.UI.Docking.DockWindowCancelEventHandler(this.radDock1_DockWindowClosing);
            // 
            // documentContainer2
            // 
            this.documentContainer2.Name = "documentContainer2";
            this.documentContainer2.RootElement.MinSize = new System.Drawing.Size(25, 25);
            this.documentContainer2.RootElement.Padding = new System.Windows.Forms.Padding(5);
            this.documentContainer2.SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Fill;
            this.documentContainer2.SplitterWidth = 3;
            this.documentContainer2.ThemeName = "PageShape";
            // 
            // documentContainer1
            // 
            this.documentContainer1.Name = "documentContainer1";
            this.documentContainer1.Padding = new System.Windows.Forms.Padding(0);
            this.documentContainer1.RootElement.MinSize = new System.Drawing.Size(25, 25);
            this.documentContainer1.SizeInfo.SizeMode = Telerik.WinControls.UI.Docking.SplitPanelSizeMode.Fill;
            this.documentContainer1.SplitterWidth = 3;
            this.documentContainer1.ThemeName = "ControlDefault";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel1.Controls.Add(this.panelStatus1);
            this.panel1.Controls.Add(this.radMenu1);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.radRibbonBar1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1210, 73);
            this.panel1.TabIndex = 2;
            // 
            // panelStatus1
            // 
            this.panelStatus1.ActiveAlarms = false;
            this.panelStatus1.AuthenticationMode = WindowsFormsApplication1.panelStatus.AuthenticationModeType.ReadOnly;
            this.panelStatus1.BackColor = System.Drawing.Color.FromArgb(191, 219, 255);
            this.panelStatus1.CameraStatus = WindowsFormsApplication1.panelStatus.CameraStatusType.Ok;
            this.panelStatus1.CommunicationState = WindowsFormsApplication1.panelStatus.CommunicationStateType.Down;
            this.panelStatus1.Location = new System.Drawing.Point(522, 3);
            this.panelStatus1.Name = "panelStatus1";
            this.panelStatus1.Size = new System.Drawing.Size(472, 59);
            this.panelStatus1.TabIndex = 10;
            this.panelStatus1.AccessControlView += new System.EventHandler(this.panelStatus1_AccessControlView);
            this.panelStatus1.Load += new System.EventHandler(this.panelStatus1_Load);
            // 
            // radMenu1
            // 
            this.radMenu1.Dock = System.Windows.Forms.DockStyle.None;
            this.radMenu1.ImageList = this.imageList1;
            this.radMenu1.ImageScalingSize = new System.Drawing.Size(45, 45);
            this.radMenu1.Items.AddRange(new Telerik.WinControls.RadItem[] {
            this.radMenuItem1,
            this.radMenuItem2,
            this.miLogicalView,
            this.miLoad,
            this.miSave,
            this.miExit});
            this.radMenu1.Location = new System.Drawing.Point(3, 3);
            this.radMenu1.Name = "radMenu1";
            this.radMenu1.Size = new System.Drawing.Size(477, 84);
            this.radMenu1.TabIndex = 11;
            this.radMenu1.Text = "radMenu1";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Monitoring1.png");
            this.imageList1.Images.SetKeyName(1, "Alarm monitoring.png");
            this.imageList1.Images.SetKeyName(2, "Logical view.png");
            this.imageList1.Images.SetKeyName(3, "Load layout.png");
            this.imageList1.Images.SetKeyName(4, "Save layout.png");
            this.imageList1.Images.SetKeyName(5, "Monitoring on.png");
            this.imageList1.Images.SetKeyName(6, "Alarm monitoring on.png");
            this.imageList1.Images.SetKeyName(7, "Load layout on.png");
            this.imageList1.Images.SetKeyName(8, "Save layout on.png");
            this.imageList1.Images.SetKeyName(9, "Logical view on.png");
            this.imageList1.Images.SetKeyName(10, "Exit.png");
            // 
            // radMenuItem1
            // 
            this.radMenuItem1.AccessibleDescription = null;
            this.radMenuItem1.AccessibleName = null;
            this.radMenuItem1.Image = ((System.Drawing.Image)(resources.GetObject("radMenuItem1.Image")));
            this.radMenuItem1.ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.radMenuItem1.ImageIndex = 0;
            this.radMenuItem1.Name = "radMenuItem1";
            this.radMenuItem1.Padding = new System.Windows.Forms.Padding(1);
            this.radMenuItem1.Text = null;
            this.radMenuItem1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.radMenuItem1.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.radMenuItem1.Click += new System.EventHandler(this.radMenuItem1_Click);
            this.radMenuItem1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.radMenuItem1_MouseDown);
            this.radMenuItem1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.radMenuItem1_MouseUp);
            // 
            // radMenuItem2
            // 
            this.radMenuItem2.AccessibleDescription = null;
            this.radMenuItem2.AccessibleName = null;
            this.radMenuItem2.Image = ((System.Drawing.Image)(resources.GetObject("radMenuItem2.Image")));
            this.radMenuItem2.ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.radMenuItem2.ImageIndex = 1;
            this.radMenuItem2.Name = "radMenuItem2";
            this.radMenuItem2.Padding = new System.Windows.Forms.Padding(1);
            this.radMenuItem2.Text = null;
            this.radMenuItem2.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.radMenuItem2.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            // 
            // miLogicalView
            // 
            this.miLogicalView.AccessibleDescription = "miLogicalView";
            this.miLogicalView.AccessibleName = "miLogicalView";
            this.miLogicalView.Image = ((System.Drawing.Image)(resources.GetObject("miLogicalView.Image")));
            this.miLogicalView.ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.miLogicalView.ImageIndex = 2;
            this.miLogicalView.ImageKey = "Logical view.png";
            this.miLogicalView.Name = "miLogicalView";
            this.miLogicalView.Text = "";
            this.miLogicalView.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.miLogicalView.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.miLogicalView.Click += new System.EventHandler(this.miLogicalView_Click);
            // 
            // miLoad
            // 
            this.miLoad.AccessibleDescription = null;
            this.miLoad.AccessibleName = null;
            this.miLoad.Image = ((System.Drawing.Image)(resources.GetObject("miLoad.Image")));
            this.miLoad.ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.miLoad.ImageIndex = 3;
            this.miLoad.Name = "miLoad";
            this.miLoad.Text = null;
            this.miLoad.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.miLoad.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.miLoad.Click += new System.EventHandler(this.miLoad_Click);
            // 
            // miSave
            // 
            this.miSave.AccessibleDescription = null;
            this.miSave.AccessibleName = null;
            this.miSave.Image = ((System.Drawing.Image)(resources.GetObject("miSave.Image")));
            this.miSave.ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.miSave.ImageIndex = 4;
            this.miSave.Name = "miSave";
            this.miSave.Text = null;
            this.miSave.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.miSave.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.miSave.Click += new System.EventHandler(this.miSave_Click);
            // 
            // miExit
            // 
            this.miExit.Image = ((System.Drawing.Image)(resources.GetObject("miExit.Image")));
            this.miExit.ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.miExit.ImageIndex = 10;
            this.miExit.Name = "miExit";
            this.miExit.Text = "";
            this.miExit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.miExit.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.miExit.Click += new System.EventHandler(this.miExit_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Right;
            this.pictureBox1.Image = global::WindowsFormsApplication1.Properties.Resources.logo_DDS;
            this.pictureBox1.Location = new System.Drawing.Point(1080, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(130, 73);
            this.pictureBox1.TabIndex = 9;
            this.pictureBox1.TabStop = false;
            // 
            // radRibbonBar1
            // 
            this.radRibbonBar1.Dock = System.Windows.Forms.DockStyle.None;
            this.radRibbonBar1.Location = new System.Drawing.Point(135, 5);
            this.radRibbonBar1.MaximumSize = new System.Drawing.Size(0, 50);
            this.radRibbonBar1.MinimumSize = new System.Drawing.Size(0, 50);
            this.radRibbonBar1.Name = "radRibbonBar1";
            this.radRibbonBar1.RootElement.MaxSize = new System.Drawing.Size(0, 50);
            this.radRibbonBar1.RootElement.MinSize = new System.Drawing.Size(0, 50);
            this.radRibbonBar1.Size = new System.Drawing.Size(0, 50);
            this.radRibbonBar1.TabIndex = 7;
            this.radRibbonBar1.Text = "radRibbonBar1";
            // 
            // menuItemConfigure
            // 
            this.menuItemConfigure.Name = "menuItemConfigure";
            this.menuItemConfigure.Text = "";
            this.menuItemConfigure.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            // 
            // miNew
            // 
            this.miNew.AccessibleDescription = null;
            this.miNew.AccessibleName = null;
            this.miNew.AutoSize = true;
            this.miNew.Image = null;
            this.miNew.Name = "miNew";
            this.miNew.StretchHorizontally = true;
            this.miNew.StretchVertically = true;
            this.miNew.Text = null;
            this.miNew.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            // 
            // radMenuItem6
            // 
            this.radMenuItem6.AccessibleDescription = "test";
            this.radMenuItem6.AccessibleName = "test";
            this.radMenuItem6.Name = "radMenuItem6";
            this.radMenuItem6.Text = "test";
            this.radMenuItem6.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            // 
            // radMenuItem3
            // 
            this.radMenuItem3.Name = "radMenuItem3";
            this.radMenuItem3.Text = "";
            this.radMenuItem3.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            // 
            // radMenuItem4
            // 
            this.radMenuItem4.AccessibleDescription = "radMenuItem4";
            this.radMenuItem4.AccessibleName = "radMenuItem4";
            this.radMenuItem4.Name = "radMenuItem4";
            this.radMenuItem4.Text = "radMenuItem4";
            this.radMenuItem4.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            // 
            // object_6742eba5_3eeb_44c7_a251_d11123bf7312
            // 
            this.object_6742eba5_3eeb_44c7_a251_d11123bf7312.MaxSize = new System.Drawing.Size(50, 45);
            this.object_6742eba5_3eeb_44c7_a251_d11123bf7312.Name = "object_6742eba5_3eeb_44c7_a251_d11123bf7312";
            this.object_6742eba5_3eeb_44c7_a251_d11123bf7312.StretchHorizontally = true;
            this.object_6742eba5_3eeb_44c7_a251_d11123bf7312.StretchVertically = true;
            this.object_6742eba5_3eeb_44c7_a251_d11123bf7312.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            // 
            // timeDBReader
            // 
            this.timeDBReader.Interval = 30000;
            this.timeDBReader.Tick += new System.EventHandler(this.timeDBReader_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1210, 764);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.radDock1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "Video+";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.radDock1)).EndInit();
            this.radDock1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.documentContainer2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.documentContainer1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radMenu1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radRibbonBar1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Telerik.WinControls.UI.Docking.RadDock radDock1;
        private Telerik.WinControls.UI.Docking.DocumentContainer documentContainer1;
        private System.Windows.Forms.Panel panel1;
        private Telerik.WinControls.UI.RadRibbonBar radRibbonBar1;
        private Telerik.WinControls.UI.RadMenuItem radMenuItem3;
        private Telerik.WinControls.UI.RadMenuItem radMenuItem4;
        private Telerik.WinControls.RootRadElement object_6742eba5_3eeb_44c7_a251_d11123bf7312;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Timer timeDBReader;
        private Telerik.WinControls.UI.Docking.DocumentContainer documentContainer2;
        public panelStatus panelStatus1;
        private Telerik.WinControls.UI.RadMenuItem miLogicalView;
        private Telerik.WinControls.UI.RadMenuItem radMenuItem1;
        private Telerik.WinControls.UI.RadMenuItem radMenuItem2;
        private Telerik.WinControls.UI.RadMenuItem menuItemConfigure;
        private Telerik.WinControls.UI.RadMenuItem miNew;
        private Telerik.WinControls.UI.RadMenuItem miLoad;
        private Telerik.WinControls.UI.RadMenuItem miSave;
        private Telerik.WinControls.UI.RadMenuItem miExit;
        private Telerik.WinControls.UI.RadMenu radMenu1;
        private Telerik.WinControls.UI.RadMenuItem radMenuItem6;
        private Telerik.WinControls.RadThemeManager radThemeManager1;
        private System.Windows.Forms.ImageList imageList1;
    }
}
