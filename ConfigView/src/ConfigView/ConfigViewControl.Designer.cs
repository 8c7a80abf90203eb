namespace ConfigView
{
    partial class ConfigViewControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.radSplitContainer2 = new Telerik.WinControls.UI.RadSplitContainer();
            this.splitPanel2 = new Telerik.WinControls.UI.SplitPanel();
            this.radSplitContainer1 = new Telerik.WinControls.UI.RadSplitContainer();
            this.splitPanel4 = new Telerik.WinControls.UI.SplitPanel();
            this.radTreeView1 = new Telerik.WinControls.UI.RadTreeView();
            this.splitPanel5 = new Telerik.WinControls.UI.SplitPanel();
            this.splitPanel1 = new Telerik.WinControls.UI.SplitPanel();
            this.radPanel1 = new Telerik.WinControls.UI.RadPanel();
            this.txtNodeName = new System.Windows.Forms.TextBox();
            this.radPanel2 = new Telerik.WinControls.UI.RadPanel();
            this.pictDelete = new System.Windows.Forms.PictureBox();
            this.pictAdd = new System.Windows.Forms.PictureBox();
            this.pictNextNode = new System.Windows.Forms.PictureBox();
            this.pictPrevNode = new System.Windows.Forms.PictureBox();
            this.pictApply = new System.Windows.Forms.PictureBox();
            this.pictCancel = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.radSplitContainer2)).BeginInit();
            this.radSplitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitPanel2)).BeginInit();
            this.splitPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radSplitContainer1)).BeginInit();
            this.radSplitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitPanel4)).BeginInit();
            this.splitPanel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radTreeView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitPanel5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitPanel1)).BeginInit();
            this.splitPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radPanel1)).BeginInit();
            this.radPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radPanel2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictDelete)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictAdd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictNextNode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictPrevNode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictApply)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictCancel)).BeginInit();
            this.SuspendLayout();
            // 
            // radSplitContainer2
            // 
            this.radSplitContainer2.Controls.Add(this.splitPanel2);
            this.radSplitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radSplitContainer2.Location = new System.Drawing.Point(0, 0);
            this.radSplitContainer2.Name = "radSplitContainer2";
            this.radSplitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // 
            // 
            this.radSplitContainer2.RootElement.MinSize = new System.Drawing.Size(25, 25);
            this.radSplitContainer2.Size = new System.Drawing.Size(820, 585);
            this.radSplitContainer2.SplitterWidth = 4;
            this.radSplitContainer2.TabIndex = 3;
            this.radSplitContainer2.TabStop = false;
            this.radSplitContainer2.Text = "radSplitContainer2";
            // 
            // splitPanel2
            // 
            this.splitPanel2.Controls.Add(this.radSplitContainer1);
            this.splitPanel2.Location = new System.Drawing.Point(0, 0);
            this.splitPanel2.Name = "splitPanel2";
            // 
            // 
            // 
            this.splitPanel2.RootElement.MinSize = new System.Drawing.Size(25, 25);
            this.splitPanel2.Size = new System.Drawing.Size(820, 585);
            this.splitPanel2.SizeInfo.AutoSizeScale = new System.Drawing.SizeF(0F, 0.4666667F);
            this.splitPanel2.SizeInfo.SplitterCorrection = new System.Drawing.Size(0, 231);
            this.splitPanel2.TabIndex = 1;
            this.splitPanel2.TabStop = false;
            this.splitPanel2.Text = "splitPanel2";
            // 
            // radSplitContainer1
            // 
            this.radSplitContainer1.Controls.Add(this.splitPanel4);
            this.radSplitContainer1.Controls.Add(this.splitPanel5);
            this.radSplitContainer1.Controls.Add(this.splitPanel1);
            this.radSplitContainer1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.radSplitContainer1.Location = new System.Drawing.Point(0, 70);
            this.radSplitContainer1.Name = "radSplitContainer1";
            // 
            // 
            // 
            this.radSplitContainer1.RootElement.MinSize = new System.Drawing.Size(25, 25);
            this.radSplitContainer1.Size = new System.Drawing.Size(820, 515);
            this.radSplitContainer1.SplitterWidth = 4;
            this.radSplitContainer1.TabIndex = 0;
            this.radSplitContainer1.TabStop = false;
            this.radSplitContainer1.Text = "radSplitContainer1";
            // 
            // splitPanel4
            // 
            this.splitPanel4.Controls.Add(this.radTreeView1);
            this.splitPanel4.Location = new System.Drawing.Point(0, 0);
            this.splitPanel4.Name = "splitPanel4";
            // 
            // 
            // 
            this.splitPanel4.RootElement.MinSize = new System.Drawing.Size(25, 25);
            this.splitPanel4.Size = new System.Drawing.Size(271, 515);
            this.splitPanel4.SizeInfo.AutoSizeScale = new System.Drawing.SizeF(0.0004104991F, 0F);
            this.splitPanel4.SizeInfo.SplitterCorrection = new System.Drawing.Size(-1, 0);
            this.splitPanel4.TabIndex = 0;
            this.splitPanel4.TabStop = false;
            // 
            // radTreeView1
            // 
            this.radTreeView1.AllowAdd = true;
            this.radTreeView1.AllowDefaultContextMenu = true;
            this.radTreeView1.AllowRemove = true;
            this.radTreeView1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(239)))), ((int)(((byte)(253)))));
            this.radTreeView1.Cursor = System.Windows.Forms.Cursors.Default;
            this.radTreeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radTreeView1.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.radTreeView1.ForeColor = System.Drawing.Color.Black;
            this.radTreeView1.ItemHeight = 35;
            this.radTreeView1.Location = new System.Drawing.Point(0, 0);
            this.radTreeView1.Name = "radTreeView1";
            this.radTreeView1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.radTreeView1.Size = new System.Drawing.Size(271, 515);
            this.radTreeView1.SpacingBetweenNodes = -1;
            this.radTreeView1.TabIndex = 1;
            this.radTreeView1.Text = "radTreeView1";
            this.radTreeView1.SelectedNodeChanging += new Telerik.WinControls.UI.RadTreeView.RadTreeViewCancelEventHandler(this.radTreeView1_SelectedNodeChanging);
            this.radTreeView1.SelectedNodeChanged += new Telerik.WinControls.UI.RadTreeView.RadTreeViewEventHandler(this.radTreeView1_SelectedNodeChanged);
            this.radTreeView1.NodeExpandedChanged += new Telerik.WinControls.UI.RadTreeView.TreeViewEventHandler(this.radTreeView1_NodeExpandedChanged);
            this.radTreeView1.NodeFormatting += new Telerik.WinControls.UI.TreeNodeFormattingEventHandler(this.radTreeView1_NodeFormatting);
            this.radTreeView1.ContextMenuOpening += new Telerik.WinControls.UI.TreeViewContextMenuOpeningEventHandler(this.radTreeView1_ContextMenuOpening);
            this.radTreeView1.NodeRemoved += new Telerik.WinControls.UI.RadTreeView.RadTreeViewEventHandler(this.radTreeView1_NodeRemoved);
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.radTreeView1.GetChildAt(0))).ShowExpandCollapse = true;
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.radTreeView1.GetChildAt(0))).ItemHeight = 35;
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.radTreeView1.GetChildAt(0))).ShowLines = false;
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.radTreeView1.GetChildAt(0))).ShowRootLines = true;
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.radTreeView1.GetChildAt(0))).LineColor = System.Drawing.Color.Gray;
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.radTreeView1.GetChildAt(0))).TreeIndent = 20;
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.radTreeView1.GetChildAt(0))).FullRowSelect = true;
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.radTreeView1.GetChildAt(0))).NodeSpacing = -1;
            ((Telerik.WinControls.UI.RadTreeViewElement)(this.radTreeView1.GetChildAt(0))).ImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            // 
            // splitPanel5
            // 
            this.splitPanel5.Location = new System.Drawing.Point(275, 0);
            this.splitPanel5.Name = "splitPanel5";
            // 
            // 
            // 
            this.splitPanel5.RootElement.MinSize = new System.Drawing.Size(25, 25);
            this.splitPanel5.Size = new System.Drawing.Size(430, 515);
            this.splitPanel5.SizeInfo.AutoSizeScale = new System.Drawing.SizeF(0.1962233F, 0F);
            this.splitPanel5.SizeInfo.SplitterCorrection = new System.Drawing.Size(111, 0);
            this.splitPanel5.TabIndex = 1;
            this.splitPanel5.TabStop = false;
            // 
            // splitPanel1
            // 
            this.splitPanel1.Controls.Add(this.pictApply);
            this.splitPanel1.Controls.Add(this.pictCancel);
            this.splitPanel1.Location = new System.Drawing.Point(709, 0);
            this.splitPanel1.Name = "splitPanel1";
            // 
            // 
            // 
            this.splitPanel1.RootElement.MinSize = new System.Drawing.Size(25, 25);
            this.splitPanel1.Size = new System.Drawing.Size(111, 515);
            this.splitPanel1.SizeInfo.AutoSizeScale = new System.Drawing.SizeF(-0.1966338F, 0F);
            this.splitPanel1.SizeInfo.SplitterCorrection = new System.Drawing.Size(-110, 0);
            this.splitPanel1.TabIndex = 2;
            this.splitPanel1.TabStop = false;
            // 
            // radPanel1
            // 
            this.radPanel1.Controls.Add(this.pictDelete);
            this.radPanel1.Controls.Add(this.pictAdd);
            this.radPanel1.Controls.Add(this.pictNextNode);
            this.radPanel1.Controls.Add(this.pictPrevNode);
            this.radPanel1.Controls.Add(this.txtNodeName);
            this.radPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.radPanel1.Location = new System.Drawing.Point(0, 0);
            this.radPanel1.Name = "radPanel1";
            this.radPanel1.Size = new System.Drawing.Size(820, 67);
            this.radPanel1.TabIndex = 4;
            // 
            // txtNodeName
            // 
            this.txtNodeName.BackColor = System.Drawing.SystemColors.Control;
            this.txtNodeName.Enabled = false;
            this.txtNodeName.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtNodeName.Location = new System.Drawing.Point(309, 17);
            this.txtNodeName.Name = "txtNodeName";
            this.txtNodeName.Size = new System.Drawing.Size(475, 29);
            this.txtNodeName.TabIndex = 2;
            // 
            // radPanel2
            // 
            this.radPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radPanel2.Location = new System.Drawing.Point(0, 526);
            this.radPanel2.Name = "radPanel2";
            this.radPanel2.Size = new System.Drawing.Size(820, 59);
            this.radPanel2.TabIndex = 5;
            // 
            // pictDelete
            // 
            this.pictDelete.Image = global::ConfigView.Properties.Resources.delete_blue_button;
            this.pictDelete.Location = new System.Drawing.Point(166, 7);
            this.pictDelete.Name = "pictDelete";
            this.pictDelete.Size = new System.Drawing.Size(48, 48);
            this.pictDelete.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictDelete.TabIndex = 6;
            this.pictDelete.TabStop = false;
            this.pictDelete.Click += new System.EventHandler(this.pictDelete_Click);
            this.pictDelete.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictDelete_MouseDown);
            this.pictDelete.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictDelete_MouseUp);
            // 
            // pictAdd
            // 
            this.pictAdd.Image = global::ConfigView.Properties.Resources.add_blue_button;
            this.pictAdd.Location = new System.Drawing.Point(117, 7);
            this.pictAdd.Name = "pictAdd";
            this.pictAdd.Size = new System.Drawing.Size(48, 48);
            this.pictAdd.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictAdd.TabIndex = 5;
            this.pictAdd.TabStop = false;
            this.pictAdd.Click += new System.EventHandler(this.pictAdd_Click);
            this.pictAdd.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictAdd_MouseDown);
            this.pictAdd.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictAdd_MouseUp);
            // 
            // pictNextNode
            // 
            this.pictNextNode.Image = global::ConfigView.Properties.Resources.down_blue_button;
            this.pictNextNode.Location = new System.Drawing.Point(50, 6);
            this.pictNextNode.Name = "pictNextNode";
            this.pictNextNode.Size = new System.Drawing.Size(48, 48);
            this.pictNextNode.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictNextNode.TabIndex = 4;
            this.pictNextNode.TabStop = false;
            this.pictNextNode.Click += new System.EventHandler(this.pictNextNode_Click);
            this.pictNextNode.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictNextNode_MouseDown);
            this.pictNextNode.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictNextNode_MouseUp);
            // 
            // pictPrevNode
            // 
            this.pictPrevNode.Image = global::ConfigView.Properties.Resources.up_blue_button1;
            this.pictPrevNode.Location = new System.Drawing.Point(3, 5);
            this.pictPrevNode.Name = "pictPrevNode";
            this.pictPrevNode.Size = new System.Drawing.Size(48, 48);
            this.pictPrevNode.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictPrevNode.TabIndex = 3;
            this.pictPrevNode.TabStop = false;
            this.pictPrevNode.Click += new System.EventHandler(this.pictPrevNode_Click);
            this.pictPrevNode.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictPrevNode_MouseDown);
            this.pictPrevNode.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictPrevNode_MouseUp);
            // 
            // pictApply
            // 
            this.pictApply.Image = global::ConfigView.Properties.Resources.save_blue_button;
            this.pictApply.Location = new System.Drawing.Point(19, 137);
            this.pictApply.Name = "pictApply";
            this.pictApply.Size = new System.Drawing.Size(56, 48);
            this.pictApply.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictApply.TabIndex = 8;
            this.pictApply.TabStop = false;
            this.pictApply.Click += new System.EventHandler(this.pictApply_Click);
            this.pictApply.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictApply_MouseDown);
            this.pictApply.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictApply_MouseUp);
            // 
            // pictCancel
            // 
            this.pictCancel.Image = global::ConfigView.Properties.Resources.cancel_blue_button;
            this.pictCancel.Location = new System.Drawing.Point(19, 191);
            this.pictCancel.Name = "pictCancel";
            this.pictCancel.Size = new System.Drawing.Size(56, 50);
            this.pictCancel.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictCancel.TabIndex = 7;
            this.pictCancel.TabStop = false;
            this.pictCancel.Click += new System.EventHandler(this.pictCancel_Click);
            this.pictCancel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictCancel_MouseDown);
            this.pictCancel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictCancel_MouseUp);
            // 
            // ConfigViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.radPanel1);
            this.Controls.Add(this.radSplitContainer2);
            this.Name = "ConfigViewControl";
            this.Size = new System.Drawing.Size(820, 585);
            this.Resize += new System.EventHandler(this.ConfigViewControl_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.radSplitContainer2)).EndInit();
            this.radSplitContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitPanel2)).EndInit();
            this.splitPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.radSplitContainer1)).EndInit();
            this.radSplitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitPanel4)).EndInit();
            this.splitPanel4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.radTreeView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitPanel5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitPanel1)).EndInit();
            this.splitPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.radPanel1)).EndInit();
            this.radPanel1.ResumeLayout(false);
            this.radPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radPanel2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictDelete)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictAdd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictNextNode)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictPrevNode)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictApply)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictCancel)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private Telerik.WinControls.UI.RadSplitContainer radSplitContainer2;
        private Telerik.WinControls.UI.RadPanel radPanel1;
        private Telerik.WinControls.UI.RadPanel radPanel2;
        private System.Windows.Forms.TextBox txtNodeName;
        private Telerik.WinControls.UI.SplitPanel splitPanel2;
        private Telerik.WinControls.UI.RadSplitContainer radSplitContainer1;
        private Telerik.WinControls.UI.SplitPanel splitPanel4;
        private Telerik.WinControls.UI.SplitPanel splitPanel5;
        private Telerik.WinControls.UI.SplitPanel splitPanel1;
        private Telerik.WinControls.UI.RadTreeView radTreeView1;
        private System.Windows.Forms.PictureBox pictPrevNode;
        private System.Windows.Forms.PictureBox pictNextNode;
        private System.Windows.Forms.PictureBox pictAdd;
        private System.Windows.Forms.PictureBox pictDelete;
        private System.Windows.Forms.PictureBox pictCancel;
        private System.Windows.Forms.PictureBox pictApply;
    }
}
