/*
 * Builds a borderless, half-transparent strip with no taskbar entry, holding an image panel with
 * four button-style check boxes drawn over it.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    public class SplitterForm : Form
    {
        private IContainer components;
        private CheckBox btnView16;
        private CheckBox btnView9;
        private CheckBox btnView4;
        private CheckBox btnView1;
        private PictureBox pictureBox1;

        public SplitterForm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The first control added is frontmost, so adding pictureBox1 last keeps the image behind
        /// the buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureBox1 = new PictureBox();
            this.btnView16 = new CheckBox();
            this.btnView9 = new CheckBox();
            this.btnView4 = new CheckBox();
            this.btnView1 = new CheckBox();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = WindowsFormsApplication1.Properties.Resources.panel;
            this.pictureBox1.Location = new Point(0, 1);
            this.pictureBox1.Margin = new Padding(0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(604, 30);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // btnView16
            // 
            this.btnView16.Appearance = Appearance.Button;
            this.btnView16.BackColor = SystemColors.ControlLight;
            this.btnView16.BackgroundImageLayout = ImageLayout.Center;
            this.btnView16.CheckAlign = ContentAlignment.MiddleCenter;
            this.btnView16.Cursor = Cursors.Hand;
            this.btnView16.Enabled = false;
            this.btnView16.Location = new Point(0, 10);
            this.btnView16.Margin = new Padding(0);
            this.btnView16.Name = "btnView16";
            this.btnView16.Size = new Size(32, 32);
            this.btnView16.TabIndex = 24;
            this.btnView16.TextAlign = ContentAlignment.MiddleCenter;
            this.btnView16.UseVisualStyleBackColor = false;
            // 
            // btnView9
            // 
            this.btnView9.Appearance = Appearance.Button;
            this.btnView9.BackgroundImageLayout = ImageLayout.Center;
            this.btnView9.CheckAlign = ContentAlignment.MiddleCenter;
            this.btnView9.Cursor = Cursors.Hand;
            this.btnView9.Location = new Point(92, 9);
            this.btnView9.Margin = new Padding(0);
            this.btnView9.Name = "btnView9";
            this.btnView9.Size = new Size(32, 32);
            this.btnView9.TabIndex = 23;
            this.btnView9.TextAlign = ContentAlignment.MiddleCenter;
            this.btnView9.UseVisualStyleBackColor = true;
            // 
            // btnView4
            // 
            this.btnView4.Appearance = Appearance.Button;
            this.btnView4.BackgroundImageLayout = ImageLayout.Center;
            this.btnView4.CheckAlign = ContentAlignment.MiddleCenter;
            this.btnView4.Cursor = Cursors.Hand;
            this.btnView4.Location = new Point(60, 10);
            this.btnView4.Margin = new Padding(0);
            this.btnView4.Name = "btnView4";
            this.btnView4.Size = new Size(32, 32);
            this.btnView4.TabIndex = 22;
            this.btnView4.TextAlign = ContentAlignment.MiddleCenter;
            this.btnView4.UseVisualStyleBackColor = true;
            // 
            // btnView1
            // 
            this.btnView1.Appearance = Appearance.Button;
            this.btnView1.BackgroundImageLayout = ImageLayout.Center;
            this.btnView1.CheckAlign = ContentAlignment.MiddleCenter;
            this.btnView1.Cursor = Cursors.PanWest;
            this.btnView1.Location = new Point(30, 11);
            this.btnView1.Margin = new Padding(0);
            this.btnView1.MaximumSize = new Size(30, 30);
            this.btnView1.MinimumSize = new Size(30, 30);
            this.btnView1.Name = "btnView1";
            this.btnView1.Size = new Size(30, 30);
            this.btnView1.TabIndex = 21;
            this.btnView1.TextAlign = ContentAlignment.MiddleCenter;
            this.btnView1.UseVisualStyleBackColor = true;
            // 
            // SplitterForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(595, 31);
            this.ControlBox = false;
            this.Controls.Add(this.btnView1);
            this.Controls.Add(this.btnView4);
            this.Controls.Add(this.btnView9);
            this.Controls.Add(this.btnView16);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SplitterForm";
            this.Opacity = 0.5D;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
